/*
 * Declares the protobuf NoteHeadTag enum that singing-track notes are cast into, numbered 0 to 2,
 * with each member tagged with its protobuf name.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace SingingTool.Model.Proto {

  #region Enums
  public enum NoteHeadTag {
    [pbr::OriginalName("NO_TAG")] NoTag = 0,
    [pbr::OriginalName("SIL_TAG")] SilTag = 1,
    [pbr::OriginalName("SP_Tag")] SpTag = 2,
  }
  #endregion

}

#endregion Designer generated code

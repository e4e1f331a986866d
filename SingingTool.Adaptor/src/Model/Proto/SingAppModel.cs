/*
 * Defines a protocol buffers message that holds project-level settings (a project file path, five
 * integer and boolean values) and three ordered lists of tempo entries, beat entries and track
 * entries packed as Any. Data flows in through the static parser or MergeFrom, whose binary path
 * ends in the tag-switch loop, and flows out through WriteTo, which emits fields in ascending
 * field-number order. CalculateSize must count the same fields, under the same default-value
 * skips, that the write path emits. The merge path and the write path both carry unrecognized
 * fields along, so data from a newer schema survives a read-modify-write round trip. Equality and
 * hashing cover every field, including those unrecognized fields.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace SingingTool.Model.Proto {

  /// <summary>
  /// Sealed proto3-style message where scalars equal to their defaults (empty string, 0, false) are
  /// never written on the wire, so an unset field and a field explicitly set to its default cannot
  /// be told apart after parsing.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public sealed class SingAppModel : pb::IMessage<SingAppModel>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared parser whose factory builds a fresh empty instance for each parse, so parsed messages
    /// never share state through this field.
    /// </summary>
    private static readonly pb::MessageParser<SingAppModel> _parser = new pb::MessageParser<SingAppModel>(() => new SingAppModel());
    /// <summary>
    /// Holds fields whose tags this class does not recognize; it stays null until the first such
    /// field is read or merged.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<SingAppModel> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 means this message is the first message type declared in the reflection
      // descriptor; reordering messages in the schema changes that index.
      get { return global::SingingTool.Model.Proto.SingingModelReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SingAppModel() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SingAppModel(SingAppModel other) : this() {
      // Strings are immutable, so copying the path reference and the value-type scalars is enough
      // for an independent copy.
      projectFilePath_ = other.projectFilePath_;
      quantizeValue_ = other.quantizeValue_;
      isTriplet_ = other.isTriplet_;
      isNumericalKeyName_ = other.isNumericalKeyName_;
      firstNumericalKeyNameAtIndex_ = other.firstNumericalKeyNameAtIndex_;
      quantizeLengthInPos_ = other.quantizeLengthInPos_;
      // Each list is cloned into a new RepeatedField, so adding to or removing from the copy's
      // lists leaves the source's lists untouched.
      tempoList_ = other.tempoList_.Clone();
      beatList_ = other.beatList_.Clone();
      trackList_ = other.trackList_.Clone();
      // Unknown fields are cloned too, so a copy writes out the same unrecognized data as the
      // original.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SingAppModel Clone() {
      // Produces an independent copy through the copy constructor, never this same instance.
      return new SingAppModel(this);
    }

    /// <summary>Field number for the "ProjectFilePath" field.</summary>
    public const int ProjectFilePathFieldNumber = 1;
    /// <summary>
    /// Starts as an empty string rather than null, which lets Length be checked without a null test
    /// in hashing, sizing, writing and merging.
    /// </summary>
    private string projectFilePath_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ProjectFilePath {
      get { return projectFilePath_; }
      set {
        // Assigning null throws ArgumentNullException, which keeps the field non-null at all
        // times.
        projectFilePath_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "QuantizeValue" field.</summary>
    public const int QuantizeValueFieldNumber = 2;
    /// <summary>
    /// Zero is the default and is treated as "not present" by every serialization and merge path
    /// below.
    /// </summary>
    private int quantizeValue_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int QuantizeValue {
      get { return quantizeValue_; }
      set {
        quantizeValue_ = value;
      }
    }

    /// <summary>Field number for the "IsTriplet" field.</summary>
    public const int IsTripletFieldNumber = 3;
    /// <summary>
    /// False is the default, so only true is ever written to the wire.
    /// </summary>
    private bool isTriplet_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsTriplet {
      get { return isTriplet_; }
      set {
        isTriplet_ = value;
      }
    }

    /// <summary>Field number for the "IsNumericalKeyName" field.</summary>
    public const int IsNumericalKeyNameFieldNumber = 4;
    private bool isNumericalKeyName_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsNumericalKeyName {
      get { return isNumericalKeyName_; }
      set {
        isNumericalKeyName_ = value;
      }
    }

    /// <summary>Field number for the "FirstNumericalKeyNameAtIndex" field.</summary>
    public const int FirstNumericalKeyNameAtIndexFieldNumber = 5;
    private int firstNumericalKeyNameAtIndex_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int FirstNumericalKeyNameAtIndex {
      get { return firstNumericalKeyNameAtIndex_; }
      set {
        firstNumericalKeyNameAtIndex_ = value;
      }
    }

    /// <summary>Field number for the "QuantizeLengthInPos" field.</summary>
    public const int QuantizeLengthInPosFieldNumber = 6;
    private int quantizeLengthInPos_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int QuantizeLengthInPos {
      get { return quantizeLengthInPos_; }
      set {
        quantizeLengthInPos_ = value;
      }
    }

    /// <summary>Field number for the "TempoList" field.</summary>
    public const int TempoListFieldNumber = 7;
    /// <summary>
    /// Codec tag 58 is (field 7 &lt;&lt; 3) | wire type 2, length-delimited, so each SongTempo is
    /// written as its own tagged, length-prefixed record.
    /// </summary>
    private static readonly pb::FieldCodec<global::SingingTool.Model.Proto.SongTempo> _repeated_tempoList_codec
        = pb::FieldCodec.ForMessage(58, global::SingingTool.Model.Proto.SongTempo.Parser);
    /// <summary>
    /// The list is readonly and has no setter; callers change its contents in place instead of
    /// replacing it.
    /// </summary>
    private readonly pbc::RepeatedField<global::SingingTool.Model.Proto.SongTempo> tempoList_ = new pbc::RepeatedField<global::SingingTool.Model.Proto.SongTempo>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::SingingTool.Model.Proto.SongTempo> TempoList {
      get { return tempoList_; }
    }

    /// <summary>Field number for the "BeatList" field.</summary>
    public const int BeatListFieldNumber = 8;
    private static readonly pb::FieldCodec<global::SingingTool.Model.Proto.SongBeat> _repeated_beatList_codec
        = pb::FieldCodec.ForMessage(66, global::SingingTool.Model.Proto.SongBeat.Parser);
    private readonly pbc::RepeatedField<global::SingingTool.Model.Proto.SongBeat> beatList_ = new pbc::RepeatedField<global::SingingTool.Model.Proto.SongBeat>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::SingingTool.Model.Proto.SongBeat> BeatList {
      get { return beatList_; }
    }

    /// <summary>Field number for the "TrackList" field.</summary>
    public const int TrackListFieldNumber = 9;
    /// <summary>
    /// Track entries are stored as Any, each holding a type URL plus serialized bytes, so the
    /// concrete track type is not fixed by this message.
    /// </summary>
    private static readonly pb::FieldCodec<global::Google.Protobuf.WellKnownTypes.Any> _repeated_trackList_codec
        = pb::FieldCodec.ForMessage(74, global::Google.Protobuf.WellKnownTypes.Any.Parser);
    private readonly pbc::RepeatedField<global::Google.Protobuf.WellKnownTypes.Any> trackList_ = new pbc::RepeatedField<global::Google.Protobuf.WellKnownTypes.Any>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::Google.Protobuf.WellKnownTypes.Any> TrackList {
      get { return trackList_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // Any object that is not a SingAppModel, null included, becomes null through the cast and
      // compares unequal.
      return Equals(other as SingAppModel);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(SingAppModel other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Scalars are compared by value; the string comparison is ordinal and case-sensitive.
      if (ProjectFilePath != other.ProjectFilePath) return false;
      if (QuantizeValue != other.QuantizeValue) return false;
      if (IsTriplet != other.IsTriplet) return false;
      if (IsNumericalKeyName != other.IsNumericalKeyName) return false;
      if (FirstNumericalKeyNameAtIndex != other.FirstNumericalKeyNameAtIndex) return false;
      if (QuantizeLengthInPos != other.QuantizeLengthInPos) return false;
      // List equality requires the same count and element-wise equal entries in the same order.
      if(!tempoList_.Equals(other.tempoList_)) return false;
      if(!beatList_.Equals(other.beatList_)) return false;
      if(!trackList_.Equals(other.trackList_)) return false;
      // Two messages that differ only in unrecognized fields are still unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // XOR-combines hashes starting from 1; a message with all defaults and empty lists hashes to
      // 1 combined with the three empty-list hashes.
      int hash = 1;
      // Default-valued scalars are skipped, just as in Equals and on the wire, so equal messages
      // always produce equal hashes.
      if (ProjectFilePath.Length != 0) hash ^= ProjectFilePath.GetHashCode();
      if (QuantizeValue != 0) hash ^= QuantizeValue.GetHashCode();
      if (IsTriplet != false) hash ^= IsTriplet.GetHashCode();
      if (IsNumericalKeyName != false) hash ^= IsNumericalKeyName.GetHashCode();
      if (FirstNumericalKeyNameAtIndex != 0) hash ^= FirstNumericalKeyNameAtIndex.GetHashCode();
      if (QuantizeLengthInPos != 0) hash ^= QuantizeLengthInPos.GetHashCode();
      // List hashes depend on their elements, so mutating a list after the message is placed in a
      // hash set or dictionary key breaks lookups.
      hash ^= tempoList_.GetHashCode();
      hash ^= beatList_.GetHashCode();
      hash ^= trackList_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Delegates to the buffer-based writer, which calls InternalWriteTo below.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Tag 10 is (field 1 << 3) | wire type 2, a length-prefixed UTF-8 string.
      if (ProjectFilePath.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ProjectFilePath);
      }
      // Tag 16 is (field 2 << 3) | wire type 0, a varint; negative values encode as ten bytes.
      if (QuantizeValue != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(QuantizeValue);
      }
      // Tags 24 and 32 (fields 3 and 4, varint) carry the booleans, written only when true.
      if (IsTriplet != false) {
        output.WriteRawTag(24);
        output.WriteBool(IsTriplet);
      }
      if (IsNumericalKeyName != false) {
        output.WriteRawTag(32);
        output.WriteBool(IsNumericalKeyName);
      }
      // Tags 40 and 48 are fields 5 and 6 as varints, each written only when non-zero.
      if (FirstNumericalKeyNameAtIndex != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(FirstNumericalKeyNameAtIndex);
      }
      if (QuantizeLengthInPos != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(QuantizeLengthInPos);
      }
      // Repeated fields follow the scalars; each element is written with its own tag, so an empty
      // list writes nothing.
      tempoList_.WriteTo(ref output, _repeated_tempoList_codec);
      beatList_.WriteTo(ref output, _repeated_beatList_codec);
      trackList_.WriteTo(ref output, _repeated_trackList_codec);
      // Unknown fields are written last, after all known fields.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (ProjectFilePath.Length != 0) {
        // Each tag fits in one byte because every field number is below 16; for example,
        // QuantizeValue 300 takes 1 tag byte plus a 2-byte varint, for 3.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ProjectFilePath);
      }
      if (QuantizeValue != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(QuantizeValue);
      }
      if (IsTriplet != false) {
        // A boolean costs one tag byte plus one value byte.
        size += 1 + 1;
      }
      if (IsNumericalKeyName != false) {
        size += 1 + 1;
      }
      if (FirstNumericalKeyNameAtIndex != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(FirstNumericalKeyNameAtIndex);
      }
      if (QuantizeLengthInPos != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(QuantizeLengthInPos);
      }
      // Each list adds, per element, its tag byte, the length prefix and the element's own size.
      size += tempoList_.CalculateSize(_repeated_tempoList_codec);
      size += beatList_.CalculateSize(_repeated_beatList_codec);
      size += trackList_.CalculateSize(_repeated_trackList_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(SingAppModel other) {
      // Merging from null leaves this message unchanged instead of throwing.
      if (other == null) {
        return;
      }
      // Only non-default values overwrite, so merging can never reset a field back to empty, zero
      // or false.
      if (other.ProjectFilePath.Length != 0) {
        ProjectFilePath = other.ProjectFilePath;
      }
      if (other.QuantizeValue != 0) {
        QuantizeValue = other.QuantizeValue;
      }
      if (other.IsTriplet != false) {
        IsTriplet = other.IsTriplet;
      }
      if (other.IsNumericalKeyName != false) {
        IsNumericalKeyName = other.IsNumericalKeyName;
      }
      if (other.FirstNumericalKeyNameAtIndex != 0) {
        FirstNumericalKeyNameAtIndex = other.FirstNumericalKeyNameAtIndex;
      }
      if (other.QuantizeLengthInPos != 0) {
        QuantizeLengthInPos = other.QuantizeLengthInPos;
      }
      // Lists are appended, not replaced: merging a message with two tempos into one with three
      // leaves five.
      tempoList_.Add(other.tempoList_);
      beatList_.Add(other.beatList_);
      trackList_.Add(other.trackList_);
      // Unknown fields from both messages are combined, creating the set if this message had none.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Delegates to the buffer-based reader, which calls InternalMergeFrom below.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of input or at the current length limit, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          // Unrecognized tags, including a known field number arriving with an unexpected wire
          // type, are kept as unknown fields rather than dropped.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // If a scalar field appears more than once in the input, the last occurrence wins
          // because each read simply assigns.
          case 10: {
            ProjectFilePath = input.ReadString();
            break;
          }
          case 16: {
            QuantizeValue = input.ReadInt32();
            break;
          }
          case 24: {
            IsTriplet = input.ReadBool();
            break;
          }
          case 32: {
            IsNumericalKeyName = input.ReadBool();
            break;
          }
          case 40: {
            FirstNumericalKeyNameAtIndex = input.ReadInt32();
            break;
          }
          case 48: {
            QuantizeLengthInPos = input.ReadInt32();
            break;
          }
          // Every occurrence of tag 58, 66 or 74 appends one parsed element to the matching list,
          // so list entries keep their input order.
          case 58: {
            tempoList_.AddEntriesFrom(ref input, _repeated_tempoList_codec);
            break;
          }
          case 66: {
            beatList_.AddEntriesFrom(ref input, _repeated_beatList_codec);
            break;
          }
          case 74: {
            trackList_.AddEntriesFrom(ref input, _repeated_trackList_codec);
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code

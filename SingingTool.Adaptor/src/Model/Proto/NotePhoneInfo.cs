/*
 * Holds two single-precision values for the phonemes of one note: the duration of the head phoneme
 * in seconds, and the share of the middle vowel segment in the middle-plus-tail span. Both are
 * fixed 32-bit fields, so a non-zero value always costs five bytes on the wire, and a value equal
 * to 0F is never written, hashed or merged. Equals and GetHashCode compare floats by their bit
 * patterns. Parsing flows from MergeFrom(CodedInputStream) into InternalMergeFrom, which keeps
 * unrecognised tags in _unknownFields.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages
namespace SingingTool.Model.Proto {

  /// <summary>
  ///每个音符的音素
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public sealed partial class NotePhoneInfo : pb::IMessage<NotePhoneInfo>
      , pb::IBufferMessage
  {
    /// <summary>
    /// A single static parser serves every caller; its factory gives an empty NotePhoneInfo into
    /// which bytes are merged.
    /// </summary>
    private static readonly pb::MessageParser<NotePhoneInfo> _parser = new pb::MessageParser<NotePhoneInfo>(() => new NotePhoneInfo());
    /// <summary>
    /// Null until a tag that InternalMergeFrom does not know is read; it is written after the two
    /// known fields.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<NotePhoneInfo> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 7 must match the position of NotePhoneInfo among the message types of the
      // SingingModelReflection descriptor.
      get { return global::SingingTool.Model.Proto.SingingModelReflection.Descriptor.MessageTypes[7]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NotePhoneInfo() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NotePhoneInfo(NotePhoneInfo other) : this() {
      // Both fields are value types, so assigning them is a full copy, and only the unknown fields
      // need cloning.
      headPhoneTimeInSec_ = other.headPhoneTimeInSec_;
      midPartOverTailPartRatio_ = other.midPartOverTailPartRatio_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public NotePhoneInfo Clone() {
      return new NotePhoneInfo(this);
    }

    /// <summary>Field number for the "head_phone_time_in_sec" field.</summary>
    public const int HeadPhoneTimeInSecFieldNumber = 1;
    private float headPhoneTimeInSec_;
    /// <summary>
    /// 单位：秒
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float HeadPhoneTimeInSec {
      get { return headPhoneTimeInSec_; }
      set {
        headPhoneTimeInSec_ = value;
      }
    }

    /// <summary>Field number for the "mid_part_over_tail_part_ratio" field.</summary>
    public const int MidPartOverTailPartRatioFieldNumber = 2;
    private float midPartOverTailPartRatio_;
    /// <summary>
    /// 中间的韵母段占中间韵母段＋尾部音素段的比率
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public float MidPartOverTailPartRatio {
      get { return midPartOverTailPartRatio_; }
      set {
        midPartOverTailPartRatio_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as NotePhoneInfo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(NotePhoneInfo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The bitwise comparer compares raw float bits, so two NaNs with identical bits are equal,
      // while 0.0 and -0.0 are not.
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(HeadPhoneTimeInSec, other.HeadPhoneTimeInSec)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(MidPartOverTailPartRatio, other.MidPartOverTailPartRatio)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // -0.0 compares equal to 0F here, so, like 0, it adds nothing to the hash, is not written
      // and does not overwrite in MergeFrom.
      if (HeadPhoneTimeInSec != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(HeadPhoneTimeInSec);
      if (MidPartOverTailPartRatio != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(MidPartOverTailPartRatio);
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Tag 13 is (1<<3)|5, field 1 with wire type 5 (fixed 32-bit), and tag 21 below is (2<<3)|5.
      // A float is always four bytes, whatever its value.
      if (HeadPhoneTimeInSec != 0F) {
        output.WriteRawTag(13);
        output.WriteFloat(HeadPhoneTimeInSec);
      }
      if (MidPartOverTailPartRatio != 0F) {
        output.WriteRawTag(21);
        output.WriteFloat(MidPartOverTailPartRatio);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (HeadPhoneTimeInSec != 0F) {
        // One tag byte plus four value bytes. With both fields set, the message is 10 bytes before
        // any unknown fields.
        size += 1 + 4;
      }
      if (MidPartOverTailPartRatio != 0F) {
        size += 1 + 4;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(NotePhoneInfo other) {
      // A null source leaves this object unchanged, and a zero in other never clears a value held
      // here.
      if (other == null) {
        return;
      }
      if (other.HeadPhoneTimeInSec != 0F) {
        HeadPhoneTimeInSec = other.HeadPhoneTimeInSec;
      }
      if (other.MidPartOverTailPartRatio != 0F) {
        MidPartOverTailPartRatio = other.MidPartOverTailPartRatio;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Values are merged into the current fields, not reset, so the fields missing from the input
      // keep their values.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the enclosing length-delimited message.
      while ((tag = input.ReadTag()) != 0) {
        switch (tag) {
          default:
            // Unrecognised tags, and known numbers with another wire type, are kept for the next
            // write.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 13: {
            // If a field appears more than once, the last value read wins.
            HeadPhoneTimeInSec = input.ReadFloat();
            break;
          }
          case 21: {
            MidPartOverTailPartRatio = input.ReadFloat();
            break;
          }
        }
      }
    }

  }

}
#endregion Messages

#endregion Designer generated code

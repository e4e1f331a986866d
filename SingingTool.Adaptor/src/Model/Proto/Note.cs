/*
 * Holds one sung note as a protobuf message: three integers (start position, width, key index),
 * lyric and pronunciation strings, a head-tag enum, an integer vibrato percent and three optional
 * nested messages. Writing, size calculation, hashing and merging all skip any field that holds
 * its default (zero, empty string, NoTag or null), so these four methods must keep the same
 * checks. The copy constructor deep-copies the nested messages. Parsing goes from
 * MergeFrom(CodedInputStream) into InternalMergeFrom, which keeps unrecognised tags in
 * _unknownFields so they are written back out unchanged.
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
  ///音符
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public sealed partial class Note : pb::IMessage<Note>
      , pb::IBufferMessage
  {
    /// <summary>
    /// A single static parser serves every caller; its factory creates an empty Note, and incoming
    /// bytes are then merged into it.
    /// </summary>
    private static readonly pb::MessageParser<Note> _parser = new pb::MessageParser<Note>(() => new Note());
    /// <summary>
    /// Holds tags that InternalMergeFrom does not recognise; it stays null until such a tag is
    /// read, and it is written after the known fields.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<Note> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 6 picks this message out of the message types of the SingingModelReflection file
      // descriptor, so it must match the position of Note in that descriptor.
      get { return global::SingingTool.Model.Proto.SingingModelReflection.Descriptor.MessageTypes[6]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Note() {
      // If no other part of this partial class gives OnConstruction a body, this call does
      // nothing.
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Note(Note other) : this() {
      actualStartPos_ = other.actualStartPos_;
      widthPos_ = other.widthPos_;
      keyIndex_ = other.keyIndex_;
      lyric_ = other.lyric_;
      pronouncing_ = other.pronouncing_;
      headTag_ = other.headTag_;
      // Nested messages are cloned so the copy and the source never share a mutable object, while
      // strings are immutable and can be shared as they are.
      notePhoneInfo_ = other.notePhoneInfo_ != null ? other.notePhoneInfo_.Clone() : null;
      vibratoPercent_ = other.vibratoPercent_;
      vibrato_ = other.vibrato_ != null ? other.vibrato_.Clone() : null;
      vibratoPercentInfo_ = other.vibratoPercentInfo_ != null ? other.vibratoPercentInfo_.Clone() : null;
      // Unknown fields are cloned as well, so a copied Note writes the same unrecognised data as
      // its source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public Note Clone() {
      return new Note(this);
    }

    /// <summary>Field number for the "actual_start_pos" field.</summary>
    public const int ActualStartPosFieldNumber = 1;
    private int actualStartPos_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int ActualStartPos {
      get { return actualStartPos_; }
      set {
        actualStartPos_ = value;
      }
    }

    /// <summary>Field number for the "width_pos" field.</summary>
    public const int WidthPosFieldNumber = 2;
    private int widthPos_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int WidthPos {
      get { return widthPos_; }
      set {
        widthPos_ = value;
      }
    }

    /// <summary>Field number for the "key_index" field.</summary>
    public const int KeyIndexFieldNumber = 3;
    private int keyIndex_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int KeyIndex {
      get { return keyIndex_; }
      set {
        keyIndex_ = value;
      }
    }

    /// <summary>Field number for the "lyric" field.</summary>
    public const int LyricFieldNumber = 4;
    private string lyric_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Lyric {
      get { return lyric_; }
      set {
        // Lyric starts as "" and CheckNotNull rejects null, so Lyric.Length can be read elsewhere
        // without a null check.
        lyric_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "pronouncing" field.</summary>
    public const int PronouncingFieldNumber = 5;
    private string pronouncing_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Pronouncing {
      get { return pronouncing_; }
      set {
        pronouncing_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "head_tag" field.</summary>
    public const int HeadTagFieldNumber = 6;
    /// <summary>
    /// NoTag is the default value, and it counts as "unset" when the note is written, hashed or
    /// merged.
    /// </summary>
    private global::SingingTool.Model.Proto.NoteHeadTag headTag_ = global::SingingTool.Model.Proto.NoteHeadTag.NoTag;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SingingTool.Model.Proto.NoteHeadTag HeadTag {
      get { return headTag_; }
      set {
        headTag_ = value;
      }
    }

    /// <summary>Field number for the "note_phone_info" field.</summary>
    public const int NotePhoneInfoFieldNumber = 7;
    /// <summary>
    /// Null means the nested message is absent, and the setter accepts null to clear it.
    /// </summary>
    private global::SingingTool.Model.Proto.NotePhoneInfo notePhoneInfo_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SingingTool.Model.Proto.NotePhoneInfo NotePhoneInfo {
      get { return notePhoneInfo_; }
      set {
        notePhoneInfo_ = value;
      }
    }

    /// <summary>Field number for the "vibrato_percent" field.</summary>
    public const int VibratoPercentFieldNumber = 8;
    private int vibratoPercent_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int VibratoPercent {
      get { return vibratoPercent_; }
      set {
        vibratoPercent_ = value;
      }
    }

    /// <summary>Field number for the "vibrato" field.</summary>
    public const int VibratoFieldNumber = 9;
    private global::SingingTool.Model.Proto.VibratoStyle vibrato_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SingingTool.Model.Proto.VibratoStyle Vibrato {
      get { return vibrato_; }
      set {
        vibrato_ = value;
      }
    }

    /// <summary>Field number for the "vibrato_percent_info" field.</summary>
    public const int VibratoPercentInfoFieldNumber = 10;
    private global::SingingTool.Model.Proto.VibratoPercentInfo vibratoPercentInfo_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::SingingTool.Model.Proto.VibratoPercentInfo VibratoPercentInfo {
      get { return vibratoPercentInfo_; }
      set {
        vibratoPercentInfo_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as Note);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(Note other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Scalars and strings are compared by value, and nested messages through object.Equals, so
      // two nulls count as equal and two separate but equal objects match too.
      if (ActualStartPos != other.ActualStartPos) return false;
      if (WidthPos != other.WidthPos) return false;
      if (KeyIndex != other.KeyIndex) return false;
      if (Lyric != other.Lyric) return false;
      if (Pronouncing != other.Pronouncing) return false;
      if (HeadTag != other.HeadTag) return false;
      if (!object.Equals(NotePhoneInfo, other.NotePhoneInfo)) return false;
      if (VibratoPercent != other.VibratoPercent) return false;
      if (!object.Equals(Vibrato, other.Vibrato)) return false;
      if (!object.Equals(VibratoPercentInfo, other.VibratoPercentInfo)) return false;
      // Unknown fields take part in equality, so two notes that differ only in unrecognised data
      // are not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // The hash starts at 1 and XORs in the hash of each non-default field. For example, a note
      // whose only set field is KeyIndex 60 hashes to 1 ^ 60 = 61, because an int hashes to its
      // own value.
      int hash = 1;
      if (ActualStartPos != 0) hash ^= ActualStartPos.GetHashCode();
      if (WidthPos != 0) hash ^= WidthPos.GetHashCode();
      if (KeyIndex != 0) hash ^= KeyIndex.GetHashCode();
      if (Lyric.Length != 0) hash ^= Lyric.GetHashCode();
      if (Pronouncing.Length != 0) hash ^= Pronouncing.GetHashCode();
      if (HeadTag != global::SingingTool.Model.Proto.NoteHeadTag.NoTag) hash ^= HeadTag.GetHashCode();
      if (notePhoneInfo_ != null) hash ^= NotePhoneInfo.GetHashCode();
      if (VibratoPercent != 0) hash ^= VibratoPercent.GetHashCode();
      if (vibrato_ != null) hash ^= Vibrato.GetHashCode();
      if (vibratoPercentInfo_ != null) hash ^= VibratoPercentInfo.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Returns the message as JSON text for logging and debugging.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage calls back into InternalWriteTo below.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each tag is the field number shifted left by three, ORed with the wire type. For example,
      // field 1 as a varint gives (1<<3)|0 = 8, field 4 as a length-delimited string gives
      // (4<<3)|2 = 34, and field 7 as a message gives 58. Fields are written in field-number
      // order.
      if (ActualStartPos != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(ActualStartPos);
      }
      if (WidthPos != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(WidthPos);
      }
      if (KeyIndex != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(KeyIndex);
      }
      if (Lyric.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Lyric);
      }
      if (Pronouncing.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(Pronouncing);
      }
      if (HeadTag != global::SingingTool.Model.Proto.NoteHeadTag.NoTag) {
        output.WriteRawTag(48);
        // The enum is written as its underlying int, so a value with no named member still
        // round-trips.
        output.WriteEnum((int) HeadTag);
      }
      if (notePhoneInfo_ != null) {
        output.WriteRawTag(58);
        // WriteMessage writes a length prefix before the nested bytes, and that length comes from
        // the nested message's CalculateSize.
        output.WriteMessage(NotePhoneInfo);
      }
      if (VibratoPercent != 0) {
        output.WriteRawTag(64);
        output.WriteInt32(VibratoPercent);
      }
      if (vibrato_ != null) {
        output.WriteRawTag(74);
        output.WriteMessage(Vibrato);
      }
      if (vibratoPercentInfo_ != null) {
        output.WriteRawTag(82);
        output.WriteMessage(VibratoPercentInfo);
      }
      // Unrecognised data read earlier is put back after the known fields.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Each present field costs one tag byte, because every tag here is below 128, plus the size
      // of its encoded value. For example, ActualStartPos = 300 is a two-byte varint, so it adds 1
      // + 2 = 3 bytes. A negative int32 always encodes as ten bytes.
      int size = 0;
      if (ActualStartPos != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ActualStartPos);
      }
      if (WidthPos != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(WidthPos);
      }
      if (KeyIndex != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(KeyIndex);
      }
      if (Lyric.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Lyric);
      }
      if (Pronouncing.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Pronouncing);
      }
      if (HeadTag != global::SingingTool.Model.Proto.NoteHeadTag.NoTag) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) HeadTag);
      }
      if (notePhoneInfo_ != null) {
        // A nested message adds its length prefix plus its own CalculateSize, so its result must
        // match what InternalWriteTo writes.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(NotePhoneInfo);
      }
      if (VibratoPercent != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(VibratoPercent);
      }
      if (vibrato_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Vibrato);
      }
      if (vibratoPercentInfo_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(VibratoPercentInfo);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Note other) {
      // Merging from null leaves this note unchanged.
      if (other == null) {
        return;
      }
      // A default value in other never overwrites this note. For example, if other.WidthPos is 0,
      // this note keeps its own WidthPos, so MergeFrom cannot reset a field to zero or empty.
      if (other.ActualStartPos != 0) {
        ActualStartPos = other.ActualStartPos;
      }
      if (other.WidthPos != 0) {
        WidthPos = other.WidthPos;
      }
      if (other.KeyIndex != 0) {
        KeyIndex = other.KeyIndex;
      }
      if (other.Lyric.Length != 0) {
        Lyric = other.Lyric;
      }
      if (other.Pronouncing.Length != 0) {
        Pronouncing = other.Pronouncing;
      }
      if (other.HeadTag != global::SingingTool.Model.Proto.NoteHeadTag.NoTag) {
        HeadTag = other.HeadTag;
      }
      // A nested message is created only when it is missing here and then merged field by field,
      // so the nested fields that other leaves at default keep their current values.
      if (other.notePhoneInfo_ != null) {
        if (notePhoneInfo_ == null) {
          NotePhoneInfo = new global::SingingTool.Model.Proto.NotePhoneInfo();
        }
        NotePhoneInfo.MergeFrom(other.NotePhoneInfo);
      }
      if (other.VibratoPercent != 0) {
        VibratoPercent = other.VibratoPercent;
      }
      if (other.vibrato_ != null) {
        if (vibrato_ == null) {
          Vibrato = new global::SingingTool.Model.Proto.VibratoStyle();
        }
        Vibrato.MergeFrom(other.Vibrato);
      }
      if (other.vibratoPercentInfo_ != null) {
        if (vibratoPercentInfo_ == null) {
          VibratoPercentInfo = new global::SingingTool.Model.Proto.VibratoPercentInfo();
        }
        VibratoPercentInfo.MergeFrom(other.VibratoPercentInfo);
      }
      // Unknown fields from both notes are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage calls InternalMergeFrom, so bytes are merged into the current values, not
      // into a fresh note.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // Reading goes on until ReadTag returns 0, which marks the end of the input or of this
      // nested message.
      while ((tag = input.ReadTag()) != 0) {
        switch (tag) {
          default:
            // A tag with no case below is kept here. This includes a known field number that
            // arrives with a different wire type.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // If a scalar field appears more than once, the last value read wins.
            ActualStartPos = input.ReadInt32();
            break;
          }
          case 16: {
            WidthPos = input.ReadInt32();
            break;
          }
          case 24: {
            KeyIndex = input.ReadInt32();
            break;
          }
          case 34: {
            Lyric = input.ReadString();
            break;
          }
          case 42: {
            Pronouncing = input.ReadString();
            break;
          }
          case 48: {
            // The int is cast without checking it against NoteHeadTag, so numbers that no member
            // names are kept as they are.
            HeadTag = (global::SingingTool.Model.Proto.NoteHeadTag) input.ReadEnum();
            break;
          }
          case 58: {
            // If field 7 appears more than once, each occurrence merges into the same
            // NotePhoneInfo instead of replacing it.
            if (notePhoneInfo_ == null) {
              NotePhoneInfo = new global::SingingTool.Model.Proto.NotePhoneInfo();
            }
            input.ReadMessage(NotePhoneInfo);
            break;
          }
          case 64: {
            VibratoPercent = input.ReadInt32();
            break;
          }
          case 74: {
            if (vibrato_ == null) {
              Vibrato = new global::SingingTool.Model.Proto.VibratoStyle();
            }
            input.ReadMessage(Vibrato);
            break;
          }
          case 82: {
            if (vibratoPercentInfo_ == null) {
              VibratoPercentInfo = new global::SingingTool.Model.Proto.VibratoPercentInfo();
            }
            input.ReadMessage(VibratoPercentInfo);
            break;
          }
        }
      }
    }

  }

}
#endregion Messages

#endregion Designer generated code

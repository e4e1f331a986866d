/*
 * Holds one track of the singing project as a Protocol Buffers message: a singer id string, a list
 * of Note messages, volume and pan as doubles, mute and solo flags, a name, and four lists of
 * LineParamNode points for pitch, volume, breath and gender. Callers build or edit an instance
 * through the properties. They serialize it with WriteTo, which reaches InternalWriteTo and is
 * sized by CalculateSize. They read one back through Parser or MergeFrom, which reaches
 * InternalMergeFrom. Zero, false and empty scalar values are left out on the wire, and tags this
 * class does not know are kept in _unknownFields so they are written out again.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace SingingTool.Model.Proto {

  #region Messages

  /// <summary>
  /// 歌声トラック
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public sealed partial class SingingTrack : pb::IMessage<SingingTrack>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared by every caller of Parser; its factory makes an empty SingingTrack for each parse,
    /// and the parsed bytes are then merged into it.
    /// </summary>
    private static readonly pb::MessageParser<SingingTrack> _parser = new pb::MessageParser<SingingTrack>(() => new SingingTrack());
    /// <summary>
    /// Stays null until an unrecognized tag is read or merged in, which is why hashing, sizing and
    /// writing check it for null before use.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SingingTrack() {
      // Partial hook for extra setup; if no other part of the class implements OnConstruction, C#
      // drops this call entirely.
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SingingTrack(SingingTrack other) : this() {
      aiSingerId_ = other.aiSingerId_;
      // RepeatedField.Clone makes a new list and clones each Note, so editing a note in the copy
      // leaves the source track unchanged; strings and scalar fields can be assigned directly
      // because they are immutable or value types.
      noteList_ = other.noteList_.Clone();
      volume_ = other.volume_;
      pan_ = other.pan_;
      mute_ = other.mute_;
      solo_ = other.solo_;
      name_ = other.name_;
      editedPitchLine_ = other.editedPitchLine_.Clone();
      editedVolumeLine_ = other.editedVolumeLine_.Clone();
      editedBreathLine_ = other.editedBreathLine_.Clone();
      editedGenderLine_ = other.editedGenderLine_.Clone();
      // Gives the copy its own set of preserved unknown fields instead of sharing the source's
      // set.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public SingingTrack Clone() {
      // Returns an independent copy built by the copy constructor above, including the four
      // parameter-line lists and any unknown fields.
      return new SingingTrack(this);
    }

    /// <summary>Field number for the "ai_singer_id" field.</summary>
    public const int AiSingerIdFieldNumber = 1;
    private string aiSingerId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string AiSingerId {
      get { return aiSingerId_; }
      set {
        // Assigning null throws ArgumentNullException; an unset id is the empty string, and the
        // empty string is not written on the wire.
        aiSingerId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "note_list" field.</summary>
    public const int NoteListFieldNumber = 2;
    /// <summary>
    /// 18 is the wire tag for field 2 with wire type 2 (length-delimited): (2 &lt;&lt; 3) | 2 = 18.
    /// Each note is encoded as its own tag 18 followed by a length and the note's bytes.
    /// </summary>
    private static readonly pb::FieldCodec<global::SingingTool.Model.Proto.Note> _repeated_noteList_codec
        = pb::FieldCodec.ForMessage(18, global::SingingTool.Model.Proto.Note.Parser);
    /// <summary>
    /// Readonly and exposed only through a getter, so callers add, remove or clear notes in place;
    /// the list itself cannot be replaced.
    /// </summary>
    private readonly pbc::RepeatedField<global::SingingTool.Model.Proto.Note> noteList_ = new pbc::RepeatedField<global::SingingTool.Model.Proto.Note>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::SingingTool.Model.Proto.Note> NoteList {
      get { return noteList_; }
    }

    /// <summary>Field number for the "volume" field.</summary>
    public const int VolumeFieldNumber = 3;
    /// <summary>
    /// Zero is the default here, and a track whose volume is exactly 0 writes no volume field at
    /// all.
    /// </summary>
    private double volume_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Volume {
      get { return volume_; }
      set {
        volume_ = value;
      }
    }

    /// <summary>Field number for the "pan" field.</summary>
    public const int PanFieldNumber = 4;
    private double pan_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public double Pan {
      get { return pan_; }
      set {
        pan_ = value;
      }
    }

    /// <summary>Field number for the "mute" field.</summary>
    public const int MuteFieldNumber = 5;
    private bool mute_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Mute {
      get { return mute_; }
      set {
        mute_ = value;
      }
    }

    /// <summary>Field number for the "solo" field.</summary>
    public const int SoloFieldNumber = 6;
    private bool solo_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Solo {
      get { return solo_; }
      set {
        solo_ = value;
      }
    }

    /// <summary>Field number for the "name" field.</summary>
    public const int NameFieldNumber = 7;
    /// <summary>
    /// Like AiSingerId, it defaults to the empty string and rejects null through its setter.
    /// </summary>
    private string name_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Name {
      get { return name_; }
      set {
        name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "edited_pitch_line" field.</summary>
    public const int EditedPitchLineFieldNumber = 8;
    /// <summary>
    /// Tag 66 is (8 &lt;&lt; 3) | 2 for field 8. The volume, breath and gender lines below follow
    /// the same pattern with tags 74, 82 and 90 for fields 9, 10 and 11.
    /// </summary>
    private static readonly pb::FieldCodec<global::SingingTool.Model.Proto.LineParamNode> _repeated_editedPitchLine_codec
        = pb::FieldCodec.ForMessage(66, global::SingingTool.Model.Proto.LineParamNode.Parser);
    private readonly pbc::RepeatedField<global::SingingTool.Model.Proto.LineParamNode> editedPitchLine_ = new pbc::RepeatedField<global::SingingTool.Model.Proto.LineParamNode>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::SingingTool.Model.Proto.LineParamNode> EditedPitchLine {
      get { return editedPitchLine_; }
    }

    /// <summary>Field number for the "edited_volume_line" field.</summary>
    public const int EditedVolumeLineFieldNumber = 9;
    private static readonly pb::FieldCodec<global::SingingTool.Model.Proto.LineParamNode> _repeated_editedVolumeLine_codec
        = pb::FieldCodec.ForMessage(74, global::SingingTool.Model.Proto.LineParamNode.Parser);
    private readonly pbc::RepeatedField<global::SingingTool.Model.Proto.LineParamNode> editedVolumeLine_ = new pbc::RepeatedField<global::SingingTool.Model.Proto.LineParamNode>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::SingingTool.Model.Proto.LineParamNode> EditedVolumeLine {
      get { return editedVolumeLine_; }
    }

    /// <summary>Field number for the "edited_breath_line" field.</summary>
    public const int EditedBreathLineFieldNumber = 10;
    private static readonly pb::FieldCodec<global::SingingTool.Model.Proto.LineParamNode> _repeated_editedBreathLine_codec
        = pb::FieldCodec.ForMessage(82, global::SingingTool.Model.Proto.LineParamNode.Parser);
    private readonly pbc::RepeatedField<global::SingingTool.Model.Proto.LineParamNode> editedBreathLine_ = new pbc::RepeatedField<global::SingingTool.Model.Proto.LineParamNode>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::SingingTool.Model.Proto.LineParamNode> EditedBreathLine {
      get { return editedBreathLine_; }
    }

    /// <summary>Field number for the "edited_gender_line" field.</summary>
    public const int EditedGenderLineFieldNumber = 11;
    private static readonly pb::FieldCodec<global::SingingTool.Model.Proto.LineParamNode> _repeated_editedGenderLine_codec
        = pb::FieldCodec.ForMessage(90, global::SingingTool.Model.Proto.LineParamNode.Parser);
    private readonly pbc::RepeatedField<global::SingingTool.Model.Proto.LineParamNode> editedGenderLine_ = new pbc::RepeatedField<global::SingingTool.Model.Proto.LineParamNode>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::SingingTool.Model.Proto.LineParamNode> EditedGenderLine {
      get { return editedGenderLine_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // A non-SingingTrack argument becomes null through the cast, so the typed overload returns
      // false for it.
      return Equals(other as SingingTrack);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(SingingTrack other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (AiSingerId != other.AiSingerId) return false;
      // RepeatedField equality compares element by element in order, so two tracks with the same
      // notes in a different order are not equal.
      if(!noteList_.Equals(other.noteList_)) return false;
      // Compares the raw bit patterns: two identical NaN values count as equal, while 0.0 and -0.0
      // count as different.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Volume, other.Volume)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(Pan, other.Pan)) return false;
      if (Mute != other.Mute) return false;
      if (Solo != other.Solo) return false;
      if (Name != other.Name) return false;
      if(!editedPitchLine_.Equals(other.editedPitchLine_)) return false;
      if(!editedVolumeLine_.Equals(other.editedVolumeLine_)) return false;
      if(!editedBreathLine_.Equals(other.editedBreathLine_)) return false;
      if(!editedGenderLine_.Equals(other.editedGenderLine_)) return false;
      // Unknown fields take part too, so two tracks parsed from inputs that differ only in
      // unrecognized fields are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Each scalar is XORed in only when it differs from its default. Equal messages therefore
      // produce equal hashes, which keeps hashing consistent with Equals.
      if (AiSingerId.Length != 0) hash ^= AiSingerId.GetHashCode();
      // List hashes are always mixed in; an empty list still adds its own hash value.
      hash ^= noteList_.GetHashCode();
      if (Volume != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Volume);
      if (Pan != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(Pan);
      if (Mute != false) hash ^= Mute.GetHashCode();
      if (Solo != false) hash ^= Solo.GetHashCode();
      if (Name.Length != 0) hash ^= Name.GetHashCode();
      hash ^= editedPitchLine_.GetHashCode();
      hash ^= editedVolumeLine_.GetHashCode();
      hash ^= editedBreathLine_.GetHashCode();
      hash ^= editedGenderLine_.GetHashCode();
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
      // Hands the message to the stream, which calls InternalWriteTo below through IBufferMessage.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Fields are written in field-number order, and each scalar is written only when it is
      // non-default. Tag 10 is (1 << 3) | 2, a length-delimited string.
      if (AiSingerId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(AiSingerId);
      }
      // Writes one tag 18 entry per note; an empty list writes nothing.
      noteList_.WriteTo(ref output, _repeated_noteList_codec);
      if (Volume != 0D) {
        // 25 is (3 << 3) | 1: wire type 1 is a fixed 64-bit value, so a double takes exactly 8
        // bytes after the tag.
        output.WriteRawTag(25);
        output.WriteDouble(Volume);
      }
      if (Pan != 0D) {
        output.WriteRawTag(33);
        output.WriteDouble(Pan);
      }
      if (Mute != false) {
        // 40 is (5 << 3) | 0, a varint. True is written as the single byte 1, and false is never
        // written.
        output.WriteRawTag(40);
        output.WriteBool(Mute);
      }
      if (Solo != false) {
        output.WriteRawTag(48);
        output.WriteBool(Solo);
      }
      if (Name.Length != 0) {
        output.WriteRawTag(58);
        output.WriteString(Name);
      }
      editedPitchLine_.WriteTo(ref output, _repeated_editedPitchLine_codec);
      editedVolumeLine_.WriteTo(ref output, _repeated_editedVolumeLine_codec);
      editedBreathLine_.WriteTo(ref output, _repeated_editedBreathLine_codec);
      editedGenderLine_.WriteTo(ref output, _repeated_editedGenderLine_codec);
      // Unknown fields go last, so data read from an unrecognized tag survives a read-then-write
      // round trip.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must count exactly the bytes InternalWriteTo produces, using the same default checks. A
      // length-prefixing writer relies on this total matching the output.
      int size = 0;
      if (AiSingerId.Length != 0) {
        // One tag byte plus the string's length prefix and UTF-8 bytes; for example, "abc" gives 1
        // + (1 + 3) = 5.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(AiSingerId);
      }
      size += noteList_.CalculateSize(_repeated_noteList_codec);
      if (Volume != 0D) {
        // One tag byte for tag 25 plus eight fixed bytes for the double.
        size += 1 + 8;
      }
      if (Pan != 0D) {
        size += 1 + 8;
      }
      if (Mute != false) {
        // One tag byte plus one varint byte holding the value 1.
        size += 1 + 1;
      }
      if (Solo != false) {
        size += 1 + 1;
      }
      if (Name.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
      }
      // Each list adds, per element, its tag byte, its length prefix and the element's own size;
      // an empty list adds 0.
      size += editedPitchLine_.CalculateSize(_repeated_editedPitchLine_codec);
      size += editedVolumeLine_.CalculateSize(_repeated_editedVolumeLine_codec);
      size += editedBreathLine_.CalculateSize(_repeated_editedBreathLine_codec);
      size += editedGenderLine_.CalculateSize(_repeated_editedGenderLine_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(SingingTrack other) {
      // Merging from null leaves this track unchanged.
      if (other == null) {
        return;
      }
      // Scalars are copied only when non-default in the source. Merging a source with Volume 0
      // into a track with Volume 0.5 keeps 0.5, so merging cannot reset a value to its default.
      if (other.AiSingerId.Length != 0) {
        AiSingerId = other.AiSingerId;
      }
      // Lists are appended, not replaced. Merging a track with 3 notes into one with 2 leaves 5
      // notes, with this track's notes first.
      noteList_.Add(other.noteList_);
      if (other.Volume != 0D) {
        Volume = other.Volume;
      }
      if (other.Pan != 0D) {
        Pan = other.Pan;
      }
      if (other.Mute != false) {
        Mute = other.Mute;
      }
      if (other.Solo != false) {
        Solo = other.Solo;
      }
      if (other.Name.Length != 0) {
        Name = other.Name;
      }
      editedPitchLine_.Add(other.editedPitchLine_);
      editedVolumeLine_.Add(other.editedVolumeLine_);
      editedBreathLine_.Add(other.editedBreathLine_);
      editedGenderLine_.Add(other.editedGenderLine_);
      // Combines both unknown-field sets; it can stay null when neither side has any.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Reads fields from the stream into this instance, which calls InternalMergeFrom below.
      // Fields already set are kept unless the stream overwrites them.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop. A scalar tag that appears
      // twice leaves the last value read.
      while ((tag = input.ReadTag()) != 0) {
      switch (tag) {
          default:
            // Any tag not listed below, including a known field number sent with an unexpected
            // wire type, is stored as an unknown field rather than rejected.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // The setter's null check cannot fire here because ReadString returns a string, empty
            // for a zero-length field.
            AiSingerId = input.ReadString();
            break;
          }
          case 18: {
            // Adds the notes found at this occurrence of tag 18 to the list. Notes spread over
            // several tag 18 entries in the stream are all kept, in the order they were read.
            noteList_.AddEntriesFrom(ref input, _repeated_noteList_codec);
            break;
          }
          case 25: {
            // Reads the 8 bytes that follow tag 25 and overwrites any earlier volume.
            Volume = input.ReadDouble();
            break;
          }
          case 33: {
            Pan = input.ReadDouble();
            break;
          }
          case 40: {
            Mute = input.ReadBool();
            break;
          }
          case 48: {
            Solo = input.ReadBool();
            break;
          }
          case 58: {
            Name = input.ReadString();
            break;
          }
          case 66: {
            // The four line lists are read the same way as notes, each appending LineParamNode
            // entries for its own tag.
            editedPitchLine_.AddEntriesFrom(ref input, _repeated_editedPitchLine_codec);
            break;
          }
          case 74: {
            editedVolumeLine_.AddEntriesFrom(ref input, _repeated_editedVolumeLine_codec);
            break;
          }
          case 82: {
            editedBreathLine_.AddEntriesFrom(ref input, _repeated_editedBreathLine_codec);
            break;
          }
          case 90: {
            editedGenderLine_.AddEntriesFrom(ref input, _repeated_editedGenderLine_codec);
            break;
          }
        }
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<SingingTrack> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Picks the entry at index 5 of the message types declared in SingingModelReflection's file
      // descriptor; that index must stay in step with the message's position in that file.
      get { return global::SingingTool.Model.Proto.SingingModelReflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Lets code that holds only the IMessage interface reach the same static descriptor.
      get { return Descriptor; }
    }
  }

  #endregion

}

#endregion Designer generated code

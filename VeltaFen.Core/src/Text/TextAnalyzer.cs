/*
 * Two Protocol Buffers messages for pronunciation results. PronounceResult pairs the original text
 * with a repeated list of SyllableSpan. Each SyllableSpan marks a StartLoc to EndLoc range and may
 * hold a SyllableGroup submessage. Parsing runs through MergeFrom(CodedInputStream) until the
 * input ends, and output runs through WriteTo, whose bytes CalculateSize must count exactly. Zero,
 * empty and null values are defaults that are neither written nor merged, and unknown tags are
 * kept in _unknownFields.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

namespace VeltaFen.Core.Text {

  #region Messages
  /// <summary>
  ///응답 결과 
  /// </summary>
  public sealed class PronounceResult : pb::IMessage<PronounceResult> {
    /// <summary>
    /// Shared parser, and each parse starts from a new, empty PronounceResult.
    /// </summary>
    private static readonly pb::MessageParser<PronounceResult> _parser = new pb::MessageParser<PronounceResult>(() => new PronounceResult());
    private pb::UnknownFieldSet _unknownFields;
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<PronounceResult> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 among the TextTextAnalyzerReflection message types, between RawText at 0 and
      // SyllableSpan at 2.
      get { return global::VeltaFen.Core.Text.TextTextAnalyzerReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PronounceResult() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PronounceResult(PronounceResult other) : this() {
      originText_ = other.originText_;
      // RepeatedField.Clone also clones each message element, so editing the copy's spans or list
      // leaves the source untouched.
      pronounceItems_ = other.pronounceItems_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PronounceResult Clone() {
      return new PronounceResult(this);
    }
    
    /// <summary>Field number for the "OriginText" field.</summary>
    public const int OriginTextFieldNumber = 1;
    private string originText_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string OriginText {
      get { return originText_; }
      set {
        // Null throws ArgumentNullException, so use the empty string for no text.
        originText_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    
    /// <summary>Field number for the "PronounceItems" field.</summary>
    public const int PronounceItemsFieldNumber = 2;
    /// <summary>
    /// Tag 18 is field 2 with wire type 2, computed as (2 &lt;&lt; 3) | 2, and the codec writes
    /// each SyllableSpan as its own length-delimited record under that tag.
    /// </summary>
    private static readonly pb::FieldCodec<global::VeltaFen.Core.Text.SyllableSpan> _repeated_pronounceItems_codec
        = pb::FieldCodec.ForMessage(18, global::VeltaFen.Core.Text.SyllableSpan.Parser);
    /// <summary>
    /// The field is readonly and exposed only through a getter, so callers change the list in place
    /// and cannot swap in another list.
    /// </summary>
    private readonly pbc::RepeatedField<global::VeltaFen.Core.Text.SyllableSpan> pronounceItems_ = new pbc::RepeatedField<global::VeltaFen.Core.Text.SyllableSpan>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::VeltaFen.Core.Text.SyllableSpan> PronounceItems {
      get { return pronounceItems_; }
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // An argument of another type becomes null through "as", so the typed Equals returns false
      // for it.
      return Equals(other as PronounceResult);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(PronounceResult other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (OriginText != other.OriginText) return false;
      // RepeatedField equality compares the count and then each element in order, so the same
      // spans in a different order are unequal.
      if(!pronounceItems_.Equals(other.pronounceItems_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (OriginText.Length != 0) hash ^= OriginText.GetHashCode();
      // The list is hashed even when empty, whereas OriginText is skipped when empty.
      hash ^= pronounceItems_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (OriginText.Length != 0) {
        // Tag 10 is field 1, length-delimited, computed as (1 << 3) | 2.
        output.WriteRawTag(10);
        output.WriteString(OriginText);
      }
      // An empty list writes nothing, and otherwise each item gets one tagged record.
      pronounceItems_.WriteTo(output, _repeated_pronounceItems_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (OriginText.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(OriginText);
      }
      // Counts each element's tag, length prefix and body, matching what WriteTo emits for the
      // list.
      size += pronounceItems_.CalculateSize(_repeated_pronounceItems_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(PronounceResult other) {
      if (other == null) {
        return;
      }
      if (other.OriginText.Length != 0) {
        OriginText = other.OriginText;
      }
      // Items are appended, not replaced, so merging a result with two spans into one holding
      // three leaves five.
      pronounceItems_.Add(other.pronounceItems_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            OriginText = input.ReadString();
            break;
          }
          case 18: {
            // Each tag-18 record adds one parsed SyllableSpan to the end of the list, keeping
            // input order.
            pronounceItems_.AddEntriesFrom(input, _repeated_pronounceItems_codec);
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Range from StartLoc to EndLoc with an optional SyllableGroup, using field numbers 1, 2 and 3.
  /// </summary>
  public sealed class SyllableSpan : pb::IMessage<SyllableSpan> {
    private static readonly pb::MessageParser<SyllableSpan> _parser = new pb::MessageParser<SyllableSpan>(() => new SyllableSpan());
    private pb::UnknownFieldSet _unknownFields;
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<SyllableSpan> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::VeltaFen.Core.Text.TextTextAnalyzerReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SyllableSpan() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SyllableSpan(SyllableSpan other) : this() {
      startLoc_ = other.startLoc_;
      endLoc_ = other.endLoc_;
      // The submessage is deep-copied, and a null group stays null.
      syllableGroup_ = other.syllableGroup_ != null ? other.syllableGroup_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SyllableSpan Clone() {
      return new SyllableSpan(this);
    }
    
    /// <summary>Field number for the "StartLoc" field.</summary>
    public const int StartLocFieldNumber = 1;
    /// <summary>
    /// Plain int with no range check, and zero is its default, so it is never written.
    /// </summary>
    private int startLoc_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int StartLoc {
      get { return startLoc_; }
      set {
        startLoc_ = value;
      }
    }
    
    /// <summary>Field number for the "EndLoc" field.</summary>
    public const int EndLocFieldNumber = 2;
    private int endLoc_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int EndLoc {
      get { return endLoc_; }
      set {
        endLoc_ = value;
      }
    }
    
    /// <summary>Field number for the "SyllableGroup" field.</summary>
    public const int SyllableGroupFieldNumber = 3;
    private global::VeltaFen.Core.Text.SyllableGroup syllableGroup_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::VeltaFen.Core.Text.SyllableGroup SyllableGroup {
      get { return syllableGroup_; }
      set {
        syllableGroup_ = value;
      }
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as SyllableSpan);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(SyllableSpan other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (StartLoc != other.StartLoc) return false;
      if (EndLoc != other.EndLoc) return false;
      // object.Equals handles one or both groups being null before calling SyllableGroup's own
      // Equals.
      if (!object.Equals(SyllableGroup, other.SyllableGroup)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Zero values are skipped, so a span with zero locations hashes like one never set.
      if (StartLoc != 0) hash ^= StartLoc.GetHashCode();
      if (EndLoc != 0) hash ^= EndLoc.GetHashCode();
      if (syllableGroup_ != null) hash ^= SyllableGroup.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (StartLoc != 0) {
        // Tag 8 is field 1 with wire type 0 (varint), computed as (1 << 3) | 0, and tag 16 below
        // is field 2 in the same way.
        output.WriteRawTag(8);
        output.WriteInt32(StartLoc);
      }
      if (EndLoc != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(EndLoc);
      }
      if (syllableGroup_ != null) {
        // Tag 26 is field 3, length-delimited, computed as (3 << 3) | 2, and WriteMessage puts the
        // group's byte length before its body.
        output.WriteRawTag(26);
        output.WriteMessage(SyllableGroup);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (StartLoc != 0) {
        // ComputeInt32Size gives the varint length, and a negative value is sign-extended to 10
        // bytes, so StartLoc -1 costs 1 + 10 = 11.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(StartLoc);
      }
      if (EndLoc != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(EndLoc);
      }
      if (syllableGroup_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SyllableGroup);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(SyllableSpan other) {
      if (other == null) {
        return;
      }
      // A zero in other never overwrites a non-zero value here, since zero counts as unset.
      if (other.StartLoc != 0) {
        StartLoc = other.StartLoc;
      }
      if (other.EndLoc != 0) {
        EndLoc = other.EndLoc;
      }
      // The incoming group is merged field by field into the existing one, which is created first
      // if absent, rather than replacing it.
      if (other.syllableGroup_ != null) {
        if (syllableGroup_ == null) {
          SyllableGroup = new global::VeltaFen.Core.Text.SyllableGroup();
        }
        SyllableGroup.MergeFrom(other.SyllableGroup);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          // Unrecognized tags, such as a field number this message lacks, go into _unknownFields
          // and are written back by WriteTo.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            StartLoc = input.ReadInt32();
            break;
          }
          case 16: {
            EndLoc = input.ReadInt32();
            break;
          }
          case 26: {
            // A second tag-26 record merges into the group already read instead of replacing it,
            // as protobuf requires for a singular message field seen twice.
            if (syllableGroup_ == null) {
              SyllableGroup = new global::VeltaFen.Core.Text.SyllableGroup();
            }
            input.ReadMessage(SyllableGroup);
            break;
          }
        }
      }
    }

  }

  #endregion

}

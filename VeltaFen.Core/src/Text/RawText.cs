/*
 * Protocol Buffers message holding a plain text string (field 1) and a locale string (field 2).
 * Data arrives through MergeFrom(CodedInputStream) or the setters and leaves through WriteTo.
 * CalculateSize must count exactly the bytes WriteTo emits. Empty strings are the defaults and are
 * never written, hashed or merged. Unrecognized tags are kept in _unknownFields so they survive a
 * read and write round trip.
 */
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace VeltaFen.Core.Text {

  #region Messages
  /// <summary>
  ///Basic plain text package
  /// </summary>
  public sealed class RawText : pb::IMessage<RawText> {
    /// <summary>
    /// Shared parser whose factory gives each parse a fresh, empty RawText for
    /// MergeFrom(CodedInputStream) to fill.
    /// </summary>
    private static readonly pb::MessageParser<RawText> _parser = new pb::MessageParser<RawText>(() => new RawText());
    private pb::UnknownFieldSet _unknownFields;
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<RawText> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 is this message's position among the TextTextAnalyzerReflection message types; the
      // messages in TextAnalyzer use indices 1 and 2.
      get { return global::VeltaFen.Core.Text.TextTextAnalyzerReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public RawText() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public RawText(RawText other) : this() {
      // Strings are immutable, so sharing them is enough, and only the unknown field set gets its
      // own clone.
      plainText_ = other.plainText_;
      localeInfo_ = other.localeInfo_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public RawText Clone() {
      return new RawText(this);
    }
    
    /// <summary>Field number for the "PlainText" field.</summary>
    public const int PlainTextFieldNumber = 1;
    private string plainText_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string PlainText {
      get { return plainText_; }
      set {
        // Null is rejected with ArgumentNullException, so "no text" must be set as the empty
        // string.
        plainText_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    
    /// <summary>Field number for the "LocaleInfo" field.</summary>
    public const int LocaleInfoFieldNumber = 2;
    private string localeInfo_ = "";
    /// <summary>
    ///ex) zh_CN, en, jp 
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string LocaleInfo {
      get { return localeInfo_; }
      set {
        localeInfo_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as RawText);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(RawText other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (PlainText != other.PlainText) return false;
      if (LocaleInfo != other.LocaleInfo) return false;
      // Unknown fields take part in equality, so equal strings with different unknown data still
      // compare unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Empty strings are skipped, in line with empty counting as unset.
      if (PlainText.Length != 0) hash ^= PlainText.GetHashCode();
      if (LocaleInfo.Length != 0) hash ^= LocaleInfo.GetHashCode();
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
      if (PlainText.Length != 0) {
        // Tag 10 is field 1 with wire type 2 (length-delimited), computed as (1 << 3) | 2.
        output.WriteRawTag(10);
        output.WriteString(PlainText);
      }
      if (LocaleInfo.Length != 0) {
        // Tag 18 is field 2, length-delimited, computed as (2 << 3) | 2.
        output.WriteRawTag(18);
        output.WriteString(LocaleInfo);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (PlainText.Length != 0) {
        // The 1 counts the one-byte tag, and ComputeStringSize adds the length prefix and the
        // UTF-8 bytes, so "abc" costs 1 + 1 + 3 = 5.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PlainText);
      }
      if (LocaleInfo.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LocaleInfo);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(RawText other) {
      if (other == null) {
        return;
      }
      // Only non-empty values overwrite, so merging a message whose PlainText is empty keeps the
      // current text.
      if (other.PlainText.Length != 0) {
        PlainText = other.PlainText;
      }
      if (other.LocaleInfo.Length != 0) {
        LocaleInfo = other.LocaleInfo;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any other tag is stored rather than dropped, including field 1 or 2 sent with
            // another wire type.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            PlainText = input.ReadString();
            break;
          }
          case 18: {
            LocaleInfo = input.ReadString();
            break;
          }
        }
      }
    }

  }

  #endregion
}

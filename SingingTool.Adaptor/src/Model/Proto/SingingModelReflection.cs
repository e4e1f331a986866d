/*
 * Builds and exposes the Protocol Buffers file descriptor for the singing model schema, which
 * backs reflection over the message types in SingingTool.Model.Proto. The static constructor joins
 * the Base64 chunks and decodes them into serialized descriptor bytes. It then builds the
 * descriptor with the Any well-known type as its one dependency and binds one enum and eleven
 * message classes, each with its parser and property names. Reading Descriptor runs the static
 * constructor first, so the binding happens before any caller can see the descriptor.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace SingingTool.Model.Proto {

  /// <summary>Holder for reflection information generated from SingingModel.proto</summary>
  public static partial class SingingModelReflection {
    #region Descriptor
    /// <summary>File descriptor for SingingModel.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Any access here runs the static constructor first, per C# rules, so a caller never sees
      // the field before it is assigned. If the constructor threw, every access throws
      // TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// Set by the static constructor below and then handed out through Descriptor; it holds the
    /// descriptor for the whole schema, enum and messages alike.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs this once per application domain, before the first use of any static member,
    /// and blocks other threads until it finishes, so the descriptor is built once even under
    /// concurrent first access.
    /// </summary>
    static SingingModelReflection() {
      // The chunks are concatenated at run time and then Base64-decoded into the serialized
      // descriptor bytes; malformed Base64 would throw FormatException here and surface as
      // TypeInitializationException on Descriptor.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChJTaW5naW5nTW9kZWwucHJvdG8SD3hzdHVkaW8uYWRhcHRvchoZZ29vZ2xl",
            "L3Byb3RvYnVmL2FueS5wcm90byLHAgoMU2luZ0FwcE1vZGVsEhkKEXByb2pl",
            "Y3RfZmlsZV9wYXRoGAEgASgJEhYKDnF1YW50aXplX3ZhbHVlGAIgASgFEhIK",
            "CmlzX3RyaXBsZXQYAyABKAgSHQoVaXNfbnVtZXJpY2FsX2tleV9uYW1lGAQg",
            "ASgIEikKIWZpcnN0X251bWVyaWNhbF9rZXlfbmFtZV9hdF9pbmRleBgFIAEo",
            "BRIeChZxdWFudGl6ZV9sZW5ndGhfaW5fcG9zGAYgASgFEi4KCnRlbXBvX2xp",
            "c3QYByADKAsyGi54c3R1ZGlvLmFkYXB0b3IuU29uZ1RlbXBvEiwKCWJlYXRf",
            "bGlzdBgIIAMoCzIZLnhzdHVkaW8uYWRhcHRvci5Tb25nQmVhdBIoCgp0cmFj",
            "a19saXN0GAkgAygLMhQuZ29vZ2xlLnByb3RvYnVmLkFueSInCglTb25nVGVt",
            "cG8SCwoDcG9zGAEgASgFEg0KBXRlbXBvGAIgASgFIlgKCFNvbmdCZWF0EhEK",
            "CWJhcl9pbmRleBgBIAEoBRIsCgliZWF0X3NpemUYAiABKAsyGS54c3R1ZGlv",
            "LmFkYXB0b3IuQmVhdFNpemUSCwoDcG9zGAMgASgFIjIKCEJlYXRTaXplEhEK",
            "CW51bWVyYXRvchgBIAEoBRITCgtkZW5vbWluYXRvchgCIAEoBSLPAQoPSW5z",
            "dHJ1bWVudFRyYWNrEgwKBG5hbWUYASABKAkSHAoUaW5zdHJ1bWVudF9maWxl",
            "X3BhdGgYAiABKAkSDgoGdm9sdW1lGAMgASgBEgsKA3BhbhgEIAEoARIMCgRt",
            "dXRlGAUgASgIEgwKBHNvbG8YBiABKAgSEwoLc2FtcGxlX3JhdGUYByABKAES",
            "FAoMc2FtcGxlX2NvdW50GAggASgFEhUKDWNoYW5uZWxfY291bnQYCSABKAUS",
            "FQoNb2Zmc2V0X2luX3BvcxgKIAEoBSKEAwoMU2luZ2luZ1RyYWNrEhQKDGFp",
            "X3Npbmdlcl9pZBgBIAEoCRIoCglub3RlX0xpc3QYAiADKAsyFS54c3R1ZGlv",
            "LmFkYXB0b3IuTm90ZRIOCgZ2b2x1bWUYAyABKAESCwoDcGFuGAQgASgBEgwK",
            "BG11dGUYBSABKAgSDAoEc29sbxgGIAEoCBIMCgRuYW1lGAcgASgJEjkKEWVk",
            "aXRlZF9waXRjaF9saW5lGAggAygLMh4ueHN0dWRpby5hZGFwdG9yLkxpbmVQ",
            "YXJhbU5vZGUSOgoSZWRpdGVkX3ZvbHVtZV9saW5lGAkgAygLMh4ueHN0dWRp",
            "by5hZGFwdG9yLkxpbmVQYXJhbU5vZGUSOgoSZWRpdGVkX2JyZWF0aF9saW5l",
            "GAogAygLMh4ueHN0dWRpby5hZGFwdG9yLkxpbmVQYXJhbU5vZGUSOgoSZWRp",
            "dGVkX2dlbmRlcl9saW5lGAsgAygLMh4ueHN0dWRpby5hZGFwdG9yLkxpbmVQ",
            "YXJhbU5vZGUi3wIKBE5vdGUSGAoQYWN0dWFsX3N0YXJ0X3BvcxgBIAEoBRIR",
            "Cgl3aWR0aF9wb3MYAiABKAUSEQoJa2V5X2luZGV4GAMgASgFEg0KBWx5cmlj",
            "GAQgASgJEhMKC3Byb25vdW5jaW5nGAUgASgJEi4KCGhlYWRfdGFnGAYgASgO",
            "MhwueHN0dWRpby5hZGFwdG9yLk5vdGVIZWFkVGFnEjcKD25vdGVfcGhvbmVf",
            "aW5mbxgHIAEoCzIeLnhzdHVkaW8uYWRhcHRvci5Ob3RlUGhvbmVJbmZvEhcK",
            "D3ZpYnJhdG9fcGVyY2VudBgIIAEoBRIuCgdWaWJyYXRvGAkgASgLMh0ueHN0",
            "dWRpby5hZGFwdG9yLlZpYnJhdG9TdHlsZRJBChR2aWJyYXRvX3BlcmNlbnRf",
            "aW5mbxgKIAEoCzIjLnhzdHVkaW8uYWRhcHRvci5WaWJyYXRvUGVyY2VudElu",
            "Zm8iVgoNTm90ZVBob25lSW5mbxIeChZoZWFkX3Bob25lX3RpbWVfaW5fc2Vj",
            "GAEgASgCEiUKHW1pZF9wYXJ0X292ZXJfdGFpbF9wYXJ0X3JhdGlvGAIgASgC",
            "IooBCgxWaWJyYXRvU3R5bGUSFQoNaXNfYW50aV9waGFzZRgBIAEoCBIwCghh",
            "bXBfbGluZRgCIAMoCzIeLnhzdHVkaW8uYWRhcHRvci5MaW5lUGFyYW1Ob2Rl",
            "EjEKCWZyZXFfbGluZRgDIAMoCzIeLnhzdHVkaW8uYWRhcHRvci5MaW5lUGFy",
            "YW1Ob2RlIkAKElZpYnJhdG9QZXJjZW50SW5mbxIVCg1zdGFydF9wZXJjZW50",
            "GAEgASgCEhMKC2VuZF9wZXJjZW50GAIgASgCIisKDUxpbmVQYXJhbU5vZGUS",
            "CwoDcG9zGAEgASgREg0KBXZhbHVlGAIgASgCKjIKC05vdGVIZWFkVGFnEgoK",
            "Bk5PX1RBRxAAEgsKB1NJTF9UQUcQARIKCgZTUF9UYWcQAkIaqgIXU2luZ2lu",
            "Z1Rvb2wuTW9kZWwuUHJvdG9iBnByb3RvMw=="));
      // The dependency array supplies the Any descriptor so references to that type resolve; the
      // first GeneratedClrTypeInfo lists NoteHeadTag as the file-level enum and passes null for
      // extensions. The nested infos are matched by position to the message types in the
      // serialized descriptor, and each property-name array is matched by position to that
      // message's fields. For example, SongTempo maps "Pos" to its first field and "Tempo" to its
      // second. Reordering entries here without reordering the descriptor would bind properties to
      // the wrong fields. The four trailing nulls on each message mean it declares no oneofs,
      // nested enums, extensions or nested messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.AnyReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::SingingTool.Model.Proto.NoteHeadTag), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::SingingTool.Model.Proto.SingAppModel), global::SingingTool.Model.Proto.SingAppModel.Parser, new[]{ "ProjectFilePath", "QuantizeValue", "IsTriplet", "IsNumericalKeyName", "FirstNumericalKeyNameAtIndex", "QuantizeLengthInPos", "TempoList", "BeatList", "TrackList" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SingingTool.Model.Proto.SongTempo), global::SingingTool.Model.Proto.SongTempo.Parser, new[]{ "Pos", "Tempo" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SingingTool.Model.Proto.SongBeat), global::SingingTool.Model.Proto.SongBeat.Parser, new[]{ "BarIndex", "BeatSize", "Pos" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SingingTool.Model.Proto.BeatSize), global::SingingTool.Model.Proto.BeatSize.Parser, new[]{ "Numerator", "Denominator" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SingingTool.Model.Proto.InstrumentTrack), global::SingingTool.Model.Proto.InstrumentTrack.Parser, new[]{ "Name", "InstrumentFilePath", "Volume", "Pan", "Mute", "Solo", "SampleRate", "SampleCount", "ChannelCount", "OffsetInPos" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SingingTool.Model.Proto.SingingTrack), global::SingingTool.Model.Proto.SingingTrack.Parser, new[]{ "AiSingerId", "NoteList", "Volume", "Pan", "Mute", "Solo", "Name", "EditedPitchLine", "EditedVolumeLine", "EditedBreathLine", "EditedGenderLine" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SingingTool.Model.Proto.Note), global::SingingTool.Model.Proto.Note.Parser, new[]{ "ActualStartPos", "WidthPos", "KeyIndex", "Lyric", "Pronouncing", "HeadTag", "NotePhoneInfo", "VibratoPercent", "Vibrato", "VibratoPercentInfo" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SingingTool.Model.Proto.NotePhoneInfo), global::SingingTool.Model.Proto.NotePhoneInfo.Parser, new[]{ "HeadPhoneTimeInSec", "MidPartOverTailPartRatio" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SingingTool.Model.Proto.VibratoStyle), global::SingingTool.Model.Proto.VibratoStyle.Parser, new[]{ "IsAntiPhase", "AmpLine", "FreqLine" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SingingTool.Model.Proto.VibratoPercentInfo), global::SingingTool.Model.Proto.VibratoPercentInfo.Parser, new[]{ "StartPercent", "EndPercent" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SingingTool.Model.Proto.LineParamNode), global::SingingTool.Model.Proto.LineParamNode.Parser, new[]{ "Pos", "Value" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code

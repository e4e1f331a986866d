/*
 * Converts a project file loaded through ProjectModelFileMgr into a protobuf SingAppModel and
 * serializes it to bytes. It also has helpers that read and write such serialized models as files.
 * ProtoModelFromAppModel copies project settings, tempos and beats, then sends each track by
 * runtime type to BuildInstrumentTrack or BuildSingingTrack and packs the result as an Any
 * message. Curve lines are copied by the node-list walkers, and pitch lines also pass through
 * GetF0 to become frequencies. Load failures reach the caller through the two ref flags.
 */
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SingingTool.Const;
using SingingTool.Model;
using AppModel = SingingTool.Model.AppModel;
using Proto = SingingTool.Model.Proto;
using TrackBase = SingingTool.Model.ITrack;
using InstrumentTrack = SingingTool.Model.InstrumentTrack;
using SingingTrack = SingingTool.Model.SingingTrack;
using Note = SingingTool.Model.Note;
using Line = SingingTool.Model.Line;
using LineParamNodeList = System.Collections.Generic.IEnumerable<SingingTool.Model.Proto.LineParamNode>;
using NoteList = System.Collections.ObjectModel.Collection<SingingTool.Model.Proto.Note>;
using LineParamList = Google.Protobuf.Collections.RepeatedField<SingingTool.Model.Proto.LineParamNode>;

namespace SingingTool.Adaptor
{
  public class ProjectAdaptor
  {
    /// <summary>
    /// Returns the serialized model, or null when an exception is caught. The ref flags are only
    /// ever set to true here, so callers should pass them in as false. When loading fails, occupied
    /// wins over higherVersion and at most one of them is set.
    /// </summary>
    public static byte[] ProtoModelFromAppModel(string svipFilePath, ref bool higherVersion, ref bool occupied)
    {
      try
      {
        Console.WriteLine(string.Format("In c#, input file exists = {0}", File.Exists(svipFilePath)));

        Proto::SingAppModel singAppModel = null;
        bool bHigherVersion;
        bool bOccupied;
        AppModel appModel = ProjectModelFileMgr.ReadModelFile(svipFilePath, out bHigherVersion, out bOccupied) as AppModel;

        Console.WriteLine(string.Format("In c#, after read model file, model is null = {0}", appModel == null));

        // BuildInstrumentTrack searches this folder when a track's stored audio path no longer
        // exists.
        string directoryPath = Path.GetDirectoryName(svipFilePath);
        if (appModel != null)
        {
          Console.WriteLine("step 1");
          singAppModel = new Proto.SingAppModel
          {
            ProjectFilePath = svipFilePath,
            QuantizeValue = appModel.QuantizeValue,
            IsTriplet = appModel.IsTriplet,
            IsNumericalKeyName = appModel.IsNumerialKeyName,
            FirstNumericalKeyNameAtIndex = appModel.FirstNumerialKeyNameAtIndex,
            QuantizeLengthInPos = appModel.QuantizeLengthInPos
          };
          Console.WriteLine("step 2");
          singAppModel.TempoList.Add(appModel.TempoList.Select(x => new Proto.SongTempo
          {
            Pos = x.Pos,
            Tempo = x.Tempo
          }));
          Console.WriteLine("Tempo traversed.");

          // Each beat record's Pos is the start tick of its bar, computed from the whole beat list
          // with beat index 0.
          singAppModel.BeatList.Add(appModel.BeatList.Select(x => new Proto.SongBeat
          {
            BarIndex = x.BarIndex,
            BeatSize = new Proto.BeatSize { Numerator = x.BeatSize.X, Denominator = x.BeatSize.Y },
            Pos = GetPosWithBarBeat(appModel, x.BarIndex, 0),
          }));
          Console.WriteLine("Beat traversed.");


          // Tracks of any other runtime type are skipped. Any.Pack records each message's type
          // URL, so a reader tells instrument and singing tracks apart by unpacking by type.
          foreach (var t in appModel.TrackList)
          {
            if (t is InstrumentTrack instrumentTrack)
            {
              var trk = BuildInstrumentTrack(instrumentTrack, directoryPath);
              Console.WriteLine("BuildInstrumentTrack traversed.");
              singAppModel.TrackList.Add(Any.Pack(trk));
            }
            else if (t is SingingTrack singingTrack)
            {
              var trk = BuildSingingTrack(singingTrack);
              Console.WriteLine("BuildSingingTrack traversed.");
              singAppModel.TrackList.Add(Any.Pack(trk));
            }

          }
          // The loaded model keeps the project file stream open, and it is closed here once
          // conversion is done.
          appModel.ProjectFileStream.Close();
        }

        else if (appModel == null)
        {
          if (bOccupied)
          {
            occupied = true;
            Console.WriteLine("project is occupied: " + svipFilePath);
          }
          else if (bHigherVersion)
          {
            higherVersion = true;
            Console.WriteLine("can't open higher version: " + svipFilePath);
          }
        }

        Console.WriteLine(string.Format("singAppModel == null is {0}", singAppModel == null));

        // When loading failed, singAppModel is still null, so this call throws and the catch below
        // returns null.
        return singAppModel.ToByteArray();
      }
      catch (Exception e)
      {
        Console.WriteLine(e.Message);
        return null;
      }

    }

    /// <summary>
    /// Uses the stored audio path if that file exists. Otherwise it looks for the same file name,
    /// matched case-sensitively, first in the project folder and then in the first subfolder whose
    /// name ends with Data, ignoring case. If nothing matches, or a directory lookup throws, the
    /// path is left empty.
    /// </summary>
    private static Proto::InstrumentTrack BuildInstrumentTrack(InstrumentTrack trk, string directoryPath)
    {
      Console.WriteLine("read project in directory:" + directoryPath);
      string audioPath = string.Empty;
      if (File.Exists(trk.InstrumentFilePath))
      {
        audioPath = trk.InstrumentFilePath;
      }
      else
      {
        try
        {
          var initAudioName = Path.GetFileName(trk.InstrumentFilePath);

          foreach (var audioName in Directory.GetFiles(directoryPath))
          {
            if (Path.GetFileName(audioName).Equals(initAudioName))
            {
              audioPath = audioName;
              break;
            }
          }
          if (audioPath.Equals(string.Empty))
          {
            foreach (var subdir in Directory.GetDirectories(directoryPath))
            {
              if (Path.GetFileName(subdir).EndsWith("Data", StringComparison.OrdinalIgnoreCase))
              {
                foreach (var audioName in Directory.GetFiles(subdir))
                {
                  if (Path.GetFileName(audioName).Equals(initAudioName))
                  {
                    audioPath = audioName;
                    break;
                  }
                }
                // Only the first matching Data subfolder is searched, even when the file is not in
                // it.
                break;
              }
            }
          }

        }
        catch (Exception)
        {

        }
      }

      Console.WriteLine("read audio path:" + audioPath);

      return new Proto::InstrumentTrack
      {
        Name = trk.Name,
        InstrumentFilePath = audioPath,
        Volume = trk.Volume,
        Pan = trk.Pan,
        Mute = trk.Mute,
        Solo = trk.Solo,
        SampleRate = trk.SampleRate,
        SampleCount = trk.SampleCount,
        ChannelCount = trk.ChannelCount,
        OffsetInPos = trk.OffsetInPos
      };
    }

    /// <summary>
    /// Only the pitch curve is converted to hertz; the volume, breath and gender curves keep their
    /// raw values.
    /// </summary>
    private static Proto::SingingTrack BuildSingingTrack(SingingTrack trk)
    {
      var trkm = new Proto::SingingTrack
      {
        AiSingerId = trk.AISingerId,
        Volume = trk.Volume,
        Pan = trk.Pan,
        Mute = trk.Mute,
        Solo = trk.Solo,
        Name = trk.Name,


      };
      trkm.EditedPitchLine.Add(BuildPitchLineParamNodeList(trk.EditedPitchLine));
      trkm.EditedVolumeLine.Add(BuildLineParamNodeList(trk.EditedVolumeLine));
      trkm.EditedBreathLine.Add(BuildLineParamNodeList(trk.EditedBreathLine));
      trkm.EditedGenderLine.Add(BuildLineParamNodeList(trk.EditedGenderLine));
      foreach (var note in trk.NoteList)
      {
        // Null strings become empty because protobuf string setters reject null. HeadTag is cast
        // by number, so the app enum and NoteHeadTag must keep matching values. Optional
        // sub-messages below are set only when present.
        var protoNote = new Proto::Note
        {
          ActualStartPos = note.ActualStartPos,
          WidthPos = note.WidthPos,
          KeyIndex = note.KeyIndex,
          Lyric = note.Lyric ?? "",
          Pronouncing = note.Pronouncing ?? "",
          HeadTag = (Proto::NoteHeadTag)note.HeadTag,
          VibratoPercent = note.VibratoPercent,
        };

        if (note.NotePhoneInfo != null)
        {
          protoNote.NotePhoneInfo = new Proto.NotePhoneInfo
          {
            HeadPhoneTimeInSec = note.NotePhoneInfo.HeadPhoneTimeInSec,
            MidPartOverTailPartRatio = note.NotePhoneInfo.MidPartOverTailPartRatio
          };
        }
        if (note.VibratoPercentInfo != null)
        {
          protoNote.VibratoPercentInfo = new Proto.VibratoPercentInfo
          {
            StartPercent = note.VibratoPercentInfo.StartPercent,
            EndPercent = note.VibratoPercentInfo.EndPercent
          };
        }
        if (note.Vibrato != null)
        {
          protoNote.Vibrato = new Proto.VibratoStyle { IsAntiPhase = note.Vibrato.IsAntiPhase };

          if (note.Vibrato.AmpLine != null)
          {
            protoNote.Vibrato.AmpLine.Add(BuildLineParamNodeList(note.Vibrato.AmpLine));
          }
          if (note.Vibrato.FreqLine != null)
          {
            protoNote.Vibrato.FreqLine.Add(BuildLineParamNodeList(note.Vibrato.FreqLine));
          }
        }


        trkm.NoteList.Add(protoNote);
      }
      return trkm;
    }

    private static LineParamList BuildLineParam(Line.LineParam lineParam)
    {
      return new LineParamList { BuildLineParamNodeList(lineParam) };
    }

    /// <summary>
    /// Walks the linked list from the node after Begin and stops on reaching End.Previous, which is
    /// not copied. A null Next also ends the walk. Each value is mapped through GetF0.
    /// </summary>
    private static LineParamNodeList BuildPitchLineParamNodeList(Line.LineParam lineParam)
    {
      IList<Proto::LineParamNode> lineParamList = new List<Proto::LineParamNode>();
      var lineParamNode = lineParam.Begin.Next;
      for (; lineParamNode != lineParam.End.Previous; lineParamNode = lineParamNode.Next)
      {
        if (lineParamNode == null) break;
        lineParamList.Add(new Proto::LineParamNode
        {
          Pos = lineParamNode.Value.Pos,
          Value = GetF0(lineParamNode.Value.Value)
        });
      }
      return lineParamList;

    }

    /// <summary>
    /// Same walk as the pitch version, but positions and values are copied unchanged.
    /// </summary>
    private static LineParamNodeList BuildLineParamNodeList(Line.LineParam lineParam)
    {
      IList<Proto::LineParamNode> lineParamList = new List<Proto::LineParamNode>();
      var lineParamNode = lineParam.Begin.Next;
      for (; lineParamNode != lineParam.End.Previous; lineParamNode = lineParamNode.Next)
      {
        if (lineParamNode == null) break;
        lineParamList.Add(new Proto::LineParamNode
        {
          Pos = lineParamNode.Value.Pos,
          Value = lineParamNode.Value.Value
        });
      }

      return lineParamList;

    }

    /// <summary>
    /// Adds up bar lengths in ticks over the beat records up to barIndex, then adds beatIndex
    /// beats. A bar in signature X/Y lasts 1920 * X / Y ticks. Example: with records at bar 0 (4/4)
    /// and bar 2 (3/4), barIndex 3 gives 2 * 1920 = 3840 plus 1920 * 3 / 4 = 1440, so 5280. A
    /// barIndex below the first record matches no record and yields 0.
    /// </summary>
    private static int GetPosWithBarBeat(AppModel appModel, int barIndex, int beatIndex)
    {
      const int posPerBeatAtSizeBase = 1920;

      int pos = 0;

      var beatList = appModel.ReadOnlyBeatList;
      int beatCount = beatList.Count;
      if (beatCount == 0) return pos;
      int i = 0;
      for (; i < beatCount; i++)
      {
        var beat = beatList[i];
        int barIdxOfThisRecord = beat.BarIndex;
        // The last record has no successor, so it covers every later bar.
        int barIdxOfNextRecord = int.MaxValue;
        if (i + 1 < beatCount)
        {
          barIdxOfNextRecord = beatList[i + 1].BarIndex;
        }

        var beatSize = beat.BeatSize;

        if (barIndex > barIdxOfNextRecord)
        {
          pos += ((barIdxOfNextRecord - barIdxOfThisRecord) * posPerBeatAtSizeBase * beatSize.X / beatSize.Y);
        }
        else if (barIndex >= barIdxOfThisRecord && barIndex <= barIdxOfNextRecord)
        {
          pos += ((barIndex - barIdxOfThisRecord) * posPerBeatAtSizeBase * beatSize.X / beatSize.Y);
          pos += beatIndex * posPerBeatAtSizeBase / beatSize.Y;
          break;
        }

      }

      return pos;
    }


    /// <summary>
    /// Converts a pitch in PitchSizePerKey units per semitone to hertz on an equal-tempered scale,
    /// where 68.5 keys is 220 Hz. Example: 80.5 keys is 12 semitones above that, so 220 * 2 = 440
    /// Hz.
    /// </summary>
    public static float GetF0(int pitch)
    {
      // The DirectCurrentPitchValue sentinel maps to 0 Hz.
      if (pitch == ToolConstValues.DirectCurrentPitchValue) return 0.0f;
      float baseL = ToolConstValues.PitchSizePerKey;
      float pitchAt220Hz = 68.5F * baseL;
      float semitone = (pitch - pitchAt220Hz) / baseL;
      return 220 * (float)Math.Exp(Math.Log(2) * semitone / 12.0);
    }


    /// <summary>
    /// Reads the file into memory and parses it as a SingAppModel. A missing file or bad data
    /// throws, and the exception is logged and rethrown.
    /// </summary>
    public async static Task<Proto::SingAppModel> ParsePbModelFrom(string fileName)
    {
      try
      {
        byte[] byteArray;
        using (var fs = new FileStream(fileName, FileMode.Open))
        {
          byteArray = new byte[fs.Length];
          await fs.ReadAsync(byteArray, 0, byteArray.Length);
        }

        return Proto.SingAppModel.Parser.ParseFrom(byteArray);
      }
      catch (Exception e)
      {
        Console.WriteLine(e);
        throw;
      }
    }

    /// <summary>
    /// Creates the file, or truncates an existing one, before writing the bytes.
    /// </summary>
    public async static Task GeneratePbModelFile(byte[] byteArray, string outputFileName)
    {
      using (var fs = new FileStream(outputFileName, FileMode.Create, FileAccess.Write))
      {
        await fs.WriteAsync(byteArray, 0, byteArray.Length);
      }
    }
  }
}

/*
 * Test fixture with two roles. An instance creates its own temporary folder, gives paths inside
 * it, and deletes it with all its files on Dispose, so tests hold it in a using. The static
 * members build a full AppModel and draw pen strokes onto lines the way the editor does. They also
 * flatten a model to text, so a saved project and its reopened copy can be compared with one
 * string equality.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SingingTool.Library.Audio;
using SingingTool.Model;
using SingingTool.Model.Line;
using SingingTool.Model.SingingGeneralConcept;

namespace SingingTool.Tests
{
    /// <summary>
    /// A project as a user would make it, and a temporary folder to save it in.
    /// </summary>
    public sealed class SampleProject : IDisposable
    {
        /// <summary>
        /// Each instance gets a new folder under the system temp directory, named with the singing-
        /// prefix.
        /// </summary>
        public string Folder { get; } = Directory.CreateTempSubdirectory("singing-").FullName;

        public string PathOf(string name) => Path.Combine(Folder, name);

        public void Dispose()
        {
            // The delete is recursive, so any files the test wrote are removed too.
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// 120 then 60 BPM, 4/4 then 3/4, a singing track with three notes and edited lines, and an
        /// instrument track.
        /// </summary>
        public static AppModel Build(string instrumentFilePath = "song.wav")
        {
            var model = new AppModel { QuantizeValue = 16, IsTriplet = true };
            // The tempo change at 3840 falls at the start of bar 2, after two 4/4 bars of 1920 pos
            // each.
            model.TempoList.Add(new SongTempo(0, 12000));
            model.TempoList.Add(new SongTempo(3840, 6000));
            model.BeatList.Add(new SongBeat(4, 4, 0));
            // Bar index 2 starts at pos 3840, so the meter and the tempo change together.
            model.BeatList.Add(new SongBeat(3, 4, 2));

            var track = new SingingTrack { AISingerId = "singer-1", Name = "vocal", Volume = 0.5, Pan = -0.25, Solo = true, ReverbPreset = ReverbPreset.PLATECLEAR, ReverbDecibel = -17 };
            var vibrato = new VibratoStyle { IsAntiPhase = true };
            vibrato.AmpLine.InsertNodeInOrder(new LinkedListNode<LineParamNode>(new LineParamNode(1000, 600)));
            // InsertNodeInOrder puts (0, 300) before (1000, 600) even though it is inserted
            // second.
            vibrato.AmpLine.InsertNodeInOrder(new LinkedListNode<LineParamNode>(new LineParamNode(0, 300)));
            // The notes run 1920 to 2400, 2400 to 2880 and 2880 to 3840. They touch end to start,
            // so none overlaps.
            track.NoteList.InsertListItemsInOrder(new List<Note>
            {
                new Note(1920, 480, 60, "啊") { Pronouncing = "a", HeadTag = NoteHeadTag.SilTag },
                new Note(2400, 480, 62, "你") { Pronouncing = "ni", HeadTag = NoteHeadTag.SpTag,
                    NotePhoneInfo = new NotePhoneInfo { HeadPhoneTimeInSec = 0.05f, MidPartOverTailPartRatio = 2f } },
                new Note(2880, 960, 64, "好") { Pronouncing = "hao", VibratoPercent = 50, Vibrato = vibrato,
                    VibratoPercentInfo = new VibratoPercentInfo { StartPercent = 0.5f, EndPercent = 1f } },
            });
            // Each stroke begins inside one note's range, for example pitch 2000 to 2200 within
            // the first note.
            Stroke(track.EditedPitchLine, (2000, 6000), (2100, 6100), (2200, 6200));
            Stroke(track.EditedVolumeLine, (2400, 300), (2600, 500));
            Stroke(track.EditedBreathLine, (2880, 200), (3000, 100));
            Stroke(track.EditedGenderLine, (1920, -400), (2000, -200));
            model.TrackList.Add(track);
            // The instrument path is only stored, so no such file has to exist.
            model.TrackList.Add(new InstrumentTrack { Name = "backing", InstrumentFilePath = instrumentFilePath, SampleRate = 44100, SampleCount = 10, ChannelCount = 2, OffsetInPos = 960 });
            return model;
        }

        /// <summary>
        /// Draws the points over the line as one pen stroke.
        /// </summary>
        public static void Stroke(LineParam line, params (int Pos, int Value)[] points)
        {
            // The points go into a separate line in the order given. A right-to-left stroke is
            // accepted too, as LineParamTests shows.
            var stroke = new LineParam();
            foreach (var p in points)
            {
                stroke.PushBack(new LineParamNode(p.Pos, p.Value));
            }
            // The edit manager merges the stroke with the old line and adds join nodes at its
            // ends.
            var newLine = new LineParamEditMgr().BuildNewLineParamWithNewLinePoints(line, stroke);
            // The merged line replaces the old nodes from its first pos, which is excluded, to its
            // last pos, which is included. The nodes that were removed are discarded.
            line.ReplaceParamNodesInPosRange(newLine.Begin.Value.Pos, newLine.Back.Pos, newLine);
        }

        /// <summary>
        /// Everything a project file keeps, as text, so that two models can be compared.
        /// </summary>
        public static string Describe(AppModel model)
        {
            var text = new System.Text.StringBuilder();
            // Project-wide settings come first, then tempos, beats and each track.
            text.AppendLine($"{model.QuantizeValue} {model.IsTriplet} {model.IsNumerialKeyName} {model.FirstNumerialKeyNameAtIndex}");
            foreach (var t in model.TempoList) text.AppendLine($"tempo {t.Pos} {t.Tempo}");
            foreach (var b in model.BeatList) text.AppendLine($"beat {b.BarIndex} {b.BeatSize}");
            foreach (var track in model.TrackList)
            {
                // The type name keeps a singing track and an instrument track with the same shared
                // fields apart.
                text.AppendLine($"{track.GetType().Name} {track.Name} {track.Volume} {track.Pan} {track.Mute} {track.Solo}");
                if (track is InstrumentTrack it)
                {
                    text.AppendLine($"{it.InstrumentFilePath} {it.SampleRate} {it.SampleCount} {it.ChannelCount} {it.OffsetInPos}");
                }
                if (track is SingingTrack st)
                {
                    text.AppendLine($"{st.AISingerId} {st.ReverbPreset} {st.ReverbDecibel}");
                    foreach (var line in new[] { st.EditedPitchLine, st.EditedVolumeLine, st.EditedBreathLine, st.EditedGenderLine })
                    {
                        // Each edited line becomes one base64 string that covers all its nodes.
                        text.AppendLine(LineParamBase64Converter.ToBase64(line));
                    }
                    foreach (var n in st.NoteList)
                    {
                        // Optional note parts print as empty when null, so losing a part on save
                        // changes the text.
                        text.AppendLine($"note {n.ActualStartPos} {n.WidthPos} {n.KeyIndex} {n.Lyric} {n.Pronouncing} {n.HeadTag} {n.Overlaped} {n.VibratoPercent}"
                            + $" {n.NotePhoneInfo?.HeadPhoneTimeInSec} {n.NotePhoneInfo?.MidPartOverTailPartRatio} {n.VibratoPercentInfo?.StartPercent} {n.VibratoPercentInfo?.EndPercent}"
                            + $" {n.Vibrato?.IsAntiPhase} {(n.Vibrato == null ? "" : LineParamBase64Converter.ToBase64(n.Vibrato.AmpLine) + LineParamBase64Converter.ToBase64(n.Vibrato.FreqLine))}");
                    }
                }
            }
            return text.ToString();
        }
    }
}

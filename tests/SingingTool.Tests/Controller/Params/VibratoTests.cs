/*
 * Exercises the vibrato editing controller and the vibrato preset controller through their shared
 * singletons. Each note test opens a 1000-pos note at key 60 for editing, changes the editing
 * vibrato by range drags, amplitude and frequency steps or a dialog-style working copy, and then
 * commits with UpdateEditingNotesVibrato. The committed vibrato is checked against the default
 * preset's style. The preset test first removes every user preset, so counts and indices start
 * from the default presets only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Model;
using SingingTool.Model.Line;
using SingingTool.Model.Preset;
using Xunit;

namespace SingingTool.Tests.Controller.Params
{
    public class VibratoTests
    {
        /// <summary>
        /// Both fields hold process-wide instances, so editing state, event subscriptions and the
        /// preset list carry over from one test to the next.
        /// </summary>
        private static readonly VibratoParamController Vibrato = VibratoParamController.Instance;
        private static readonly VibratoPresetController Presets = VibratoPresetController.Instance;

        /// <summary>
        /// Places a note spanning pos 0..1000 on a fresh track and makes it both the only editing
        /// note and the focused note; the first test expects the editing vibrato to start as the
        /// default preset.
        /// </summary>
        private static Note OpenNoteVibrato()
        {
            var note = new Note(0, 1000, 60);
            ParamKit.NewTrack(note);
            Vibrato.InitForEditingVibrato(new List<INote> { note }, note);
            return note;
        }

        [Fact]
        public void NoteVibratoIsOpenedMovedTrimmedSteppedAndCommitted()
        {
            var note = OpenNoteVibrato();
            // The default preset's style is the baseline against which the committed amplitude and
            // frequency are compared.
            var def = Presets.VibratoPresetList[Presets.GetIndexOfDefaultPreset()].VibratoStyle;
            Assert.Equal(ParamKit.Nodes(def.AmpLine), ParamKit.Nodes(Vibrato.EditingVibrato.AmpLine));
            Assert.Same(note, Vibrato.GetEditingVibratoNoteList().Single());

            // From 30%..100%: the body dragged 100 pos left, the head past the tail (it stops 5%
            // before it), the tail past the note's end.
            Vibrato.RecordStartVibratoRangeInfo();
            Vibrato.OffsetVibratoRange(-100, true, true);
            // Recording again before each offset makes the next drag start from the range the
            // previous drag left.
            Vibrato.RecordStartVibratoRangeInfo();
            Vibrato.OffsetVibratoRange(800, true, false);
            Vibrato.RecordStartVibratoRangeInfo();
            Vibrato.OffsetVibratoRange(500, false, true);
            int styleEvents = 0;
            // Subscribed only after the drags, so the count covers just the three step calls and
            // expects one style event for each.
            VibratoParamController.ChangeEditingVibratoStyleEvent += (s, e) => styleEvents++;
            Vibrato.IncreaseAmplitude();
            Vibrato.IncreaseAmplitude();
            Vibrato.DecreaseFrequency();
            Assert.Equal(3, styleEvents);
            Vibrato.UpdateEditingNotesVibrato(Vibrato.EditingVibrato);

            // Traced on the 1000-pos note: the body drag of -100 turns 30%..100% into 20%..90%,
            // the head stops 5% short of the 90% tail at 85%, and the tail pushed 500 past the end
            // is held at 100%, giving (0.85, 1).
            Assert.Equal((0.85f, 1f), (note.VibratoPercentInfo.StartPercent, note.VibratoPercentInfo.EndPercent), new ToleranceComparer());
            // Two amplitude steps add 40 and one frequency step subtracts 20 at pos 500, so each
            // step here moves its line by 20.
            Assert.Equal(ParamKit.ValueAt(def.AmpLine, 500) + 40, ParamKit.ValueAt(note.Vibrato.AmpLine, 500));
            Assert.Equal(ParamKit.ValueAt(def.FreqLine, 500) - 20, ParamKit.ValueAt(note.Vibrato.FreqLine, 500));
            // The note receives its own style object, so later edits to the editing style do not
            // reach it.
            Assert.NotSame(Vibrato.EditingVibrato, note.Vibrato);

            // A single undo reverts the whole commit, leaving the note with neither a vibrato nor
            // a range; redo restores both.
            AppController.Instance.Undo();
            Assert.Null(note.Vibrato);
            Assert.Null(note.VibratoPercentInfo);
            AppController.Instance.Redo();
            Assert.Equal(1f, note.VibratoPercentInfo.EndPercent);
        }

        [Fact]
        public void DialogCurvesAndAntiPhaseShowOnTheCanvasAndOkCommitsThem()
        {
            var note = OpenNoteVibrato();
            // A separate copy, as a dialog would hold, so the editing vibrato changes only when
            // RefreshEditingVibrato is called.
            var working = new VibratoStyle();
            working.Clone(Vibrato.EditingVibrato);
            int canvas = 0, style = 0;
            VibratoParamController.ChangeEditingVibratoEvent += (s, e) => canvas++;
            VibratoParamController.ChangeEditingVibratoStyleEvent += (s, e) => style++;
            // Pitch nodes for the note before the change; they are paired one to one with the
            // nodes taken after it.
            var before = Vibrato.GetEditingVibratoNodeListForNote(note);

            // A click on the amplitude board adds a point; the anti-phase box is ticked.
            working.AmpLine.InsertNodeInOrder(new LinkedListNode<LineParamNode>(new LineParamNode(600, 900)));
            working.IsAntiPhase = true;
            Vibrato.RefreshEditingVibrato(working);
            var after = Vibrato.GetEditingVibratoNodeListForNote(note);
            // A refresh redraws the canvas once and raises no style event.
            Assert.Equal((1, 0), (canvas, style));

            // Over the range the pitch swings the other way around the key.
            int key = 60 * ToolConstValues.PitchSizePerKey;
            // Nodes lying exactly on the key have no sign and are dropped; every other pair must
            // change side, e.g. a node above the key before must be below it after.
            var swing = before.Zip(after).Where(p => p.First.Value != key && p.Second.Value != key).ToList();
            Assert.NotEmpty(swing);
            Assert.All(swing, p => Assert.True(Math.Sign(p.First.Value - key) == -Math.Sign(p.Second.Value - key)));

            // Only this commit writes the dialog's added point and anti-phase flag to the note.
            Vibrato.UpdateEditingNotesVibrato(working);
            Assert.True(note.Vibrato.IsAntiPhase);
            Assert.Contains((600, 900), ParamKit.Nodes(note.Vibrato.AmpLine));
        }

        [Fact]
        public void PresetIsSavedPickedAndDeletedButNotADefault()
        {
            // ToList takes the names before any removal changes the list; this clears user presets
            // left from earlier runs.
            foreach (var name in Presets.VibratoPresetList.Select(p => p.Name).Where(n => !Presets.IsDefaultPresetName(n)).ToList())
            {
                Presets.RemovePresetInfo(name);
            }
            int defaults = Presets.VibratoPresetList.Count;
            var style = new VibratoStyle { IsAntiPhase = true };
            style.FreqLine.InsertNodeInOrder(new LinkedListNode<LineParamNode>(new LineParamNode(500, 700)));

            Presets.AddPresetInfo(new VibratoPresetInfo { Name = "mine", VibratoStyle = style });
            // A new preset is appended after the defaults, so its index equals the number of
            // defaults.
            Assert.Equal(defaults, Presets.GetIndexOfPreset("mine"));
            Assert.True(Presets.IsPresetExists("mine"));
            // Adding a preset is expected to write the settings file at once; DoNotVerify returns
            // the folder path even if the folder does not exist yet.
            string saved = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), ToolConstValues.AppName, "VibratoPresetSettings.json"));
            Assert.Contains("mine", saved);
            var picked = new VibratoStyle();
            // A picked preset is copied into a new style with Clone, the same way the editing
            // vibrato is copied.
            picked.Clone(Presets.VibratoPresetList[Presets.GetIndexOfPreset("mine")].VibratoStyle);
            Assert.True(picked.IsAntiPhase);
            Assert.Equal(ParamKit.Nodes(style.FreqLine), ParamKit.Nodes(picked.FreqLine));

            Presets.RemovePresetInfo("mine");
            Assert.Equal(-1, Presets.GetIndexOfPreset("mine"));
            string first = Presets.VibratoPresetList[0].Name;
            Assert.True(Presets.IsDefaultPresetName(first));
            // Removing a default preset has no effect, so the first default is still found at
            // index 0.
            Presets.RemovePresetInfo(first);
            Assert.Equal(0, Presets.GetIndexOfPreset(first));
        }

        /// <summary>
        /// Compares float pairs within 1e-4. GetHashCode returns a constant, so every pair hashes
        /// alike and Equals alone decides.
        /// </summary>
        private class ToleranceComparer : IEqualityComparer<(float, float)>
        {
            public bool Equals((float, float) a, (float, float) b) => Math.Abs(a.Item1 - b.Item1) < 1e-4 && Math.Abs(a.Item2 - b.Item2) < 1e-4;

            public int GetHashCode((float, float) obj) => 0;
        }
    }
}

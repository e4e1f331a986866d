/*
 * Tests that drive the shared AppController and EditWinController singletons. State carries from
 * one call to the next within a test, so the order of calls in each test matters. The first test
 * round-trips a project file through save and open. It also checks a refused second open, a file
 * with a higher version, a non-project file and a comma-decimal culture. The other tests attach
 * handlers to static events inside try/finally, so a failing assert cannot leave them attached,
 * and check event order, clamping, zoom, scroll and undo.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Controller.Util;
using SingingTool.Library;
using SingingTool.Model;
using Xunit;

namespace SingingTool.Tests.Controller.Notes
{
    /// <summary>
    /// Project files, the play position, bars and beats, the pitch names and the piano roll's
    /// zoom and scroll, through AppController and EditWinController.
    /// </summary>
    public class ProjectAndViewStateTests
    {
        /// <summary>
        /// These fields are static, so every test instance in this class works on the same
        /// controllers and sees what earlier calls left behind.
        /// </summary>
        private static readonly AppController App = AppController.Instance;
        private static readonly EditWinController Edit = EditWinController.Instance;

        public ProjectAndViewStateTests()
        {
            // xUnit builds a new instance for each test, so this runs before every test and starts
            // it from a fresh empty project.
            App.NewAppModel("");
        }

        [Fact]
        public void NewSaveAndOpenProject()
        {
            string path = Path.Combine(Path.GetTempPath(), "notes-project.svip");
            App.NewAppModel("singer-x");
            Assert.Equal("singer-x", App.GetActiveSingingTrack().AISingerId);
            // Adds exactly one note, 480 long on key 60, starting where the head bars end.
            // Reopening must bring back this single note.
            Assert.True(Edit.DrawNote(App.GetInvalidHeadBarsLenInPos(), 480, 60));
            Assert.True(App.SaveAppProjectFile(path));
            // The open project holds its file, so a second opener is refused.
            Assert.False(App.OpenAppProjectFile(path, out bool newer));
            // The refusal is reported with newer false, so it is not treated as a version problem.
            Assert.False(newer);
            // Making a new model lets the next open of the same path succeed. It also shows an
            // empty singer id falls back to the configured default.
            App.NewAppModel("");
            Assert.Empty(App.GetActiveSingingTrack().ReadOnlyNoteList);
            Assert.Equal(App.AppConfig.DefaultAISingerId, App.GetActiveSingingTrack().AISingerId);
            Assert.True(App.OpenAppProjectFile(path, out newer));
            Assert.Equal("singer-x", App.GetActiveSingingTrack().AISingerId);
            Assert.Single(App.GetActiveSingingTrack().ReadOnlyNoteList);

            string newerPath = Path.Combine(Path.GetTempPath(), "notes-newer.svip");
            // BinaryWriter writes only a length-prefixed UTF-8 version string here. Opening it
            // fails with newer set to true, which tells it apart from the junk file below.
            using (var writer = new BinaryWriter(File.Create(newerPath), Encoding.UTF8))
            {
                writer.Write("99.0.0");
            }
            Assert.False(App.OpenAppProjectFile(newerPath, out newer));
            Assert.True(newer);
            string junkPath = Path.Combine(Path.GetTempPath(), "notes-junk.svip");
            File.WriteAllText(junkPath, "no project");
            Assert.False(App.OpenAppProjectFile(junkPath, out newer));
            Assert.False(newer);

            // Where the decimal separator is a comma, a new project still starts at 90 BPM.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE uses a comma as its decimal separator. The culture is restored before the
            // assert so the rest of the run is unaffected.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            App.NewAppModel("");
            CultureInfo.CurrentCulture = culture;
            // Tempo is stored as BPM times 100, so 9000 is 90 BPM.
            Assert.Equal(9000, App.AppModel.ReadOnlyTempoList[0].Tempo);
        }

        [Fact]
        public void PlayPosEventCarriesNewDoubleBeforeTheStatusChanges()
        {
            var seen = new List<(object, double)>();
            // Records the event's parameter together with the cursor position the status holds
            // while the handler runs.
            void Seen(object sender, ToolEventArgs e) => seen.Add((e.Param, App.AppStatus.PlayCursorPos));
            AppController.ChangePlayPosEvent += Seen;
            try
            {
                App.SetPlayPos(480);
                App.SetPlayPos(960);
            }
            finally
            {
                AppController.ChangePlayPosEvent -= Seen;
            }
            // On the second call the event carries 960.0 while the status still reads 480.0, so
            // the event is raised before PlayCursorPos is updated. The 960.0 is boxed so the tuple
            // compares against the object-typed Param.
            Assert.Equal(((object)960.0, 480.0), seen[1]);
            Assert.Equal(960.0, App.AppStatus.PlayCursorPos);
        }

        [Fact]
        public void PitchNameSettingChangesTheModelAndTellsTheViews()
        {
            var events = new List<string>();
            void Names(object sender, ToolEventArgs e) => events.Add("names");
            void Model(object sender, ToolEventArgs e) => events.Add("model");
            AppController.ChangePitchNameEvent += Names;
            BaseController.ChangeAppModelEvent += Model;
            try
            {
                App.SetKeyNameSetting(true, 2);
            }
            finally
            {
                AppController.ChangePitchNameEvent -= Names;
                BaseController.ChangeAppModelEvent -= Model;
            }
            Assert.Equal((true, 2), (App.AppModel.IsNumerialKeyName, App.AppModel.FirstNumerialKeyNameAtIndex));
            // The pitch-name event comes before the model-change event.
            Assert.Equal(new[] { "names", "model" }, events);
            // Undo puts the first numbered index back to 0, so the setting is recorded as an
            // undoable step.
            App.Undo();
            Assert.Equal(0, App.AppModel.FirstNumerialKeyNameAtIndex);
        }

        [Fact]
        public void ScrollAndZoomStayInsideTheContent()
        {
            int areaEvents = 0;
            void Area(object sender, ToolEventArgs e) => areaEvents++;
            BaseController.ChangeEditAreaEvent += Area;
            try
            {
                // A zoom level past the end of EditWinQuarterNoteWidthVec is held at its last
                // index.
                Edit.SetHorizontalZoomLevel(99);
                Assert.Equal(ToolConstValues.EditWinQuarterNoteWidthVec.Length - 1, Edit.AppStatus.EditWinHorizontalZoomLevel);
                Edit.ReturnToDefaultEditWinState();
                // At the default zoom a 480-pos quarter note is 80 pixels wide, which is one sixth
                // of a pixel per pos.
                Assert.Equal(80.0 / 480, Edit.GetPianoRollerPixPerPos());
                Edit.SetVisibleAreaSize(4000, 20);
                // The negative pos offset is raised to 0. The key offset of 1000 is held at 52,
                // the largest allowed with 20 visible rows.
                Edit.SetVisibleAreaOffset(-50, 1000);
                Assert.Equal((0.0, 52.0), (Edit.AppStatus.EditAreaPosOffset, Edit.AppStatus.EditAreaKeyOffset));
                int events = areaEvents;
                // Setting the offsets they already have raises no ChangeEditAreaEvent.
                Edit.SetVisibleAreaOffset(0, 52);
                Assert.Equal(events, areaEvents);
                // Key 71.5 lies 35.5 rows below the top key 107, so rows 25.5 to 45.5 show.
                Edit.ScrollToKeepCenterPoint(6000, 71.5);
                // 6000 minus half the 4000 visible width gives 4000. 35.5 minus half of the 20
                // rows gives 25.5.
                Assert.Equal((4000.0, 25.5), (Edit.AppStatus.EditAreaPosOffset, Edit.AppStatus.EditAreaKeyOffset));
                Edit.VerticalScrollToMakeKeyAtCenter(30);
                // Here 30 minus half the 20 visible rows gives 20, so this value is counted as a
                // row from the top rather than as a key.
                Assert.Equal(20.0, Edit.AppStatus.EditAreaKeyOffset);
            }
            finally
            {
                BaseController.ChangeEditAreaEvent -= Area;
            }
        }
    }
}

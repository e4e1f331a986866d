/*
 * Tests for the volume, breath and gender lines. LineKindMgr edits whichever of these the current
 * edit parameter type selects, and SmoothLineKindController places anchors on it. Each
 * controller's change event appends one letter, so the string records which line changed and in
 * what order.
 */
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Model;
using Xunit;

namespace SingingTool.Tests.Controller.Params
{
    public class LineKindTests
    {
        [Fact]
        public void VolumeBreathAndGenderAreDrawnAnchoredAndErasedWithUndo()
        {
            var track = ParamKit.NewTrack(new Note(0, 1920, 60));
            var app = AppController.Instance;
            var lines = LineKindMgr.Instance;
            string raised = "";
            VolumeController.ChangeVolumeEvent += (s, e) => raised += "v";
            BreathController.ChangeBreathEvent += (s, e) => raised += "b";
            GenderController.ChangeGenderEvent += (s, e) => raised += "g";

            app.SetEditParamType(ParamType.Breath);
            // Breath is drawn freehand from 300 to 500 over pos 2000 to 2100, so pos 2050 reads
            // 400.
            lines.EditLineKind(ParamKit.Freehand(lines.GetEditedLineKindInActiveSingTrk(false), (2000, 300), (2100, 500), (2200, 700)));
            Assert.Equal(400, ParamKit.ValueAt(track.EditedBreathLine, 2050));

            // Anchors on the volume line; a value past the top is held at 1000.
            app.SetEditParamType(ParamType.Volume);
            var smooth = SmoothLineKindController.Instance;
            smooth.DeleteAllNodes();
            smooth.AddNode(2000, 200);
            smooth.AddNode(2400, 1500);
            Assert.Equal(ToolConstValues.LineKindPositiveSize, smooth.CurveNodeList[1].Value);
            // Submitting writes the anchor curve into the volume line and raises one volume event.
            // Deleting the nodes afterwards adds no letter.
            smooth.SubmitEditCurve(4);
            smooth.DeleteAllNodes();
            Assert.InRange(ParamKit.ValueAt(track.EditedVolumeLine, 2399), 990, 1000);
            // Pos 2200 lies midway between the anchors at 200 and 1000, so the curve there is near
            // 600.
            Assert.InRange(ParamKit.ValueAt(track.EditedVolumeLine, 2200), 550, 650);

            app.SetEditParamType(ParamType.Gender);
            lines.EditLineKind(ParamKit.Straight(lines.GetEditedLineKindInActiveSingTrk(false), (1900, -400), (2300, -400)));
            // The eraser puts the breath line back to zero.
            app.SetEditParamType(ParamType.Breath);
            lines.EditLineKind(ParamKit.Straight(lines.GetEditedLineKindInActiveSingTrk(false), (1950, 0), (2150, 0)));
            Assert.Equal(0, ParamKit.ValueAt(track.EditedBreathLine, 2050));
            // The eraser stops at 2150. Pos 2175 keeps the freehand value, a quarter of the way
            // from 500 at 2100 to 700 at 2200, which is 650.
            Assert.Equal(650, ParamKit.ValueAt(track.EditedBreathLine, 2175));
            Assert.Equal("bvgb", raised);

            // Each undo or redo raises the event of the line it touches: breath, then gender, then
            // gender again, giving the extra "bgg".
            app.Undo();
            Assert.Equal(400, ParamKit.ValueAt(track.EditedBreathLine, 2050));
            app.Undo();
            Assert.Equal(0, ParamKit.ValueAt(track.EditedGenderLine, 2000));
            app.Redo();
            Assert.Equal(-400, ParamKit.ValueAt(track.EditedGenderLine, 2000));
            Assert.Equal("bvgbbgg", raised);
        }
    }
}

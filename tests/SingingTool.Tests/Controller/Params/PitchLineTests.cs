/*
 * Tests for pitch editing through PitchParamController and SmoothPitchCurveController. Freehand,
 * straight-line and eraser strokes are built with ParamKit and checked by interpolating the edited
 * line. Anchor curves are checked the same way. Each stroke, undo and redo raises ChangePitchEvent
 * once, and anchor adds, deletes and moves raise their own events.
 */
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Controller.Util;
using SingingTool.Model;
using Xunit;

namespace SingingTool.Tests.Controller.Params
{
    public class PitchLineTests
    {
        /// <summary>
        /// The edited pitch line holds this value wherever nothing is drawn, and the eraser writes
        /// it back.
        /// </summary>
        private static readonly int Dc = ToolConstValues.DirectCurrentPitchValue;

        [Fact]
        public void PitchIsDrawnFreehandAndStraightThenErasedWithUndoAndRedo()
        {
            var track = ParamKit.NewTrack(new Note(0, 1920, 60));
            var pitch = PitchParamController.Instance;
            int raised = 0;
            PitchParamController.ChangePitchEvent += (s, e) => raised++;
            // The base line is the note's key over its length, head bar included.
            Assert.Equal(new[] { (1920, 6000), (3840, 6000) }, ParamKit.Nodes(pitch.GetBasePitchLineInActiveSingingTrack()));

            // The pencil at pixels (x, y) with 0.5 px per pos and 20 px per key, unscrolled.
            int Pos(double x) => PitchPointConverter.GetPos(x, 0.5, 0);
            int Value(double y) => PitchPointConverter.GetValue(y, 20, 0);
            // A key value converted to a pixel row and back comes out unchanged.
            Assert.Equal(6000, Value(PitchPointConverter.GetPointY(6000, 20, 0)));
            var line = pitch.GetEditedPitchLineInActiveSingingTrack();
            pitch.EditPitchLine(ParamKit.Freehand(line, (Pos(1000), 6000), (Pos(1050), 6100), (Pos(1100), 6200)));
            // At 0.5 px per pos, x of 1000, 1050 and 1100 map to pos 2000, 2100 and 2200. Pos 2050
            // then reads halfway between 6000 and 6100.
            Assert.Equal(6050, ParamKit.ValueAt(track.EditedPitchLine, 2050));
            Assert.Equal(Dc, ParamKit.ValueAt(track.EditedPitchLine, 1900));

            // The line tool: only the press and the last move count.
            pitch.EditPitchLine(ParamKit.Straight(line, (2400, 6500), (2450, 9000), (2600, 6700)));
            // The 9000 move is replaced by the last one, so 2500 lies halfway along 6500 to 6700.
            Assert.Equal(6600, ParamKit.ValueAt(track.EditedPitchLine, 2500));

            // The eraser sets the span back to the base pitch.
            pitch.EditPitchLine(ParamKit.Straight(line, (2000, Dc), (2500, Dc)));
            Assert.Equal(Dc, ParamKit.ValueAt(track.EditedPitchLine, 2150));
            // Pos 2550 is past the erased span and keeps the straight line's value, three quarters
            // of the way from 6500 to 6700.
            Assert.Equal(6650, ParamKit.ValueAt(track.EditedPitchLine, 2550));
            Assert.Equal(3, raised);

            AppController.Instance.Undo();
            Assert.Equal(6050, ParamKit.ValueAt(track.EditedPitchLine, 2050));
            AppController.Instance.Undo();
            AppController.Instance.Undo();
            // Three undos leave only the two bound nodes at the undrawn value.
            Assert.Equal(new[] { (ToolConstValues.LineParamLeftBound, Dc), (ToolConstValues.LineParamRightBound, Dc) }, ParamKit.Nodes(track.EditedPitchLine));
            AppController.Instance.Redo();
            Assert.Equal(6050, ParamKit.ValueAt(track.EditedPitchLine, 2050));
            // Three edits, three undos and one redo.
            Assert.Equal(7, raised);
        }

        [Fact]
        public void SmoothPitchAnchorsAreAddedMovedDeletedAndSubmitted()
        {
            var track = ParamKit.NewTrack(new Note(0, 1920, 60));
            var smooth = SmoothPitchCurveController.Instance;
            smooth.DeleteAllNodes();
            int changed = 0, moved = 0;
            SmoothPitchCurveController.ChangePitchControlPointEvent += (s, e) => changed++;
            SmoothPitchCurveController.MovePitchControlPointEvent += (s, e) => moved++;

            smooth.AddNode(3000, 6200);
            smooth.AddNode(2000, 6000);
            smooth.AddNode(2500, 7000);
            // Anchors are kept in pos order, so index 2 is the one added at 3000. Moving it raises
            // only the move event.
            smooth.MoveNode(smooth.CurveNodeList[2], 3500, 6400);
            smooth.DeleteNode(smooth.CurveNodeList[1]);
            smooth.AddNode(2800, 6600);
            // Four adds and one delete raise the change event five times.
            Assert.Equal(new[] { 2000, 2800, 3500 }, System.Linq.Enumerable.Select(smooth.CurveNodeList, n => n.Pos));
            Assert.Equal((5, 1), (changed, moved));
            var shown = smooth.GetSmoothCurvePointListInRange(0, 3000, 0);
            // Sampling runs one point per pos from the first anchor at 2000 to the range end at
            // 3000. That gives 1001 points, and index 800 is the anchor at 2800.
            Assert.Equal(1001, shown.Count);
            Assert.Equal((2800, 6600), (shown[800].Pos, shown[800].Value));

            smooth.SubmitEditCurve(10);
            smooth.DeleteAllNodes();
            Assert.InRange(ParamKit.ValueAt(track.EditedPitchLine, 2001), 5990, 6010);
            Assert.Equal(6600, ParamKit.ValueAt(track.EditedPitchLine, 2800));
            Assert.InRange(ParamKit.ValueAt(track.EditedPitchLine, 2400), 6300, 6400);
            // Pos 1990 lies before the first anchor and keeps the undrawn value.
            Assert.Equal(ToolConstValues.DirectCurrentPitchValue, ParamKit.ValueAt(track.EditedPitchLine, 1990));
            Assert.Empty(smooth.CurveNodeList);

            // Cancel drops the anchors and leaves the line.
            smooth.AddNode(1000, 5000);
            smooth.AddNode(1500, 5000);
            smooth.DeleteAllNodes();
            // Anchors that are deleted without a submit leave no undo step, so this undo reverts
            // the earlier submit.
            AppController.Instance.Undo();
            Assert.Equal(ToolConstValues.DirectCurrentPitchValue, ParamKit.ValueAt(track.EditedPitchLine, 2800));
            AppController.Instance.Redo();
            Assert.Equal(6600, ParamKit.ValueAt(track.EditedPitchLine, 2800));
        }
    }
}

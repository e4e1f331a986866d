/*
 * Tests for choosing which parameter is edited and which is previewed. The AppController setters
 * and SwapParamType raise change events, and LineKindMgr returns the line for the edited or
 * previewed type. The second test uses two handlers to stand in for the anchor boards. One deletes
 * the anchors on every input-mode change, and the other shows the board only while the mode is
 * ControlPoint.
 */
using System;
using System.Collections.Generic;
using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Model;
using Xunit;

namespace SingingTool.Tests.Controller.Params
{
    public class ParamModeTests
    {
        [Fact]
        public void EditedAndPreviewParamAreChosenAndSwapped()
        {
            ParamKit.NewTrack();
            var app = AppController.Instance;
            app.SetEditParamType(ParamType.Pitch);
            // Sets the starting types before subscribing, so these two calls are not recorded.
            app.SetPreviewParamType(ParamType.None);
            var raised = new List<object>();
            AppController.ChangeEditParamType += (s, e) => raised.Add(e.Param);
            AppController.ChangePreviewParamType += (s, e) => raised.Add(e.Param);

            app.SetEditParamType(ParamType.Volume);
            app.SetPreviewParamType(ParamType.Pitch);
            // The recorded list is compared in full, so it fixes how many events this repeated
            // setting and the swap raise and in what order.
            app.SetPreviewParamType(ParamType.Pitch);
            app.SwapParamType();

            Assert.Equal(ParamType.Pitch, app.AppStatus.EditParamType);
            Assert.Equal(ParamType.Volume, app.AppStatus.PreviewParamType);
            Assert.Equal(new object[] { ParamType.Volume, ParamType.Pitch, ParamType.Pitch, ParamType.Volume }, raised);
            // The preview board shows the line of the previewed parameter.
            Assert.Same(((SingingTrack)app.GetActiveSingingTrack()).EditedVolumeLine, LineKindMgr.Instance.GetEditedLineKindInActiveSingTrk(true));
            // The edited type is Pitch after the swap, and LineKindMgr returns null for it.
            Assert.Null(LineKindMgr.Instance.GetEditedLineKindInActiveSingTrk(false));
        }

        /// <summary>
        /// The anchor boards delete the anchors on a change of type or input mode, and show or hide
        /// themselves when the anchors change.
        /// </summary>
        [Fact]
        public void AnchorBoardIsShownEachTimeAnchorModeIsChosen()
        {
            ParamKit.NewTrack();
            var app = AppController.Instance;
            app.SetEditMode(EditMode.EditParam);
            app.SetEditParamType(ParamType.Pitch);
            app.SetLineParamInputMode(LineParamInputMode.Default);
            var anchors = SmoothPitchCurveController.Instance;
            // An anchor exists before the first mode change, so the delete inside onMode has
            // something to remove.
            anchors.AddNode(2000, 6000);
            bool shown = true;
            EventHandler<ToolEventArgs> onMode = (s, e) => anchors.DeleteAllNodes();
            // The handler reads the input mode while the anchor event is raised. shown is
            // therefore true only if the mode was stored before the anchors were deleted.
            EventHandler<ToolEventArgs> onAnchors = (s, e) => shown = app.AppStatus.LineParamInputMode == LineParamInputMode.ControlPoint;
            AppController.ChangeLineParamInputMode += onMode;
            SmoothPitchCurveController.ChangePitchControlPointEvent += onAnchors;
            try
            {
                app.SetLineParamInputMode(LineParamInputMode.ControlPoint);
                Assert.True(shown);
                // The anchor is added again so that switching back to Default deletes it and hides
                // the board.
                anchors.AddNode(2000, 6000);
                app.SetLineParamInputMode(LineParamInputMode.Default);
                Assert.False(shown);
                app.SetLineParamInputMode(LineParamInputMode.ControlPoint);
                // No anchor is left at this point, yet shown becomes true, so the anchor-change
                // event still fires on this mode change.
                Assert.True(shown);
            }
            finally
            {
                AppController.ChangeLineParamInputMode -= onMode;
                SmoothPitchCurveController.ChangePitchControlPointEvent -= onAnchors;
            }
        }
    }
}

/*
 * Binds the shared anchor editing to the pitch line. The edited line is read from and written back
 * through the pitch controller, and anchor changes raise the pitch events.
 */
using System;
using SingingTool.Library;
using SingingTool.Model.Line;

namespace SingingTool.Controller
{
    /// <summary>
    /// Anchors of a smooth curve for the edited pitch line.
    /// </summary>
    public partial class SmoothPitchCurveController : SmoothCurveController
    {
        public static SmoothPitchCurveController Instance { get; } = new SmoothPitchCurveController();

        public static event EventHandler<ToolEventArgs> ChangePitchControlPointEvent;
        public static event EventHandler<ToolEventArgs> MovePitchControlPointEvent;

        private SmoothPitchCurveController()
        {
        }

        protected override int ClampValue(int value)
        {
            // Pitch values are kept as given: no range applies, so a spline value is only rounded
            // to an int, never clamped.
            return value;
        }

        protected override LineParam GetEditedLine()
        {
            return PitchParamController.Instance.GetEditedPitchLineInActiveSingingTrack();
        }

        protected override void EditLine(LineParam stroke)
        {
            PitchParamController.Instance.EditPitchLine(stroke);
        }

        protected override void RaiseNodesChanged()
        {
            // Raised with no payload for adds, deletes and clears; a moved anchor raises the move
            // event instead.
            ChangePitchControlPointEvent?.Invoke(this, new ToolEventArgs(null));
        }

        protected override void RaiseNodeMoved()
        {
            MovePitchControlPointEvent?.Invoke(this, new ToolEventArgs(null));
        }
    }
}

/*
 * Binds the shared anchor editing to the volume, breath or gender line. Values are clamped to the
 * line-kind range, the edited line is read from and written back through the line-kind manager,
 * and anchor changes raise the two static events, which are shared by the single instance.
 */
using System;
using SingingTool.Const;
using SingingTool.Library;
using SingingTool.Model.Line;

namespace SingingTool.Controller
{
    /// <summary>
    /// Anchors of a smooth curve for the edited volume, breath or gender line; values stay in
    /// [-1000, 1000].
    /// </summary>
    public partial class SmoothLineKindController : SmoothCurveController
    {
        public static SmoothLineKindController Instance { get; } = new SmoothLineKindController();

        public static event EventHandler<ToolEventArgs> ChangeLineKindControlPointEvent;
        public static event EventHandler<ToolEventArgs> MoveLineKindControlPointEvent;

        private SmoothLineKindController()
        {
        }

        protected override int ClampValue(int value)
        {
            // Both bounds come from one constant, so the range is symmetric about zero; a value
            // beyond it is pulled to the nearer bound.
            return Math.Clamp(value, -ToolConstValues.LineKindPositiveSize, (int)ToolConstValues.LineKindPositiveSize);
        }

        protected override LineParam GetEditedLine()
        {
            // A null line here makes submitting the curve do nothing.
            return LineKindMgr.Instance.GetEditedLineKindInActiveSingTrk(false);
        }

        protected override void EditLine(LineParam stroke)
        {
            LineKindMgr.Instance.EditLineKind(stroke);
        }

        protected override void RaiseNodesChanged()
        {
            ChangeLineKindControlPointEvent?.Invoke(this, new ToolEventArgs(null));
        }

        protected override void RaiseNodeMoved()
        {
            MoveLineKindControlPointEvent?.Invoke(this, new ToolEventArgs(null));
        }
    }
}

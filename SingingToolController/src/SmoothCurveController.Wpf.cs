using System;
using System.Linq;
using System.Windows;
using SingingTool.Library.UI;
using SingingTool.Model.SmoothCurve;

namespace SingingTool.Controller
{
    public abstract partial class SmoothCurveController
    {
        private const double NodeHalfSize = 5;
        private const double ButtonPanelHeight = 24;
        private const double ButtonPanelWidth = 80;

        /// <summary>
        /// The anchors' box in visible-area pixels, padded by half a node, raised by the OK/Cancel
        /// panel's height and at least as wide as the panel; empty without anchors.
        /// </summary>
        protected Rect GetNodesAreaRect(IScrollZoomInfoProvider info, Func<ISmoothCurveNode, double> getY)
        {
            if (_nodes.Count == 0)
            {
                return Rect.Empty;
            }
            double pixPerPos = info.CurrentHorizontalPixPerUnit();
            double left = (_nodes[0].Pos - info.CurrentHorizontalOffsetUnit) * pixPerPos - NodeHalfSize;
            double right = (_nodes[_nodes.Count - 1].Pos - info.CurrentHorizontalOffsetUnit) * pixPerPos + NodeHalfSize;
            double top = _nodes.Min(getY) - NodeHalfSize - ButtonPanelHeight;
            double bottom = _nodes.Max(getY) + NodeHalfSize;
            return new Rect(left, top, Math.Max(right - left, ButtonPanelWidth), bottom - top);
        }
    }
}

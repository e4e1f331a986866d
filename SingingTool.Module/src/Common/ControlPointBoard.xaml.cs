/*
 * Hosts a control-point view and a line view that share one IControlPointMgr. SetPointMgr hands
 * the same manager to both and then refreshes them. When the
 * ControlPointPanelView.ControlPointUpdated signal arrives, the board redraws the line view and
 * then broadcasts its own ControlPointUpdatedSignal to further listeners.
 */
using SingingTool.Library.UI;
using SingingTool.Model;
using System.Windows;
using System.Windows.Controls;
using Point = System.Windows.Point;

namespace SingingTool.Module.Common
{
    /// <summary>
    /// ControlPointBoard.xaml 的交互逻辑
    /// </summary>
    public partial class ControlPointBoard : UserControl, IViewSignalReceiver
    {
        //控制点显示及变更
        public static readonly string ControlPointUpdatedSignal = "updatePointBoard";

        public ControlPointBoard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns true for every signal name, including those it ignores.
        /// </summary>
        public bool HandleViewSignal(string signalName, object sender, object data)
        {
            if (signalName.Equals(ControlPointPanelView.ControlPointUpdated))
            {
                lineView.InvalidateVisual();
                // Rebroadcast only after the redraw is queued, with this board as sender and no
                // data.
                ViewSignalMgr.SendSignal(this, ControlPointUpdatedSignal, null);
            }
            return true;
        }

        public void SetPointMgr(IControlPointMgr mgr)
        {
            ctlPointView.Mgr = mgr;
            lineView.Mgr = mgr;
            // Both views get the manager before the refresh, so neither redraws against an old or
            // null manager.
            UpdateView();
        }

        public void UpdateView()
        {
            ctlPointView.UpdateView();
            lineView.InvalidateVisual();
        }
    }
}

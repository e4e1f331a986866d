/*
 * Shows the line-kind editing panel and, while a line-kind parameter is being edited, draws a
 * dashed grey guide line across the middle of EditCanvas. UpdateView decides visibility when the
 * edited or preview type changes, and OnRender repeats the mode check before drawing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SingingTool.Controller;
using SingingTool.Controller.Util;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;
using SingingTool.Helper;

namespace SingingTool.Module.EditWin.ParamBoard.LineKind
{
    public partial class LineKindEditingPanel : UserControl
    {
        public bool IsPreviewMode { get; set; }

        public LineKindEditingPanel()
        {
            InitializeComponent();
            AppController.ChangeEditParamType += new System.EventHandler<ToolEventArgs>(AppController_ChangeEditParamType);
            AppController.ChangePreviewParamType += new System.EventHandler<ToolEventArgs>(AppController_ChangePreviewParamType);
        }

        private void AppController_ChangeEditParamType(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangePreviewParamType(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        /// <summary>
        /// In preview mode the panel shows only when the preview type is line-kind, differs from
        /// the edited type and the edited type is not line-kind. In editing mode a line-kind edited
        /// type is enough. Only the two parameter-type events reach this method.
        /// </summary>
        private void UpdateView()
        {
            this.Visibility = Visibility.Hidden;
            IAppStatus appStatus = AppController.Instance.AppStatus;
            if (appStatus.EditMode != EditMode.EditParam)
            {
                return;
            }
            if (IsPreviewMode)
            {
                if (appStatus.PreviewParamType != appStatus.EditParamType
                    && ParamTypeHelper.IsLineKind(appStatus.PreviewParamType)
                    && !ParamTypeHelper.IsLineKind(appStatus.EditParamType))
                {
                    this.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (ParamTypeHelper.IsLineKind(appStatus.EditParamType))
                {
                    this.Visibility = Visibility.Visible;
                }
            }
            if (this.Visibility == Visibility.Visible)
            {
                this.InvalidateVisual();
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            // A preview panel never draws the guide line, even when visible.
            if (IsPreviewMode)
            {
                return;
            }
            if (!IsValidMode())
            {
                return;
            }

            // WPF dash lengths are multiples of the pen thickness, so with this 1-unit pen the
            // line has 2-unit dashes and 5-unit gaps.
            DashStyle dashStyle = new DashStyle()
            {
                Offset = 0,
                Dashes = new DoubleCollection() { 2, 5 }
            };

            Pen pen = new Pen(new SolidColorBrush(Color.FromArgb(255, 155, 155, 155)), 1) { DashStyle = dashStyle };
            // Opaque mid-grey line at half of EditCanvas's height, across its full width.
            dc.DrawSnappedLinesBetweenPoints(pen, 1d, new[] { new Point(0, EditCanvas.ActualHeight / 2), new Point(EditCanvas.ActualWidth, EditCanvas.ActualHeight / 2)});
        }

        /// <summary>
        /// Unlike UpdateView, this ignores the preview type and reads only the shared app status.
        /// </summary>
        private static bool IsValidMode()
        {
            IAppStatus appStatus = AppController.Instance.AppStatus;
            return appStatus.EditMode == EditMode.EditParam
                && ParamTypeHelper.IsLineKind(appStatus.EditParamType);
        }
    }
}

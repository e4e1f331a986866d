/*
 * Hosts the line-kind parameter layers and keeps its own visibility in step with the edit mode and
 * the edited and preview parameter types. Controller events call UpdateView, and SetPreviewMode
 * switches this container and its seven named child elements into preview mode together.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using SingingTool.Controller;
using SingingTool.Controller.Util;
using SingingTool.Library;
using SingingTool.Model;

namespace SingingTool.Module.EditWin.ParamBoard.LineKind
{
    public partial class LineKindContainer : UserControl
    {
        /// <summary>
        /// Read by UpdateView; SetPreviewMode sets it together with the children's flags.
        /// </summary>
        public bool IsPreviewMode { get; set; }

        public LineKindContainer()
        {
            InitializeComponent();
            AppController.ChangeLineParamInputMode += new EventHandler<ToolEventArgs>(AppController_ChangeCurveParamInputMode);
            AppController.ChangeEditModeEvent += new EventHandler<ToolEventArgs>(AppController_ChangeEditModeEvent);
            AppController.ChangeEditParamType += new EventHandler<ToolEventArgs>(AppControllerChangeEditParamType);
			BaseController.ChangeEditWinZoomEvent += new EventHandler<ToolEventArgs>(EditWinController_ChangeEditWinZoomEvent);
            AppController.ChangePreviewParamType += new EventHandler<ToolEventArgs>(AppController_ChangePreviewParamType);
        }

        private void AppController_ChangeCurveParamInputMode(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangeEditModeEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppControllerChangeEditParamType(object sender, ToolEventArgs e)
        {
            UpdateView();
        }
		
		private void EditWinController_ChangeEditWinZoomEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangePreviewParamType(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        /// <summary>
        /// Starts hidden and becomes visible only in EditParam mode with a line-kind type; preview
        /// also needs the preview type to differ from the edited one. Visibility is recomputed only
        /// when one of the subscribed events fires.
        /// </summary>
        private void UpdateView()
        {
            this.Visibility = System.Windows.Visibility.Hidden;
            IAppStatus appStatus = AppController.Instance.AppStatus;
            if (appStatus.EditMode != EditMode.EditParam)
            {
                return;
            }

            if (IsPreviewMode)
            {
                if (appStatus.PreviewParamType != appStatus.EditParamType
                    && ParamTypeHelper.IsLineKind(appStatus.PreviewParamType))
                {
                    this.Visibility = System.Windows.Visibility.Visible;
                    // Monitor is right-aligned only in this preview branch; the editing branch
                    // leaves its alignment as it is.
                    Monitor.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                }
            }
            else
            {
                if (ParamTypeHelper.IsLineKind(appStatus.EditParamType))
                {
                    this.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Sets the flag on this container and on each child, but does not call UpdateView.
        /// Visibility therefore changes only on the next subscribed event, so this should run
        /// before those events arrive.
        /// </summary>
        public void SetPreviewMode()
        {
            this.IsPreviewMode = true;
            EditingPanel.IsPreviewMode = true;
            EditedKindLine.IsPreviewMode = true;
            FreeDrawingView.IsPreviewMode = true;
            Monitor.IsPreviewMode = true;
            CurveView.IsPreviewMode = true;
            SmoothCurveNodeBoard.IsPreviewMode = true;
            EraserSelectBoard.IsPreviewMode = true;
        }
    }
}

/*
 * Draws a faded copy of the pitch curve with edits merged in, as a backdrop that takes no input
 * while another parameter is being edited. Every subscribed event calls UpdateView, which hides
 * the view and shows it again only when IsValidMode holds. DoRender clears the layer and repeats
 * that check and the offset check before calling the base RenderMergedPitchView.
 */
using System;
using System.Windows;
using SharpDX.Direct2D1;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Controller;
using SingingTool.Model;

namespace SingingTool.Module.EditWin.ParamBoard.Pitch.Vibrato
{
    /// <summary>
    /// 音高参数面板中，展示用于识别颤音线的混合音高线的View。
    /// </summary>
    class MergedPitchLineViewInVibratoEditing : PitchLinePainterView
    {
        /// <summary>
        /// A faded overlay of the merged pitch curve, shown while another parameter is being edited
        /// and pitch is the preview parameter. It never takes mouse input.
        /// </summary>
        private IScrollZoomInfoProvider _scrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;
        /// <summary>
        /// This must be true for the view ever to show, which is the reverse of PitchParamLineView,
        /// where true hides it.
        /// </summary>
        public bool IsPreviewMode { get; set; }

        public MergedPitchLineViewInVibratoEditing()
        {
            AppController.ChangeLineParamInputMode += AppController_ChangeLineParamInputMode;
            AppController.RefreshEvent += AppController_RefreshEvent;
            AppController.ChangeEditModeEvent += AppController_ChangeEditModeEvent;
            AppController.ChangeEditParamType += AppControllerChangeEditParamType;
            AppController.ChangePreviewParamType += AppController_ChangePreviewParamType;
            BaseController.ChangeEditWinZoomEvent += BaseController_ChangeEditWinZoomEvent;
            BaseController.ChangeEditAreaEvent += BaseController_ChangeEditAreaEvent;
            this.IsHitTestVisible = false;
            // Rendering is async here, since this layer only changes on events and not on mouse
            // moves.
            this.IsAsyncRenderMode = true;
        }

        /// <summary>
        /// Unlike PitchParamLineView, these handlers call UpdateView whether or not the view is
        /// visible.
        /// </summary>
        private void BaseController_ChangeEditAreaEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void BaseController_ChangeEditWinZoomEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_RefreshEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangeLineParamInputMode(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppControllerChangeEditParamType(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangeEditModeEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangePreviewParamType(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void UpdateView()
        {
            // Hiding first means an invalid mode leaves the view hidden and no redraw is
            // requested.
            this.Visibility = Visibility.Hidden;
            if (IsValidMode())
            {
                this.Visibility = Visibility.Visible;
                this.InvalidateVisual();
            }
        }

        private bool IsValidMode()
        {
            IAppStatus appStatus = AppController.Instance.AppStatus;
            // It is shown only in edit mode, only when Pitch is the preview parameter and not the
            // parameter being edited, and only for an instance marked as preview.
            return appStatus.EditMode == EditMode.EditParam
                && appStatus.EditParamType != appStatus.PreviewParamType 
                && appStatus.PreviewParamType == ParamType.Pitch && IsPreviewMode;
        }

        protected override void DoRender(RenderTarget renderTarget)
        {
            renderTarget.Clear(null);
            IAppStatus appStatus = AppController.Instance.AppStatus;
            if (!IsValidMode())
            {
                return;
            }

            // Negative offsets mean the scroll/zoom provider is not set up yet, so nothing is
            // drawn.
            if (_scrollZoomInfoProvider.CurrentHorizontalOffsetUnit < 0
                || _scrollZoomInfoProvider.CurrentVerticalOffsetUnit < 0)
                return;  //初始值为-1.

            // 0.6 alpha keeps the overlay fainter than the parameter being edited.
            RenderMergedPitchView(renderTarget,0.6f);
        }

        protected override void HandleRenderException(Exception e)
        {
            // Exceptions passed in by the render path are written to the log.
            LogController.Instance.LogException(e);
        }
    }
}

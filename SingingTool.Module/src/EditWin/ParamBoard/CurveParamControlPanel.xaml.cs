/*
 * Shows a confirm/cancel panel only while the app is in parameter-editing mode with control-point
 * input. Visibility is recomputed on construction and whenever the edit mode or line-parameter
 * input mode changes. OK submits the edited pitch curve with a smoothing length taken from the
 * current horizontal zoom, then sets the input mode back to Default. Cancel only sets the mode
 * back to Default.
 */
using System.Windows;
using System.Windows.Controls;
using SingingTool.Library.UI;
using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Model;

namespace SingingTool.Module.EditWin.ParamBoard
{
    /// <summary>
    /// CurveParamControlPanel.xaml 的交互逻辑
    /// </summary>
    public partial class CurveParamControlPanel : UserControl
    {
        public CurveParamControlPanel()
        {
            InitializeComponent();

            this.okBtn.Click += OkBtn_Click;
            this.cancelBtn.Click += CancelBtn_Click;
            AppController.ChangeLineParamInputMode += AppController_ChangeCurveParamInputMode;
            AppController.ChangeEditModeEvent += AppController_ChangeEditModeEvent;
            // Sets the initial visibility so the panel matches the current status before any mode
            // event fires.
            UpdateView();
        }
        IScrollZoomInfoProvider _scrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;
        private void AppController_ChangeEditModeEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangeCurveParamInputMode(object sender, ToolEventArgs e)
        {
            UpdateView();
        }
        void UpdateView()
        {
            IAppStatus appStatus = (AppController.Instance).AppStatus;
            {
                // Starts from collapsed so that any edit mode other than EditParam, and any input
                // mode the switch does not list, leaves the panel hidden.
                this.Visibility = Visibility.Collapsed;

                if (appStatus.EditMode == EditMode.EditParam)
                {
                    switch (appStatus.LineParamInputMode)
                    {
                        case LineParamInputMode.Default:
                            this.Visibility = Visibility.Collapsed;
                            break;
                        case LineParamInputMode.ControlPoint:
                            this.Visibility = Visibility.Visible;
                            break;
                    }

                }
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            AppController.Instance.SetLineParamInputMode(LineParamInputMode.Default);
        }
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Gives the number of horizontal units that span about two pixels, truncated toward
            // zero. At 0.5 pixels per unit this is 2 / 0.5 = 4; at 4 pixels per unit it is 0.5,
            // which truncates to 0.
            int smoothLength = (int)(2 / _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit());
            SmoothPitchCurveController.Instance.SubmitEditCurve(smoothLength);
            // The curve is submitted before the mode is reset, so the submit runs while
            // control-point input is still the current mode.
            AppController.Instance.SetLineParamInputMode(LineParamInputMode.Default);
        }

       
    }
}

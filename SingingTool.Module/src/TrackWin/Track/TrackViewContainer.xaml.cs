/*
 * Shows one track row and keeps its look in step with application state. A track is attached by
 * setting BindingData and calling OnBindingData, which adds an instrument view only for instrument
 * tracks. UpdateView then shows either the singing view or the instrument views, and finishes with
 * UpdateVisualState to colour the background and border from the selection and active-track state.
 * Static controller events for refresh, selection change and active singing track change re-run
 * these updates while data is bound. Mouse presses are forwarded as a named view signal, and a
 * right-click offers a delete-track command that is disabled during playback.
 */
using SingingTool.Controller;
using SingingTool.Controller.Util;
using SingingTool.Helper;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SingingTool.Module.TrackWin.Track
{
    public partial class TrackViewContainer : UserControl, IBindDataView
    {
        /// <summary>
        /// Signal name sent on every preview mouse press; the board's HandleViewSignal compares
        /// against it to decide track selection.
        /// </summary>
        public static readonly string PreviewLeftMouseDown = "previewLeftMouseDown";
        /// <summary>
        /// Created in OnBindingData only for instrument tracks and cleared in OnUnbindingData;
        /// UpdateView's instrument branch relies on it being set.
        /// </summary>
        private InstrumentTrackView _instTrkView;
        // 删除音轨的命令
        private readonly RoutedCommand DeleteTrackCmd = new RoutedCommand();

        public TrackViewContainer()
        {
            InitializeComponent();

            // Each of these handlers checks BindingData first, so an unbound container ignores the
            // events.
            AppController.RefreshEvent += AppController_RefreshEvent;
            SelectingController.ChangeSelectEvent += SelectingController_ChangeSelectEvent;
            BaseController.ChangeActiveSingTrackEvent += TrackWinController_ChangeActiveSingTrackEvent;
            PreviewMouseDown += TrackViewContainer_PreviewMouseDown;


            // 右键菜单
            MouseRightButtonDown += TrackViewContainer_MouseRightButtonDown;
        }

        private void TrackWinController_ChangeActiveSingTrackEvent(object sender, ToolEventArgs e)
        {
            if (BindingData != null)
            {
                UpdateVisualState();
            }
        }

        /// <summary>
        /// One converter is reused to turn singer theme colour codes into brushes.
        /// </summary>
        private readonly BrushConverter _brushConverter = new BrushConverter();

        private void TrackViewContainer_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // While playing, clearing ContextMenu and marking the event handled keeps any menu
            // from opening.
            if (AppController.Instance.IsPlaying())
            {
                ContextMenu = null;
                e.Handled = true;
                return;
            }
            // A fresh menu with its own command binding is built on each right-click, so the
            // command routes to this container's handlers.
            ContextMenu contextMenu = new ContextMenu();

            contextMenu.Items.Add(new MenuItem { Header = "删除音轨", Command = DeleteTrackCmd });
            contextMenu.CommandBindings.Add(new CommandBinding(DeleteTrackCmd,
                DeleteTrackCmd_Executed,
                DeleteTrackCmd_CanExecute));

            ContextMenu = contextMenu;

            e.Handled = true;
        }

        private void DeleteTrackCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when nothing is playing and the edit mode is EditNote.
            e.CanExecute = !AppController.Instance.IsPlaying() && AppController.Instance.AppStatus.EditMode == EditMode.EditNote;
        }

        private void DeleteTrackCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Deletes whatever track this container is bound to when the command runs.
            TrackWinController.Instance.Deletetrack(BindingData as ITrack);

            e.Handled = true;
        }

        private void SelectingController_ChangeSelectEvent(object sender, ToolEventArgs e)
        {
            if (BindingData != null)
            {
                UpdateVisualState();
            }
        }

        private void TrackViewContainer_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A preview event tunnels down before child elements see it, so the signal goes out
            // wherever in the row the press lands.
            ViewSignalMgr.SendSignal(this, PreviewLeftMouseDown);
        }

        private void AppController_RefreshEvent(object sender, ToolEventArgs e)
        {
            if (BindingData != null)
            {
                UpdateView();
            }
        }

        public IUniqueHashDataProvider BindingData { get; set; }
        public MD5Data DataUniqueHashValue { get; set; }

        public void OnBindingData()
        {
            // Only instrument tracks get an extra child view here; singingTrkView gets its track
            // later, in UpdateView.
            if (BindingData as ITrack is IInstrumentTrack instTrk)
            {
                _instTrkView = new InstrumentTrackView();
                instrumentTrkGrid.Children.Add(_instTrkView);
            }
        }

        public void OnUnbindingData()
        {
            // Both views are detached so a reused container keeps nothing from its previous track.
            singingTrkView.SingingTrack = null;
            instrumentTrkGrid.Children.Clear();
            _instTrkView = null;
        }

        private void UpdateVisualState()
        {
            if (BindingData == null)
                return;
            ITrack track = BindingData as ITrack;
            if (track is ISingingTrack singingTrk)
            {
                // Example: a selected singing track that is not active gets its theme colour as
                // background at 0.4 opacity and a hidden border. An unselected active one gets 0.2
                // opacity and a fully visible border in the same colour.
                var colorCode = TrackWinController.Instance.GetSingerThemeColorCode(singingTrk);
                var backBrush = (Brush)_brushConverter.ConvertFromString(colorCode);
                trkBgGrid.Background = backBrush;
                trkBorder.BorderBrush = backBrush;
                if (track.Selected)
                {
                    trkBgGrid.Opacity = 0.4;
                }
                else
                {
                    trkBgGrid.Opacity = 0.2;
                }
                // activeTrack边框
                if (TrackWinController.Instance.IsActiveSingingTrack(singingTrk))
                {
                    trkBorder.Opacity = 1;
                }
                else
                {
                    trkBorder.Opacity = 0;
                }
            }
            else if (track is IInstrumentTrack instTrk)
            {
                trkBorder.Opacity = 0;
                trkBgGrid.Opacity = 1;
                // The background is reset to the normal brush only when the track is unselected; a
                // selected instrument track keeps whatever brush it already has.
                if (!track.Selected)
                    trkBgGrid.Background = TrackWinStyleHelper.InstTrkBgColor_Normal;
            }
        }

        public void UpdateView()
        {
            // All three views are collapsed first, so a container that is rebound from a singing
            // track to an instrument track, or left unbound, shows nothing from before.
            singingTrkView.Visibility = Visibility.Collapsed;
            instrumentTrkGrid.Visibility = Visibility.Collapsed;
            instrumentTrackSelectView.Visibility = Visibility.Collapsed;
            if (BindingData == null)
                return;

            ITrack track = BindingData as ITrack;
            if (track is ISingingTrack singingTrk)
            {
                singingTrkView.Visibility = Visibility.Visible;
                singingTrkView.SingingTrack = singingTrk;
            }
            else if (track is IInstrumentTrack instTrk)
            {
                instrumentTrkGrid.Visibility = Visibility.Visible;
                instrumentTrackSelectView.Visibility = Visibility.Visible;
                instrumentTrackSelectView.InstrumentTrack = instTrk;
                // This needs OnBindingData to have run for this instrument track, since
                // _instTrkView is created there.
                _instTrkView.InstrumentTrack = instTrk;
                // Forces the instrument view to re-render for the newly assigned track.
                _instTrkView.InvalidateVisual();
            }

            UpdateVisualState();
        }

        private void singingTrkView_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the request handled keeps it from bubbling to an enclosing ScrollViewer,
            // which would otherwise scroll the view into sight.
            e.Handled = true;
        }
    }
}

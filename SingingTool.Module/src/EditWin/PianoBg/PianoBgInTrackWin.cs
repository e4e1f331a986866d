/*
 * Draws only bar and beat lines behind the track window, placed with the track window's
 * scroll/zoom provider. It repaints on the same model, active-track, note, quantize, beat and
 * refresh events as the edit-window background, and also on track-window zoom and area changes.
 * Every handler ends in InvalidateVisual, which triggers OnRender.
 */
using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Model.SingingGeneralConcept;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SingingTool.Library.UI;

namespace SingingTool.Module.EditWin.PianoBg
{
    /// <summary>
    /// FrameworkElement has no background of its own, so everything between the drawn lines stays
    /// transparent.
    /// </summary>
    public class PianoBgInTrackWin:FrameworkElement
    {
        /// <summary>
        /// Unlike the edit-window pens these are opaque: gray-toned bar lines and near-black beat
        /// lines.
        /// </summary>
        Pen _drawBarLinePen = new Pen(new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 107, 106, 106)), 1);
        Pen _drawQuantizeLinePen = new Pen(Brushes.Gray, 0.5);
        Pen _drawBeatLinePen = new Pen(new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 22, 24, 27)), 1);
        Pen _drawKeyLinePen = new Pen(Brushes.Gray, 1);
        public PianoBgInTrackWin()
        {
            DashStyle dashStyle = new DashStyle();
            dashStyle.Offset = 0;
            dashStyle.Dashes = new DoubleCollection();
            dashStyle.Dashes.Add(2);
            dashStyle.Dashes.Add(5);
            _drawQuantizeLinePen.DashStyle = dashStyle;
           
            SingingTool.Controller.BaseController.ChangeAppModelEvent += BaseController_ChangeAppModelEvent;
            SingingTool.Controller.BaseController.ChangeActiveSingTrackEvent += BaseController_ChangeActiveSingTrackEvent;

            SingingTool.Controller.EditWinController.ChangeNoteEvent += EditWinController_ChangeNoteEvent;
            SingingTool.Controller.NotesParamController.ParamNoteChangedEvent += EditWinController_ChangeNoteEvent;
            SingingTool.Controller.AppController.RefreshEvent += AppController_RefreshEvent;
            SingingTool.Controller.BaseController.QuantizeChangeEvent += AppController_QuantizeChangeEvent;
            SingingTool.Controller.BeatController.BeatChangedEvent += BeatController_BeatChangedEvent;


            // Track-window zoom and area events are used here instead of the edit-window ones,
            // because the horizontal mapping comes from the track window's provider.
            SingingTool.Controller.TrackWinController.ChangeTrackWinZoomEvent += TrackWinController_ChangeTackWinZoomLevelEvent;
            SingingTool.Controller.TrackWinController.ChangeTrackAreaEvent += TrackWinController_ChangeTrackAreaEvent;
        }

        private void TrackWinController_ChangeTrackAreaEvent(object sender, ToolEventArgs e)
        {
            this.InvalidateVisual();
        }

        private void BeatController_BeatChangedEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void TrackWinController_ChangeTackWinZoomLevelEvent(object sender, ToolEventArgs e)
        {
            this.InvalidateVisual();
           
        }



        private void AppController_QuantizeChangeEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }
        private void AppController_RefreshEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }
        private void EditWinController_ChangeNoteEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void BaseController_ChangeActiveSingTrackEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }
        private void BaseController_ChangeAppModelEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }
        void UpdateView()
        {
            this.InvalidateVisual();
        }

       
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Fetched on each render rather than stored in a field, so it reflects whatever
            // provider TrackWinController holds at that moment.
            IScrollZoomInfoProvider scrollZoomInfoProvider = TrackWinController.Instance.TrackWinScrollZoomInfoProvider;

            // Beats come from the same AppModel the edit window reads, so both windows lay out
            // bars from one beat list.
            IReadOnlyList<ISongBeat> beatList = (EditWinController.Instance).AppModel.ReadOnlyBeatList;

            // This is the same time-line call as in the edit window, but it is given the
            // track-window provider.
            Common.TimeLinePainter.DrawTimeLine(drawingContext, _drawBarLinePen, _drawBeatLinePen, scrollZoomInfoProvider, beatList, 0, 0, ActualHeight, ActualWidth, true, true);
        }
    }
}

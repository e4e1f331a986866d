/*
 * Paints the edit window's piano-roll background: black-key row shading, dashed quantize grid
 * lines, horizontal key lines, and bar and beat lines, all placed with the edit window's
 * scroll/zoom provider. Every subscribed controller event ends in InvalidateVisual, so WPF calls
 * OnRender again. OnRender reads zoom and offsets fresh each time and converts the unit offsets to
 * pixels. It then hands them to PianoBgPainter and the shared time-line painter in a fixed order,
 * so each later layer is drawn over the earlier ones.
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
    class PianoBgInEditWin:Border
    {
        /// <summary>
        /// All four pens share the same half-transparent gray and differ only in width: 1.5 for
        /// bars, 0.7 for quantize lines, and 1 for beats and keys.
        /// </summary>
        Pen _drawBarLinePen = new Pen(new SolidColorBrush(System.Windows.Media.Color.FromArgb(128, 107, 106, 106)), 1.5);

        Pen _drawQuantizeLinePen = new Pen(new SolidColorBrush(System.Windows.Media.Color.FromArgb(128, 107, 106, 106)), 0.7);
        Pen _drawBeatLinePen = new Pen(new SolidColorBrush(System.Windows.Media.Color.FromArgb(128, 107, 106, 106)), 1);
        Pen _drawKeyLinePen = new Pen(new SolidColorBrush(System.Windows.Media.Color.FromArgb(128, 107, 106, 106)), 1);
        /// <summary>
        /// Opaque fill for the rows of black keys, drawn before any lines so the lines stay visible
        /// on top of it.
        /// </summary>
        Brush _blackKeyBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 22, 24, 27));
        IScrollZoomInfoProvider _scrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;
        public PianoBgInEditWin()
        {
            // Border.OnRender paints this half-transparent background, and it is drawn first
            // through the base.OnRender call.
            this.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(128, 40, 44, 48));

            // WPF dash lengths are multiples of the pen thickness, so 2 on and 4 off with a 0.7
            // pen gives dashes of about 1.4 px and gaps of about 2.8 px.
            System.Windows.Media.DashStyle dashStyle = new System.Windows.Media.DashStyle();
            dashStyle.Offset = 0;
            dashStyle.Dashes = new System.Windows.Media.DoubleCollection();
            dashStyle.Dashes.Add(2);
            dashStyle.Dashes.Add(4);
            _drawQuantizeLinePen.DashStyle = dashStyle;
           
            SingingTool.Controller.BaseController.ChangeAppModelEvent += BaseController_ChangeAppModelEvent;
            SingingTool.Controller.BaseController.ChangeActiveSingTrackEvent += BaseController_ChangeActiveSingTrackEvent;

            SingingTool.Controller.EditWinController.ChangeNoteEvent += EditWinController_ChangeNoteEvent;
            // Parameter-note changes reuse the note handler because both only need a repaint.
            SingingTool.Controller.NotesParamController.ParamNoteChangedEvent += EditWinController_ChangeNoteEvent;
            SingingTool.Controller.AppController.RefreshEvent += AppController_RefreshEvent;
            SingingTool.Controller.BaseController.QuantizeChangeEvent += AppController_QuantizeChangeEvent;
            SingingTool.Controller.BaseController.ChangeEditWinZoomEvent += BaseController_ChangeEditWinZoomEvent;
            SingingTool.Controller.BaseController.ChangeEditAreaEvent += BaseController_ChangeEditAreaEvent;
            SingingTool.Controller.BeatController.BeatChangedEvent += BeatController_BeatChangedEvent;
        }

        private void BeatController_BeatChangedEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        void BaseController_ChangeEditAreaEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void BaseController_ChangeEditWinZoomEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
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
        /// <summary>
        /// Invalidation only queues a render, so several events raised before the next frame lead
        /// to a single OnRender pass.
        /// </summary>
        void UpdateView()
        {
            this.InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            double pixPerPos = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            double pixPerHeight = _scrollZoomInfoProvider.CurrentVerticalPixPerUnit();
           
            // Offsets are in units; each is multiplied by its pixels-per-unit value below to give
            // the pixel scroll offset the painters expect.
            double horizOffsetPos= _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit;
            double vertOffsetHeightUnit = _scrollZoomInfoProvider.CurrentVerticalOffsetUnit;
          

            //画量化线
            double quantize = ( EditWinController.Instance).QuantizeLengthInPos;
            // Grid spacing in pixels. A quantize length of 120 positions at 0.1 pixels per
            // position gives 12 px; anything under 3 px is skipped by the painter.
            double pixPerQuantize = quantize * pixPerPos;

           

            IReadOnlyList<ISongBeat> beatList = (EditWinController.Instance).AppModel.ReadOnlyBeatList;

            // Layer order matters: row shading first, then quantize lines, key lines, and finally
            // bar and beat lines on top.
            PianoBgPainter.DrawBlackKeyBg(drawingContext,pixPerHeight,vertOffsetHeightUnit*pixPerHeight, _blackKeyBrush,ActualWidth,ActualHeight);
            PianoBgPainter.DrawQuantizeLines(drawingContext, pixPerPos, horizOffsetPos*pixPerPos, pixPerQuantize, _drawQuantizeLinePen, ActualWidth, ActualHeight);
            PianoBgPainter.DrawKeyLines(drawingContext, pixPerHeight, vertOffsetHeightUnit * pixPerHeight, _drawKeyLinePen, ActualWidth, ActualHeight);
            // The height argument comes before the width argument in this call.
            Common.TimeLinePainter.DrawTimeLine(drawingContext, _drawBarLinePen, _drawBeatLinePen, _scrollZoomInfoProvider, beatList, 0, 0,  ActualHeight,ActualWidth, true, true);
        }
    }
}

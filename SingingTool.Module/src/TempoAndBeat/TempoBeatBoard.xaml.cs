/*
 * Hosts the tempo lane and the time-signature lane, along with a floating tag view for each, and
 * keeps them current from the tempo, beat, edit-mode and refresh events raised by the static
 * controllers. One scroll/zoom provider, handed in through
 * SetScrollZoomInfoProviderForTempoAndBeat, is shared by all four child views. It must be set
 * before UpdateView runs, because UpdateView reads it to scroll and size both boards.
 */
using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;
using SingingTool.Model.SingingGeneralConcept;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.TempoAndBeat
{
    /// <summary>
    /// TempoBeatBoard.xaml 的交互逻辑
    /// </summary>
    public partial class TempoBeatBoard : UserControl
    {
        public TempoBeatBoard()
        {
            InitializeComponent();

            floatingTempoTagView.FloatingTagInfoProvider = new FloatingTempoTagInfoProvider();
            floatingBeatTagView.FloatingTagInfoProvider = new FloatingBeatTagInfoProvider();

            // A tempo change refreshes only the tempo floating tags and a beat change only the
            // beat ones; a general refresh updates both.
            TempoController.TempoChangedEvent += TempoController_TempoChangedEvent;
            BeatController.BeatChangedEvent += BeatController_BeatChangedEvent;
            AppController.ChangeEditModeEvent += AppController_ChangeEditModeEvent;
            AppController.RefreshEvent += AppController_RefreshEvent;
        }

        private void AppController_RefreshEvent(object sender, ToolEventArgs e)
        {
            floatingBeatTagView.Update();
            floatingTempoTagView.Update();
        }

        private void AppController_ChangeEditModeEvent(object sender, ToolEventArgs e)
        {
            // The whole lane, markers and floating tags included, takes hits only in note edit
            // mode (where tempos and time signatures are edited); parameter mode makes it
            // click-through.
            if (AppController.Instance.AppStatus.EditMode != EditMode.EditNote) // 如果currEditMode不是编辑曲速节拍，那么不可编辑。
            {
                this.IsHitTestVisible = false;
            }
            else
            {
                this.IsHitTestVisible = true;
            }
        }

        private void BeatController_BeatChangedEvent(object sender, ToolEventArgs e)
        {
            floatingBeatTagView.Update();
        }

        private void TempoController_TempoChangedEvent(object sender, ToolEventArgs e)
        {
            floatingTempoTagView.Update();
        }

        // 控制画线布局
        public void UpdateView()
        {
            double pixPerUnit = this._scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();

            // The provider keeps the offset in model units, so it is scaled by the current zoom;
            // for example, an offset of 480 units at 0.5 px per unit scrolls to 240 px.
            scrollView.ScrollToHorizontalOffset(this._scrollZoomInfoProvider.CurrentHorizontalOffsetUnit * pixPerUnit);

            // The width is whichever is larger, the content's length in pixels or the control's
            // own width, so short content still fills the view; for example, 1000 units at 0.5
            // gives 500 px, which is raised to an ActualWidth of 800.
            double theWidth = Math.Max(this._scrollZoomInfoProvider.ContentUnitSizeInTotal.Width * pixPerUnit, ActualWidth);

            tempoBoard.Width = theWidth;
            tempoBoard.UpdateSubviewLayout();

            beatBoard.Width = theWidth;
            beatBoard.UpdateSubviewLayout();
        }

        private IScrollZoomInfoProvider _scrollZoomInfoProvider;
        public void SetScrollZoomInfoProviderForTempoAndBeat(IScrollZoomInfoProvider provider)
        {
            _scrollZoomInfoProvider = provider;

            // Every child gets the same provider object, so both boards and both floating views
            // place tags with one zoom and one offset.
            tempoBoard.ScrollZoomInfoProvider = provider;
            beatBoard.ScrollZoomInfoProvider = provider;
            floatingBeatTagView.ScrollZoomInfoProvider = provider;
            floatingTempoTagView.ScrollZoomInfoProvider = provider;
        }
    }
}

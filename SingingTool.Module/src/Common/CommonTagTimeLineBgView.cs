using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;
using SingingTool.Model.Singer;
using SingingTool.Model.SingingGeneralConcept;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SingingTool.Module.Common
{
    //音符编辑与轨道界面 共用的Tag时间BG轴
    public class CommonTagTimeLineBgView : Border
    {
        public CommonTagTimeLineBgView()
        {
            this.Background = Brushes.Transparent;
            this.ClipToBounds = true;//设置为true 以免炸内存
#if !Open_Source_Version
            BaseController.ChangeAppModelEvent += BaseController_ChangeAppModelEvent;
            EditWinController.ChangeNoteEvent += EditWinController_ChangeNoteEvent;
            NotesParamController.ParamNoteChangedEvent += EditWinController_ChangeNoteEvent;
            TrackWinController.ChangeTrackEvent += TrackWinController_ChangeTrackEvent;
            AppController.RefreshEvent += AppController_RefreshEvent;
            BeatController.BeatChangedEvent += BeatController_BeatChangedEvent;
#endif
        }

        private void BeatController_BeatChangedEvent(object sender, ToolEventArgs e)
        {
            this.InvalidateVisual();
        }

        private void AppController_RefreshEvent(object sender, ToolEventArgs e)
        {
            this.InvalidateVisual();
        }

        private void TrackWinController_ChangeTrackEvent(object sender, ToolEventArgs e)
        {
            this.InvalidateVisual();
        }

        private void EditWinController_ChangeNoteEvent(object sender, ToolEventArgs e)
        {
            this.InvalidateVisual();
        }

#if !Open_Source_Version
        private void BaseController_ChangeAppModelEvent(object sender, ToolEventArgs e)
        {
            this.InvalidateVisual();
        }
#endif

        /// <summary>
        /// 继承显示参数提供器
        /// </summary>
        protected virtual IScrollZoomInfoProvider ScrollZoomInfoProvider { get => null; }

        private Pen _drawBarLinePen = new Pen(new SolidColorBrush(Color.FromArgb(255, 107, 106, 106)), 1.5);

        private Pen _drawBeatLinePen = new Pen(new SolidColorBrush(Color.FromArgb(128, 107, 106, 106)), 1);

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
#if !Open_Source_Version
            IAppModel appModel = AppController.Instance.AppModel;
            if (appModel != null)
            {
                IReadOnlyList<ISongBeat> beatLst = appModel.ReadOnlyBeatList;
                if (beatLst.Count > 0)
                {
                    TimeLinePainter.DrawTimeLine(drawingContext,
                        _drawBarLinePen,
                        _drawBeatLinePen,
                        ScrollZoomInfoProvider,
                        beatLst,
                        0, ActualHeight / 2,
                        ActualHeight,
                        ActualWidth,
                        true, true);
                }
            }
#endif
        }

    }
}

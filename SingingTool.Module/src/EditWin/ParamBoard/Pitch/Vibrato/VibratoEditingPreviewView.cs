/*
 * Draws, with Direct2D, the vibrato currently being edited over the pitch editor. For each note in
 * the controller's editing list that overlaps the visible range, it fills the note's back area and
 * the vibrato line's back area, then strokes a polyline through that note's vibrato nodes. Every
 * controller event only calls UpdateView, which toggles visibility and asks for a redraw. DoRender
 * clears the surface and draws only in the vibrato edit-preview input mode of pitch editing, and
 * only when both scroll offsets are non-negative. Render exceptions passed in by the base class
 * are logged.
 */
using SharpDX;
using SharpDX.Direct2D1;
using SingingTool.Controller;
using SingingTool.Controller.Util;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;
using SingingTool.Model.Line;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.EditWin.ParamBoard.Pitch.Vibrato
{
    class VibratoEditingPreviewView : PitchLinePainterView
    {
        /// <summary>
        /// When true, IsValidMode is false, so the view hides on the next update and DoRender draws
        /// nothing.
        /// </summary>
        public bool IsPreviewMode { get; set; }

        private IScrollZoomInfoProvider _scrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;

        public VibratoEditingPreviewView()
        {
            // Rendering goes through the base class's asynchronous path, so each event handler
            // below only toggles visibility and requests a redraw.
            IsAsyncRenderMode = true;
            AppController.ChangeLineParamInputMode += AppController_ChangeLineParamInputMode;
            AppController.RefreshEvent += AppController_RefreshEvent;
            BaseController.ChangeEditWinZoomEvent += BaseController_ChangeEditWinZoomEvent;
            BaseController.ChangeEditAreaEvent += BaseController_ChangeEditAreaEvent;
            VibratoParamController.ChangeEditingVibratoEvent += VibratoParamController_ChangeEditingVibratoEvent;
        }

        private void VibratoParamController_ChangeEditingVibratoEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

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

        //输入模式变更
        private void AppController_ChangeLineParamInputMode(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        //重新计算当前模式和状态
        private void UpdateView()
        {
            // Hidden first and shown again only when IsValidMode holds; InvalidateVisual is
            // requested only in that case.
            Visibility = Visibility.Hidden;

            if (IsValidMode())
            {
                Visibility = Visibility.Visible;
                InvalidateVisual();
            }
        }

        //试下当前时候是有效模式
        private bool IsValidMode()
        {
            IAppStatus appStatus = AppController.Instance.AppStatus;
            return appStatus.EditMode == EditMode.EditParam 
                && appStatus.EditParamType == ParamType.Pitch 
                && appStatus.LineParamInputMode == LineParamInputMode.VibratoEditPreview
                && !IsPreviewMode;
        }

        private bool IsNoteVisible(INote note)
        {
            // A note counts as visible when its span overlaps the range from the horizontal offset
            // to that offset plus ContentUnitSizeInTotal.Width; with offset 1000 and width 4000, a
            // note from 500 to 900 is skipped and one from 4800 to 5200 is drawn.
            if (note.StartPos + note.WidthPos < _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit)
                return false;
            if (note.StartPos > _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit + _scrollZoomInfoProvider.ContentUnitSizeInTotal.Width)
                return false;
            return true;
        }

        //从参数数据获取点 rawVector2
        private SharpDX.Mathematics.Interop.RawVector2 GetRawVector2ByNode(LineParamNode node, double pixPerPos, double visibleOffsetPos, 
            double pixPerKey, double visibleOffsetKey)
        {
            // Cast to float because Direct2D points are single precision; position and pitch both
            // go through PitchPointConverter with the scroll offsets.
            return new SharpDX.Mathematics.Interop.RawVector2
            {
                X = (float)PitchPointConverter.GetPointX(node.Pos, pixPerPos, visibleOffsetPos),
                Y = (float)PitchPointConverter.GetPointY(node.Value, pixPerKey, visibleOffsetKey)
            };
        }

        private void RenderVibratoForNote(INote note, RenderTarget renderTarget)
        {
            IReadOnlyList<LineParamNode> nodeList = VibratoParamController.Instance.GetEditingVibratoNodeListForNote(note);
            if(nodeList == null || nodeList.Count == 0)
            {
                return;
            }

            double pixPerPos = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            double pixPerKey = _scrollZoomInfoProvider.CurrentVerticalPixPerUnit();
            double visibleOffsetPos = _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit;
            double visibleOffsetKey = _scrollZoomInfoProvider.CurrentVerticalOffsetUnit;

            // Drawing stops after the first point more than 5 pixels past the right edge, so the
            // segment that leaves the view is still drawn.
            double maxX = ActualWidth + 5;
            // Negative offsets end drawing for this note; DoRender checks the same condition
            // before any note is drawn.
            if (visibleOffsetPos < 0 || visibleOffsetKey < 0)
            {
                return;
            }

            int startIndex = 0;
            for(int i = 0; i < nodeList.Count; i++)
            {
                var node = nodeList[i];
                // Finds the first node right of the offset and steps back one, so the segment
                // entering from the left edge is drawn: with nodes at 100, 200 and 300 and offset
                // 250, drawing starts at 200. If no node is right of the offset, startIndex stays
                // 0 and the whole list is walked.
                if(node.Pos > visibleOffsetPos)
                {
                    startIndex = i - 1;
                    break;
                }
            }
            // Clamps the -1 produced when the very first node is already right of the offset.
            startIndex = Math.Max(0, startIndex);   //中间部分有一截是不会被显示的，所以要往前再倒一个

            PathGeometry pathGeometry = new PathGeometry(D2DFactory);
            GeometrySink geometrySink = pathGeometry.Open();

            LineParamNode startNode = nodeList[startIndex];
            //node to vector2
            SharpDX.Mathematics.Interop.RawVector2 startVector2 = GetRawVector2ByNode(startNode, pixPerPos, visibleOffsetPos,
                pixPerKey, visibleOffsetKey);
            // A hollow figure that is later ended open, so the path is stroked as a polyline and
            // never filled or closed.
            geometrySink.BeginFigure(startVector2
                , FigureBegin.Hollow);
            // The loop starts at startIndex again, so its first AddLine goes to the same point the
            // figure began at.
            for (int i = startIndex; i < nodeList.Count; i++)
            {
                LineParamNode node = nodeList[i];

                //node to vector2
                SharpDX.Mathematics.Interop.RawVector2 vector2 = GetRawVector2ByNode(node, pixPerPos, visibleOffsetPos,
                    pixPerKey, visibleOffsetKey);

                geometrySink.AddLine(vector2);
                if (vector2.X > maxX)
                {
                    break;
                }
            }
            geometrySink.EndFigure(FigureEnd.Open);
            geometrySink.Close();

            //面
            SolidColorBrush brushRect = new SolidColorBrush(renderTarget, new SharpDX.Mathematics.Interop.RawColor4(1f, 1f, 1f, 0.2f));
            // The note's back area is filled with translucent white and outlined before the line
            // is drawn, so the line stays on top of it.
            SolidColorBrush brushRectOutline = new SolidColorBrush(renderTarget, new SharpDX.Mathematics.Interop.RawColor4(1f, 1f, 1f, 0.8f));

            Rect noteBackAreaRect = VibratoParamController.Instance.GetBackAreaRectForNote(note, _scrollZoomInfoProvider);
            SharpDX.Mathematics.Interop.RawRectangleF hightlightRect = new SharpDX.Mathematics.Interop.RawRectangleF((float)noteBackAreaRect.X,
                (float)noteBackAreaRect.Y, (float)noteBackAreaRect.Right, (float)noteBackAreaRect.Bottom);
            renderTarget.FillRectangle(hightlightRect, brushRect);
            renderTarget.DrawRectangle(hightlightRect, brushRectOutline, 1f);

            //背后参考区域
            SolidColorBrush brushRect2 = new SolidColorBrush(renderTarget, new SharpDX.Mathematics.Interop.RawColor4(1f, 1f, 1f, 0.2f));
            SolidColorBrush brushRectOutline2 = new SolidColorBrush(renderTarget, new SharpDX.Mathematics.Interop.RawColor4(0.5294118f, 0.80784315f, 0.98039216f, 1f));

            // The vibrato line's back area comes from the controller without reference to the note
            // and is drawn after the note's area, once for each visible note.
            Rect vibratoLineBackAreaRect = VibratoParamController.Instance.GetBackAreaRectForVibratoLine(_scrollZoomInfoProvider);
            SharpDX.Mathematics.Interop.RawRectangleF hightlightRect2 = new SharpDX.Mathematics.Interop.RawRectangleF((float)vibratoLineBackAreaRect.X,
                (float)vibratoLineBackAreaRect.Y, (float)vibratoLineBackAreaRect.Right, (float)vibratoLineBackAreaRect.Bottom);
            renderTarget.FillRectangle(hightlightRect2, brushRect2);
            renderTarget.DrawRectangle(hightlightRect2, brushRectOutline2, 0.8f);

            //线
            SolidColorBrush brushLine = new SolidColorBrush(renderTarget, new SharpDX.Mathematics.Interop.RawColor4(1, 1, 1, 1));
            // A 2.5-pixel white stroke of the node path, drawn last over both areas.
            renderTarget.DrawGeometry(pathGeometry, brushLine, 2.5f);

            // The brushes made above are disposed here, along with the geometry and its sink.
            brushRect.Dispose();
            brushRectOutline.Dispose();
            brushRect2.Dispose();
            brushRectOutline2.Dispose();
            brushLine.Dispose();
            geometrySink.Dispose();
            pathGeometry.Dispose();
        }

        //DX绘制当前正在编辑中的颤音
        private void RenderEditingVibrato(RenderTarget renderTarget)
        {
            // Each visible note in the controller's editing list is drawn separately, with its own
            // path and brushes.
            IReadOnlyCollection<INote> noteList = VibratoParamController.Instance.GetEditingVibratoNoteList();
            if(noteList != null && noteList.Count > 0)
            {
                foreach(INote note in noteList)
                {
                    if(IsNoteVisible(note))
                    {
                        RenderVibratoForNote(note, renderTarget);
                    }
                }
            }
        }

        protected override void DoRender(RenderTarget renderTarget)
        {
            // Clearing comes before any check, so an invalid mode or a hidden view leaves an empty
            // surface instead of the last frame.
            renderTarget.Clear(null);
            if (!IsValidMode() || Visibility != Visibility.Visible)
            {
                return;
            }

            if (_scrollZoomInfoProvider.CurrentHorizontalOffsetUnit < 0 || _scrollZoomInfoProvider.CurrentVerticalOffsetUnit < 0)
            {
                return;
            }

            RenderEditingVibrato(renderTarget);
        }

        protected override void HandleRenderException(Exception e)
        {
            // Passes render exceptions handed over by the base class to LogController.
            LogController.Instance.LogException(e);
        }
    }
}

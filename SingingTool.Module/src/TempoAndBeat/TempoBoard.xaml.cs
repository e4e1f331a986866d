/*
 * Draws each tempo as a TagView on a canvas, placed at pixels-per-unit times its position, and
 * turns mouse input on the board and on its tags into selection, insertion, editing, deletion and
 * drag-to-move requests to the controllers. Tag clicks arrive through HandleViewSignal: a plain
 * left press arms a drag and records the start point, moves update _currPoint, and the release
 * converts the pixel distance into a quantized position offset. While dragging,
 * MovingTagsIndicatorMgr calls back LayoutMovingTagIndicators and CanvasToPlaceTagIndicators to
 * draw previews. _previousSelectHitTempoIndex carries the anchor for Shift range selection between
 * clicks.
 */
using SingingTool.Helper;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;
using SingingTool.Model.SingingGeneralConcept;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace SingingTool.Module.TempoAndBeat
{
    /// <summary>
    /// TempoBoard.xaml 的交互逻辑
    /// </summary>
    public partial class TempoBoard : UserControl,IViewSignalReceiver,IMovingTagsOwner
    {

        public TempoBoard()
        {
            InitializeComponent();

            // The manager gets this board as its owner, which is how it reaches the layout and
            // canvas callbacks during a drag.
            _indicatorMgr = new MovingTagsIndicatorMgr(this);

            // Model changes, refreshes and tempo changes all rebuild the canvas, while a selection
            // change only restyles the existing tags.
            Controller.BaseController.ChangeAppModelEvent += BaseController_ChangeAppModelEvent;
            Controller.AppController.RefreshEvent += AppController_RefreshEvent;
            Controller.TempoController.TempoChangedEvent += TempoBeatController_TempoChangedEvent;
            Controller.SelectingController.ChangeSelectEvent += SelectingController_ChangeSelectEvent;

            MouseDoubleClick += TempoBoard_MouseDoubleClick; 
            MouseRightButtonDown += TempoBoard_MouseRightButtonDown;
        }

        private void TempoBoard_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            double pixPerUnit = ScrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            // The click X is divided by pixels per unit and truncated, with no snapping to the
            // quantize grid; for example, 300 px at 0.25 px per unit gives position 1200.
            int posOfClickPoint = (int)(e.GetPosition(canvas).X / pixPerUnit);
            ContextMenu = Controller.TagSettingController.Instance.BuildPopupMenu(posOfClickPoint, true);
        }

        private void SelectingController_ChangeSelectEvent(object sender, ToolEventArgs e)
        {
            if (Visibility != Visibility.Hidden)
            {
                foreach (var item in canvas.Children)
                {
                    if (item is TagView)
                    {
                        (item as TagView).UpdateUiForStates();
                    }
                }
            }

            // Any selection change sends the Shift-range anchor back to the first tempo.
            _previousSelectHitTempoIndex = 0;
        }

        private int GetQuantizePos()
        {
            return Controller.AppController.Instance.QuantizeLengthInPos;
        }

        private void TempoBoard_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only double-clicks that start on a Grid, meaning the board background, insert a
            // tempo; double-clicks on a tag come in as a tag signal instead.
            if(!(e.OriginalSource is Grid))
            {
                return;
            }

            double pixelPerPos = this.ScrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            int quantizePos = GetQuantizePos();

            // The position is floored to the quantize grid; for example, 250 px at 0.5 px per unit
            // is 500, and 500 / 120 truncates to 4, giving position 480.
            int posAt = ((int)(e.GetPosition(this).X / pixelPerPos / quantizePos)) * quantizePos;

            Controller.TagSettingController.Instance.InsertTempoAtPos(posAt);
        }

        public IScrollZoomInfoProvider ScrollZoomInfoProvider { get; set; }

        private void TempoBeatController_TempoChangedEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_RefreshEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void BaseController_ChangeAppModelEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void UpdateView()
        {
            // A full rebuild: the existing children are dropped and one tag per tempo is created
            // in list order.
            canvas.Children.Clear();

            IReadOnlyList<ISongTempo> tempoList = Controller.TempoController.Instance.GetTempoList();

            double pixPerPos = this.ScrollZoomInfoProvider.CurrentHorizontalPixPerUnit();

            foreach (var item in tempoList)
            {
                TagView tempoTagView = new TagView();
                tempoTagView.BindData(item);
                tempoTagView.SetTagText(item.ToString());
                tempoTagView.SetValue(Canvas.LeftProperty, pixPerPos * item.Pos);

                canvas.Children.Add(tempoTagView);
            }
        }

        public void UpdateSubviewLayout()
        {
            // With tags already on the canvas only their left offsets are recomputed for the new
            // zoom, which relies on each TagView there being bound to an ISongTempo; an empty
            // canvas is rebuilt from the controller's list.
            if (canvas.Children.Count > 0)
            {
                double pixPerPos = this.ScrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
                foreach (var item in canvas.Children)
                {
                    if (item is TagView)
                    {
                        TagView tempoTagView = item as TagView;
                        tempoTagView.SetValue(Canvas.LeftProperty, pixPerPos * (tempoTagView.BindedData as ISongTempo).Pos);
                    }
                }
            }
            else
            {
                UpdateView();
            }
        }

        /// <summary>
        /// _startPoint and _currPoint are canvas coordinates of the drag's start and of the latest
        /// mouse position; _canBeMoved is set only by a plain left press and gates the move and
        /// release handling.
        /// </summary>
        int _previousSelectHitTempoIndex;
        MovingTagsIndicatorMgr _indicatorMgr;
        Point _startPoint;
        Point _currPoint;
        bool _canBeMoved;

        private int GetIndexOfTempo(ISongTempo tempo)
        {
            // A linear scan by reference that keeps the last match; the result is -1 when the
            // tempo is not in the list.
            int theIndex = -1;
            IReadOnlyList<ISongTempo> tempoList = Controller.TempoController.Instance.GetTempoList();

            for (int i = 0; i < tempoList.Count; i++)
            {
                if (tempoList[i] == tempo)
                {
                    theIndex = i;
                }
            }

            return theIndex;
        }

        public bool HandleViewSignal(string signalName, object sender, object data)
        {
            // Every signal is expected to come from a TagView bound to an ISongTempo.
            ISongTempo hittedTempo = (sender as TagView).BindedData as ISongTempo;

            if (signalName.Equals(TagView.LeftMouseDownInTag))
            {
                // Cleared on each left press, so Ctrl and Shift clicks never start a drag.
                _canBeMoved = false;

                MouseEventArgs args = data as MouseEventArgs;

                if (KeyboardHelper.IsCtrlDown) // 如果按下“Ctrl”键，那么“ctrl”多选操作，不改变后续的Moving判定状态。
                {
                    Controller.SelectingController.Instance.SelectTempo(hittedTempo, false);
                    _previousSelectHitTempoIndex = GetIndexOfTempo(hittedTempo);
                }
                else if (KeyboardHelper.IsShiftDown)//如果按下“Shift”键，那么“shift”连续多选操作，不改变后续的Moving判定状态。
                {
                    // The range is inclusive and runs in either direction; for example, with the
                    // anchor at 4 and a click on 1, tempos 1 through 4 are selected.
                    int currSelectTempoIndex = GetIndexOfTempo(hittedTempo);
                    int minIndex = Math.Min(_previousSelectHitTempoIndex, currSelectTempoIndex);
                    int maxIndex = Math.Max(_previousSelectHitTempoIndex, currSelectTempoIndex);

                    IReadOnlyList<ISongTempo> tempoList = Controller.TempoController.Instance.GetTempoList();

                    IList<ISongTempo> tempoSectionList = new List<ISongTempo>();
                    for (int i = minIndex; i <= maxIndex; i++)
                    {
                        tempoSectionList.Add(tempoList[i]);
                    }

                    // The anchor is saved across the selection call because this board's
                    // selection-change handler resets it to 0, and consistent Shift clicks must
                    // keep extending from the same anchor.
                    int prevSelTempoIndex = _previousSelectHitTempoIndex;
                    Controller.SelectingController.Instance.SelectTempoList(tempoSectionList, true);
                    _previousSelectHitTempoIndex = prevSelTempoIndex;
                }
                else
                {
                    if (!hittedTempo.Selected) // 如果点中的时间矢量没有被选中
                    {
                        Controller.SelectingController.Instance.SelectTempo(hittedTempo, true); // 单选此矢量标记
                        _previousSelectHitTempoIndex = GetIndexOfTempo(hittedTempo);
                    }

                    // An already-selected tempo keeps the current multi-selection, so the whole
                    // group is dragged together.
                    _startPoint = args.GetPosition(canvas);
                    InitMovingTagsIndicatorWithHittedTempo(hittedTempo);
                    _canBeMoved = true;
                }
            }
            else if (signalName.Equals(TagView.DbClickInTag))
            {
                SetTempoInner(sender as TagView);
            }
            else if (signalName.Equals(TagView.RightMouseDownInTag))
            {
                if (!hittedTempo.Selected) // 如果点中的时间矢量没有被选中
                {
                    Controller.SelectingController.Instance.SelectTempo(hittedTempo, true); // 单选此矢量标记
                    _previousSelectHitTempoIndex = GetIndexOfTempo(hittedTempo);
                }

                PopupMenuOnTempo(sender as TagView);
            }
            else if (signalName.Equals(TagView.LeftMouseMoveInTag))
            {
                if (_canBeMoved)
                {
                    MouseEventArgs args = data as MouseEventArgs;
                    _currPoint = args.GetPosition(canvas);

                    // The manager calls back LayoutMovingTagIndicators, which reads the _currPoint
                    // stored just above.
                    _indicatorMgr.LayoutAndShowIndicators();
                }
            }
            else if (signalName.Equals(TagView.LeftMouseUpInTag))
            {
                if (_canBeMoved)
                {
                    MouseEventArgs args = data as MouseEventArgs;
                    _currPoint = args.GetPosition(canvas);

                    _indicatorMgr.RemoveIndicators();

                    // No move is issued when the mouse returns to its start or when the drag
                    // rounds to a zero offset.
                    if (!_currPoint.Equals(_startPoint))
                    {
                        int posOffset = CalcMovingTempoPosOffset(ref _startPoint, ref _currPoint);
                        if (posOffset != 0)
                        {
                            Controller.TempoController.Instance.MoveSelectedTempos(posOffset); // 移动曲速时间矢量，触发一个移动曲速的command。
                        }
                    }
                }
            }

            // Every signal is reported as handled.
            return true;
        }

        private void InitMovingTagsIndicatorWithHittedTempo(ISongTempo hittedTempo)
        {
            IList<ISongTempo> selectTempos = Controller.TempoController.Instance.GetAllSelectedTempos();
            if (selectTempos.Count > 0)
            {
                // The indicator manager takes plain objects, so the tempos are copied into an
                // object list; with nothing selected, no indicators are set up.
                IList<object> tempoObjectList = new List<object>();
                foreach (var item in selectTempos)
                {
                    tempoObjectList.Add(item);
                }

                _indicatorMgr.InitIndicators(tempoObjectList, hittedTempo, selectTempos[0]);
            }
        }

        // 不允许时间矢量移动到开始时间以前（根据对齐规则，第0个小节紧贴time.bar==0的位置）。时间矢量不能越界。
        private int CalcMovingTempoPosOffset(ref Point startPoint, ref Point currPoint)
        {
            int posOfMoving = 0;
            // When the leftmost dragged tempo is the first tempo in the list, the offset stays 0,
            // so any group that contains it cannot move.
            if (_indicatorMgr.LeftMostData != Controller.TempoController.Instance.GetTempoList()[0])
            {
                double pixPerPos = ScrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
                int quantizePos = Controller.AppController.Instance.QuantizeLengthInPos;

                if (_indicatorMgr.AnchorData != null)
                {
                    ISongTempo anchorTempo = _indicatorMgr.AnchorData as ISongTempo;

                    // Snapping is done on the anchor tempo's position plus the pixel delta, not on
                    // the raw mouse X. For example, an anchor at 960 with 0.5 px per unit sits at
                    // 480 px; a 70 px drag gives 550 px, which is 1100 units, rounds to 9 × 120 =
                    // 1080, and yields an offset of 120.
                    double pointXAfterMove = pixPerPos * (anchorTempo).Pos + (currPoint.X - startPoint.X);

                    posOfMoving = ParsePosToFitQuantizeRound(pointXAfterMove, pixPerPos, quantizePos) - anchorTempo.Pos;

                    posOfMoving = RestrictMovePosOffset(posOfMoving, ((_indicatorMgr.LeftMostData as ISongTempo).Pos), quantizePos);
                }
            }

            // 最终的结果一定是adjust的整数倍，且结果一定有意义（矢量位于正数坐标系）。

            return posOfMoving;
        }

        private int RestrictMovePosOffset(int posOffset, int leftMostTempoPos, int quantizePos)
        {
            // A leftward offset is raised in quantize steps until the leftmost tempo stays at or
            // above 0. For example, leftmost 200, offset -480 and quantize 120 step through -360
            // and -240 to -120, which lands it at 80; rightward offsets pass through unchanged.
            if(posOffset < 0) // 如果是左移
            {
                for(; leftMostTempoPos + posOffset < 0; posOffset += quantizePos) // 如果左移后，最左矢量的位置会小于0，那么，limita在最小adjust合法移动值
                {
                    
                }
            }

            return posOffset;
        }

        private int ParsePosToFitQuantizeRound(double pointX, double pixPerPos, int quantizePos)
        {
            // Math.Round uses banker's rounding by default, so an exact half-grid such as 2.5
            // steps rounds to 2, not 3.
            return (int)Math.Round((pointX / pixPerPos) / quantizePos) * quantizePos;
        }

        // 设置速度矢量项
        private void SetTempoInner(TagView tempoTagView)
        {
            ISongTempo hittedTempo = tempoTagView.BindedData as ISongTempo;

            int barPos;
            int beatPos;
            int posIndex;
            // The position is split into bar, beat and index. The dialog shows the beat one-based
            // and the tempo divided by 100 (a stored 12000 shows as 120), and position editing is
            // turned off for the tempo at position 0.
            Controller.AppController.Instance.ParsePosToBarBeatPos(hittedTempo.Pos, out barPos, out beatPos, out posIndex);

            TempoSettingDlg dlg = new TempoSettingDlg() { Title = "曲速设置" };

            TempoDataForDlg tempoData = dlg.TempoData();
            tempoData.BarNum.Num = (barPos + 1 - 1).ToString();
            tempoData.BeatNum.Num = (beatPos + 1).ToString();
            tempoData.PosIndex.Num = posIndex.ToString();
            tempoData.TempoValue.Num = (hittedTempo.Tempo * 0.01f).ToString();
            tempoData.IsEnableEditPosition = hittedTempo.Pos == 0 ? false : true;

            TagView.TagViewMode prevViewMode = tempoTagView.ViewMode;
            // The tag is shown in editing mode while the modal dialog is open, and its previous
            // mode is restored whatever the result.
            tempoTagView.ViewMode = TagView.TagViewMode.Editing;

            dlg.ShowDialog();
            if (dlg.DialogResult.HasValue)
            {
                if (dlg.DialogResult.Value)
                {
                    // The one-based beat is converted back, and the tempo is scaled by 100 and
                    // truncated to an int before a replacement SongTempo is built.
                    int posInTotal = Controller.AppController.Instance.GetPosWithBarBeatPos(tempoData.BarNum.ActualNum - 1 + 1, 
                        tempoData.BeatNum.ActualNum - 1, 
                        tempoData.PosIndex.ActualNum);

                    int tempoInt = (int)(tempoData.TempoValue.ActualNum * 100);

                    SongTempo newTempo = new SongTempo(posInTotal, tempoInt);

                    IDictionary<ISongTempo, SongTempo> editDict = new Dictionary<ISongTempo, SongTempo>();
                    // EditTempos takes a map from old to new tempo; here it holds a single entry.
                    editDict.Add(hittedTempo, newTempo); 

                    Controller.TempoController.Instance.EditTempos(editDict);
                }
            }

            tempoTagView.ViewMode = prevViewMode;
        }

        private TagView RightMouseDownTempoTag { get; set; }
        private void PopupMenuOnTempo(TagView tempoTagView)
        {
            // 这个函数进来时，Selected有了正确的值。
            RightMouseDownTempoTag = tempoTagView;

            // populate the context menu to be shown.
            ContextMenu cm = new ContextMenu();

            MenuItem setTempoMenuItem = new MenuItem()
            {
                Header = "设置曲速",
                Command = _setTempoCmd
            };
            cm.Items.Add(setTempoMenuItem);
            MenuItem deleteTempoMenuItem = new MenuItem()
            {
                Header = "删除曲速",
                Command = _deleteTempoCmd
            };
            cm.Items.Add(deleteTempoMenuItem);

            // The bindings sit on the menu itself, so its items find their CanExecute and Executed
            // handlers; menu and bindings are rebuilt on each right click.
            cm.CommandBindings.Add(new CommandBinding(_setTempoCmd, SetTempoCmd_Executed, SetTempoCmd_CanExecute));
            cm.CommandBindings.Add(new CommandBinding(_deleteTempoCmd, DeleteTempoCmd_Executed, DeleteTempoCmd_CanExecute));

            this.ContextMenu = cm;
        }

        RoutedCommand _setTempoCmd = new RoutedCommand();
        RoutedCommand _deleteTempoCmd = new RoutedCommand();

        private void SetTempoCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Editing is blocked during playback.
            e.CanExecute = (Controller.AppController.Instance.AppStatus.PlaybackStatus == PlaybackStatus.Playing) ? false : true;
        }

        private void SetTempoCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SetTempoInner(RightMouseDownTempoTag);
        }

        private void DeleteTempoCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Deleting is blocked during playback and for the tempo at position 0.
            bool pivotTempo = (RightMouseDownTempoTag.BindedData as ISongTempo).Pos == 0;
            e.CanExecute = (Controller.AppController.Instance.AppStatus.PlaybackStatus == PlaybackStatus.Playing) || pivotTempo ? false : true;
        }

        private void DeleteTempoCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Deletes every selected element through the selection controller, not just the
            // right-clicked tag.
            Controller.SelectingController.Instance.DeleteSelectedElems();
        }

        public void LayoutMovingTagIndicators(IReadOnlyList<TagView> tagIndicatorList)
        {
            // 这个函数进来的时候，_currPoint已经有了正确的值。
            double pixPerPos = ScrollZoomInfoProvider.CurrentHorizontalPixPerUnit();

            // It uses the same offset calculation as the drop, so the previews sit where the
            // tempos will land; the text still shows the tempo's current value.
            int posOffset = CalcMovingTempoPosOffset(ref _startPoint, ref _currPoint);

            foreach (var indicator in tagIndicatorList)
            {
                ISongTempo tempo = indicator.BindedData as ISongTempo;
                indicator.SetTagText(tempo.ToString());
                indicator.SetValue(Canvas.LeftProperty, pixPerPos * (tempo.Pos + posOffset));
            }
        }

        public Canvas CanvasToPlaceTagIndicators()
        {
            // Indicators go on the tag canvas, so they share the tags' pixel coordinates.
            return canvas;
        }
    }
}

/*
 * Draws one tag per time signature (beat) on a canvas at the start of its bar, and turns mouse
 * input on those tags into selection, editing, deletion and drag-to-move. Controller events for
 * model change, refresh and beat change all rebuild the tags through UpdateView, while selection
 * changes only repaint the existing tags. Tags report their mouse actions through
 * HandleViewSignal: a plain left press arms a drag, each move has MovingTagsIndicatorMgr call back
 * into LayoutMovingTagIndicators to place preview tags, and the release turns the drop point into
 * a whole-bar offset for BeatController.
 */
using SingingTool.Controller;
using SingingTool.Helper;
using SingingTool.Model.SingingGeneralConcept;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using SingingTool.Library.UI;
using static SingingTool.Controller.BaseController;

namespace SingingTool.Module.TempoAndBeat
{
    /// <summary>
    /// BeatBoard.xaml 的交互逻辑
    /// </summary>
    public partial class BeatBoard : UserControl, IViewSignalReceiver, IMovingTagsOwner
    {
        public BeatBoard()
        {
            InitializeComponent();
            _indicatorMgr = new MovingTagsIndicatorMgr(this);

            // Each of these sources rebuilds every tag from scratch rather than patching the
            // canvas.
            AppController.ChangeAppModelEvent += (sender, e) => { UpdateView(); };
            AppController.RefreshEvent += (sender, e) => { UpdateView(); };
            BeatController.BeatChangedEvent += BeatController_BeatChangedEvent;
            SelectingController.ChangeSelectEvent += SelectingController_ChangeSelectEvent;
            // Double clicks on the board insert a beat and right presses build the board-level
            // menu; input on the tags themselves arrives separately through HandleViewSignal.
            this.MouseDoubleClick += BeatBoard_MouseDoubleClick;
            this.MouseRightButtonDown += BeatBoard_MouseRightButtonDown;
        }

        private void BeatBoard_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The click's canvas X is converted from pixels to position units without quantizing,
            // so the menu is built for the exact clicked position.
            double scale = ScrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            int pos = (int)(e.GetPosition(canvas).X / scale);
            this.ContextMenu = TagSettingController.Instance.BuildPopupMenu(pos, true);

        }

        /// <summary>
        /// Supplies the horizontal zoom; every conversion between pixels and positions in this
        /// control reads it, so it must be assigned before the first update or mouse event.
        /// </summary>
        public IScrollZoomInfoProvider ScrollZoomInfoProvider { get; set; }

        private void TempoBeatController_BeatChangedEvent(object sender, Library.ToolEventArgs e)
        {
            UpdateView();
        }
        private void AppController_RefreshEvent(object sender, Library.ToolEventArgs e)
        {
            UpdateView();
        }
        private void BaseController_ChangeAppModelEvent(object sender, Library.ToolEventArgs e)
        {
            UpdateView();
        }
        private void BeatController_BeatChangedEvent(object sender, Library.ToolEventArgs e)
        {
            UpdateView();
        }
        private void SelectingController_ChangeSelectEvent(object sender, Library.ToolEventArgs e)
        {
            // Only the visual state of the existing tags is refreshed, and only while the board
            // isn't Hidden.
            if (Visibility != System.Windows.Visibility.Hidden)
            {
                foreach (var obj in canvas.Children)
                {
                    if (obj is TagView)
                    {
                        (obj as TagView).UpdateUiForStates();
                    }
                }
            }
            // The shift-range anchor is reset on every selection change, which is why the click
            // handlers store the new anchor after calling the selection methods.
            _previousSelectHitBeatIndex = 0;
        }
        
        private int GetQuantizePos()
        {
            return AppController.Instance.QuantizeLengthInPos;
        }

        private void BeatBoard_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double clicks that didn't originate on a Grid are ignored.
            if (!(e.OriginalSource is Grid)) { return;  }
            double scale = ScrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            int quantizePosLength = GetQuantizePos();
            // Pixels become position units and are floored to the quantize grid: with X = 250,
            // scale 0.5 and a quantize length of 120, 250 / 0.5 = 500, 500 / 120 truncates to 4,
            // so the beat goes in at 480.
            int pos = ((int)(e.GetPosition(this).X / scale / quantizePosLength)) * quantizePosLength;
            TagSettingController.Instance.InsertBeatAtPos(pos);
        }


        /// <summary>
        /// Clears every child, including any drag preview tags still on the canvas, then creates
        /// one TagView per beat labelled with its beat size and placed at the pixel X of its bar's
        /// first position (beat index 0); a bar starting at position 7680 with scale 0.1 lands at X
        /// 768.
        /// </summary>
        private void UpdateView()
        {
            canvas.Children.Clear();
            var beatList = BeatController.Instance.GetBeatList();
            double scale = ScrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            foreach (var beat in beatList)
            {
                TagView tagView = new TagView();
                tagView.BindData(beat);
                tagView.SetTagText(beat.BeatSize.ToString());
                int pos = BeatController.Instance.GetPosWithBarBeat(beat.BarIndex, 0);
                tagView.SetValue(Canvas.LeftProperty, scale * pos);
                canvas.Children.Add(tagView);
            }
        }
        
        public void UpdateSubviewLayout()
        {
            UpdateView();
        }


        /// <summary>
        /// Linear reference search through the current beat list; returns -1 when the beat isn't in
        /// it, and because the loop never stops early the last matching index wins.
        /// </summary>
        private int GetIndexOfBeat(ISongBeat Beat)
        {
            int index = -1;
            var beatList = BeatController.Instance.GetBeatList();
            for (int i = 0; i < beatList.Count; i++)
            {
                if (beatList[i] == Beat)
                {
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// Index of the beat last hit by a plain, Ctrl or right click; a Shift click selects every
        /// beat between it and the clicked one.
        /// </summary>
        private int _previousSelectHitBeatIndex = 0;
        /// <summary>
        /// Owns the preview tags shown while dragging and calls back into LayoutMovingTagIndicators
        /// and CanvasToPlaceTagIndicators.
        /// </summary>
        private MovingTagsIndicatorMgr _indicatorMgr;

        /// <summary>
        /// The sender is expected to be a TagView bound to an ISongBeat; every signal is reported
        /// as handled by returning true.
        /// </summary>
        public bool HandleViewSignal(string signalName, object sender, object data)
        {
            ISongBeat selectedBeat = (sender as TagView).BindedData as ISongBeat;
            if (signalName.Equals(TagView.LeftMouseDownInTag))
            {
                // Only a plain left press arms a drag, so Ctrl and Shift clicks followed by a move
                // never show indicators.
                _canBeMoved = false;
                var param = data as MouseEventArgs;
                if (KeyboardHelper.IsCtrlDown)
                {
                    SelectingController.Instance.SelectBeat(selectedBeat, false);
                    _previousSelectHitBeatIndex = GetIndexOfBeat(selectedBeat);
                }
                else if (KeyboardHelper.IsShiftDown)
                {
                    // Range selection: with the anchor at index 1 and a Shift click on index 4,
                    // beats 1 through 4 go to SelectBeatList; clicking left of the anchor works
                    // the same because begin and end are ordered with Min and Max.
                    int selectedBeatIndex = GetIndexOfBeat(selectedBeat);
                    int begin = Math.Min(_previousSelectHitBeatIndex, selectedBeatIndex);
                    int end = Math.Max(_previousSelectHitBeatIndex, selectedBeatIndex);
                    var beatList = BeatController.Instance.GetBeatList();
                    IList<ISongBeat> selectedBeats = new List<ISongBeat>();
                    for (int i = begin; i <= end; i++)
                    {
                        selectedBeats.Add(beatList[i]);
                    }

                    // The anchor is saved and restored around SelectBeatList so repeated Shift
                    // clicks keep extending from the same beat even if the selection change resets
                    // it to 0.
                    int temp = _previousSelectHitBeatIndex;
                    SelectingController.Instance.SelectBeatList(selectedBeats, true);
                    _previousSelectHitBeatIndex = temp;
                }
                else
                {
                    // An already selected beat is left as it is, so pressing on one of several
                    // selected beats drags the whole group.
                    if (selectedBeat.Selected == false)
                    {
                        SelectingController.Instance.SelectBeat(selectedBeat, true);
                        _previousSelectHitBeatIndex = GetIndexOfBeat(selectedBeat);
                    }
                    // The press point and the preview set are captured before the drag is armed;
                    // later moves and the release measure against them.
                    _startPoint = param.GetPosition(canvas);
                    InitMovingTagsIndicatorWithHittedBeat(selectedBeat);
                    _canBeMoved = true;
                }
            }
            else if (signalName.Equals(TagView.DbClickInTag))
            {
                SetBeatInner(sender as TagView);
            }
            else if (signalName.Equals(TagView.RightMouseDownInTag))
            {
                // A right press on an unselected beat selects it first, so the Delete command,
                // which removes the whole selection, includes this beat.
                if (selectedBeat.Selected == false)
                {
                    SelectingController.Instance.SelectBeat(selectedBeat, true);
                    _previousSelectHitBeatIndex = GetIndexOfBeat(selectedBeat);
                }
                PopupMenuOnBeat(sender as TagView);
            }
            else if (signalName.Equals(TagView.LeftMouseMoveInTag))
            {
                if (_canBeMoved)
                {
                    var param = data as MouseEventArgs;;
                    _currPoint = param.GetPosition(canvas);
                    // Moves only reposition the preview tags; the model is untouched until the
                    // button is released.
                    _indicatorMgr.LayoutAndShowIndicators();
                }
            }
            else if (signalName.Equals(TagView.LeftMouseUpInTag))
            {
                if (_canBeMoved)
                {
                    var param = data as MouseEventArgs; ;
                    _currPoint = param.GetPosition(canvas);
                    // Preview tags are removed before the move is committed; a release at the
                    // exact press point or a zero bar offset leaves the beats where they are.
                    _indicatorMgr.RemoveIndicators();
                    if (!_currPoint.Equals(_startPoint))
                    {
                        int barOffset = CalcMovingBeatBarOffset(ref _startPoint, ref _currPoint);
                        if (barOffset != 0)
                        {
                            BeatController.Instance.MoveSelectedBeats(barOffset);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The hit beat becomes the anchor that follows the pointer, and the first entry of
        /// GetAllSelectedBeats is handed over as the left-most beat; with nothing selected the
        /// manager isn't reinitialised at all.
        /// </summary>
        private void InitMovingTagsIndicatorWithHittedBeat(ISongBeat hittedBeat)
        {
            var selectedBeats = BeatController.Instance.GetAllSelectedBeats();
            if(selectedBeats.Count > 0)
            {
                IList<Object> indicators = new List<Object>();
                foreach(var beat in selectedBeats)
                {
                    indicators.Add(beat);
                }
                _indicatorMgr.InitIndicators(indicators, hittedBeat, selectedBeats[0]);
            }
        }

        /// <summary>
        /// The shift is the bar under the pointer minus the anchor beat's bar, e.g. anchor at bar 3
        /// and pointer over bar 6 gives +3. When the left-most selected beat is the song's first
        /// beat the result is always 0, so the opening time signature can't be dragged.
        /// </summary>
        private int CalcMovingBeatBarOffset(ref Point startPoint, ref Point currPoint)
        {
            int barOffset = 0;
            var firstBeat = BeatController.Instance.GetBeatList()[0];
            if (_indicatorMgr.LeftMostData != firstBeat)
            {
                double scale = ScrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
                if (_indicatorMgr.AnchorData != null)
                {
                    var anchorBeat = _indicatorMgr.AnchorData as ISongBeat;
                    barOffset = ParseBarIndexFromPoint(currPoint.X, scale) - anchorBeat.BarIndex;
                    barOffset = RestrictMoveBarOffset(barOffset, (_indicatorMgr.LeftMostData as ISongBeat).BarIndex);
                }
            }
            return barOffset;
        }

        /// <summary>
        /// Clamps only leftward moves so the left-most moved beat never lands before bar 0:
        /// left-most at bar 2 with an offset of -5 becomes -2; positive offsets pass through
        /// unchanged.
        /// </summary>
        private int RestrictMoveBarOffset(int barOffset, int leftMostBeatBarIndex)
        {
            if(barOffset < 0)
            {
                if(leftMostBeatBarIndex + barOffset < 0)
                {
                    barOffset = -leftMostBeatBarIndex;
                }
            }
            return barOffset;
        }

        /// <summary>
        /// Truncates the pixel X to a position and lets BeatController split it into bar, beat and
        /// offset; only the bar index is used.
        /// </summary>
        private int ParseBarIndexFromPoint(double pointX, double pixPerPos)
        {
            int pos = (int)(pointX / pixPerPos);
            int barIndex, beatIndex, offsetPos;
            BeatController.Instance.ParsePosToBarBeatPos(pos, out barIndex, out beatIndex, out offsetPos);
            return barIndex;
        }

        /// <summary>
        /// Prefills the modal dialog with the beat's bar index and X/Y size, disabling bar editing
        /// for the beat at bar 0. The tag shows Editing mode while the dialog is open and gets its
        /// previous mode back whatever the result; only OK replaces the beat, by passing an
        /// old-to-new pair to EditBeats.
        /// </summary>
        private void SetBeatInner(TagView beatTagView)
        {
            ISongBeat songBeat = beatTagView.BindedData as ISongBeat;
            var dlg = new BeatSettingDialog();
            BeatSettingViewModel data = dlg.BeatData();
            dlg.Title = "拍号设置";
            data.StartBarIndex.Num = ((songBeat.BarIndex + 1) - 1).ToString();
            data.BeatX.Num = songBeat.BeatSize.X.ToString();
            data.BeatY = songBeat.BeatSize.Y;
            data.IsEnableEditPosition = songBeat.BarIndex != 0;
            var prevTagViewMode = beatTagView.ViewMode;
            beatTagView.ViewMode = TagView.TagViewMode.Editing;
            dlg.ShowDialog();
            if (dlg.DialogResult.HasValue)
            {
                if (dlg.DialogResult.Value == true) //ok
                {
                    //reset beat
                    SongBeat beat = new SongBeat(data.BeatX.ActualNum, data.BeatY, (data.StartBarIndex.ActualNum  - 1) + 1);
                    var changingBeat = new Dictionary<ISongBeat, SongBeat>();
                    changingBeat.Add(songBeat, beat);
                    BeatController.Instance.EditBeats(changingBeat);
                }
            }
            beatTagView.ViewMode = prevTagViewMode;
        }
        /// <summary>
        /// Remembers which tag was right-clicked so the menu commands act on it after the menu has
        /// been shown.
        /// </summary>
        private TagView RightMouseDownBeatTag { get; set; }
        /// <summary>
        /// Replaces the board's ContextMenu with a set/delete menu; both commands are bound on the
        /// menu itself, so the handlers below decide enablement and action.
        /// </summary>
        private void PopupMenuOnBeat(TagView beatTagView)
        {
            RightMouseDownBeatTag = beatTagView;

            ContextMenu contextMenu = new ContextMenu();
            var setBeatMenuItem = new MenuItem() { Header = "设置拍号", Command = _setBeatCmd };
            contextMenu.Items.Add(setBeatMenuItem);
            var deleteBeatMenuItem = new MenuItem() { Header = "删除拍号", Command = _deleteBeatCmd };
            contextMenu.Items.Add(deleteBeatMenuItem);

            contextMenu.CommandBindings.Add(new CommandBinding(_setBeatCmd, SetBeatCmd_Executed, SetBeatCmd_CanExecute));
            contextMenu.CommandBindings.Add(new CommandBinding(_deleteBeatCmd, DeleteBeatCmd_Executed, DeleteBeatCmd_CanExecute));

            this.ContextMenu = contextMenu;
        }

        private void SetBeatCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Editing is disabled during playback.
            e.CanExecute = AppController.Instance.AppStatus.PlaybackStatus != Model.PlaybackStatus.Playing;
        }
        private void SetBeatCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SetBeatInner(RightMouseDownBeatTag);
        }
        private void DeleteBeatCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Deletion is disabled during playback and for the beat at bar 0, which can't be
            // removed from this menu.
            bool isFixedBeat = (this.RightMouseDownBeatTag.BindedData as ISongBeat).BarIndex == 0;
            e.CanExecute = AppController.Instance.AppStatus.PlaybackStatus != Model.PlaybackStatus.Playing && !isFixedBeat;
        }
        private void DeleteBeatCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Deletes the whole current selection, not only the right-clicked tag.
            SelectingController.Instance.DeleteSelectedElems();
        }

        private Point _startPoint;
        private Point _currPoint;
        /// <summary>
        /// Set by a plain left press and cleared by any left press on a tag; it decides whether
        /// moves and the release act as a drag.
        /// </summary>
        private bool _canBeMoved;
        /// <summary>
        /// Private commands linking the menu items to the bindings added in PopupMenuOnBeat.
        /// </summary>
        private RoutedCommand _setBeatCmd = new RoutedCommand();
        private RoutedCommand _deleteBeatCmd = new RoutedCommand();

        /// <summary>
        /// Called by the indicator manager on every move; it reuses CalcMovingBeatBarOffset so each
        /// preview sits exactly where the release would put its beat, at the first position of the
        /// shifted bar.
        /// </summary>
        public void LayoutMovingTagIndicators(IReadOnlyList<TagView> tagIndicatorList)
        {
            int barOffset = CalcMovingBeatBarOffset(ref _startPoint, ref _currPoint);
            double scale = ScrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            foreach (TagView tagIndicator in tagIndicatorList)
            {
                ISongBeat beat = tagIndicator.BindedData as ISongBeat;
                tagIndicator.SetTagText(beat.BeatSize.ToString());
                int pos = BeatController.Instance.GetPosWithBarBeat(beat.BarIndex + barOffset, 0);
                tagIndicator.SetValue(Canvas.LeftProperty, scale * pos);
            }
        }

        /// <summary>
        /// Preview tags go on the same canvas as the beat tags.
        /// </summary>
        public Canvas CanvasToPlaceTagIndicators()
        {
            return canvas;
        }
    }
}

/*
 * Draws the play-range start and end flags on a canvas scrolled in step with an owning play view,
 * converting between timeline units and pixels with the owner's pixels-per-unit. It redraws when
 * the play-range controller reports a flag change and highlights whichever flag the selection
 * controller reports as selected. The flag controls report their mouse presses and moves as view
 * signals, which this board turns into flag selection, snapped dragging and a delete menu; clicks
 * on the bare canvas move the play position and right clicks open the tag menu. InitWithOwner must
 * run before layout or any position conversion, since those read the owner.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.TextFormatting;
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Library.UI;

namespace SingingTool.Module.Play
{
    /// <summary>
    /// PlayRangeFlagBoard.xaml 的交互逻辑
    /// </summary>
    public partial class PlayRangeFlagBoard : UserControl, IViewSignalReceiver
    {
        private IPlayViewOwner _owner;
        /// <summary>
        /// Canvas point where the current flag drag began; MoveFlag measures the drag from it.
        /// </summary>
        private Point _startMousePoint;
        /// <summary>
        /// Position in units of the dragged flag when the drag began.
        /// </summary>
        private int _movingFlagOriginalPos;
        /// <summary>
        /// One command shared by both delete menus; the binding added to each menu picks which flag
        /// it deletes.
        /// </summary>
        RoutedCommand _deleteCmd = new RoutedCommand();

        /// <summary>
        /// 是否在弹出菜单中显示节拍和速度信息
        /// </summary>
        private bool _isPopupShowBeatAndTempo = true;

        public PlayRangeFlagBoard()
        {
            InitializeComponent();

            PlayRangeController.ChangePlayRangeFlagEvent += PlayRangeController_ChangePlayRangeFlagEvent;
            SelectingController.ChangeSelectEvent += SelectingController_ChangeSelectEvent;
            this.PreviewMouseLeftButtonDown += PlayRangeFlagBoard_PreviewMouseLeftButtonDown;
            this.MouseRightButtonDown += PlayRangeFlagBoard_MouseRightButtonDown;
        }

        private void SelectingController_ChangeSelectEvent(object sender, ToolEventArgs e)
        {
            // Both flags are reset first so a flag that lost the selection goes back to Normal.
            this.startFlagView.ViewMode = PlayRangeStartFlag.FlagViewMode.Normal;
            this.endFlagView.ViewMode = PlayRangeStartFlag.FlagViewMode.Normal;

            if(SelectingController.Instance.GetSelectedElemType() == SelectElemType.PlayRangeStart)
            {
                this.startFlagView.ViewMode = PlayRangeStartFlag.FlagViewMode.Selected;
            }
            else if(SelectingController.Instance.GetSelectedElemType() == SelectElemType.PlayRangeEnd)
            {
                this.endFlagView.ViewMode = PlayRangeStartFlag.FlagViewMode.Selected;
            }
        }

        private void PlayRangeFlagBoard_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point pos = e.GetPosition(this.canvas);
            double unitPixel = _owner.CurrentHorizontalPixPerUnit();

            // Truncates to a whole unit with no snapping and no scroll offset, since the point is
            // read relative to the canvas itself; e.g. X 250 at 0.5 pixels per unit gives unit
            // 500.
            int absUnitByPixel = (int)(pos.X / unitPixel);

            this.ContextMenu = TagSettingController.Instance.BuildPopupMenu(absUnitByPixel, _isPopupShowBeatAndTempo);
        }

        private void PlayRangeFlagBoard_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only clicks on the bare canvas move the play position; presses on a flag have a
            // different original source and are left to the flag. As a preview handler it sees the
            // click before any child does.
            if (e.OriginalSource is System.Windows.Controls.Canvas)
            {
                Point pos = e.GetPosition(this.canvas);
                double unitPixel = _owner.CurrentHorizontalPixPerUnit();

                int quantUnits = AppController.Instance.QuantizeLengthInPos;
                // Rounds to the nearest quantization step: X 130 at 0.5 pixels per unit is 260
                // units, 260/120 rounds to 2, so the play position becomes 240.
                double newPos = Math.Round((pos.X / unitPixel) / quantUnits) * quantUnits;

                AppController.Instance.SetPlayPos((int)newPos);
                e.Handled = true;
            }
        }

        private void PlayRangeController_ChangePlayRangeFlagEvent(object sender, ToolEventArgs e)
        {
            LayoutFlagView();
        }

        public void InitWithOwner(IPlayViewOwner owner, bool isPopupShowBeatAndTempo = true)
        {
            this._owner = owner;
            _isPopupShowBeatAndTempo = isPopupShowBeatAndTempo;
            UpdateView();
        }
        private void LayoutFlagView()
        {
            double unitPixel = _owner.CurrentHorizontalPixPerUnit();

            // Each flag is hidden first and shown again only while the controller says it should
            // be displayed.
            this.startFlagView.Visibility = Visibility.Hidden;
            if (PlayRangeController.Instance.IsShowStartFlag)
            {
                this.startFlagView.Visibility = Visibility.Visible;
                double startPos = PlayRangeController.Instance.RangeStartPos;
                this.startFlagView.SetValue(Canvas.LeftProperty, startPos * unitPixel);
            }

            this.endFlagView.Visibility = Visibility.Hidden;
            if (PlayRangeController.Instance.IsShowEndFlag)
            {
                this.endFlagView.Visibility = Visibility.Visible;
                double endPos = PlayRangeController.Instance.RangeEndPos;
                this.endFlagView.SetValue(Canvas.LeftProperty, endPos * unitPixel);
            }
        }
        public void UpdateView()
        {
            double unitPixel = _owner.CurrentHorizontalPixPerUnit();
            Size wholeUnitSize = _owner.ContentUnitSizeInTotal;
            // The canvas is never narrower than the board, so the whole visible width stays
            // clickable even for short content.
            this.canvas.Width = Math.Max(wholeUnitSize.Width * unitPixel, this.ActualWidth);
            // Keeps the board aligned with the owner's horizontal scroll, converting the unit
            // offset to pixels.
            this.scrollView.ScrollToHorizontalOffset(unitPixel * this._owner.CurrentHorizontalOffsetUnit);
            LayoutFlagView();
        }

        /// <summary>
        /// Receives the flag controls' signals; sender tells which flag, and data carries the mouse
        /// event args. Returns true for every signal, whether or not it matched.
        /// </summary>
        public bool HandleViewSignal(string signalName, object sender, object data)
        {
            if (signalName.Equals(PlayRangeStartFlag.LeftMouseDownInFlag))
            {
                MouseEventArgs e = data as MouseEventArgs;
                this._startMousePoint = e.GetPosition(this.canvas);

                // The pressed flag's position is stored so MoveFlag can add the mouse delta to it.
                if (sender == this.startFlagView)
                {
                    SelectingController.Instance.SelectPlayRangeFlag(true);
                    this._movingFlagOriginalPos = PlayRangeController.Instance.RangeStartPos;
                }
                else if (sender == this.endFlagView)
                {
                    SelectingController.Instance.SelectPlayRangeFlag(false);
                    this._movingFlagOriginalPos = PlayRangeController.Instance.RangeEndPos;
                }
            }
            else if (signalName.Equals(PlayRangeStartFlag.LeftMouseMoveInFlag))
            {
                MouseEventArgs e = data as MouseEventArgs;
                Point currMousePoint = e.GetPosition(this.canvas);
                // A move event at the press point is ignored, so pressing a flag without dragging
                // leaves its position unchanged.
                if (!this._startMousePoint.Equals(currMousePoint))
                {
                    if (sender == this.startFlagView)
                    {
                        MoveFlag(currMousePoint.X, true);
                    }
                    else if (sender == this.endFlagView)
                    {
                        MoveFlag(currMousePoint.X, false);
                    }
                }
            }
            else if (signalName.Equals(PlayRangeStartFlag.RightMouseDownInFlag))
            {
                // The menu set here is null while playing, which leaves the board with no context
                // menu.
                if (sender == this.startFlagView)
                {
                    this.ContextMenu = GetPopupMenu(true);
                }
                else if (sender == this.endFlagView)
                {
                    this.ContextMenu = GetPopupMenu(false);
                }
            }

            return true;
        }

        private ContextMenu GetPopupMenu(bool isStartFlag)
        {
            // No menu while playing; DeleteCmd_CanExecute repeats this test when the command is
            // offered.
            if (AppController.Instance.IsPlaying())
            {
                return null;
            }

            // A new menu is built on every right click so its single binding targets the flag that
            // was pressed.
            ContextMenu cm = new ContextMenu();
            MenuItem mi = new MenuItem()
            {
                Header = "删除",
                Command = _deleteCmd,
            };
            cm.Items.Add(mi);
            if (isStartFlag)
            {
                cm.CommandBindings.Add(new CommandBinding(_deleteCmd, DeleteStartFlagCmd_Executed, DeleteCmd_CanExecute));
            }
            else
            {
                cm.CommandBindings.Add(new CommandBinding(_deleteCmd, DeleteEndFlagCmd_Executed, DeleteCmd_CanExecute));
            }
            return cm;
        }
        private void DeleteCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !AppController.Instance.IsPlaying();
            e.Handled = true;
        }
        /// <summary>
        /// Deleting only hides the flag; its stored position is not cleared here.
        /// </summary>
        private void DeleteStartFlagCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PlayRangeController.Instance.IsShowStartFlag = false;
            e.Handled = true;
        }

        private void DeleteEndFlagCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PlayRangeController.Instance.IsShowEndFlag = false;
            e.Handled = true;
        }

        private void MoveFlag(double currX, bool isStartFlag)
        {
            double unitPixel = _owner.CurrentHorizontalPixPerUnit();
            int quantUnits = AppController.Instance.QuantizeLengthInPos;

            // Adds the mouse delta in pixels to the flag's starting pixel position and converts
            // back, truncating to whole units.
            int absUnitWithoutQuant = (int)((_movingFlagOriginalPos * unitPixel + (currX - _startMousePoint.X)) / unitPixel);
            // Integer division snaps down to a quantization step rather than to the nearest: start
            // 480 units at 0.5 pixels per unit is 240 pixels, a 37 pixel drag gives 277 pixels or
            // 554 units, and 554/120*120 is 480.
            int posUnit = absUnitWithoutQuant / quantUnits * quantUnits;

            if (isStartFlag)
            {
                PlayRangeController.Instance.SetPlayStartPos(posUnit);
            }
            else
            {
                PlayRangeController.Instance.SetPlayEndPos(posUnit);
            }
        }

    }
}

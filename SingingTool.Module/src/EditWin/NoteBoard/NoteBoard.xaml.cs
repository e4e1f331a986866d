/*
 * Implements the piano-roll note board: a canvas of reusable note views for the active singing
 * track, kept in step with controller events and mouse input. Static controller events trigger
 * rebuilds (UpdateView), relayouts or state refreshes of the views through ReusableViewMgr, which
 * calls back into this class to build, lay out and style each NoteView. Mouse input on the empty
 * board draws notes with the pencil, or drags a rectangle that selects (arrow) or deletes (eraser)
 * notes. Signals from individual note views arrive through HandleViewSignal and select, move or
 * resize the selection, with ActingNotesIndicatorMgr showing preview outlines until release. Pixel
 * positions become positions and key indices through zoom values from EditWinController, snapped
 * to the quantize length. One floating text box edits a note's lyric or pronouncing, and context
 * menus are rebuilt on each right-click with their command bindings attached.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Controller.Util;
using SingingTool.Controller.Util.LyricValidation;
using SingingTool.Helper;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;
using MessageBox = System.Windows.MessageBox;

namespace SingingTool.Module.EditWin.NoteBoard
{
    public partial class NoteBoard : UserControl, IViewSignalReceiver, IActingNotesOwner, NoteLyricInputOwner, IReusableViewProvider<NoteView>
    {
        ///send to receiver: the value of key of note
        public static readonly string ActingAnchorNoteToKey = "actingAnchorNoteToKey";

        /// <summary>
        /// Preview outline of the note being drawn with the pencil; it is added to the canvas while
        /// dragging and removed on mouse-up.
        /// </summary>
        Border _inputingNoteIndicator = new Border();
        /// <summary>
        /// Not referenced by any of the methods below.
        /// </summary>
        Border _selectNoteIndicator = new Border();
        /// <summary>
        /// Rubber-band rectangle for arrow and eraser drags; its start and end points are in board
        /// coordinates, and it stays hidden until the first mouse move so that a plain click shows
        /// nothing.
        /// </summary>
        SelectingAreaView _selectingArea = new SelectingAreaView();
        /// <summary>
        /// Holds the preview outlines for a move or resize drag, along with the anchor note and the
        /// leftmost, topmost and bottommost selected notes that the offset calculations read.
        /// </summary>
        ActingNotesIndicatorMgr _actingNotesMgr;
        /// <summary>
        /// The single floating text box used to edit a lyric or a pronouncing; _noteTextInputType
        /// decides which one a commit writes.
        /// </summary>
        NoteLyricInputView _noteLyricInputView;
        /// <summary>
        /// Index in the active track of the note that anchors a Shift+click range;
        /// SelectingController_ChangeSelectEvent resets it to 0, so every place that sets it does
        /// so after its selection call.
        /// </summary>
        private int _previousSelectHitNoteIndex;
        /// <summary>
        /// Taken at pencil mouse-down, before the board clears the selection; a click with no
        /// horizontal movement then counts as deselecting only, and draws no note.
        /// </summary>
        private bool _hasSelectedNoteBeforeMouseDown;
        /// <summary>
        /// Chosen when the text box opens: lyric for double-click and Tab, pronouncing for the
        /// context-menu command.
        /// </summary>
        private NoteTextInputType _noteTextInputType;
        /// <summary>
        /// Note under the most recent right-click on a note view, set just before its context menu
        /// is built.
        /// </summary>
        private INote _rightClickedNote;

        /// <summary>
        /// Keeps NoteView instances for the track's notes and calls back into this class through
        /// IReusableViewProvider to build, lay out and style them.
        /// </summary>
        private ReusableViewMgr<NoteView> _reusableViewMgr;
        /// <summary>
        /// Fill color of the active track's singer, passed to note views and drag outlines; it
        /// stays unchanged while no track is active.
        /// </summary>
        private Brush _themeColorBrush;

        /// <summary>
        /// Each routed command is created once per board, and menus are built afresh on every
        /// right-click, so the CommandBindings that link them to handlers are attached to each new
        /// menu rather than to the board.
        /// </summary>
        private RoutedCommand _setNoHeadTagCmd = new RoutedCommand();
        private RoutedCommand _setSilHeadTagCmd = new RoutedCommand();
        private RoutedCommand _setSpHeadTagCmd = new RoutedCommand();
        private RoutedCommand _editLyricCmd = new RoutedCommand();
        private RoutedCommand _deleteNotesCmd = new RoutedCommand();
        private RoutedCommand _editPronouncingCmd = new RoutedCommand();
        private RoutedCommand _editVibratoCmd = new RoutedCommand();
        private RoutedCommand editAllLyricCmd = new RoutedCommand();
        private RoutedCommand copyNoteCmd = new RoutedCommand();
        private RoutedCommand cutNoteCmd = new RoutedCommand();

        private RoutedCommand selectingToolCmd = new RoutedCommand();
        private RoutedCommand pencilToolCmd = new RoutedCommand();
        
        private RoutedCommand _importMidiTrackCmd = new RoutedCommand();

        /// <summary>
        /// Which drag on the selection is in progress, chosen by the zone of the note view that was
        /// pressed: the center moves notes, the left edge moves start positions, the right edge
        /// changes widths.
        /// </summary>
        private enum NoteActingType
        {
            Move,
            LeftOffset,
            RightOffset,
        }

        /// <summary>
        /// What the floating text box edits; both cases go through the same view and differ only in
        /// which EditWinController method commits the text.
        /// </summary>
        private enum NoteTextInputType
        {
            Lyric,
            Pronouncing,
        }
        
        /// <summary>
        /// Drag start point, shared by two gestures with different coordinate spaces: pencil drags
        /// store it relative to the board, while note drags store it relative to noteCanvas.
        /// </summary>
        Point _startPoint;

        /// <summary>
        /// Set while a left-button drag that began on a note view is in progress; the note move and
        /// resize handlers act on mouse-move and mouse-up only while it is true.
        /// </summary>
        bool _isLeftMouseDownInNote;
        /// <summary>
        /// Set while a left-button drag that began on the empty board is in progress; mouse-move
        /// ignores the board until it is true.
        /// </summary>
        bool _isLeftMouseDownInBoard;
        /// <summary>
        /// Latest pointer position of a note drag, in noteCanvas coordinates, read by
        /// LayoutActingNoteIndicators to compute the preview.
        /// </summary>
        Point _currPoint;
        NoteActingType _noteActingType;
        /// <summary>
        /// Scratch map from note to a width or start-position offset, reused by the preview layout
        /// and the final commit; the calculation methods clear it before filling it.
        /// </summary>
        IDictionary<INote, int> _tmpNote2intDict = new Dictionary<INote, int>();

        /// <summary>
        /// Builds the helper views, then subscribes to static controller events; changes to notes,
        /// the track, the model or a refresh rebuild the views, zoom and size changes only relayout
        /// them, and edit-mode, tempo and selection changes only restyle them.
        /// </summary>
        public NoteBoard()
        {
            InitializeComponent();
            // The reusable view manager and the indicator manager receive this board as their
            // callback owner, so both must exist before any event handler can run.
            _reusableViewMgr = new ReusableViewMgr<NoteView>(this);
            _actingNotesMgr = new ActingNotesIndicatorMgr(this);

            _isLeftMouseDownInNote = false;
            _inputingNoteIndicator.BorderThickness = new Thickness(1);
            _noteLyricInputView = new NoteLyricInputView(this);
            
            BaseController.ChangeAppModelEvent += BaseController_ChangeAppModelEvent; ;
            BaseController.ChangeActiveSingTrackEvent += BaseController_ChangeActiveSingTrackEvent; ;
            EditWinController.ChangeNoteEvent += EditWinController_ChangeNoteEvent;
            // Parameter changes on notes are routed to the same handler as note edits, so both
            // fully rebuild the views.
            NotesParamController.ParamNoteChangedEvent += EditWinController_ChangeNoteEvent;

            AppController.RefreshEvent += AppController_RefreshEvent;
            
            SelectingController.ChangeSelectEvent += SelectingController_ChangeSelectEvent;
            BaseController.ChangeEditWinZoomEvent += EditWinController_ChangeEditWinZoomEvent;
            AppController.ChangeEditModeEvent += AppController_ChangeEditModeEvent;
            BeatController.BeatChangedEvent += BeatController_BeatChangedEvent;
            TrackWinController.ChangeSingingTrackAISingerEvent += TrackWinController_ChangeSingingTrackAISingerEvent;
            TempoController.TempoChangedEvent += TempoController_TempoChangedEvent;
            FastPlayController.ChangePlaybackStatusEvent += PlayController_ChangePlaybackStatusEvent;

            // Mouse handlers on the board itself; handlers further down compare sender against
            // this so that input which starts on a note view is left to HandleViewSignal.
            MouseLeftButtonDown += NoteBoard_leftMouseDown;
            MouseMove += NoteBoard_MouseMove;
            MouseLeftButtonUp += NoteBoard_leftMouseUp;
            MouseRightButtonDown += NoteBoard_MouseRightButtonDown;
            
            SizeChanged += NoteBoard_SizeChanged;
        }

        /// <summary>
        /// Exposes the text box of the lyric input view, or null if that view does not exist.
        /// </summary>
        public TextBox GetNoteLyricInputTextBox()
        {
            TextBox res = null;
            if (_noteLyricInputView != null)
            {
                res = _noteLyricInputView.textBox;
            }
            return res;
        }

        private void PlayController_ChangePlaybackStatusEvent(object sender, ToolEventArgs e)
        {
            // Starting or stopping playback drops any lyric or pronouncing edit in progress
            // without committing it.
            _noteLyricInputView.HideAndClearText();
        }

        private void TempoController_TempoChangedEvent(object sender, ToolEventArgs e)
        {
            UpdateNoteViewStates();
        }

        private void TrackWinController_ChangeSingingTrackAISingerEvent(object sender, ToolEventArgs e)
        {
            UpdateThemeColorBrush();
            UpdateNoteViewStates();
        }

        /// <summary>
        /// Reads the theme color code of the singer assigned to the active track and parses it into
        /// a brush with BrushConverter; with no active track the previous brush is kept.
        /// </summary>
        private void UpdateThemeColorBrush()
        {
            var track = EditWinController.Instance.GetActiveSingingTrack();
            if (track != null)
            {
                var converter = new BrushConverter();
                string colorCode = AISingerController.Instance.TryGetAISingerById(EditWinController.Instance.GetActiveSingingTrack().AISingerId).ThemeColorCode;
                _themeColorBrush =  (Brush)converter.ConvertFromString(colorCode);
            }
        }
        
        /// <summary>
        /// Size changes only reposition the existing views and resize the blocked head area; the
        /// set of note views is not rebuilt.
        /// </summary>
        private void NoteBoard_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateNoteViewLayout();
            UpdateBlockArea();
        }

        /// <summary>
        /// A beat change can shift the head area and the note layout, so the view set is refreshed,
        /// the blocked area resized and view states updated.
        /// </summary>
        private void BeatController_BeatChangedEvent(object sender, ToolEventArgs e)
        {
            UpdateNoteViewReusable();
            UpdateBlockArea();
            UpdateNoteViewStates();
        }
        
        /// <summary>
        /// Shared by all three head-tag commands: each is enabled whenever at least one note is
        /// selected.
        /// </summary>
        void SetHeadTagCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditWinController.Instance.HasSelectedNote();
            e.Handled = true;
        }

        void SetSilHeadTagCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            EditWinController.Instance.SetHeadTagForSelectedNotes(NoteHeadTag.SilTag);
            e.Handled = true;
        }

        void SetSpHeadTagCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            EditWinController.Instance.SetHeadTagForSelectedNotes(NoteHeadTag.SpTag);
            e.Handled = true;
        }
        void EditLyricCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditWinController.Instance.HasSelectedNote();
            e.Handled = true;
        }

        void EditLyricCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Starts lyric editing from the first selected note through SetLyricsHelper.
            SetLyricsHelper.SetLyricFromFirstSelectedNote();
            e.Handled = true;
        }
        void SetNoHeadTagCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            EditWinController.Instance.SetHeadTagForSelectedNotes(NoteHeadTag.NoTag);
            e.Handled = true;
        }
        
        void DeleteNotesCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditWinController.Instance.HasSelectedNote();
            e.Handled = true;
        }
        void DeleteNotesCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Deletion goes through SelectingController, which removes every selected element.
            SelectingController.Instance.DeleteSelectedElems();
            e.Handled = true;
        }
        
        void editAllLyricCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditWinController.Instance.HasSelectedNote();
            e.Handled = true;
        }

        void editAllLyricCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Unlike EditLyricCmd_Executed, which starts from the first selected note, this starts
            // lyric editing from the first note.
            SetLyricsHelper.SetLyricFromFirstNote();
            e.Handled = true;
        }
        
        void copyNoteCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditWinController.Instance.HasSelectedNote();
            e.Handled = true;
        }
        void copyNoteCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Copying and cutting act on the current selection through ClipboardController.
            ClipboardController.Instance.Copy();
            e.Handled = true;
        }
        void cutNoteCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = EditWinController.Instance.HasSelectedNote();
            e.Handled = true;
        }

        void cutNoteCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ClipboardController.Instance.Cut();
            e.Handled = true;
        }
        
        /// <summary>
        /// Enabled only when exactly one note is selected and that note is not a bend note, so the
        /// executed handler can safely index element 0.
        /// </summary>
        void editPronouncingCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var selectedNotes = EditWinController.Instance.GetAllSelectedNotes();
            e.CanExecute = (selectedNotes.Count == 1 && NoteUtil.IsBendNote(selectedNotes[0]) == false);
            e.Handled = true;
        }
        
        /// <summary>
        /// Opens the floating text box on the single selected note in pronouncing mode. The
        /// selection is cleared first. The initial text is the note's stored pronouncing; when that
        /// is null or empty it falls back to a pronouncing derived from the lyric, and an empty
        /// string is used if that is null too.
        /// </summary>
        void editPronouncingCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedNote = EditWinController.Instance.GetAllSelectedNotes()[0];
            SelectingController.Instance.UnselectAll();
            _noteTextInputType = NoteTextInputType.Pronouncing;
            string initTxt = selectedNote.Pronouncing;
            if (string.IsNullOrEmpty(initTxt))
            {
                initTxt = LyricValidationUtil.GetPronouncing(selectedNote.Lyric);
            }
            _noteLyricInputView.LayoutAndShowWithNote(selectedNote, EditWinController.Instance.GetPianoRollerKeyHeightInPix(), initTxt ?? "");
            e.Handled = true;
        }
        
        /// <summary>
        /// Builds a fresh board context menu with the tool choice, the quantize submenu and MIDI
        /// import on every right-click; during playback the menu is removed instead, so none
        /// appears.
        /// </summary>
        private void NoteBoard_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (AppController.Instance.IsPlaying())
            {
                boardGrid.ContextMenu = null;
                return;
            }

            ContextMenu contextMenu = new ContextMenu();

            // IsChecked marks the tool currently active in AppStatus; the items only carry
            // commands, and the bindings added below connect them to handlers.
            contextMenu.Items.Add(new MenuItem { Header = "画笔工具", Command = pencilToolCmd, IsChecked = AppController.Instance.AppStatus.ToolType == ToolType.Pencil });
            contextMenu.Items.Add(new MenuItem { Header = "选择工具", Command = selectingToolCmd, IsChecked = AppController.Instance.AppStatus.ToolType == ToolType.Arrow });

            contextMenu.Items.Add(new Separator { Style = Application.Current.FindResource("ToolMenuSeparatorStyle") as Style });
            
            contextMenu.Items.Add(QuantizeSettingController.Instance.BuildPopupMenuItem());
            contextMenu.Items.Add(new Separator { Style = Application.Current.FindResource("ToolMenuSeparatorStyle") as Style });
            
            MenuItem insertMidiTrackCmd = new MenuItem { Header = "插入Midi乐谱", Command = _importMidiTrackCmd };
            contextMenu.Items.Add(insertMidiTrackCmd);

            // Bindings are attached to the context menu itself, which lets the routed commands
            // raised by its items find their handlers even though the menu lives in its own popup
            // tree.
            contextMenu.CommandBindings.Add(new CommandBinding(_importMidiTrackCmd, ImportMidiTrackCmd_Executed, ImportMidiTrackCmd_CanExecute));
            contextMenu.CommandBindings.Add(new CommandBinding(selectingToolCmd, selectingToolCmd_Executed, selectingToolCmd_CanExecute));
            contextMenu.CommandBindings.Add(new CommandBinding(pencilToolCmd, pencilToolCmd_Executed, pencilToolCmd_CanExecute));
            this.boardGrid.ContextMenu = contextMenu;
        }

        /// <summary>
        /// The tool and import commands are disabled while playback status is Playing.
        /// </summary>
        void selectingToolCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !(AppController.Instance.AppStatus.PlaybackStatus == PlaybackStatus.Playing);
        }

        void selectingToolCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AppController.Instance.SetToolType(ToolType.Arrow);
        }

        void pencilToolCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !(AppController.Instance.AppStatus.PlaybackStatus == PlaybackStatus.Playing);
        }

        void pencilToolCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AppController.Instance.SetToolType(ToolType.Pencil);
        }
        
        void ImportMidiTrackCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !(AppController.Instance.AppStatus.PlaybackStatus == PlaybackStatus.Playing);
        }

        void ImportMidiTrackCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MidiController.Instance.DoImportMidiTrack();
        }
        
        /// <summary>
        /// Edit-mode changes only restyle the existing note views.
        /// </summary>
        private void AppController_ChangeEditModeEvent(object sender, ToolEventArgs e)
        {
            UpdateNoteViewStates();
        }

        private void EditWinController_ChangeEditWinZoomEvent(object sender, ToolEventArgs e)
        {
            UpdateNoteViewLayout();
            UpdateBlockArea();
        }
        
        /// <summary>
        /// True while a left-button drag that began on either the board or a note is still in
        /// progress.
        /// </summary>
        public bool IsMouseDown { 
            get {
                return _isLeftMouseDownInNote || _isLeftMouseDownInBoard;
            }
        }
        /// <summary>
        /// Any selection change restyles the views and resets the Shift+click anchor to index 0.
        /// </summary>
        private void SelectingController_ChangeSelectEvent(object sender, ToolEventArgs e)
        {
            UpdateNoteViewStates();
            _previousSelectHitNoteIndex = 0;
        }

        /// <summary>
        /// Refreshes are skipped while the board is Hidden; any other visibility rebuilds the views
        /// and then restyles every view in use.
        /// </summary>
        private void AppController_RefreshEvent(object sender, ToolEventArgs e)
        {
            if (this.Visibility != Visibility.Hidden)
            {
                UpdateView();
                _reusableViewMgr.UpdateInUseViews();
            }
        }

        /// <summary>
        /// Note edits, active track changes and model changes all go through the same rebuild:
        /// theme brush, reusable views and blocked area.
        /// </summary>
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
        /// Adds the view if it is not a child yet, then gives it a ZIndex equal to the last child
        /// slot so it draws above the note views added earlier.
        /// </summary>
        private void AddViewOnTopOfCanvas(UIElement view)
        {
            if (!noteCanvas.Children.Contains(view))
            {
                noteCanvas.Children.Add(view);
            }
            Panel.SetZIndex(view, noteCanvas.Children.Count - 1);
        }
        /// <summary>
        /// During playback board clicks are swallowed. Otherwise a press on the board itself begins
        /// a pencil draw (start point and prior selection recorded) or a rectangle drag for arrow
        /// and eraser; in every case the mouse is captured and the selection cleared.
        /// </summary>
        private void NoteBoard_leftMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (AppController.Instance.IsPlaying())
            {
                e.Handled = true;
                return;
            }
            IAppStatus status = AppController.Instance.AppStatus;
            if (sender == this)//防止点下的音符会和画布都会响应该事件的问题
            {
                if (status.ToolType == ToolType.Pencil)
                {
                    _startPoint = e.GetPosition(this);
                    // Read before UnselectAll below, which would otherwise always make it false.
                    _hasSelectedNoteBeforeMouseDown = EditWinController.Instance.HasSelectedNote();
                    e.Handled = true;
                }
                else if (status.ToolType == ToolType.Arrow || status.ToolType == ToolType.Eraser)
                {
                    _selectingArea.StartPoint = e.GetPosition(this);
                    // End equals start and the rectangle is hidden, so a click without movement
                    // shows nothing until NoteBoard_MouseMove runs.
                    _selectingArea.EndPoint = _selectingArea.StartPoint;
                    _selectingArea.Visibility = Visibility.Hidden;
                    AddViewOnTopOfCanvas(_selectingArea);
                    e.Handled = true;
                }
                _isLeftMouseDownInBoard = true;
                // Capture keeps mouse-move and mouse-up coming to the board even when the pointer
                // leaves it or passes over note views.
                this.CaptureMouse();
                SelectingController.Instance.UnselectAll();
            }
        }

        /// <summary>
        /// While a board drag is active, updates the pencil preview or stretches the selection
        /// rectangle to the current pointer; the rectangle is normalised so that dragging up or
        /// left still gives a positive width and height.
        /// </summary>
        private void NoteBoard_MouseMove(object sender, MouseEventArgs e)
        {
            if (AppController.Instance.IsPlaying())
            {
                e.Handled = true;
                return;
            }

            IAppStatus status = AppController.Instance.AppStatus;
            if (sender == this && _isLeftMouseDownInBoard)
            {
                if (status.ToolType == ToolType.Pencil)
                {
                    var thisPoint = e.GetPosition(this);
                    SetInputingNoteIndicator(ref _startPoint, ref thisPoint);
                    // Removing and re-adding the preview puts it last among the canvas children,
                    // so it draws above views added since the drag began.
                    noteCanvas.Children.Remove(_inputingNoteIndicator);
                    AddViewOnTopOfCanvas(_inputingNoteIndicator);
                }
                else if (status.ToolType == ToolType.Arrow || status.ToolType == ToolType.Eraser)
                {
                    _selectingArea.EndPoint = e.GetPosition(this);
                    Point topLeftPoint, bottomRightPoint;
                    topLeftPoint = default;
                    bottomRightPoint = default;
                    CalcTopLeftPointAndBottomRightPoint(_selectingArea.StartPoint, _selectingArea.EndPoint,
                        out topLeftPoint, out bottomRightPoint);
                    _selectingArea.Visibility = Visibility.Visible;
                    _selectingArea.SetValue(Canvas.LeftProperty, topLeftPoint.X);
                    _selectingArea.SetValue(Canvas.TopProperty, topLeftPoint.Y);
                    _selectingArea.Width = bottomRightPoint.X - topLeftPoint.X;
                    _selectingArea.Height = bottomRightPoint.Y - topLeftPoint.Y;
                }
                e.Handled = true;
            }
        }
        /// <summary>
        /// Ends a board drag. With the pencil it converts the drag into a note (start floored to
        /// the grid, end rounded to the grid, key taken from the start Y) and asks
        /// EditWinController to draw it; with the arrow or eraser it collects the notes under the
        /// rectangle and selects or deletes them. Capture is released in every case where sender is
        /// the board.
        /// </summary>
        private void NoteBoard_leftMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (AppController.Instance.IsPlaying())
            {
                e.Handled = true;
                return;
            }
            IAppStatus status = AppController.Instance.AppStatus;
            if (sender == this)
            {
                if (_isLeftMouseDownInBoard)
                {
                    _isLeftMouseDownInBoard = false;

                    if (status.ToolType == ToolType.Pencil)
                    {
                        double noteHeight = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
                        double pixPerPos = EditWinController.Instance.GetPianoRollerPixPerPos();
                        int quantizePos = CalcQuantizePos();
                        double quantizePix = pixPerPos * quantizePos;
                        Point thisPoint = e.GetPosition(this);
                        // Skips drawing when the click had no horizontal movement and notes had
                        // been selected before, so that such a click only clears the selection.
                        if (_startPoint.X != thisPoint.X || !_hasSelectedNoteBeforeMouseDown)
                        {
                            // Example with 0.5 pixels per position and a quantize of 120: start X
                            // 100 gives 200 positions, floored to 120; end X 130 gives 260,
                            // rounded to 240, for a width of 120.
                            if (IsRightDragValid(ref _startPoint, ref thisPoint, quantizePix))
                            {
                                int noteStartPos = ParsePosToFitQuantizeFloor(_startPoint.X);
                                int keyIndex = CalcKeyIndexForPointY(_startPoint.Y, noteHeight);
                                int widthPos = ParsePosToFitQuantizeRound(thisPoint.X) - noteStartPos;
                                // When the rounded end falls at or before the floored start, one
                                // quantize length is used instead: start X 65 floors to 120 and
                                // end X 65 rounds to 120, so the width becomes 120 rather than 0.
                                if (widthPos <= 0)
                                {
                                    widthPos = quantizePos;
                                }
                                // Only keys inside the visible keyboard range are drawable: index
                                // at least InvisiblePianoBottomKeysCount and below that count plus
                                // VisiblePianoKeysCount.
                                if (widthPos > 0 && keyIndex >= ToolConstValues.InvisiblePianoBottomKeysCount &&
                                    keyIndex < ToolConstValues.InvisiblePianoBottomKeysCount +
                                    ToolConstValues.VisiblePianoKeysCount)
                                {
                                    bool successDraw = EditWinController.Instance.DrawNote(noteStartPos, widthPos, keyIndex);
                                    // The key is played only when the app config enables singing
                                    // on note add and the controller reports that the note was
                                    // actually drawn.
                                    if ((AppController.Instance.AppConfig as AppConfig).IsSingingWhenAddNote && successDraw)
                                    {
                                        PlayHelper.PlayKey(keyIndex);
                                    }
                                }
                            }
                        }
                        noteCanvas.Children.Remove(_inputingNoteIndicator);
                    }
                    else if (status.ToolType == ToolType.Arrow || status.ToolType == ToolType.Eraser)
                    {
                        _selectingArea.EndPoint = e.GetPosition(this);
                        Point topLeftPoint, bottomRightPoint;
                        topLeftPoint = default;
                        bottomRightPoint = default;
                        // The rectangle is removed before the hit test; its start and end stay
                        // stored until the next mouse-down resets them.
                        noteCanvas.Children.Remove(_selectingArea);
                        CalcTopLeftPointAndBottomRightPoint(_selectingArea.StartPoint, _selectingArea.EndPoint,
                            out topLeftPoint, out bottomRightPoint);
                        IList<INote> notesInArea = GetNotesInArea(topLeftPoint, bottomRightPoint);
                        
                        if (status.ToolType == ToolType.Arrow)
                        {
                            DoSelectNotesInArea(notesInArea);
                        }
                        else
                        {
                            EditWinController.Instance.DeleteNotes(notesInArea);
                        }
                    }
                }
                e.Handled = true;
                this.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Selects the notes under the rectangle and makes the first of them the Shift+click
        /// anchor; an empty hit list changes nothing.
        /// </summary>
        private void DoSelectNotesInArea(IList<INote> notesInArea)
        {
            if (notesInArea.Count == 0)
            {
                return;
            }
            SelectingController.Instance.SelectNoteList(notesInArea, true);
            // Set after SelectNoteList because the selection-change handler zeroes this field.
            _previousSelectHitNoteIndex = EditWinController.Instance.GetIndexOfNoteInActiveTrack(notesInArea[0]);
        }

        /// <summary>
        /// Receives mouse signals from note views. With the eraser, a left press on any zone
        /// deletes that note and stops. Otherwise a press first updates the selection, then the
        /// signal is routed by zone to the move, right-edge or left-edge drag handlers, or opens
        /// the text box on double-click. Right-clicks show the note menu even during playback,
        /// where ShowMenuForNoteOperation then removes the menu. Always returns true.
        /// </summary>
        public bool HandleViewSignal(string signalName, object sender, object data)
        {
            NoteView noteView = sender as NoteView;
            INote note = noteView.Note;
            if (!AppController.Instance.IsPlaying())
            {
                if (EditWinController.Instance.AppStatus.ToolType == ToolType.Eraser)
                {
                    if (signalName == NoteView.LeftMouseDown_center || signalName == NoteView.LeftMouseDown_left || signalName == NoteView.LeftMouseDown_right)
                    {
                        SelectingController.Instance.UnselectAll();
                        List<INote> selectedNotes = new List<INote>() { note };
                        EditWinController.Instance.DeleteNotes(selectedNotes);
                        return true;
                    }
                }
                
                if (signalName == NoteView.LeftMouseDown_center || 
                    signalName == NoteView.LeftMouseDown_left || 
                    signalName == NoteView.LeftMouseDown_right ||
                    signalName == NoteView.RightMouseBtnDown
                    )
                {
                    // Selection is handled before the drag handlers below, so a drag that starts
                    // on an unselected note acts on the selection this call produces.
                    HandleSignalRelatedToNoteSelecting(signalName, sender, data);
                }
                if (signalName == NoteView.LeftMouseDown_center || signalName == NoteView.MouseMove_center || signalName == NoteView.LeftMouseUp_center)
                {
                    HandleSignalRelatedToNoteMove(signalName, sender, data);
                }
                else if (signalName == NoteView.LeftMouseDown_right || signalName == NoteView.MouseMove_right || signalName == NoteView.LeftMouseUp_right)
                {
                    HandleSignalRelatedToNoteRightOffset(signalName, sender, data);
                }
                else if (signalName == NoteView.LeftMouseDown_left || signalName == NoteView.MouseMove_left || signalName == NoteView.LeftMouseUp_left)
                {
                    HandleSignalRelatedToNoteLeftOffset(signalName, sender, data);
                }
                else if (signalName == NoteView.EditLyricOnDoubleClick)
                {
                    // A double-click ends any note drag in progress so later mouse-move signals
                    // are not treated as a drag.
                    _isLeftMouseDownInNote = false;
                    SelectingController.Instance.UnselectAll();
                    // If the text box is already open on another note, its pending text is
                    // committed to that note as pronouncing or lyric, according to the current
                    // mode, before the box moves to the double-clicked note in lyric mode.
                    if (noteCanvas.Children.Contains(_noteLyricInputView) && _noteLyricInputView.Visibility == Visibility.Visible)
                    {
                        if (_noteTextInputType == NoteTextInputType.Pronouncing)
                        {
                            EditWinController.Instance.EditNotePronouncing(_noteLyricInputView.GetActingNote(), _noteLyricInputView.GetText());
                        }
                        else
                        {
                            EditWinController.Instance.EditNoteCharacter(_noteLyricInputView.GetActingNote(), _noteLyricInputView.GetText(), false);
                        }
                        _noteTextInputType = NoteTextInputType.Lyric;
                        _noteLyricInputView.LayoutAndShowWithNote(note, EditWinController.Instance.GetPianoRollerKeyHeightInPix(), note.Lyric); //转到下一个音符
                    }
                    else
                    {
                        _noteTextInputType = NoteTextInputType.Lyric;
                        _noteLyricInputView.LayoutAndShowWithNote(note, EditWinController.Instance.GetPianoRollerKeyHeightInPix(), note.Lyric);
                    }
                }
            }
            if (signalName == NoteView.RightMouseBtnDown)
            {
                _rightClickedNote = note;
                ShowMenuForNoteOperation();
            }
            return true;
        }

        /// <summary>
        /// Builds the note context menu from the current selection: with exactly one note it adds
        /// pronouncing, head-tag and lyric items, and cut, copy and delete are always added. During
        /// playback the menu is removed instead.
        /// </summary>
        private void ShowMenuForNoteOperation()
        {
            if (AppController.Instance.IsPlaying())
            {
                boardGrid.ContextMenu = null;
                return;
            }

            IList<INote> selectedNotes = EditWinController.Instance.GetAllSelectedNotes();
            bool singleNoteSelected = selectedNotes.Count == 1;
            ContextMenu contextMenu = new ContextMenu();
            
            if (singleNoteSelected)
            {
                INote selectedNote = selectedNotes[0];
                contextMenu.Items.Add(new MenuItem { Header = "修改发音", Command = _editPronouncingCmd });
                contextMenu.Items.Add(new Separator { Style = Application.Current.FindResource("ToolMenuSeparatorStyle") as Style });
                // The head-tag items are check-marked from the single selected note's current
                // HeadTag, so exactly one of the three shows as checked.
                MenuItem insertBreathingNoteCmd = new MenuItem { Header = "插入换气", Command = _setSpHeadTagCmd, IsChecked = selectedNote.HeadTag == NoteHeadTag.SpTag };
                contextMenu.Items.Add(insertBreathingNoteCmd);

                MenuItem insertSilentNoteCmd = new MenuItem { Header = "插入停顿", Command = _setSilHeadTagCmd, IsChecked = selectedNote.HeadTag == NoteHeadTag.SilTag };
                contextMenu.Items.Add(insertSilentNoteCmd);

                MenuItem noHeadTagCmd = new MenuItem { Header = "无", Command = _setNoHeadTagCmd, IsChecked = selectedNote.HeadTag == NoteHeadTag.NoTag };
                contextMenu.Items.Add(noHeadTagCmd);

                contextMenu.Items.Add(new Separator { Style = Application.Current.FindResource("ToolMenuSeparatorStyle") as Style });

                MenuItem editLyricCmd = new MenuItem { Header = "编辑歌词", Command = _editLyricCmd};
                contextMenu.Items.Add(editLyricCmd);
                contextMenu.Items.Add(new MenuItem { Header = "编辑全部歌词", Command = editAllLyricCmd });
                contextMenu.Items.Add(new Separator { Style = Application.Current.FindResource("ToolMenuSeparatorStyle") as Style });
            }

            contextMenu.Items.Add(new MenuItem { Header = "剪切", Command = cutNoteCmd });
            contextMenu.Items.Add(new MenuItem { Header = "复制", Command = copyNoteCmd });
            MenuItem deleteNotesMenu = new MenuItem { Header = "删除", Command = _deleteNotesCmd};
            contextMenu.Items.Add(deleteNotesMenu);
           
            
            // Bindings are added for every command even when the single-note items were left out;
            // a binding without a matching item is never triggered.
            contextMenu.CommandBindings.Add(new CommandBinding(_editPronouncingCmd, editPronouncingCmd_Executed, editPronouncingCmd_CanExecute));
            contextMenu.CommandBindings.Add(new CommandBinding(_setNoHeadTagCmd, SetNoHeadTagCmd_Executed, SetHeadTagCmd_CanExecute));
            contextMenu.CommandBindings.Add(new CommandBinding(_setSilHeadTagCmd, SetSilHeadTagCmd_Executed, SetHeadTagCmd_CanExecute));
            contextMenu.CommandBindings.Add(new CommandBinding(_setSpHeadTagCmd, SetSpHeadTagCmd_Executed, SetHeadTagCmd_CanExecute));
            contextMenu.CommandBindings.Add(new CommandBinding(_editLyricCmd, EditLyricCmd_Executed, EditLyricCmd_CanExecute));
            contextMenu.CommandBindings.Add(new CommandBinding(_deleteNotesCmd, DeleteNotesCmd_Executed, DeleteNotesCmd_CanExecute));
            contextMenu.CommandBindings.Add(new CommandBinding(editAllLyricCmd, editAllLyricCmd_Executed, editAllLyricCmd_CanExecute));
            contextMenu.CommandBindings.Add(new CommandBinding(cutNoteCmd, cutNoteCmd_Executed, cutNoteCmd_CanExecute));
            contextMenu.CommandBindings.Add(new CommandBinding(copyNoteCmd, copyNoteCmd_Executed, copyNoteCmd_CanExecute));

            this.boardGrid.ContextMenu = contextMenu;
        }
        

        /// <summary>
        /// Center-zone drag: a press without Ctrl records the start point, prepares outlines for
        /// the whole selection anchored on the pressed note and plays its key; moves redraw the
        /// outlines; release commits a snapped move if the pointer moved and the offset is
        /// non-zero. The drag flag is cleared on every release.
        /// </summary>
        private void HandleSignalRelatedToNoteMove(string signalName, object sender, object data)
        {
            NoteView noteView = sender as NoteView;
            INote note = noteView.Note;
            MouseEventArgs mouseData = data as MouseEventArgs;

            // With Ctrl held the press only toggles selection in
            // HandleSignalRelatedToNoteSelecting and starts no drag.
            if (signalName == NoteView.LeftMouseDown_center && !KeyboardHelper.IsCtrlDown)
            {
                _startPoint = mouseData.GetPosition(noteCanvas);
                _isLeftMouseDownInNote = true;

                _noteActingType = NoteActingType.Move;
                InitActingNotesIndicatorWithSelectedNotes(note);
                PlayHelper.PlayKey(note.KeyIndex);
            }
            else if (signalName == NoteView.MouseMove_center)
            {
                if (_isLeftMouseDownInNote)
                {
                    _currPoint = mouseData.GetPosition(noteCanvas);
                    _actingNotesMgr.LayoutAndShowIndicators(_themeColorBrush);
                }
            }
            else if (signalName == NoteView.LeftMouseUp_center)
            {
                if (_isLeftMouseDownInNote)
                {
                    _currPoint = mouseData.GetPosition(noteCanvas);
                    _actingNotesMgr.RemoveIndicators();

                    // An unmoved release leaves the notes alone, and a move that snaps back to
                    // zero offset in both axes is also dropped.
                    if (_currPoint.Equals(_startPoint) == false)
                    {
                        CalcActingNotePositionOffset(ref _startPoint, ref _currPoint, out int posOffset, out int keyOffset);
                        if (posOffset != 0 || keyOffset != 0)
                        {
                            // Re-reads the selected notes from the track rather than from the
                            // indicator manager, so notes selected during the press are included.
                            var selectedNotes = GetAllSelectedNotes();
                            EditWinController.Instance.MoveNotes(selectedNotes, posOffset, keyOffset);
                            if ((AppController.Instance.AppConfig as AppConfig).IsSingingWhenAddNote)
                            {
                                PlayHelper.PlayKey(note.KeyIndex);
                            }
                        }
                    }
                }
                _isLeftMouseDownInNote = false;
            }
        }

        /// <summary>
        /// Right-edge drag: release computes a width offset for every selected note and commits
        /// them only when the anchor note's own offset is non-zero.
        /// </summary>
        private void HandleSignalRelatedToNoteRightOffset(string signalName, object sender, object data)
        {
            NoteView noteView = sender as NoteView;
            INote note = noteView.Note;
            MouseEventArgs mouseData = data as MouseEventArgs;

            if (signalName == NoteView.LeftMouseDown_right && !KeyboardHelper.IsCtrlDown)
            {
                _startPoint = mouseData.GetPosition(noteCanvas);
                _isLeftMouseDownInNote = true;

                _noteActingType = NoteActingType.RightOffset;
                InitActingNotesIndicatorWithSelectedNotes(note);
            }
            else if (signalName == NoteView.MouseMove_right)
            {
                if (_isLeftMouseDownInNote )
                {
                    _currPoint = mouseData.GetPosition(noteCanvas);
                    _actingNotesMgr.LayoutAndShowIndicators(_themeColorBrush);
                }
            }
            else if (signalName == NoteView.LeftMouseUp_right)
            {
                if (_isLeftMouseDownInNote)
                {
                    _currPoint = mouseData.GetPosition(noteCanvas);
                    _actingNotesMgr.RemoveIndicators();
                    
                    if (_currPoint.Equals(_startPoint) == false)
                    {
                        IDictionary<INote, int> note2widthOffsetDict = _tmpNote2intDict;
                        CalcActingNoteWidthOffset(ref _startPoint, ref _currPoint, note2widthOffsetDict);
                        // Indexing by the anchor requires the anchor note to be among the selected
                        // notes, since CalcActingNoteWidthOffset fills the map from the selection
                        // only.
                        if (note2widthOffsetDict[_actingNotesMgr.AnchorNote] != 0)
                        {
                            EditWinController.Instance.EditNotesWidth(note2widthOffsetDict);
                        }
                    }
                }
                _isLeftMouseDownInNote = false;
            }
        }

        /// <summary>
        /// Left-edge drag: the same sequence as the right edge, but it computes start-position
        /// offsets, which move note starts while their ends stay put.
        /// </summary>
        private void HandleSignalRelatedToNoteLeftOffset(string signalName, object sender, object data)
        {
            NoteView noteView = sender as NoteView;
            INote note = noteView.Note;
            MouseEventArgs mouseData = data as MouseEventArgs;

            if (signalName == NoteView.LeftMouseDown_left && !KeyboardHelper.IsCtrlDown)
            {
                _startPoint = mouseData.GetPosition(noteCanvas);
                _isLeftMouseDownInNote = true;

                _noteActingType = NoteActingType.LeftOffset;
                InitActingNotesIndicatorWithSelectedNotes(note);
            }
            else if (signalName == NoteView.MouseMove_left)
            {
                if (_isLeftMouseDownInNote)
                {
                    _currPoint = mouseData.GetPosition(noteCanvas);
                    _actingNotesMgr.LayoutAndShowIndicators(_themeColorBrush);
                }
            }
            else if (signalName == NoteView.LeftMouseUp_left)
            {
                if (_isLeftMouseDownInNote)
                {
                    _currPoint = mouseData.GetPosition(noteCanvas);
                    _actingNotesMgr.RemoveIndicators();

                    if (_currPoint.Equals(_startPoint) == false)
                    {

                        IDictionary<INote, int> note2start_posOffsetDict = _tmpNote2intDict;
                        CalcActingNoteStartPosOffset(ref _startPoint, ref _currPoint, note2start_posOffsetDict);
                        if (note2start_posOffsetDict[_actingNotesMgr.AnchorNote] != 0)
                        {
                            EditWinController.Instance.EditNotesStartPos(note2start_posOffsetDict);
                        }
                    }
                }
                _isLeftMouseDownInNote = false;
            }
        }

        /// <summary>
        /// Applies click selection on a note: Ctrl toggles the note without clearing others, Shift
        /// selects the whole index range between the anchor and the clicked note, and a plain click
        /// on an unselected note selects only it. A plain click on an already selected note keeps
        /// the selection so the group can be dragged.
        /// </summary>
        private void HandleSignalRelatedToNoteSelecting(string signalName, object sender, object data)
        {
            NoteView noteView = sender as NoteView;
            INote note = noteView.Note;

            if (KeyboardHelper.IsCtrlDown)
            {
                SelectingController.Instance.SelectNote(note, false);
                _previousSelectHitNoteIndex = EditWinController.Instance.GetIndexOfNoteInActiveTrack(note);
            }
            else if (KeyboardHelper.IsShiftDown)
            {
                ISingingTrack track = EditWinController.Instance.GetActiveSingingTrack();
                if (track != null)
                {
                    int trackNoteCount = track.ReadOnlyNoteList.Count;
                    int hitNoteIndex = EditWinController.Instance.GetIndexOfNoteInActiveTrack(note);
                    int left = Math.Min(_previousSelectHitNoteIndex, hitNoteIndex);
                    int right = Math.Max(_previousSelectHitNoteIndex, hitNoteIndex);
                    // Both bounds are clamped into the note list, so an anchor left over from
                    // another track cannot index out of range.
                    left = Math.Max(0, Math.Min(trackNoteCount - 1, left));
                    right = Math.Max(0, Math.Min(trackNoteCount - 1, right));
                    IList<INote> notes = new List<INote>();
                    for (int i = left; i <= right; ++i)
                    {
                        notes.Add(track.ReadOnlyNoteList[i]);
                    }
                    // SelectNoteList can trigger the selection-change handler, which zeroes the
                    // anchor, so the anchor is saved and restored to keep repeated Shift+clicks
                    // extending from the same note.
                    int tmp = _previousSelectHitNoteIndex;
                    SelectingController.Instance.SelectNoteList(notes, true);
                    _previousSelectHitNoteIndex = tmp;
                }
            }
            else
            {
                if (note.Selected == false)
                {
                    SelectingController.Instance.SelectNote(note, true);
                    _previousSelectHitNoteIndex = EditWinController.Instance.GetIndexOfNoteInActiveTrack(note);
                }
            }
        }

        /// <summary>
        /// Normalises two corner points into top-left and bottom-right; for example (50, 80) and
        /// (20, 30) give (20, 30) and (50, 80).
        /// </summary>
        private void CalcTopLeftPointAndBottomRightPoint(Point p0, Point p1, out Point topLeftPoint, out Point bottomRightPoint)
        {
            topLeftPoint = p0;
            bottomRightPoint = p0;

            topLeftPoint.X = Math.Min(p0.X, p1.X);
            topLeftPoint.Y = Math.Min(p0.Y, p1.Y);

            bottomRightPoint.X = Math.Max(p0.X, p1.X);
            bottomRightPoint.Y = Math.Max(p0.Y, p1.Y);
        }

        /// <summary>
        /// Returns the active track's notes that overlap the rectangle horizontally and whose key
        /// lies in the rectangle's key range; touching edges count as overlap. The loop stops at
        /// the first note starting past the right edge, so it relies on the list being ordered by
        /// StartPos.
        /// </summary>
        private IList<INote> GetNotesInArea(Point topLeftPointInPix, Point bottomRightPointInPix)
        {
            IList<INote> res = new List<INote>();

            ISingingTrack track = EditWinController.Instance.GetActiveSingingTrack();
            if (track != null)
            {
                double noteHeight = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
                double pixPerPos = EditWinController.Instance.GetPianoRollerPixPerPos();
                int quantizPos = CalcQuantizePos();
                // Screen Y grows downward while key indices grow upward, so the bottom edge gives
                // the lowest key and the top edge the highest.
                int minKeyIndex = CalcKeyIndexForPointY(bottomRightPointInPix.Y, noteHeight);
                int maxKeyIndex = CalcKeyIndexForPointY(topLeftPointInPix.Y, noteHeight);
                double minPos = topLeftPointInPix.X / pixPerPos;
                double maxPos = bottomRightPointInPix.X / pixPerPos;

                foreach (INote note in track.ReadOnlyNoteList)
                {
                    if (note.StartPos + note.WidthPos < minPos)
                    {
                        continue;
                    }
                    if (note.StartPos > maxPos)
                    {
                        break;
                    }
                    if (note.KeyIndex >= minKeyIndex && note.KeyIndex <= maxKeyIndex)
                    {
                        res.Add(note);
                    }
                }
            }

            return res;
        }

        private int CalcQuantizePos()
        {
            return EditWinController.Instance.QuantizeLengthInPos;
        }

        /// <summary>
        /// Maps a key index to the Y of its row top: with a key height of 20, the key two below
        /// VisibleTopPianoKeyIndex sits at Y 40.
        /// </summary>
        private double CalcNoteYforKeyIndex(int keyIndex, double noteHeight)
        {
            return noteHeight * (ToolConstValues.VisibleTopPianoKeyIndex - keyIndex);
        }

        /// <summary>
        /// Inverse of CalcNoteYforKeyIndex, truncating within a row: with a key height of 20, Y 45
        /// gives 45/20 = 2.25, truncated to 2, so the key two below VisibleTopPianoKeyIndex.
        /// </summary>
        private int CalcKeyIndexForPointY(double pointY, double noteHeight)
        {
            return ToolConstValues.VisibleTopPianoKeyIndex - (int)(pointY / noteHeight);
        }
        
        /// <summary>
        /// Converts a pixel X to a position and rounds it to the nearest quantize multiple: at 0.5
        /// pixels per position with a quantize of 120, X 100 is 200 positions, 200/120 = 1.67,
        /// rounded to 2, giving 240. Math.Round rounds exact halves to the even multiple.
        /// </summary>
        private int ParsePosToFitQuantizeRound(double pointX)
        {
            double pixPerPos = EditWinController.Instance.GetPianoRollerPixPerPos();
            int quantizpos = CalcQuantizePos();
            return ((int)Math.Round((pointX / pixPerPos) / quantizpos)) * quantizpos;
        }

        /// <summary>
        /// Same conversion floored to the quantize grid: X 100 at 0.5 pixels per position with a
        /// quantize of 120 gives 1.67 floored to 1, so 120.
        /// </summary>
        private int ParsePosToFitQuantizeFloor(double pointX)
        {
            double pixPerPos = EditWinController.Instance.GetPianoRollerPixPerPos();
            int quantizpos = CalcQuantizePos();
            return ((int)Math.Floor((pointX / pixPerPos) / quantizpos)) * quantizpos;
        }

        private bool IsDragInputNoteValid(ref Point startPoint, ref Point currPoint, double quantizePix)
        {
            return (currPoint.X - startPoint.X) > (quantizePix * 0.7);
        }

        /// <summary>
        /// Accepts any drag whose end is not left of its start; the quantizePix argument does not
        /// affect the result.
        /// </summary>
        private bool IsRightDragValid(ref Point startPoint, ref Point currPoint, double quantizePix)
        {
            return (currPoint.X - startPoint.X) >= 0;
        }

        /// <summary>
        /// Updates the pencil preview: transparent for a no-move click that would only deselect, a
        /// white outline snapped exactly as mouse-up will draw the note, or a 2-pixel red marker
        /// when dragging left of the start, where no note will be drawn.
        /// </summary>
        private void SetInputingNoteIndicator(ref Point startPoint, ref Point currPoint)
        {
            double noteHeight = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
            double pixPerPos = EditWinController.Instance.GetPianoRollerPixPerPos();
            int quantizeLengthInPos = CalcQuantizePos();
            double quantizePix = pixPerPos * quantizeLengthInPos;
            int noteStartPos = ParsePosToFitQuantizeFloor(startPoint.X);
            int keyIndex = CalcKeyIndexForPointY(startPoint.Y, noteHeight);
            if (startPoint.X == currPoint.X && _hasSelectedNoteBeforeMouseDown)
            {
                _inputingNoteIndicator.BorderBrush = Brushes.Transparent;
            }
            else if (IsRightDragValid(ref startPoint, ref currPoint, quantizePix))
            {
                int widthPos = ParsePosToFitQuantizeRound(currPoint.X) - noteStartPos;
                _inputingNoteIndicator.BorderBrush = Brushes.White;
                if (widthPos <= 0)
                {
                    widthPos = quantizeLengthInPos;
                }
                _inputingNoteIndicator.Width = widthPos * pixPerPos;
                _inputingNoteIndicator.Height = noteHeight;
                _inputingNoteIndicator.SetValue(Canvas.LeftProperty, noteStartPos * pixPerPos);
                _inputingNoteIndicator.SetValue(Canvas.TopProperty, CalcNoteYforKeyIndex(keyIndex, noteHeight));
            }
            else
            {
                _inputingNoteIndicator.BorderBrush = Brushes.Red;
                _inputingNoteIndicator.Width = 2;
                _inputingNoteIndicator.Height = noteHeight;
                _inputingNoteIndicator.SetValue(Canvas.LeftProperty, noteStartPos * pixPerPos);
                _inputingNoteIndicator.SetValue(Canvas.TopProperty, CalcNoteYforKeyIndex(keyIndex, noteHeight));
            }
        }

        /// <summary>
        /// Collects the selected notes by scanning the active track in list order; empty when there
        /// is no active track.
        /// </summary>
        private IList<INote> GetAllSelectedNotes()
        {
            IList<INote> selectedNotes = new List<INote>();
            ISingingTrack track = EditWinController.Instance.GetActiveSingingTrack();
            if (track != null)
            {
                foreach (INote note in track.ReadOnlyNoteList)
                {
                    if (note.Selected)
                    {
                        selectedNotes.Add(note);
                    }
                }
            }
            return selectedNotes;
        }

        private void InitActingNotesIndicatorWithSelectedNotes(INote anchorNote)
        {
            _actingNotesMgr.InitIndicators(GetAllSelectedNotes(), anchorNote);
        }
        
        /// <summary>
        /// Turns a drag delta into a snapped move: the anchor's new start pixel is rounded to the
        /// grid, so the anchor lands on a grid line and every other note shifts by the same
        /// position offset. The key offset truncates toward zero, so with a key height of 20 a drag
        /// 30 pixels down gives -1 and a drag 15 pixels up gives 0. Both offsets are then limited
        /// to keep the selection inside the allowed area.
        /// </summary>
        private void CalcActingNotePositionOffset(ref Point startPoint, ref Point currPoint, 
            out int posOffset, out int keyOffset)
        {
            double noteHeight = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
            double pixPerPos = EditWinController.Instance.GetPianoRollerPixPerPos();
            int quantizePos = CalcQuantizePos();
            posOffset = 0;
            keyOffset = 0;
            if (_actingNotesMgr.AnchorNote != null)
            {
                var anchorStartPix = pixPerPos * _actingNotesMgr.AnchorNote.StartPos + (currPoint.X - startPoint.X);
                posOffset = ParsePosToFitQuantizeRound(anchorStartPix) - _actingNotesMgr.AnchorNote.StartPos;
                keyOffset = -(int)((currPoint.Y - startPoint.Y) / noteHeight);

                posOffset = RestrictMovePosOffset(posOffset, _actingNotesMgr.MostLeftNote.StartPos, quantizePos);
                keyOffset = RestrictMoveKeyOffset(keyOffset, 
                    _actingNotesMgr.MostTopNote.KeyIndex, _actingNotesMgr.MostBottomNote.KeyIndex);
            }
        }
        
        /// <summary>
        /// Only negative offsets are limited: one quantize step is added at a time until the
        /// leftmost note starts at or after the head area. With the leftmost start at 240, an
        /// offset of -480, a quantize of 120 and a head length of 100, it steps to -360, -240 and
        /// then -120, where 240-120 = 120 is no longer below 100.
        /// </summary>
        private int RestrictMovePosOffset(int posOffset, int mostLeftNoteStartPos, int quantizePos)
        {
            if (posOffset < 0)
            {
                for (; mostLeftNoteStartPos + posOffset < AppController.Instance.GetInvalidHeadBarsLenInPos(); posOffset += quantizePos) ;
            }
            return posOffset;
        }

        /// <summary>
        /// Steps the key offset one key at a time until the top note stays at or below
        /// VisibleTopPianoKeyIndex and the bottom note at or above InvisiblePianoBottomKeysCount.
        /// </summary>
        private int RestrictMoveKeyOffset(int keyOffset, int topNoteKeyIndex, int bottomNoteKeyIndex)
        {
            for (; keyOffset + topNoteKeyIndex > ToolConstValues.VisibleTopPianoKeyIndex; keyOffset--) ;
            for (; keyOffset + bottomNoteKeyIndex < ToolConstValues.InvisiblePianoBottomKeysCount; keyOffset++) ;

            return keyOffset;
        }

        /// <summary>
        /// Fills the map with a width offset for each selected note. The anchor's end moves by the
        /// drag and rounds to the grid, and that same offset applies to every note unless it would
        /// leave a width of zero or less; such a note instead ends at the first grid line after its
        /// start. The map stays empty when there is no anchor.
        /// </summary>
        private void CalcActingNoteWidthOffset(ref Point startPoint, ref Point currPoint,
            IDictionary<INote, int> note2widthOffsetDict)
        {
            note2widthOffsetDict.Clear();

            double noteHeight = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
            double pixPerPos = EditWinController.Instance.GetPianoRollerPixPerPos();
            int quantizePos = CalcQuantizePos();

            INote anchorNote = _actingNotesMgr.AnchorNote;
            if (anchorNote == null)
            {
                return;
            }
            var anchorEndPix = pixPerPos * anchorNote.StartPos + pixPerPos * anchorNote.WidthPos + (currPoint.X - startPoint.X);
            int fixedAnchorEndPos = ParsePosToFitQuantizeRound(anchorEndPix);
            // Example at 0.5 pixels per position with a quantize of 120: an anchor at 480 with a
            // width of 240 dragged 160 pixels left gives an end of 200 pixels, 400 positions,
            // rounded to 360, which is not after 480, so the end becomes (480+120)/120*120 = 600
            // and the offset is -120.
            if (fixedAnchorEndPos <= anchorNote.StartPos)
            {
                //确保末尾位置比起始位置大，差异至少一音符长
                fixedAnchorEndPos = (anchorNote.StartPos + quantizePos) / quantizePos * quantizePos;
            }
            int widthOffset = fixedAnchorEndPos - anchorNote.StartPos - anchorNote.WidthPos;
            foreach (INote note in GetAllSelectedNotes())
            {
                int fixedWidthOffset = widthOffset; //限制不能小于或者等于零
                // For a note starting at 1000 with a width of 60 and an offset of -120, the width
                // would be -60, so the end is set to (1000+120)/120*120 = 1080, giving an offset
                // of 20 and a width of 80.
                if (note.WidthPos + fixedWidthOffset <= 0)
                {
                    fixedWidthOffset = (note.StartPos + quantizePos) / quantizePos * quantizePos - note.StartPos - note.WidthPos;
                }
                note2widthOffsetDict.Add(note, fixedWidthOffset);
            }
        }
        
        /// <summary>
        /// Fills the map with a start-position offset for each selected note. The anchor's start
        /// moves by the drag and is floored to the grid, kept before its end and not below 0, and
        /// limited by RestrictMovePosOffset; that offset then applies to every note with the same
        /// per-note end and zero checks. The map stays empty when there is no anchor.
        /// </summary>
        private void CalcActingNoteStartPosOffset(ref Point startPoint, ref Point currPoint, IDictionary<INote, int> note2startPosOffsetDict)
        {
            note2startPosOffsetDict.Clear();

            double pixPerPos = EditWinController.Instance.GetPianoRollerPixPerPos();
            int quantizePos = CalcQuantizePos();

            INote anchorNote = _actingNotesMgr.AnchorNote;
            if (anchorNote == null)
            {
                return;
            }

            int anchorEndPos = anchorNote.StartPos + anchorNote.WidthPos;
            double anchorStartPix = pixPerPos * anchorNote.StartPos + (currPoint.X - startPoint.X);
            int fixedAnchorStartPos = ParsePosToFitQuantizeFloor(anchorStartPix);
            // Example at 0.5 pixels per position with a quantize of 120: an anchor at 480 with a
            // width of 240 (end 720) dragged 300 pixels right gives 540 pixels, 1080 positions,
            // floored to 1080, which is not before 720, so the start becomes (720-120)/120*120 =
            // 600, an offset of 120.
            if (fixedAnchorStartPos >= anchorEndPos)
            {
                //确保末尾位置比起始位置大，差异至少一音符长
                fixedAnchorStartPos = (anchorEndPos - quantizePos) / quantizePos * quantizePos;
                
            }
            fixedAnchorStartPos = Math.Max(fixedAnchorStartPos, 0); //不能小于零
            int startPosOffset = fixedAnchorStartPos - anchorNote.StartPos;
            startPosOffset = RestrictMovePosOffset(startPosOffset, _actingNotesMgr.MostLeftNote.StartPos, quantizePos);
            foreach (INote note in GetAllSelectedNotes())
            {
                int ePos = note.StartPos + note.WidthPos;
                // For a note at 360 with a width of 480 (end 840), that offset of 120 moves the
                // start to 480 and shrinks the width to 360, since the indicator width is the old
                // width minus the offset.
                int fixedStartPos = note.StartPos + startPosOffset;
                if (fixedStartPos >= ePos)
                {
                    fixedStartPos = (ePos - quantizePos) / quantizePos * quantizePos;
                }
                fixedStartPos = Math.Max(fixedStartPos, 0); //不能小于零
                note2startPosOffsetDict.Add(note, fixedStartPos - note.StartPos);
            }
        }

        /// <summary>
        /// Lays out the drag previews from _startPoint and _currPoint with the same calculations
        /// the release handlers commit, so the preview matches the final edit. For moves it also
        /// sends the anchor's target key as the ActingAnchorNoteToKey signal. The width and start
        /// maps are indexed by each indicator's note, so every indicator must belong to a selected
        /// note.
        /// </summary>
        public void LayoutActingNoteIndicators(IReadOnlyList<ActingNoteView> noteIndicatorList)
        {
            double pixPerPos = EditWinController.Instance.GetPianoRollerPixPerPos();
            double noteHeight = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
            if (_noteActingType == NoteActingType.Move)
            {
                CalcActingNotePositionOffset(ref _startPoint, ref _currPoint, out int posOffset, out int keyOffset);
                foreach (ActingNoteView indicator in noteIndicatorList)
                {
                    indicator.Width = pixPerPos * indicator.Note.WidthPos;
                    indicator.Height = noteHeight;
                    indicator.SetValue(Canvas.LeftProperty, pixPerPos * (indicator.Note.StartPos + posOffset));
                    indicator.SetValue(Canvas.TopProperty, CalcNoteYforKeyIndex(indicator.Note.KeyIndex + keyOffset, noteHeight));
                }
                int actingAnchorNoteKey = _actingNotesMgr.AnchorNote.KeyIndex + keyOffset;
                ViewSignalMgr.SendSignal(this, ActingAnchorNoteToKey, actingAnchorNoteKey);
            }
            else if (_noteActingType == NoteActingType.RightOffset)
            {
                IDictionary<INote, int> note2widthOffsetDict = _tmpNote2intDict;
                CalcActingNoteWidthOffset(ref _startPoint, ref _currPoint, note2widthOffsetDict);
                foreach (ActingNoteView indicator in noteIndicatorList)
                {
                    indicator.Width = pixPerPos * (indicator.Note.WidthPos + note2widthOffsetDict[indicator.Note]);
                    indicator.Height = noteHeight;
                    indicator.SetValue(Canvas.LeftProperty, pixPerPos * indicator.Note.StartPos);
                    indicator.SetValue(Canvas.TopProperty, CalcNoteYforKeyIndex(indicator.Note.KeyIndex, noteHeight));
                }
            }
            else if (_noteActingType == NoteActingType.LeftOffset)
            {
                IDictionary<INote, int> note2start_posOffsetDict = _tmpNote2intDict;
                CalcActingNoteStartPosOffset(ref _startPoint, ref _currPoint, note2start_posOffsetDict);
                foreach (ActingNoteView indicator in noteIndicatorList)
                {
                    int startPosOffset = note2start_posOffsetDict[indicator.Note];
                    indicator.Width = pixPerPos * (indicator.Note.WidthPos - startPosOffset);
                    indicator.Height = noteHeight;
                    indicator.SetValue(Canvas.LeftProperty, pixPerPos * (indicator.Note.StartPos + startPosOffset));
                    indicator.SetValue(Canvas.TopProperty, CalcNoteYforKeyIndex(indicator.Note.KeyIndex, noteHeight));
                }
            }
        }

        public System.Windows.Controls.Canvas CanvasToPlaceIndicators()
        {
            return noteCanvas;
        }
        /// <summary>
        /// Places the text box at the note's start X and key row and raises it above the canvas; it
        /// does not set the text box's width or height.
        /// </summary>
        public void LayoutNoteLyricInputOnNote(INote onNote)
        {
            double pixPerPos = EditWinController.Instance.GetPianoRollerPixPerPos();
            double noteHeight = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
            _noteLyricInputView.SetValue(Canvas.LeftProperty, pixPerPos * onNote.StartPos);
            _noteLyricInputView.SetValue(Canvas.TopProperty, CalcNoteYforKeyIndex(onNote.KeyIndex, noteHeight));
            AddViewOnTopOfCanvas(_noteLyricInputView);
            _noteLyricInputView.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Commits the text when the box loses focus, to lyric or pronouncing according to the
        /// mode. On success the box hides and clears; on failure a new thread calls
        /// Dispatcher.Invoke to refocus the text box, so the refocus runs as a separate dispatcher
        /// operation after the current focus change.
        /// </summary>
        public void ActionForLyricInputLostFocus(string text, INote onNote)
        {
            bool success = false;
            switch(_noteTextInputType)
            {
                case NoteTextInputType.Lyric:
                success = EditWinController.Instance.EditNoteCharacter(onNote, text, false);
                break;

                case NoteTextInputType.Pronouncing:
                success = EditWinController.Instance.EditNotePronouncing(onNote, text);
                break;
            }

            if (success)
            {
                _noteLyricInputView.HideAndClearText();
            }
            else
            {
                //没有更改歌词（也就是说改变之后没有变更为中文），重新聚焦，如果有别的情况，就会变成陷阱按钮
                new Thread(new ThreadStart(() => { Dispatcher.Invoke(new Action(() => { _noteLyricInputView.textBox.Focus(); })); })).Start();
            }
        }

        /// <summary>
        /// Same as the lost-focus path except that the lyric edit passes true as the third argument
        /// to EditNoteCharacter.
        /// </summary>
        public void ActionForEnterKeyInLyricInput(string text, INote onNote)
        {
            bool success = false;
            switch (_noteTextInputType)
            {
                case NoteTextInputType.Lyric:
                success = EditWinController.Instance.EditNoteCharacter(onNote, text, true);
                break;

                case NoteTextInputType.Pronouncing:
                success = EditWinController.Instance.EditNotePronouncing(onNote, text);
                break;
            }

            if (success)
            {
                _noteLyricInputView.HideAndClearText();
            }
            else
            {
                //没有更改歌词（也就是说改变之后没有变更为中文），重新聚焦，如果有别的情况，就会变成陷阱按钮
                new Thread(new ThreadStart(() => { Dispatcher.Invoke(new Action(() => { _noteLyricInputView.textBox.Focus(); })); })).Start();
            }
        }

        /// <summary>
        /// Commits the lyric and, on success, opens the box in lyric mode on the next note by track
        /// index; on the last note the box just closes. A failed commit leaves the box open and in
        /// place.
        /// </summary>
        public void ActionForTabKeyInLyricInput(string text, INote onNote)
        {
            if (_noteTextInputType == NoteTextInputType.Lyric) //目前TAB只有歌词才能用，发音不支持
            {
                var success = EditWinController.Instance.EditNoteCharacter(onNote, text, false);
                if (success)
                {
                    _noteLyricInputView.HideAndClearText();
                    IReadOnlyList<INote> notes = EditWinController.Instance.GetActiveSingingTrack().ReadOnlyNoteList;
                    int curNoteIndex = EditWinController.Instance.GetIndexOfNoteInActiveTrack(onNote);
                    if (curNoteIndex >= 0 && curNoteIndex < notes.Count - 1)
                    {
                        INote nextNoteToEdit = notes[curNoteIndex + 1];
                        _noteTextInputType = NoteTextInputType.Lyric;
                        _noteLyricInputView.LayoutAndShowWithNote(nextNoteToEdit, EditWinController.Instance.GetPianoRollerKeyHeightInPix(), nextNoteToEdit.Lyric);
                    }
                }
            }
        }
        
        /// <summary>
        /// Esc discards the text without committing it.
        /// </summary>
        public void ActionForEscKeyInLyricInput(string text, INote onNote)
        {
            _noteLyricInputView.HideAndClearText();
        }



        /// <summary>
        /// Full rebuild: the theme brush is refreshed first so views created or reused in
        /// UpdateNoteViewReusable are styled with the current singer's color.
        /// </summary>
        private void UpdateView()
        {
            UpdateThemeColorBrush();
            UpdateNoteViewReusable();
            UpdateBlockArea();
        }
        
        /// <summary>
        /// Shows views for the active track's notes, or clears every view when there is no track or
        /// it has no notes.
        /// </summary>
        private void UpdateNoteViewReusable()
        {
            ISingingTrack track = EditWinController.Instance.GetActiveSingingTrack();
            if (track != null && track.ReadOnlyNoteList.Count > 0)
            {
                _reusableViewMgr.ShowViews(track.ReadOnlyNoteList);
            }
            else
            {
                _reusableViewMgr.ClearAllViews();
            }
        }

        private void UpdateNoteViewStates()
        {
           _reusableViewMgr.UpdateInUseViews();
        }

        /// <summary>
        /// Sizes the blocked head area to the pixel length of the head bars, the same span
        /// RestrictMovePosOffset keeps moved notes out of, and to the board's full height.
        /// </summary>
        private void UpdateBlockArea()
        {
            double noteHeight = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
            double pixPerPos = EditWinController.Instance.GetPianoRollerPixPerPos();
            blockAreaView.Width = pixPerPos * AppController.Instance.GetInvalidHeadBarsLenInPos();
            blockAreaView.Height = this.ActualHeight;
        }

        private void UpdateNoteViewLayout()
        {
            _reusableViewMgr.LayoutInUseViews();
        }

        /// <summary>
        /// Factory used by the reusable view manager when it needs another note view.
        /// </summary>
        public NoteView BuildReusableView()
        {
            return new NoteView();
        }

        /// <summary>
        /// Restyles one view with the current theme brush; UpdateNoteViewStates applies this to
        /// every view in use.
        /// </summary>
        public void UpdateReusableView(NoteView view)
        {
            view.UpdateUiForStates(_themeColorBrush);
        }

        /// <summary>
        /// Places a view on the grid: width is the note's width in positions times pixels per
        /// position, left is its start position in pixels, and top is its key row.
        /// </summary>
        public void LayoutReusableView(NoteView view)
        {
            double noteHeight = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
            double pixPerPos = EditWinController.Instance.GetPianoRollerPixPerPos();
            INote note = view.Note;
            view.Width = note.WidthPos * pixPerPos;
            view.Height = noteHeight;
            view.SetValue(Canvas.LeftProperty, note.StartPos * pixPerPos);
            view.SetValue(Canvas.TopProperty, CalcNoteYforKeyIndex(note.KeyIndex, noteHeight));
        }

        /// <summary>
        /// The reusable view manager places note views in the same canvas that holds the preview
        /// outlines and the text box, which is why those overlays are raised with
        /// AddViewOnTopOfCanvas.
        /// </summary>
        public Panel ViewContainer()
        {
            return noteCanvas;
        }
    }
}

/*
 * Makes a clickable tag control whose mouse input becomes named signals sent through
 * ViewSignalMgr, with the tag itself as sender. A left press starts a drag: it captures the mouse,
 * and later moves and the release are forwarded as drag signals until the button goes up.
 * Right-clicks and double-clicks carry the bound data object instead of the mouse event. Any bound
 * data that implements IReadOnlySelectable decides whether the tag shows as Normal or Selected.
 * While AppController reports playback, every mouse handler swallows the event and sends nothing.
 */
using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Library.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SingingTool.Module.TempoAndBeat
{
    public partial class TagView : UserControl
    {
        /// <summary>
        /// In this class only Normal and Selected are ever assigned, by UpdateUiForStates.
        /// </summary>
        public enum TagViewMode
        {
            Normal,
            Selected,
            Moving,
            Editing,
        }
        public static readonly DependencyProperty ViewModeProperty = DependencyProperty.Register(nameof(ViewMode),
            typeof(TagViewMode), typeof(TagView), new PropertyMetadata(TagViewMode.Normal));
        public TagViewMode ViewMode
        {
            get
            {
                return (TagViewMode)GetValue(ViewModeProperty);
            }
            set
            {
                SetValue(ViewModeProperty, value);
            }
        }
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text),
            typeof(string), typeof(TagView), new PropertyMetadata(""));
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }
        /// <summary>
        /// Signal names for ViewSignalMgr; the left down, move and up signals carry the mouse event
        /// args, while right-down and double-click carry the bound data.
        /// </summary>
        public static readonly string LeftMouseDownInTag = "lMouseDownInTag";
        public static readonly string DbClickInTag = "DbClickInTag";
        public static readonly string RightMouseDownInTag = "rMouseDownInTag";
        public static readonly string LeftMouseMoveInTag = "lMouseMove";
        public static readonly string LeftMouseUpInTag = "lMouseUp";

        /// <summary>
        /// Drag state: the first flag is set on left press, the second by any move while pressed,
        /// and both are cleared on left release.
        /// </summary>
        private bool _isLeftMouseDown = false;
        private bool _isMouseMoved = false;

        private object _bindData = null;
        public TagView()
        {
            InitializeComponent();

            this.Cursor = Cursors.Hand;

            MouseLeftButtonDown += TagView_MouseLeftButtonDown;
            MouseDoubleClick += TagView_MouseDoubleClick;
            MouseRightButtonDown += TagView_MouseRightButtonDown;
            MouseLeftButtonUp += TagView_MouseLeftButtonUp;
            MouseMove += TagView_MouseMove;
        }

        private void TagView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // During playback the event is marked handled and ignored, and the same check opens
            // every mouse handler here.
            if (AppController.Instance.IsPlaying())
            {
                e.Handled = true;
                return;
            }
            // The up signal goes out only after a real drag, so a press and release with no move
            // sends only the down signal.
            if (_isLeftMouseDown && _isMouseMoved)
            {
                ViewSignalMgr.SendSignal(this, LeftMouseUpInTag, e);
                e.Handled = true;
            }
            // Capture and both flags are reset whether or not a drag happened, so the next press
            // starts clean.
            this.ReleaseMouseCapture();
            _isLeftMouseDown = false;
            _isMouseMoved = false;
        }

        private void TagView_MouseMove(object sender, MouseEventArgs e)
        {
            if (AppController.Instance.IsPlaying())
            {
                e.Handled = true;
                return;
            }
            if (_isLeftMouseDown)
            {
                ViewSignalMgr.SendSignal(this, LeftMouseMoveInTag, e);
                _isMouseMoved = true;
                e.Handled = true;
            }
        }

        private void TagView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (AppController.Instance.IsPlaying())
            {
                e.Handled = true;
                return;
            }
            ViewSignalMgr.SendSignal(this, RightMouseDownInTag, _bindData);
            e.Handled = true;
        }

        private void TagView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (AppController.Instance.IsPlaying())
            {
                e.Handled = true;
                return;
            }
            ViewSignalMgr.SendSignal(this, DbClickInTag, _bindData);
            e.Handled = true;
        }

        private void TagView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (AppController.Instance.IsPlaying())
            {
                e.Handled = true;
                return;
            }
            ViewSignalMgr.SendSignal(this, LeftMouseDownInTag, e);
            e.Handled = true;
            _isLeftMouseDown = true;
            // Mouse capture keeps move and up events coming to this tag even when the pointer
            // leaves its bounds, so a drag can finish here.
            this.CaptureMouse();
        }

        /// <summary>
        /// Storing the data also refreshes ViewMode from its selection state.
        /// </summary>
        public void BindData(object data)
        {
            _bindData = data;
            UpdateUiForStates();
        }
        /// <summary>
        /// Only the data is cleared; ViewMode and Text keep their current values.
        /// </summary>
        public void UnbindData()
        {
            _bindData = null;
        }
        public object BindedData
        {
            get { return _bindData; }
        }
        public void SetTagText(string text)
        {
            this.Text = text;
        }

        public void UpdateUiForStates()
        {
            // Null data, or data without IReadOnlySelectable, leaves ViewMode as it was.
            if (_bindData != null && _bindData is IReadOnlySelectable)
            {
                if ((_bindData as IReadOnlySelectable).Selected)
                {
                    this.ViewMode = TagViewMode.Selected;
                }
                else
                {
                    this.ViewMode = TagViewMode.Normal;
                }
            }
        }
    }
}

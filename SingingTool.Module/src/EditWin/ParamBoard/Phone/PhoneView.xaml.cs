/*
 * Displays one phone item as a labelled block that shows its head, middle or tail section
 * according to the phone's type. Left-button drags on its head and tail bars become view signals.
 * BindData and the BindingData setter both store the item in _phone, which UpdateUiForStates reads
 * to set the label and visibility. The three drag handlers share _isLeftMouseDown, so a move is
 * forwarded only between a press and its release.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using SingingTool.Library;
using SingingTool.Library.UI;
using System;
using SingingTool.Model;

namespace SingingTool.Module.EditWin.ParamBoard.Phone
{
    public partial class PhoneView : UserControl, IBindDataView
    {

        /// <summary>
        /// Signal names sent through ViewSignalMgr with this view as sender, one each for press,
        /// move and release on either bar.
        /// </summary>
        public static readonly string LeftMouseDown_left = "lmouseDown_left";
        public static readonly string MouseMove_left = "mouseMove_left";
        public static readonly string LeftMouseUp_left = "lMouseUp_left";
        
        private IPhoneItem _phone;

        
        public PhoneView()
        {
            InitializeComponent();
            this.LayoutUpdated += PhoneView_LayoutUpdated;
            // 设置事件处理程序
            headBar.MouseLeftButtonDown += LeftDragArea_MouseLeftButtonDown;
            headBar.MouseMove += LeftDragArea_MouseMove;
            headBar.MouseLeftButtonUp += LeftDragArea_MouseLeftButtonUp;
    
            tailBar.MouseLeftButtonDown += LeftDragArea_MouseLeftButtonDown;
            tailBar.MouseMove += LeftDragArea_MouseMove;
            tailBar.MouseLeftButtonUp += LeftDragArea_MouseLeftButtonUp;
        }
        /// <summary>
        /// Set on press and cleared on release; move forwarding depends on it.
        /// </summary>
        private bool _isLeftMouseDown = false;
        
        private void LeftDragArea_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Any sender other than tailBar is treated as headBar.
            Shape barShape = sender == tailBar ? tailBar : headBar;
            if (_isLeftMouseDown)
            {
                _isLeftMouseDown = false;
                ViewSignalMgr.SendSignal(this, PhoneView.LeftMouseUp_left, e);
                e.Handled = true;
                // Ends the capture taken in the press handler.
                barShape.ReleaseMouseCapture();
            }
        }
    
        private void LeftDragArea_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isLeftMouseDown)
            {
                ViewSignalMgr.SendSignal(this, PhoneView.MouseMove_left, e);
                e.Handled = true;
            }
        }

        private void LeftDragArea_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Ellipse barEllipse = sender == tailBar ? tailBar : headBar;
            ViewSignalMgr.SendSignal(this, PhoneView.LeftMouseDown_left, e);
            e.Handled = true;
            // Capture keeps move and release events coming to this bar after the pointer leaves
            // it, so the drag can end cleanly.
            barEllipse.CaptureMouse();
            _isLeftMouseDown = true;
        }

        private void PhoneView_LayoutUpdated(object sender, EventArgs e)
        {
            
        }

        public IPhoneItem Phone => _phone;

        /// <summary>
        /// A value that is not an IPhoneItem leaves _phone null after the as cast.
        /// </summary>
        public void BindData(object data)
        {
            this._phone = data as IPhoneItem;
        }

        public void UnbindData()
        {
            _phone = null;
        }

        /// <summary>
        /// The view starts hidden, and with no bound phone it stays hidden and the label is left
        /// unchanged. All three grids are hidden first; Head, Mid and Tail then show the view and
        /// exactly one grid, while Sil and any other type stay hidden.
        /// </summary>
        public void UpdateUiForStates(bool isPreview)
        {
            this.Visibility = Visibility.Hidden;
            if (_phone != null)
            {
                this.label.Content = _phone.PhoneName;
                
                this.Visibility = Visibility.Hidden;
                this.headGrid.Visibility = Visibility.Hidden;
                this.midGrid.Visibility = Visibility.Hidden;
                this.tailGrid.Visibility = Visibility.Hidden;
                
                switch (_phone.Type)
                {
                    case PhoneType.Sil:
                        this.Visibility = Visibility.Hidden;
                        break;
                    case PhoneType.Head:
                        this.Visibility = Visibility.Visible;
                        this.headGrid.Visibility = Visibility.Visible;
                        break;
                    case PhoneType.Mid:
                        this.Visibility = Visibility.Visible;
                        this.midGrid.Visibility = Visibility.Visible;
                        break;
                    case PhoneType.Tail:
                        this.Visibility = Visibility.Visible;
                        this.tailGrid.Visibility = Visibility.Visible;
                        break;
                    default:
                        break;
                }

                // Preview hides both drag bars, and otherwise the border gets 1.5-unit top and
                // bottom edges; neither branch undoes the other's change.
                if (isPreview)
                {
                    this.headBar.Visibility = Visibility.Hidden;
                    this.tailBar.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.bgBorder.BorderThickness = new Thickness(0, 1.5, 0, 1.5);
                }

            }
        }

		#region IBindDataView 成员

		/// <summary>
		/// Shares _phone with BindData. The getter returning it as IUniqueHashDataProvider compiles
		/// only because IPhoneItem extends that interface. A non-IPhoneItem value set here is
		/// stored as null.
		/// </summary>
		public IUniqueHashDataProvider BindingData
		{
			get
			{
				return _phone;
			}
			set
			{
				_phone = value as IPhoneItem;
			}
		}

		/// <summary>
		/// Plain stored value; nothing in this class reads or writes it.
		/// </summary>
		public MD5Data DataUniqueHashValue
		{
            get;set;
		}

		public void OnBindingData()
		{
		}

		public void OnUnbindingData()
		{
		}

		#endregion

	}
}

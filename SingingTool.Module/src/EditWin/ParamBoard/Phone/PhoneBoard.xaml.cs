/*
 * Shows the active singing track's phones as a row of resizable views on a canvas and lets the
 * user drag a phone's start time with the left mouse button. Controller events call UpdateView,
 * which decides visibility from the edit state and then asks the ReusableViewMgr to show or clear
 * views. The manager calls back into BuildReusableView, UpdateReusableView and LayoutReusableView,
 * where each view's left edge, width and vertical row come from time and key index. During a drag
 * only view geometry changes; the model is edited once, on mouse up, and the whole board is then
 * rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SingingTool.Library.UI;
using SingingTool.Controller;
using SingingTool.Library;
using SingingTool.Model;
using SingingTool.Const;

namespace SingingTool.Module.EditWin.ParamBoard.Phone
{
    /// <summary>
    /// Interaction logic for PhoneBoard.xaml
    /// </summary>
    public partial class PhoneBoard : UserControl, IViewSignalReceiver, IReusableViewProvider<PhoneView>
    {
        /// <summary>
        /// When true, the board follows the preview parameter type instead of the edit parameter
        /// type and hands this flag to each PhoneView when it refreshes.
        /// </summary>
        public bool IsPreviewMode { get; set; }
        private IScrollZoomInfoProvider _scrollZoomInfoProvider = EditWinScrollZoomInfoProvider.Instance;

        /// <summary>
        /// Canvas position of the last left mouse down on a phone view, and the reference point for
        /// every later move and release of that drag.
        /// </summary>
        private Point _startPoint;

        /// <summary>
        /// Owns the PhoneView instances and calls back into this board to build, refresh and lay
        /// them out inside the canvas.
        /// </summary>
        private ReusableViewMgr<PhoneView> _reusableViewMgr;


        public PhoneBoard()
        {
            InitializeComponent();

            _reusableViewMgr = new ReusableViewMgr<PhoneView>(this);

            // Zoom and phone-change events only re-lay out existing views, while every other event
            // rebuilds the view set through UpdateView.
            AppController.ChangeEditModeEvent += AppController_ChangeEditModeEvent;
            AppController.ChangeLineParamInputMode += AppController_ChangeCurveParamInputMode;
            AppController.ChangeEditParamType += AppControllerChangeEditParamType;
            AppController.RefreshEvent += AppController_RefreshEvent;
            AppController.ChangePreviewParamType += AppController_ChangePreviewParamType;
            BaseController.ChangeEditWinZoomEvent += AppController_ChangeEditWinZoomEvent;
            PhoneParamController.ChangePhoneEvent += PhoneParamController_ChangePhoneEvent;
        }

        private void AppController_ChangeEditModeEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void PhoneParamController_ChangePhoneEvent(object sender, ToolEventArgs e)
        {
            UpdatePhoneLayout();
        }

        private void AppController_ChangeEditWinZoomEvent(object sender, ToolEventArgs e)
        {
            UpdatePhoneLayout();
        }

        private void AppController_RefreshEvent(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppControllerChangeEditParamType(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        private void AppController_ChangeCurveParamInputMode(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        void AppController_ChangePreviewParamType(object sender, ToolEventArgs e)
        {
            UpdateView();
        }

        public void UpdateView()
        {
            // Starts hidden so that every branch below that does not set Visible ends with the
            // board hidden.
            this.Visibility = Visibility.Hidden;

            IAppStatus appState = AppController.Instance.AppStatus;
            if (IsPreviewMode)
            {
                // The preview board stays hidden when the preview type is not Phone, or when it is
                // the same as the edit type. The return also skips ClearAllViews, so views already
                // shown stay in place, hidden.
                if (appState.PreviewParamType != ParamType.Phone || appState.PreviewParamType == appState.EditParamType)
                {
                    return;
                }

                if (appState.EditMode == EditMode.EditParam && appState.PreviewParamType == ParamType.Phone)
                {
                    this.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (appState.EditMode == EditMode.EditParam && appState.EditParamType == ParamType.Phone)
                {
                    this.Visibility = Visibility.Visible;
                }
            }

            if (this.Visibility == Visibility.Visible)
            {
                // Phones from all lists of the active track are joined into one flat list in list
                // order. A null or empty result leaves the list empty.
                List<IPhoneItem> phoneList = new List<IPhoneItem>();
                IReadOnlyList<IReadOnlyList<IPhoneItem>> allTrackPhoneList = PhoneParamController.Instance.GetAllPhoneListsInActiveSingingTrack();
                if (allTrackPhoneList != null && allTrackPhoneList.Count > 0)
                {
                    foreach (IReadOnlyList<IPhoneItem> list in allTrackPhoneList)
                    {
                        phoneList.AddRange(list);
                    }
                }

                _reusableViewMgr.ShowViews(phoneList);
            }
            else
            {
                _reusableViewMgr.ClearAllViews();
            }
        }

        private float GetPhoneViewWidth(float currentPhoneStartTime, float nextPhoneStartTime, float pixPerPos)
        {
            // Converts both times to positions through TimeController and scales the difference to
            // pixels. For example, positions 100 and 160 at 0.5 px per position give 30 px.
            return pixPerPos * (TimeController.Instance.GetPos(nextPhoneStartTime) - TimeController.Instance.GetPos(currentPhoneStartTime));
        }

        private double CalcNoteYforKeyIndex(int keyIndex, double noteHeight)
        {
            // Rows count down from the top visible key. A key equal to VisibleTopPianoKeyIndex
            // gets Y 0, and a key two below it at 12 px per row gets Y 24.
            return noteHeight * (Const.ToolConstValues.VisibleTopPianoKeyIndex - keyIndex);
        }

        private void UpdatePhoneLayout()
        {
            _reusableViewMgr.LayoutInUseViews();
        }

        /// <summary>
        /// Maps the phone's current start to pixels, adds the horizontal mouse delta, and maps that
        /// back to time. The result is the time offset from the phone's stored start. Because the
        /// model is not changed until mouse up, the offset is always measured from the original
        /// start.
        /// </summary>
        private float CalcStartTimeOffset(ref Point startPoint, ref Point currentPoint, IPhoneItem phone)
        {
            float result = 0;
            double horPixPerUnit = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            PosTimeConverter converter = PhoneParamController.Instance.GetPosTimeConverter();

            double offsetPix = currentPoint.X - startPoint.X;

            double currentLeftPix = horPixPerUnit * converter.GetPos(phone.StartTimeInSec);
            result = converter.GetTime((float)((currentLeftPix + offsetPix) / horPixPerUnit)) - phone.StartTimeInSec;

            // 不能移动到前面音素的结束处，否则会报错。
            IPhoneItem prePhone = phone.ReadOnlyPrevItem;
            IPhoneItem postPhone = phone.ReadOnlyNextItem;
            // A move that would bring the phone within 0.025001 s of a neighbour's start is
            // clamped so the gap becomes MinPhoneTimeLenInSec. For example, with the phone at 1.0
            // s, the previous phone at 0.9 s and an offset of -0.09, the gap of 0.01 is too small,
            // so the offset becomes 0.9 + MinPhoneTimeLenInSec - 1.0.
            if (result < 0)
            {
                if (phone.StartTimeInSec + result - prePhone.StartTimeInSec < 0.025001)
                {
                    result = prePhone.StartTimeInSec + ToolConstValues.MinPhoneTimeLenInSec - phone.StartTimeInSec;
                }
            }
            else
            {
                if (postPhone.StartTimeInSec - (phone.StartTimeInSec + result) < 0.025001)
                {
                    result = postPhone.StartTimeInSec - ToolConstValues.MinPhoneTimeLenInSec - phone.StartTimeInSec;
                }
            }

            return result;
        }

        /// <summary>
        /// Gives live drag feedback by changing only view geometry. The previous view is stretched
        /// or shrunk to the new start, and the dragged view is moved and resized up to the next
        /// phone's start.
        /// </summary>
        private void UpdatePrevPhoneViewAndCurrPhoneView(float startTimeOffset, IPhoneItem phone, PhoneView view)
        {
            double horPixPerUnit = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();

            float phoneNewStartTime = phone.StartTimeInSec + startTimeOffset;
            // Treats the canvas children just before and after this view as the previous and next
            // phones' views, so it relies on the children order following phone order.
            int index = canvas.Children.IndexOf(view);
            PhoneView prePhoneView = canvas.Children[index - 1] as PhoneView;
            PhoneView postPhoneView = canvas.Children[index + 1] as PhoneView;
            prePhoneView.Width = GetPhoneViewWidth(prePhoneView.Phone.StartTimeInSec, phoneNewStartTime, (float)horPixPerUnit);
            view.SetValue(Canvas.LeftProperty, horPixPerUnit * TimeController.Instance.GetPos(phoneNewStartTime));
            view.Width = GetPhoneViewWidth(phoneNewStartTime, postPhoneView.Phone.StartTimeInSec, (float)horPixPerUnit);
        }

        /// <summary>
        /// Left mouse down records the start point, and left mouse move previews the new start.
        /// Left mouse up commits a non-zero offset to the model and then rebuilds all views with
        /// UpdateView. The method returns true for every signal.
        /// </summary>
        public bool HandleViewSignal(string signalName, object sender, object data)
        {
            MouseEventArgs mouseEventArgs = data as MouseEventArgs;
            PhoneView phoneView = sender as PhoneView;
            IPhoneItem phone = phoneView.Phone;

            if (signalName.Equals(PhoneView.LeftMouseDown_left))
            {
                _startPoint = mouseEventArgs.GetPosition(canvas);
            }
            else if (signalName.Equals(PhoneView.MouseMove_left))
            {
                Point currentPoint = mouseEventArgs.GetPosition(canvas);
                float startTimeOffset = CalcStartTimeOffset(ref _startPoint, ref currentPoint, phone);
                if (startTimeOffset != 0)
                {
                    UpdatePrevPhoneViewAndCurrPhoneView(startTimeOffset, phone, phoneView);
                }
            }
            else if (signalName.Equals(PhoneView.LeftMouseUp_left))
            {
                Point currentPoint = mouseEventArgs.GetPosition(canvas);
                float startTimeOffset = CalcStartTimeOffset(ref _startPoint, ref currentPoint, phone);
                if (startTimeOffset != 0)
                {
                    PhoneParamController.Instance.EditPhoneStartTime(phone, startTimeOffset);
                }

                UpdateView();
            }

            return true;
        }

        public PhoneView BuildReusableView()
        {
            return new PhoneView();
        }

        /// <summary>
        /// Refreshes a view's appearance. The board's preview flag is passed so the view can style
        /// itself for preview or edit use.
        /// </summary>
        public void UpdateReusableView(PhoneView view)
        {
            view.UpdateUiForStates(IsPreviewMode);
        }

        public void LayoutReusableView(PhoneView view)
        {
            double keyHeight = _scrollZoomInfoProvider.CurrentVerticalPixPerUnit();
            double horPixPerUnit = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();

            IPhoneItem phone = view.BindingData as IPhoneItem;
            // The view overhangs its key row by 3 px above and below. It is therefore 6 px taller
            // than a key, and its top is raised by 3 px.
            double marginTopAndBottom = 3.0;

            if (phone.ReadOnlyNextItem != null)
            {
                IPhoneItem postPhone = phone.ReadOnlyNextItem;

                view.Width = GetPhoneViewWidth(phone.StartTimeInSec, postPhone.StartTimeInSec, (float)horPixPerUnit);
            }
            else
            {
                // The last phone has no following start time to measure to, so it gets a fixed 10
                // px width.
                view.Width = 10;
            }

            view.Height = keyHeight + marginTopAndBottom * 2;
            view.SetValue(Canvas.LeftProperty, horPixPerUnit * TimeController.Instance.GetPos(phone.StartTimeInSec));
            view.SetValue(Canvas.TopProperty, CalcNoteYforKeyIndex(phone.KeyIndex, keyHeight) - marginTopAndBottom);
        }

        public Panel ViewContainer()
        {
            return canvas;
        }
    }
}

/*
 * Draws the vertical piano keyboard beside the piano roll, plays keys on left click and offers
 * key-name settings on right click. The constructor builds a display name for each key, made of
 * the letter name plus the octave. OnRender then draws the visible keys in three passes (white
 * keys, black keys over them, then labels), using the key height and key offset from
 * EditWinController. HighLightKey sets the highlighted key, refined by hit-testing the mouse
 * against the drawn key shapes. That key is tinted with the active singer's theme colour and is
 * the one played on click. Zoom, active-track and model events only trigger a redraw.
 */
using Newtonsoft.Json.Linq;
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Helper;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Model;
using SingingTool.Module.Dialogs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SingingTool.Module.EditWin
{
    public class PianoView : Border
    {
        /// <summary>
        /// Selects which pass DrawVisiblePianoArea performs.
        /// </summary>
        enum DrawContent
        {
            BlackKey,
            WhiteKey,
            PitchName,
        }
        /// <summary>
        /// _keyNames[i] is the display name of key index i. The constructor fills one entry per key
        /// up to PianoKeysInTotal.
        /// </summary>
        private IList<string> _keyNames = new List<string>();
        /// <summary>
        /// Numbered names for the 12 semitones counted from the key chosen as 1, indexed by
        /// numKeyIndex in DrawKeyInNumerialKeyMode.
        /// </summary>
        private string[] _numerialKeyNames = new string[] { "1", "1#", "2", "2#", "3", "4", "4#", "5", "5#", "6", "6#", "7" };

        /// <summary>
        /// Black keys, and the left strip where black and white keys overlap, take this fraction of
        /// the control's width.
        /// </summary>
        private double _blackKeyWidthRatio = 0.6;
        private RoutedCommand _setPitchName = new RoutedCommand();

        private LinearGradientBrush _whiteKeyBrush;
        /// <summary>
        /// Built on first use and then reused: a horizontal gradient that is pure white up to the
        /// middle and fades to light grey at the right edge.
        /// </summary>
        private LinearGradientBrush WhiteKeyBrush
        {
            get
            {
                if (_whiteKeyBrush == null)
                {
                    LinearGradientBrush linerGrad = new LinearGradientBrush();
                    linerGrad.StartPoint = new Point(0, 0);
                    linerGrad.EndPoint = new Point(1, 0);
                    var grad = new GradientStop();
                    grad.Color = Color.FromArgb(255, 255, 255, 255);
                    grad.Offset = 0.5;
                    linerGrad.GradientStops.Add(grad);
                    grad = new GradientStop();
                    grad.Color = Color.FromArgb(255, 240, 240, 240);
                    grad.Offset = 1;
                    linerGrad.GradientStops.Add(grad);
                    _whiteKeyBrush = linerGrad;
                }
                return _whiteKeyBrush;
            }
        }

        private LinearGradientBrush _blackKeyBrush;
        /// <summary>
        /// Built on first use: a horizontal gradient from dark grey at the left edge to black at
        /// the right.
        /// </summary>
        private LinearGradientBrush BlackKeyBrush
        {
            get
            {
                if (_blackKeyBrush == null)
                {
                    LinearGradientBrush linerGrad = new LinearGradientBrush();
                    linerGrad.StartPoint = new Point(0, 0);
                    linerGrad.EndPoint = new Point(1, 0);
                    var grad = new GradientStop();
                    grad.Color = Color.FromArgb(255, 72, 78, 83);
                    grad.Offset = 0;
                    linerGrad.GradientStops.Add(grad);
                    grad = new GradientStop();
                    grad.Color = Color.FromArgb(255, 0, 0, 0);
                    grad.Offset = 1;
                    linerGrad.GradientStops.Add(grad);
                    _blackKeyBrush = linerGrad;
                }
                return _blackKeyBrush;
            }
        }

        private Pen _blackPen = new Pen(Brushes.Black, 1);
        private Brush _txtPen = Brushes.Black;
        private Typeface _typeface = new Typeface("Verdana");
        private CultureInfo _cultureInfo = System.Globalization.CultureInfo.GetCultureInfo("en-us");
        private double _fontSize = 10.0;
        /// <summary>
        /// Corner radius for the rounded right-hand end of every key shape.
        /// </summary>
        private double _radiusOfRect = 2.6;
        /// <summary>
        /// Refreshed in each OnRender from the current DPI, so text is laid out at the right scale.
        /// </summary>
        private double _pixPerDip;

        /// <summary>
        /// Height of one key row in pixels, refreshed in OnRender and in the hit test before it is
        /// used.
        /// </summary>
        private double _noteHeightInPix;
        /// <summary>
        /// -1 means no key is highlighted. Otherwise it is compared with each drawn key index.
        /// </summary>
        private int _highLightKeyIndex = -1;

        private Brush _blackKeyThemeBrush;
        private Brush _whiteKeyThemeBrush;
        /// <summary>
        /// Half-transparent white drawn over a themed black key so the highlight looks lighter than
        /// the plain key.
        /// </summary>
        private Brush _whiteMaskBrush = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)) { Opacity = 0.5 };

        /// <summary>
        /// Colour code the theme brushes were last built from, so they are rebuilt only when it
        /// changes. It is empty when there is no active track.
        /// </summary>
        private string _themeColorCode = String.Empty;

        public PianoView()
        {
            this.Background = Brushes.Black;
            // Keys are named in groups of 12, and the octave number rises by one per group. For
            // example, key 13 gets PianoKeyNameArray[1] plus the starting octave + 1.
            var octave = ToolConstValues.PianoGroupStartIndex;//最低音的octave;
            for (int i = 0; i < ToolConstValues.PianoKeysInTotal; i += 12)
            {
                for (int j = 0; j < 12; j++)
                {
                    // The last group may be partial, so naming stops exactly at PianoKeysInTotal.
                    if (i + j >= ToolConstValues.PianoKeysInTotal)
                    {
                        break;
                    }
                    this._keyNames.Add(ToolConstValues.PianoKeyNameArray[j] + octave.ToString());
                }
                octave += 1;//参考发音音阶
            }

            //超出边界，不应该绘制
            this.ClipToBounds = true;

            /********绑定事件*******/
            BaseController.ChangeAppModelEvent += BaseController_ChangeAppModelEvent;
            // These events can change the zoom, the theme colour or the naming mode, and each only
            // needs a redraw.
            BaseController.ChangeActiveSingTrackEvent += BaseController_ChangeActiveSingTrackEvent;
            BaseController.ChangeEditWinZoomEvent += BaseController_ChangeEditWinZoomEvent;

            /********注册事件*******/
            this.MouseLeftButtonDown += PianoView_MouseLeftButtonDown;
            // Right-button handling builds the context menu just before WPF would open it.
            this.MouseRightButtonDown += PianoView_MouseRightButtonDown;
        }

        private void PianoView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The menu is rebuilt on every right click. While playing, it is removed so no menu
            // opens.
            var ctrl = AppController.Instance;
            if (ctrl.IsPlaying())
            {
                this.ContextMenu = null;
                return;
            }
            var menu = new ContextMenu();
            var item = new MenuItem() { Header = "设置音名", Command = this._setPitchName };
            menu.Items.Add(item);
            // The binding is attached to the menu itself so the item's command is resolved inside
            // the menu, which lives outside the control's visual tree.
            menu.CommandBindings.Add(new CommandBinding(this._setPitchName, this.SetPitchName_Executed, this.SetPitchName_CanExecute));
            this.ContextMenu = menu;
        }

        private void SetPitchName_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var ctrl = AppController.Instance;
            // Disables the menu item during playback, matching the check made when the menu is
            // built.
            e.CanExecute = !ctrl.IsPlaying();
        }

        private void SetPitchName_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            var model = AppController.Instance.AppModel;
            var dlg = new PitchNameSettingDlg(model.IsNumerialKeyName, model.FirstNumerialKeyNameAtIndex);
            dlg.Owner = Application.Current.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dlg.ShowDialog();
            // DialogResult is nullable, so only an explicit true applies the chosen naming mode
            // and first numbered key.
            if (dlg.DialogResult.HasValue)
            {
                if (dlg.DialogResult.Value == true)
                {
                    AppController.Instance.SetKeyNameSetting(dlg.IsNumerialKeyName, dlg.FirstNumerialKeyAtIndex);
                }
            }
        }

        private void PianoView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Plays the key last set by HighLightKey, which is -1 if no key has been highlighted
            // yet.
            PlayHelper.PlayKey(this._highLightKeyIndex);
        }

        private void BaseController_ChangeEditWinZoomEvent(object sender, ToolEventArgs e)
        {
            this.InvalidateVisual();
        }

        /// <summary>
        /// keyIndex is the row the caller computed. When the mouse is over the keyboard itself, the
        /// key is re-resolved from the drawn shapes, because white keys are taller than a row and
        /// overlap their neighbours' rows.
        /// </summary>
        public void HighLightKey(int keyIndex, bool isMouseInPiano)
        {
            this._highLightKeyIndex = keyIndex;
            if (isMouseInPiano)
            {
                this._highLightKeyIndex = GetKeyIndexToBeHittedInPiano(keyIndex);
            }
            this.InvalidateVisual();
        }


        private void BaseController_ChangeActiveSingTrackEvent(object sender, ToolEventArgs e)
        {
            this.InvalidateVisual();
        }

        private void BaseController_ChangeAppModelEvent(object sender, ToolEventArgs e)
        {
            this.InvalidateVisual();
        }

        private double CalcNoteYforKeyIndex(int keyIndex, double noteHeight, double yOffset)
        {
            // Top edge of a key's row in pixels. Rows run downward from VisibleTopPianoKeyIndex,
            // each noteHeight tall, minus the scroll offset in pixels. For example, top 87, key
            // 85, height 10 and offset 0 give 20.
            return noteHeight * (ToolConstValues.VisibleTopPianoKeyIndex - keyIndex) - yOffset;
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            this._pixPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            this._noteHeightInPix = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
            var status = EditWinController.Instance.AppStatus;
            // First key to draw is one above the top visible key after the offset is truncated to
            // an int. It is capped at the last named key so labels can be indexed.
            int topKeyIndex = ToolConstValues.VisibleTopPianoKeyIndex + 1 - (int)status.EditAreaKeyOffset;
            topKeyIndex = Math.Min(topKeyIndex, this._keyNames.Count - 1);
            // The extra 3 rows cover partly visible rows at both edges and the starting key above
            // the view. For example, a height of 300 with 12-pixel rows gives 28 keys.
            var visibleKeyCount = (int)(this.ActualHeight / this._noteHeightInPix) + 3; //钢琴中出现的最多的键数
            // Must run before drawing so the highlight brushes match the active singer. The passes
            // run in order so black keys overlap white ones and labels sit on top of both.
            UpdateThemeColor();

            // 从上往下画
            DrawVisiblePianoArea(topKeyIndex, visibleKeyCount, drawingContext, DrawContent.WhiteKey);
            // 画黑键
            DrawVisiblePianoArea(topKeyIndex, visibleKeyCount, drawingContext, DrawContent.BlackKey);
            // 画键名
            DrawVisiblePianoArea(topKeyIndex, visibleKeyCount, drawingContext, DrawContent.PitchName);

        }

        private void UpdateThemeColor()
        {
            // With an active track, both theme brushes are parsed from the singer's colour string.
            // The white-key brush is a separate instance set to half opacity, while the black-key
            // brush stays opaque.
            if (EditWinController.Instance.GetActiveSingingTrack() != null)
            {
                var colorCode = AISingerController.Instance.TryGetAISingerById(EditWinController.Instance.GetActiveSingingTrack().AISingerId).ThemeColorCode;
                if (!colorCode.Equals(this._themeColorCode))
                {
                    this._themeColorCode = colorCode;
                    var conv = new BrushConverter();
                    this._blackKeyThemeBrush = (Brush)conv.ConvertFromString(this._themeColorCode);
                    this._whiteKeyThemeBrush = (Brush)conv.ConvertFromString(this._themeColorCode);
                    this._whiteKeyThemeBrush.Opacity = 0.5;
                }
            }
            else
            {
                // Resetting the code forces the theme brushes to be rebuilt when a track becomes
                // active again.
                this._themeColorCode = String.Empty;
                this._blackKeyThemeBrush = Brushes.Black;
                this._whiteKeyThemeBrush = Brushes.White;
            }
        }

        /// <summary>
        /// Tests the key at centerKeyIndex and its two neighbours against the mouse, using the same
        /// shapes as drawing. If none contains the pointer, the row key passed in is returned.
        /// </summary>
        private int GetKeyIndexToBeHittedInPiano(int centerKeyIndex)
        {
            this._noteHeightInPix = EditWinController.Instance.GetPianoRollerKeyHeightInPix();
            var status = EditWinController.Instance.AppStatus;
            // Scroll offset in pixels, computed the same way as in DrawVisiblePianoArea, so the
            // hit shapes line up with the drawn ones.
            double keyYOff = this._noteHeightInPix * status.EditAreaKeyOffset;

            double wholeKeyWidth = this.ActualWidth;
            double blackKeyWidth = wholeKeyWidth * this._blackKeyWidthRatio;
            Rect rect = new Rect();
            rect.X = 0;
            rect.Width = wholeKeyWidth;
            rect.Height = this._noteHeightInPix;

            int inKeyIndex = -1;
            var mousePos = Mouse.GetPosition(this);
            // Only the left strip holds black keys. There, a black key and a white key can both
            // contain the point.
            if (mousePos.X <= blackKeyWidth)
            {
                //黑白键都画
                int blackKey = -1;
                int normalKey = -1;
                for (int i = -1; i <= 1; i++)
                {
                    int keyIndex = centerKeyIndex + i;
                    rect.Y = CalcNoteYforKeyIndex(keyIndex, this._noteHeightInPix, keyYOff);
                    var wholeKeyRect = this.GetKeyRect(keyIndex, rect, blackKeyWidth);
                    if (wholeKeyRect.Contains(mousePos))
                    {
                        //在黑白键中
                        if (IsBlackKey(keyIndex))
                        {
                            blackKey = keyIndex;
                        }
                        else
                        {
                            normalKey = keyIndex;
                        }
                    }

                }
                // The black key wins because it is drawn on top of the white key.
                inKeyIndex = blackKey != -1 ? blackKey : normalKey;
            }
            else
            {
                // Right of the strip only white keys reach, and they do not overlap, so the first
                // hit is taken.
                for (int i = -1; i <= 1; i++)
                {
                    int keyIndex = centerKeyIndex + i;
                    rect.Y = CalcNoteYforKeyIndex(keyIndex, this._noteHeightInPix, keyYOff);
                    if (this.GetKeyRect(keyIndex, rect, blackKeyWidth).Contains(mousePos))
                    {
                        inKeyIndex = keyIndex;
                        break;
                    }
                }
            }
            if (inKeyIndex == -1)
            {
                inKeyIndex = centerKeyIndex;
            }

            return inKeyIndex;
        }

        private void DrawVisiblePianoArea(
            int topAtKeyIndex,
            int keyCount,
            DrawingContext drawingContext,
            DrawContent content)
        {

            var status = EditWinController.Instance.AppStatus;
            // Converts the key offset to pixels so row positions match the scrolled piano roll.
            double yOff = this._noteHeightInPix * status.EditAreaKeyOffset;
            double wholeKeyWidth = this.ActualWidth;
            double blackKeyWidth = wholeKeyWidth * this._blackKeyWidthRatio;
            Rect rect = new Rect();
            rect.X = 0;
            rect.Width = wholeKeyWidth;
            rect.Height = this._noteHeightInPix;


            //调整偏移象素
            for (int offset = 0; offset < keyCount; offset++)
            {
                // Walks down one key per step from topAtKeyIndex, covering keyCount rows.
                int keyIndex = topAtKeyIndex - offset;
                rect.Y = CalcNoteYforKeyIndex(keyIndex, this._noteHeightInPix, yOff);
                if (content != DrawContent.PitchName)
                {
                    bool isBlack = content == DrawContent.BlackKey;
                    // Each key pass draws only the keys whose colour matches the pass.
                    if (isBlack == IsBlackKey(keyIndex))
                    {
                        Geometry drwingGeometry = GetHalfRoundedRectGeometry(GetKeyRect(keyIndex, rect, blackKeyWidth), this._radiusOfRect);
                        if (isBlack)
                        {
                            //绘制黑键侧图案
                            if (keyIndex == this._highLightKeyIndex)
                            {
                                // A highlighted black key is filled with the theme colour and then
                                // lightened by the white mask, with no outline.
                                drawingContext.DrawGeometry(this._blackKeyThemeBrush, null, drwingGeometry);
                                drawingContext.DrawGeometry(this._whiteMaskBrush, null, drwingGeometry);
                            }
                            else
                            {

                                drawingContext.DrawGeometry(this.BlackKeyBrush, this._blackPen, drwingGeometry);
                            }
                        }
                        else
                        {
                            //绘制白键侧图案
                            drawingContext.DrawGeometry(this.WhiteKeyBrush, this._blackPen, drwingGeometry);
                            // A highlighted white key keeps its normal fill and outline, with the
                            // half-transparent theme colour laid over it.
                            if (keyIndex == this._highLightKeyIndex)
                            {
                                drawingContext.DrawGeometry(this._whiteKeyThemeBrush, null, drwingGeometry);
                            }
                        }
                    }
                }
                else
                {
                    //只文本钢琴
                    if (keyIndex >= 0 && keyIndex < this._keyNames.Count)
                    {
                        // Keys below 0 or past the last name get no label. keyIndex % 12 passed
                        // below is the key's position within its group.
                        if (AppController.Instance.AppModel.IsNumerialKeyName)
                        {
                            DrawKeyInNumerialKeyMode(keyIndex, keyIndex % 12, rect, blackKeyWidth, this._pixPerDip, drawingContext);
                        }
                        else
                        {
                            DrawKeyInInternationalKeyMode(keyIndex, keyIndex % 12, rect, blackKeyWidth, this._pixPerDip, drawingContext);
                        }
                    }
                }
            }
        }

        private bool IsBlackKey(int keyIndex)
        {
            // Positions 1, 3, 6, 8 and 10 within a group are black. A negative index gives a
            // negative remainder in C#, so it is treated as white.
            var inKeyIndex = keyIndex % 12;
            bool isBlack = false;
            switch (inKeyIndex)
            {
                case 1: //do# 
                case 3: //re#
                case 6://fa#
                case 8://so#
                case 10://ra#
                    isBlack = true;
                    break;
                default:
                    break;
            }
            return isBlack;
        }

        private Rect GetKeyRect(int keyIndex, Rect keyWholeRect, double blackKeyWidth)
        {

            Rect theKeyRect = new Rect(keyWholeRect.Location, keyWholeRect.Size);
            // Rows are equal height, but a group has 12 rows and only 7 white keys, so white keys
            // are taller than a row. Since 12 × 0.585 = 7.02, twelve rows equal 7.02 white-key
            // heights.
            double normalKeyHeight = this._noteHeightInPix / 0.585;//计算普通键的高度
            if (IsBlackKey(keyIndex)) //判断黑白键
            {
                theKeyRect.Width = blackKeyWidth;
                // A black key is 0.6 of a white key's height, centred on its own row by moving it
                // up half the excess. For example, a 10-pixel row gives a height of about 10.26,
                // moved up about 0.13.
                theKeyRect.Y -= (normalKeyHeight * 0.6 - this._noteHeightInPix) * 0.5;
                theKeyRect.Height = normalKeyHeight * 0.6;
            }
            else
            {
                var indexInGroup = keyIndex % 12;
                if (indexInGroup == 0)
                {
                    // White keys are stacked upward from the bottom of the group. Key 0's bottom
                    // edge is its row's bottom edge.
                    theKeyRect.Y = theKeyRect.Y + this._noteHeightInPix - normalKeyHeight;
                    theKeyRect.Height = normalKeyHeight;
                }
                else if (indexInGroup == 2)
                {
                    // Each later white key's top is the group bottom minus the total height of the
                    // white keys so far. That puts key 2 directly above key 0, and keys 4 and 5
                    // follow the same way.
                    theKeyRect.Y = theKeyRect.Y + this._noteHeightInPix * (indexInGroup + 1) - normalKeyHeight * 2;
                    theKeyRect.Height = normalKeyHeight;
                }
                else if (indexInGroup == 4)
                {
                    theKeyRect.Y = theKeyRect.Y + this._noteHeightInPix * (indexInGroup + 1) - normalKeyHeight * 3;
                    theKeyRect.Height = normalKeyHeight;
                }
                else if (indexInGroup == 5)
                {
                    theKeyRect.Y = theKeyRect.Y + this._noteHeightInPix * (indexInGroup + 1) - normalKeyHeight * 4;
                    theKeyRect.Height = normalKeyHeight;
                }
                else if (indexInGroup == 7)
                {
                    // Keys 7 and 9 are 1.01 white-key heights tall and are offset by an extra 0.01
                    // and 0.02. This absorbs the 0.02 left over from 7.02, so the seven keys meet
                    // edge to edge.
                    theKeyRect.Y = theKeyRect.Y + this._noteHeightInPix * (indexInGroup + 1) - normalKeyHeight * 5.01;
                    theKeyRect.Height = normalKeyHeight * 1.01;
                }
                else if (indexInGroup == 9)
                {
                    theKeyRect.Y = theKeyRect.Y + this._noteHeightInPix * (indexInGroup + 1) - normalKeyHeight * 6.02;
                    theKeyRect.Height = normalKeyHeight * 1.01;
                }
                else if (indexInGroup == 11)
                {
                    // Key 11 keeps its row top, the top of the group, and its bottom lands exactly
                    // on key 9's top.
                    theKeyRect.Height = normalKeyHeight;
                }

            }
            return theKeyRect;
        }
        private Geometry GetHalfRoundedRectGeometry(Rect rect, double radius)
        {
            // The outline has square left corners and rounded right corners.
            var result = new StreamGeometry();
            var p11 = new Point(rect.X + rect.Width - radius, rect.Y);
            var p12 = new Point(rect.X + rect.Width, rect.Y);
            var p13 = new Point(rect.X + rect.Width, rect.Y + radius);
            var topRightCorner = new Point[] { p11, p12, p13 };
            var p21 = new Point(rect.X + rect.Width, rect.Y + rect.Height - radius);
            var p22 = new Point(rect.X + rect.Width, rect.Y + rect.Height);
            var p23 = new Point(rect.X + rect.Width - radius, rect.Y + rect.Height);
            var bottomRightCorner = new Point[] { p21, p22, p23 };
            // Each right corner is one cubic Bézier whose first control point equals its start,
            // with the corner point as the second control point and an end point one radius past
            // the corner.
            using (var ctx = result.Open())
            {
                // The figure is filled, and Close joins the bottom-left point back to the start.
                ctx.BeginFigure(rect.Location, true, false);
                ctx.LineTo(topRightCorner[0], true, false);
                ctx.PolyBezierTo(topRightCorner, true, false);
                ctx.LineTo(bottomRightCorner[0], true, false);
                ctx.PolyBezierTo(bottomRightCorner, true, false);
                ctx.LineTo(rect.BottomLeft, true, false);
                ctx.Close();
            }
            return result;
        }

        private void DrawTextInRectCenter(String text, Rect rect, Brush textBrush, DrawingContext dc)
        {
            FormattedText formatedText = new FormattedText(text, this._cultureInfo, FlowDirection.LeftToRight, this._typeface, this._fontSize, textBrush, this._pixPerDip);
            // Centres the text both ways by subtracting half the measured text size from the
            // rectangle's centre.
            dc.DrawText(formatedText, new Point(rect.X + rect.Width * 0.5 - formatedText.Width * 0.5, rect.Y + (rect.Height - formatedText.Height) * 0.5));
        }
        private void DrawKeyInNumerialKeyMode(int keyIndex, int indexInGroup, Rect wholeKeyRect, double blackKeyWidth, double pixPerDip, DrawingContext drawingContext)
        {
            // At the first key of each group, the letter name with its octave is also drawn,
            // centred in the left strip.
            if (indexInGroup == 0)
            {
                var bigKeyRect = new Rect(wholeKeyRect.Location, wholeKeyRect.Size);
                bigKeyRect.Width = blackKeyWidth;
                this.DrawTextInRectCenter(this._keyNames[keyIndex], bigKeyRect, Brushes.Black, drawingContext);
            }

            Rect theKeyRect = this.GetKeyRect(keyIndex, wholeKeyRect, blackKeyWidth);

            // Black key labels go in the black key's width. White key labels go in the part right
            // of the black-key strip, where the white key is not covered.
            if (IsBlackKey(keyIndex))
            {
                theKeyRect.Width = blackKeyWidth;
            }
            else
            {
                theKeyRect.X = blackKeyWidth;
                theKeyRect.Width -= blackKeyWidth;
            }

            bool isInWholeRange = false;

            //计算当前围绕1排序的序号
            var numKeyIndex = (keyIndex % 12 + 12 - AppController.Instance.AppModel.FirstNumerialKeyNameAtIndex) % 12;
            if (keyIndex >= 0 && keyIndex < ToolConstValues.PianoKeysInTotal)
            {
                // Only the seven scale degrees 1 to 7 get a label. When 1 is shifted, some of them
                // land on black keys and are drawn in white.
                switch (numKeyIndex)
                {
                    case 0://1
                    case 2://2
                    case 4://3
                    case 5://4
                    case 7://5
                    case 9://6
                    case 11: // 7
                        isInWholeRange = true;
                        break;
                    default:
                        break;
                }
            }

            if (isInWholeRange)
            {
                if (IsBlackKey(keyIndex))
                {
                    this.DrawTextInRectCenter(this._numerialKeyNames[numKeyIndex], theKeyRect, Brushes.White, drawingContext);
                }
                else
                {
                    this.DrawTextInRectCenter(this._numerialKeyNames[numKeyIndex], theKeyRect, Brushes.Black, drawingContext);
                }
            }
        }

        private void DrawKeyInInternationalKeyMode(int keyIndex, int indexInGroup, Rect wholeKeyRect, double blackKeyWidth, double pixPerDip, DrawingContext drawingContext)
        {
            Rect theKeyRect = this.GetKeyRect(keyIndex, wholeKeyRect, blackKeyWidth);

            bool isInWholeRange = false;
            // In letter mode only the first key of each group and the highlighted key are
            // labelled, which keeps the narrow keyboard readable.
            if (keyIndex >= 0 && keyIndex < ToolConstValues.PianoKeysInTotal)
            {
                if (indexInGroup == 0)
                {
                    isInWholeRange = true;
                }
                else if (this._highLightKeyIndex == keyIndex)
                {
                    isInWholeRange = true;
                }
            }

            if (isInWholeRange)
            {
                if (IsBlackKey(keyIndex))
                {
                    theKeyRect.Width = blackKeyWidth;
                    this.DrawTextInRectCenter(this._keyNames[keyIndex], theKeyRect, Brushes.White, drawingContext);
                }
                else
                {
                    theKeyRect.X = blackKeyWidth;
                    theKeyRect.Width -= blackKeyWidth;
                    this.DrawTextInRectCenter(this._keyNames[keyIndex], theKeyRect, Brushes.Black, drawingContext);
                }
            }
        }
    }
}

/*
 * Presents a zoomable, scrollable view whose zoom and scroll state lives in an
 * IScrollZoomBoardMgr. InitWithMgr must run before any other use: it stores the manager, sets
 * slider ranges from the manager's zoom-level counts, then draws once. Slider, button and
 * scrollbar input is forwarded to the manager. UpdateView pulls zoom levels, offsets and
 * pixel-per-unit values back from it to set the controls. The _isUpdatingView flag keeps the
 * slider writes made by UpdateView from being reported back as user zoom changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.ScrollZoomBoard
{
    /// <summary>
    /// ScrollZoomBoard.xaml 的交互逻辑
    /// </summary>
    public partial class ScrollZoomBoard : UserControl
    {
        private IScrollZoomBoardMgr _mgr;
        /// <summary>
        /// True only while UpdateView writes slider values; NotifyZoomChanged checks it so those
        /// writes do not call the manager again.
        /// </summary>
        private bool _isUpdatingView;

        public ScrollZoomBoard()
        {
            InitializeComponent();
        }

        public void InitWithMgr(IScrollZoomBoardMgr mgr)
        {
            _mgr = mgr;

            // 设置 slider 的范围
            hSlider.Minimum = 0;
            // Zoom levels are indexed from 0, so a count of 5 gives slider values 0 to 4; snapping
            // to ticks of 1 keeps the value whole for the int cast.
            hSlider.Maximum = _mgr.HorizontalZoomLevelCount - 1;
            hSlider.TickFrequency = 1;
            hSlider.IsSnapToTickEnabled = true;

            vSlider.Minimum = 0;
            vSlider.Maximum = _mgr.VerticalZoomLevelCount - 1;
            vSlider.TickFrequency = 1;
            vSlider.IsSnapToTickEnabled = true;

            // The play line preview gets the content view and manager here, and UpdateView
            // refreshes it as its last step.
            playLinePreview.Init(contentView, mgr);

            // 把值更新到所有功能部分
            UpdateView();
        }

        /// +++++++++++++++++++++++++++++++++++++
        /// 事件响应
        /// 
        private void NotifyZoomChanged()
        {
            // Without this, setting hSlider inside UpdateView would report a pair holding the old
            // vSlider value before vSlider is set.
            if (_isUpdatingView)
                return;
            // 同时改变横纵轴缩放级别，以保证整个缩放过程只会触发一次刷新函数
            _mgr.OnZoomLevelChanged((int)hSlider.Value, (int)vSlider.Value);
        }
        private void NotifyScrollChanged()
        {
            // Offsets are in content units, the same units UpdateView gives the scrollbar ranges.
            _mgr.OnScrollOffsetChanged(hScroll.Value, vScroll.Value);
        }

        private void ChangeZoomLevelInner(int deltaValue, Slider slider)
        {
            // Clamps to the slider range, e.g. at maximum 4 with value 4 adding 1 stays at 4; any
            // real change reaches the manager through ValueChanged.
            slider.Value = System.Math.Max(System.Math.Min(slider.Maximum, slider.Value + deltaValue), slider.Minimum);
        }

        private void hAddBtn_Click(object sender, RoutedEventArgs e)
        {
            // 增大放大倍率
            ChangeZoomLevelInner(1, hSlider);
        }
        private void hMinusBtn_Click(object sender, RoutedEventArgs e)
        {
            // 缩小放大倍率
            ChangeZoomLevelInner(-1, hSlider);
        }
        private void hSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            NotifyZoomChanged();
        }
        private void vMinusBtn_Click(object sender, RoutedEventArgs e)
        {
            // 缩小放大倍率
            ChangeZoomLevelInner(-1, vSlider);
        }
        private void vSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            NotifyZoomChanged();
        }
        private void vAddBtn_Click(object sender, RoutedEventArgs e)
        {
            // 增大放大倍率
            ChangeZoomLevelInner(1, vSlider);
        }
        private void hScroll_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            NotifyScrollChanged();
        }
        private void vScroll_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            NotifyScrollChanged();
        }

        // 响应 Mgr 的 OnZoomLevelChanged 和 OnScrollOffsetChanged 事件
        // 这两个事件都只会触发 UpdateView 这个函数
        public void UpdateView()
        {
            // 计算 Slider 的数值
            int hSliderValue = _mgr.CurrentHorizontalZoomLevel;
            int vSliderValue = _mgr.CurrentVerticalZoomLevel;

            // 更新 Slider 的值
            _isUpdatingView = true;
            // The finally clears the flag even if a value set throws, so later user zoom input is
            // not ignored.
            try
            {
                hSlider.Value = hSliderValue;
                vSlider.Value = vSliderValue;
            }
            finally
            {
                _isUpdatingView = false;
            }

            // 计算 Scrollbar 的范围
            // 获得内容在一倍缩放下的尺寸
            System.Windows.Size totalUnitSize = _mgr.ContentUnitSizeInTotal;

            // 计算当前缩放等级下的内容尺寸
            double hPixPerUnit = _mgr.CurrentHorizontalPixPerUnit();
            double vPixPerUnit = _mgr.CurrentVerticalPixPerUnit();

            // 计算显示区域宽度
            double hViewSize = contentView.ActualWidth / hPixPerUnit;
            // The viewport is in content units: 800 px wide at 4 px per unit shows 200 units, and
            // with a total width of 1000 the Maximum becomes 800, so Value plus viewport ends at
            // the content end.
            hScroll.ViewportSize = hViewSize;
            hScroll.Value = _mgr.CurrentHorizontalOffsetUnit;
            hScroll.Maximum = totalUnitSize.Width - hViewSize;
            // 计算显示区域高度
            double vViewSize = contentView.ActualHeight / vPixPerUnit;
            vScroll.ViewportSize = vViewSize;
            vScroll.Value = _mgr.CurrentVerticalOffsetUnit;
            vScroll.Maximum = totalUnitSize.Height - vViewSize;

            // 计算 Scrollbar 的步幅
            // 小步幅设置为内容区域单位的 10%
            hScroll.SmallChange = contentView.ActualWidth / hPixPerUnit * 0.1;
            // 大步幅设置为可见区域单位的 100%
            hScroll.LargeChange = hScroll.SmallChange * 10.0;
            // With 600 px height at 3 px per unit, 200 units are visible, giving SmallChange 20
            // and LargeChange 200.
            vScroll.SmallChange = contentView.ActualHeight / vPixPerUnit * 0.1;
            vScroll.LargeChange = vScroll.SmallChange * 10.0;

            // 最后更新一下播放线
            playLinePreview.Update();
        }
    }
}

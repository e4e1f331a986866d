/*
 * Draws a mask of four border pieces around a centre piece inside a grid. SetVisibleRect sizes the
 * grid's first row and column to the rectangle's offset and its second row and column to the
 * rectangle's size, so the second row and column span the rectangle. SetMaskMode chooses how the
 * pieces look: either the surround is darkened or the centre is tinted.
 */
using SingingTool.Controller.Guidance;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SingingTool.Module.Guidance
{
    /// <summary>
    /// GuidanceMaskBoard.xaml 的交互逻辑
    /// </summary>
    public partial class GuidanceMaskBoard : UserControl
    {
        public GuidanceMaskBoard()
        {
            InitializeComponent();
        }

        public void SetVisibleRect(Rect rect)
        {
            // A rectangle with any negative field is ignored and the previous layout stays. For
            // example, Rect(100, 50, 200, 80) gives rows of 50 and 80 pixels and columns of 100
            // and 200 pixels.
            if (rect.Width >= 0 && rect.Height >= 0 && rect.X >= 0 && rect.Y >= 0)
            {
                grid.RowDefinitions[0].Height = new GridLength(rect.Y);
                grid.RowDefinitions[1].Height = new GridLength(rect.Height);
                grid.ColumnDefinitions[0].Width = new GridLength(rect.X);
                grid.ColumnDefinitions[1].Width = new GridLength(rect.Width);
            }
        }

        public void SetMaskMode(GuideMaskMode mode)
        {
            double dimOpacity = 1;
            double highlightOpacity = 1;
            Brush dimBkGround = null;
            Brush highlightBkGround = null;
            // Any mode other than the two cases below keeps opacity 1 and null backgrounds, so
            // none of the five borders paints a background.
            switch (mode)
            {
                // The surround is black at 60% opacity, and the centre is transparent so the
                // content under it shows at full strength.
                case GuideMaskMode.DarkMaskAround:
                    dimOpacity = 0.6;
                    highlightOpacity = 1.0;
                    dimBkGround = Brushes.Black;
                    highlightBkGround = Brushes.Transparent;
                    break;
                // The surround is transparent, and the centre gets a white wash at 30% opacity
                // over the content under it.
                case GuideMaskMode.HighlightCenter:
                    dimOpacity = 1.0;
                    highlightOpacity = 0.3;
                    dimBkGround = Brushes.Transparent;
                    highlightBkGround = Brushes.White;
                    break;
            }

            borderLeft.Opacity = dimOpacity;
            borderUp.Opacity = dimOpacity;
            borderRight.Opacity = dimOpacity;
            borderDown.Opacity = dimOpacity;
            borderLeft.Background = dimBkGround;
            borderUp.Background = dimBkGround;
            borderRight.Background = dimBkGround;
            borderDown.Background = dimBkGround;
            borderCenter.Opacity = highlightOpacity;
            borderCenter.Background = highlightBkGround;
        }
    }
}

/*
 * A WPF Button subclass that registers three dependency properties: a Normal/Pressed mode, a
 * rotation angle and a horizontal scale for its content. Styles or templates can bind or set them,
 * and the class itself never reads them.
 */
using System.Windows;
using System.Windows.Controls;


namespace SingingTool.Module.ToolPanel
{
    class PanelBtn: Button
    {
        public enum ButtonMode
        {
            /// <summary>
            /// Normal is also the registered default, so a new PanelBtn starts as Normal until
            /// BtnMode is set.
            /// </summary>
            Normal = 0,
            Pressed
        }

        public static readonly DependencyProperty BtnModeProperty = DependencyProperty.Register(
            "BtnMode", typeof(ButtonMode), typeof(PanelBtn), new PropertyMetadata(ButtonMode.Normal));

        public ButtonMode BtnMode
        {
            get
            {
                return (ButtonMode)GetValue(BtnModeProperty);
            }

            set
            {
                SetValue(BtnModeProperty, value);
            }
        }

        /// <summary>
        /// The default of 0.0 leaves the content unrotated until a value is set.
        /// </summary>
        public static readonly DependencyProperty ContentRotateAngleProperty = DependencyProperty.Register(
         "ContentRotateAngle", typeof(double), typeof(PanelBtn), new PropertyMetadata(0.0));

        public double ContentRotateAngle
        {
            get
            {
                return (double)GetValue(ContentRotateAngleProperty);
            }

            set
            {
                SetValue(ContentRotateAngleProperty, value);
            }
        }

        /// <summary>
        /// The default of 1.0 keeps the content at its own horizontal scale.
        /// </summary>
        public static readonly DependencyProperty ContentScaleXProperty = DependencyProperty.Register(
        "ContentScaleX", typeof(double), typeof(PanelBtn), new PropertyMetadata(1.0));

        public double ContentScaleX
        {
            get
            {
                return (double)GetValue(ContentScaleXProperty);
            }

            set
            {
                SetValue(ContentScaleXProperty, value);
            }
        }
    }
}

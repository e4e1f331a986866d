using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using SingingTool.Controller;

namespace SingingTool.Module.Play
{
    /// <summary>
    /// The vertical play-cursor line over its owner's view. Only the line takes the mouse; dragging
    /// it moves the play position, snapped to the quantize grid.
    /// </summary>
    public class PlayLineView : UserControl
    {
        /// <summary>
        /// The 5-pixel transparent border around the 1-pixel line widens the grab area; its
        /// transparent background is what makes it take the mouse.
        /// </summary>
        private readonly Border _line = new Border
        {
            Width = 5,
            Background = Brushes.Transparent,
            Cursor = Cursors.SizeWE,
            Child = new Rectangle { Width = 1, Fill = Brushes.White },
        };
        private IPlayViewOwner _owner;

        public PlayLineView()
        {
            // Keeps the line hidden when the play position is scrolled out of view.
            ClipToBounds = true;
            var canvas = new Canvas();
            canvas.Children.Add(_line);
            Content = canvas;
            // The event comes before the status changes, so the new position is taken from it.
            AppController.ChangePlayPosEvent += (sender, e) => Layout((double)e.Param);
            SizeChanged += (sender, e) => UpdateView();
            _line.MouseLeftButtonDown += Line_MouseLeftButtonDown;
            _line.MouseMove += Line_MouseMove;
            _line.MouseLeftButtonUp += Line_MouseLeftButtonUp;
        }

        public bool IsLeftMouseDownInPlayLine { get; private set; }

        public void InitWithOwner(IPlayViewOwner owner)
        {
            _owner = owner;
            UpdateView();
        }

        public void UpdateView()
        {
            Layout(AppController.Instance.AppStatus.PlayCursorPos);
        }

        private void Layout(double playPos)
        {
            // Nothing is laid out until InitWithOwner has been called.
            if (_owner == null)
            {
                return;
            }
            _line.Height = ActualHeight;
            // Example: play position 960, offset 480, 0.1 pixels per unit gives 48, minus 2.5 to
            // centre the 5-pixel border at 45.5.
            Canvas.SetLeft(_line, (playPos - _owner.CurrentHorizontalOffsetUnit) * _owner.CurrentHorizontalPixPerUnit() - _line.Width * 0.5);
        }

        private void Line_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // While playing, the press is not handled, so the click passes on.
            if (!AppController.Instance.IsPlaying())
            {
                // Capture keeps moves coming once the pointer leaves the narrow line.
                _line.CaptureMouse();
                IsLeftMouseDownInPlayLine = true;
                e.Handled = true;
            }
        }

        private void Line_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsLeftMouseDownInPlayLine)
            {
                int quantize = AppController.Instance.QuantizeLengthInPos;
                double pos = _owner.CurrentHorizontalOffsetUnit + e.GetPosition(this).X / _owner.CurrentHorizontalPixPerUnit();
                // Example: quantize 120 and position 250 give 2.08, so 240. Halves round to even,
                // so 300 also gives 240.
                AppController.Instance.SetPlayPos((int)Math.Round(pos / quantize) * quantize);
                e.Handled = true;
            }
        }

        private void Line_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsLeftMouseDownInPlayLine)
            {
                _line.ReleaseMouseCapture();
                IsLeftMouseDownInPlayLine = false;
                e.Handled = true;
            }
        }
    }
}

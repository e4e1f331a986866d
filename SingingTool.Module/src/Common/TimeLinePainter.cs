using SingingTool.Library.UI;
using SingingTool.Model.SingingGeneralConcept;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace SingingTool.Module.Common
{
    /// <summary>
    /// Bar and beat lines and bar numbers over a scrolled, zoomed view. Bars are laid out from pos
    /// 0 with the time signature in force at each bar (1920 pos to a whole note); bar 0 is the
    /// invalid head bar.
    /// </summary>
    public static class TimeLinePainter
    {
        private const int PosPerWholeNote = 1920;

        public static void DrawTimeLine(DrawingContext dc, Pen barPen, Pen beatPen, IScrollZoomInfoProvider info, IReadOnlyList<ISongBeat> beats,
            double barLineTopY, double beatLineTopY, double lineBottomY, double viewWidth, bool drawBarLines, bool drawBeatLines)
        {
            double pixPerPos = info.CurrentHorizontalPixPerUnit();
            foreach ((int bar, double x, IBeatSize size) in VisibleBars(info, beats, viewWidth))
            {
                for (int beat = 0; beat < size.X; beat++)
                {
                    double beatX = x + beat * PosPerWholeNote / size.Y * pixPerPos;
                    if (beatX < 0 || beatX > viewWidth)
                    {
                        continue;
                    }
                    if (beat == 0 && drawBarLines)
                    {
                        dc.DrawLine(barPen, new Point(beatX, barLineTopY), new Point(beatX, lineBottomY));
                    }
                    else if (beat > 0 && drawBeatLines)
                    {
                        dc.DrawLine(beatPen, new Point(beatX, beatLineTopY), new Point(beatX, lineBottomY));
                    }
                }
            }
        }

        /// <summary>
        /// Numbers each valid bar textOffsetX right of its line, with its text bottom at
        /// baselineY; a number closer than minSpacing pixels to the last one drawn is skipped.
        /// </summary>
        public static void DrawBarNum(DrawingContext dc, Brush textBrush, Typeface typeface, double fontSize, double pixelsPerDip, double minSpacing,
            IScrollZoomInfoProvider info, IReadOnlyList<ISongBeat> beats, double textOffsetX, double baselineY, double viewWidth)
        {
            double lastX = double.MinValue;
            foreach ((int bar, double x, IBeatSize size) in VisibleBars(info, beats, viewWidth))
            {
                if (bar == 0 || x - lastX < minSpacing)
                {
                    continue;
                }
                var text = new FormattedText(bar.ToString(), CultureInfo.InvariantCulture, FlowDirection.LeftToRight, typeface, fontSize, textBrush, pixelsPerDip);
                dc.DrawText(text, new Point(x + textOffsetX, baselineY - text.Height));
                lastX = x;
            }
        }

        /// <summary>
        /// The bars that reach into the view, with the x of their start line.
        /// </summary>
        private static IEnumerable<(int bar, double x, IBeatSize size)> VisibleBars(IScrollZoomInfoProvider info, IReadOnlyList<ISongBeat> beats, double viewWidth)
        {
            double pixPerPos = info.CurrentHorizontalPixPerUnit();
            double offset = info.CurrentHorizontalOffsetUnit;
            double pos = 0;
            for (int i = 0; i < beats.Count; i++)
            {
                IBeatSize size = beats[i].BeatSize;
                double barLen = (double)PosPerWholeNote * size.X / size.Y;
                int nextBar = i + 1 < beats.Count ? beats[i + 1].BarIndex : int.MaxValue;
                for (int bar = beats[i].BarIndex; bar < nextBar; bar++, pos += barLen)
                {
                    double x = (pos - offset) * pixPerPos;
                    if (x > viewWidth)
                    {
                        yield break;
                    }
                    if (x + barLen * pixPerPos >= 0)
                    {
                        yield return (bar, x, size);
                    }
                }
            }
        }
    }
}

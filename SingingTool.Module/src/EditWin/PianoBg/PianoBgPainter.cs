/*
 * Stateless helpers that draw piano-roll grid elements into a DrawingContext for a visible
 * rectangle, given a pixel scale and a pixel scroll offset. Each method starts at the grid index
 * that contains the offset and converts indices to screen coordinates by subtracting the offset.
 * It keeps stepping until the coordinate passes the visible width or height.
 */
using SingingTool.Const;
using System.Windows;
using System.Windows.Media;

namespace SingingTool.Module.EditWin.PianoBg
{
    public static class PianoBgPainter
    {
        public static void DrawQuantizeLines(DrawingContext drawingContext,
            double pixPerPos,
            double visiableRectOffsetX,
            double pixPerQuantize,
            Pen pen,
            double visiableRectWidth, double visiableRectHeight)
        {
            // Lines closer than 3 px apart would form a dense smear, so nothing is drawn at that
            // zoom.
            if (pixPerQuantize < 3)
                return;
            // Truncation picks the line at or just before the left edge. With offset 25 and
            // spacing 12 the index is 2, so x = 24 - 25 = -1 and the partly visible leftmost line
            // is still drawn.
            int quanIndex = (int)(visiableRectOffsetX / pixPerQuantize);

            double x;
            while (true)
            {
                x = pixPerQuantize * quanIndex - visiableRectOffsetX;
               
                // The test comes before drawing and uses ">", so a line exactly at the right edge
                // is still drawn.
                if (x > visiableRectWidth)
                    break;
                drawingContext.DrawLine(pen, new Point(x, 0), new Point(x, visiableRectHeight));
                ++quanIndex;
            }
        }

        public static void DrawKeyLines(DrawingContext drawingContext,
            double pixPerNoteHeight,
            double visiableRectOffsetY,
            Pen pen,     
            double visiableRectWidth, double visiableRectHeight)
        {

            

            double y;
            // Uses the same index logic vertically: each key row's top edge gets a line, starting
            // at the row that contains the scroll offset.
            int keyIndex= (int)(visiableRectOffsetY / pixPerNoteHeight);
            while (true)
            {
                y = pixPerNoteHeight * keyIndex - visiableRectOffsetY;

                if (y > visiableRectHeight)
                    break;

                drawingContext.DrawLine(pen, new Point(0, y), new Point(visiableRectWidth, y));
                keyIndex++;
            }
        }

        public static void DrawBlackKeyBg(DrawingContext drawingContext,
          double pixPerNoteHeight,
          double visiableRectOffsetY,    
          Brush bgBrush,
          double visiableRectWidth, double visiableRectHeight)
        {

          
            int keyIndex = (int)(visiableRectOffsetY / pixPerNoteHeight);
            double y;
            Rect r = new Rect() {X=0, Width=visiableRectWidth, Height= pixPerNoteHeight };
            for(int i=keyIndex; ; i++)
            {
                
                y = pixPerNoteHeight * i - visiableRectOffsetY;

                // Rows are counted downward from the top key index, and the distance modulo 12
                // selects black keys at semitone offsets 1, 3, 6, 8 and 10. For example, i = top -
                // 1 gives 1 and is shaded. Rows with i past the top index give negative remainders
                // in C#, which match no case and stay unshaded.
                int mod = (ToolConstValues.VisibleTopPianoKeyIndex-i)% 12;
                switch (mod)
                {
                    case 1:
                    case 3:
                    case 6:
                    case 8:
                    case 10:

                        r.Y = y;
                        drawingContext.DrawRectangle( bgBrush, null,r);
                        break;
                }

                // The check comes after drawing, so the row that straddles the bottom edge is
                // shaded as well.
                if (y > visiableRectHeight)
                    break;
            }
        }
    }
}

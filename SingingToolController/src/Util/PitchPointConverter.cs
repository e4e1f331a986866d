using SingingTool.Const;

namespace SingingTool.Controller.Util
{
    /// <summary>
    /// Pitch nodes to piano-roll pixels and back: a pitch value is key * PitchSizePerKey, and a
    /// pitch of exactly key k sits in the middle of that key's row.
    /// </summary>
    public static partial class PitchPointConverter
    {
        public static double GetPointX(int pos, double pixPerPos, double offsetPos)
        {
            return (pos - offsetPos) * pixPerPos;
        }

        public static double GetPointY(int value, double pixPerKey, double offsetKey)
        {
            return (ToolConstValues.VisibleTopPianoKeyIndex - (double)value / ToolConstValues.PitchSizePerKey + 0.5 - offsetKey) * pixPerKey;
        }

        public static int GetPos(double x, double pixPerPos, double offsetPos)
        {
            return (int)(x / pixPerPos + offsetPos);
        }

        public static int GetValue(double y, double pixPerKey, double offsetKey)
        {
            return (int)((ToolConstValues.VisibleTopPianoKeyIndex + 0.5 - offsetKey - y / pixPerKey) * ToolConstValues.PitchSizePerKey);
        }
    }
}

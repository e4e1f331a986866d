namespace SingingTool.Model.SmoothCurve
{
    /// <summary>
    /// An anchor of a smooth curve being placed; the smooth-curve controllers move it.
    /// </summary>
    public class SmoothCurveNode : ISmoothCurveNode
    {
        public int Pos { get; set; }

        public int Value { get; set; }

        public bool Selected { get; set; }
    }
}

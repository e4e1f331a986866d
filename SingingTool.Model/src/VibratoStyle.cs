using System;
using SingingTool.Model.Extensions;
using SingingTool.Model.Line;

namespace SingingTool.Model
{
    /// <summary>
    /// The shape of a note's vibrato: an amplitude curve and a frequency curve over the vibrato's
    /// length, their points in the box MinPos..MaxPos by MinValue..MaxValue between the two bound
    /// nodes, and whether the phase is inverted.
    /// </summary>
    [Serializable]
    public class VibratoStyle
    {
        public const int MinPos = 0;
        public const int MaxPos = 1000;
        public const int MinValue = 0;
        public const int MaxValue = 1000;

        public bool IsAntiPhase { get; set; }

        public LineParam AmpLine { get; set; } = LineParamExtensions.BuildBoundedLineParam(MinValue);

        public LineParam FreqLine { get; set; } = LineParamExtensions.BuildBoundedLineParam(MinValue);

        /// <summary>
        /// Copies other into this, the curves point by point.
        /// </summary>
        public void Clone(VibratoStyle other)
        {
            IsAntiPhase = other.IsAntiPhase;
            AmpLine.Clone(other.AmpLine);
            FreqLine.Clone(other.FreqLine);
        }
    }
}

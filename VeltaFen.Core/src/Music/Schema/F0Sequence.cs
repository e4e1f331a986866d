using System.Collections.Generic;

namespace VeltaFen.Core.Music.Schema
{
    /// <summary>
    /// Pitch in Hz, one value per 5 ms frame; 0 marks an unvoiced frame.
    /// </summary>
    public class F0Sequence
    {
        public List<float> F0Value { get; set; }
    }
}

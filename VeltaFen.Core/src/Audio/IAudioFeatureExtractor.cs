/*
 * Contract for extracting a list of F0 values, as floats, from audio.
 */
using System.Collections.Generic;

namespace VeltaFen.Core.Audio
{
    public interface IAudioFeatureExtractor
    {
        List<float> ExtractF0();
    }
}

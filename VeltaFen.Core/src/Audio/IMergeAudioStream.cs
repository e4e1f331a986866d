/*
 * Contract for combining a list of audio frame streams into one stream.
 */
using System.Collections.Generic;
using System.IO;

namespace VeltaFen.Core.Audio
{
    public interface IMergeAudioStream
    {
        Stream Merge(List<Stream> audioFrames);
    }
}

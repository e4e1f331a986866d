/*
 * Contract that parses a metadata JSON string into a list of TtsMetaData.
 */
using System.Collections.Generic;
using VeltaFen.Core.Music.Metadata;

namespace VeltaFen.Core.Music.Interfaces
{
    public interface IMetadataConvertor
    {
        List<TtsMetaData> Convert(string metaJson);
    }
}

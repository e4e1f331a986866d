/*
 * Extends ITrack with audio sample data: sample rate, sample count and channel count, per-index
 * reads for the left and right channels, and an offset in positions.
 */
using SingingTool.Library;
using SingingTool.Library.UI;


namespace SingingTool.Model
{
    public interface IInstrumentTrack : ITrack, IReadOnlySelectable ,IUniqueHashDataProvider
    {
        double SampleRate { get; }
        int SampleCount { get; }
        int ChannelCount { get; }
        float GetLeftChannelData(int index);
        float GetRightChannelData(int index);

        int OffsetInPos { get; }
    }
}

/*
 * Contract converting between F0 floats and integer pitch values, in both directions.
 */
namespace VeltaFen.Core.Music.Midi
{
    public interface IMidiTool
    {
        int ConvertF0ToPitch(float f0);
        float ConvertPitchToF0(int pitch);
    }


}

/*
 * Audio export formats: WAVE or MP3, each also offered at 48 kHz.
 */
namespace SingingTool.Module.Loading
{
    public enum ExportAudioFileType
    {
        Wave,
        Wave48kHz,
        Mp3,
        Mp348kHz,
    }
}

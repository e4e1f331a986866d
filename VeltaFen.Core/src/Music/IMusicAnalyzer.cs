/*
 * Contract that turns an audio stream into a MusicScore, either blocking or as a cancellable task.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VeltaFen.Core.Music
{
    public interface IMusicAnalyzer
    {
        MusicScore GetScoreFromAudio(Stream waveStream);

        Task<MusicScore> GetScoreFromAudioAsync(Stream waveStream,CancellationToken token);
    }


}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using NAudio.Wave;
using SingingTool.Library.UI;
using SingingTool.Model;
using SingingTool.Model.Line;
using SingingTool.Model.SingingGeneralConcept;

namespace SingingTool.Controller.SynthEngine
{
    /// <summary>
    /// Sends a singing track to the singing service, which sings it in the cloud, and keeps the
    /// audio per track until the track (or the tempo) changes.
    /// </summary>
    public class SynthEngineClient
    {
        /// <summary>
        /// The service sings at 48 kHz, mono.
        /// </summary>
        public const int SampleRate = 48000;

        internal static readonly HttpClient Http = new HttpClient();

        public static SynthEngineClient Instance { get; } = new SynthEngineClient();

        private readonly ConditionalWeakTable<ISingingTrack, Sung> _cache = new ConditionalWeakTable<ISingingTrack, Sung>();

        private sealed record Sung(MD5Data Request, float[] Samples);

        private SynthEngineClient()
        {
        }

        internal static string ServiceUrl => AppConfig.Default.SingingServiceUrl.TrimEnd('/');

        internal bool IsSynthesized(ISingingTrack track, IReadOnlyList<ISongTempo> tempos)
        {
            return _cache.TryGetValue(track, out Sung sung) && sung.Request.Equals(new MD5Data(BuildRequest(track, tempos)));
        }

        /// <summary>
        /// The track sung from position 0 (the head bar included), as 48 kHz mono samples.
        /// </summary>
        public async Task<float[]> SynthesizeAsync(ISingingTrack track, IReadOnlyList<ISongTempo> tempos, CancellationToken token)
        {
            byte[] request = BuildRequest(track, tempos);
            var hash = new MD5Data(request);
            if (_cache.TryGetValue(track, out Sung sung) && sung.Request.Equals(hash))
            {
                return sung.Samples;
            }
            var content = new ByteArrayContent(request);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            using HttpResponseMessage response = await Http.PostAsync(ServiceUrl + "/synthesize", content, token);
            response.EnsureSuccessStatusCode();
            using var reader = new WaveFileReader(new MemoryStream(await response.Content.ReadAsByteArrayAsync(token)));
            ISampleProvider source = reader.ToSampleProvider();
            var samples = new List<float>();
            var buffer = new float[SampleRate];
            for (int read; (read = source.Read(buffer, 0, buffer.Length)) > 0;)
            {
                samples.AddRange(buffer.Take(read));
            }
            sung = new Sung(hash, samples.ToArray());
            _cache.AddOrUpdate(track, sung);
            return sung.Samples;
        }

        /// <summary>
        /// The notes at their absolute positions with lyrics, head tags, phone timing and vibrato
        /// (the note's pitch with it, as the vibrato preview draws it), the tempos, and the edited
        /// pitch, volume, breath and gender lines.
        /// </summary>
        private static byte[] BuildRequest(ISingingTrack track, IReadOnlyList<ISongTempo> tempos)
        {
            var singing = (SingingTrack)track;
            return JsonSerializer.SerializeToUtf8Bytes(new
            {
                singerId = track.AISingerId,
                tempos = tempos.Select(t => new { pos = t.Pos, tempo = t.Tempo }),
                notes = singing.NoteList.Select(n => new
                {
                    start = n.StartPos, width = n.WidthPos, key = n.KeyIndex, lyric = n.Lyric, pronouncing = n.Pronouncing, headTag = n.HeadTag.ToString(),
                    phones = n.NotePhoneInfo == null ? null : new { headTimeInSec = n.NotePhoneInfo.HeadPhoneTimeInSec, midOverTailRatio = n.NotePhoneInfo.MidPartOverTailPartRatio },
                    vibrato = n.Vibrato == null || n.VibratoPercentInfo == null ? null : Nodes(VibratoParamController.GetVibratoNodeList(n, n.Vibrato, n.VibratoPercentInfo)),
                }),
                pitchLine = Nodes(singing.EditedPitchLine),
                volumeLine = Nodes(singing.EditedVolumeLine),
                breathLine = Nodes(singing.EditedBreathLine),
                genderLine = Nodes(singing.EditedGenderLine),
            });
        }

        private static IEnumerable<object> Nodes(LineParam line)
        {
            for (var node = line.Begin; node != line.End; node = node.Next)
            {
                yield return new { pos = node.Value.Pos, value = node.Value.Value };
            }
        }

        private static IEnumerable<object> Nodes(IEnumerable<LineParamNode> nodes)
        {
            return nodes.Select(node => new { pos = node.Pos, value = node.Value });
        }
    }
}

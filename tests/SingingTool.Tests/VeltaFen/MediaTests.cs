/*
 * Checks three parts of the media and text layer against fixed inputs: cutting a generated
 * one-second wave, reading TTS metadata JSON into key/value collections, and fetching pinyin over
 * gRPC from a locally started analyzer host. Each test builds its own input, so the tests share no
 * state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Net.Client;
using NAudio.Wave;
using Newtonsoft.Json;
using VeltaFen.Core.Audio;
using VeltaFen.Core.Music.Metadata;
using VeltaFen.Core.Text;
using Xunit;

namespace SingingTool.Tests.VeltaFen
{
    public class MediaTests
    {
        [Fact]
        public void SubStreamCutsTheWaveAtBothEnds()
        {
            var wave = new MemoryStream();
            // IgnoreDisposeStream keeps the MemoryStream open when the writer is disposed, and
            // disposing the writer finishes the header, so reading must come after this block.
            using (var writer = new WaveFileWriter(new NAudio.Utils.IgnoreDisposeStream(wave), new WaveFormat(16000, 16, 1)))
            {
                // Sample i holds the value i, so each value also shows its position in the second.
                var samples = Enumerable.Range(0, 16000).Select(i => (short)i).ToArray();
                writer.WriteSamples(samples, 0, samples.Length);
            }

            // Trimming 0.25 s (4000 samples) from the front and 0.5 s (8000) from the back leaves
            // samples 4000 to 7999.
            using var reader = new WaveFileReader(wave.SubStream(0.25f, 0.5f));
            var cut = new List<float>();
            float[] frame;
            while ((frame = reader.ReadNextSampleFrame()) != null) cut.Add(frame[0] * 32768);
            Assert.Equal(4000, cut.Count);
            Assert.Equal(4000, cut.First());
            Assert.Equal(7999, cut.Last());
            // Trims that together cover the whole second leave nothing.
            Assert.Null(wave.SubStream(0.75f, 0.5f));
        }

        [Fact]
        public void TtsMetaDataConvertersReadTheirJson()
        {
            var json = @"{""Pronunciation"":[{""我"":""wo3""},{""爱"":""ai4""}],
                ""PronunciationConfidenceScore"":[{""Token"":""我"",""Pronunciation"":""wo3"",""PronunciationConfidenceScore"":""0.9""}],
                ""Nus"":[{""n"":""1""}, {""n"":""2"", ""m"":""3""}],
                ""Duration"":[{""utt1"":[{""song"":[{""w"":""0.1""},{""o"":""0.2""}]}]}],
                ""F0"":[{""utt1"":[{""f0"":[""220"",""221""]}]}]}";
            var meta = JsonConvert.DeserializeObject<TtsMetaData>(json);

            Assert.Equal(new[] { "我=wo3", "爱=ai4" }, meta.Pronunciation.Select(p => $"{p.Key}={p.Value}"));
            Assert.Equal("0.9", meta.PronunciationConfidenceScore.Single().PronunciationConfidenceScore);
            Assert.Null(meta.Nus); // an item with two pairs makes the list unreadable
            // Duration maps each utterance id to segments whose values are ordered phone/duration
            // pairs.
            var song = meta.Duration.Single(u => u.Key == "utt1").Value.Single();
            Assert.Equal("song", song.Key);
            Assert.Equal(new[] { "w=0.1", "o=0.2" }, song.Value.Select(p => $"{p.Key}={p.Value}"));
            Assert.Equal(new[] { "220", "221" }, meta.F0.Single().Value.Single(c => c.Key == "f0").Value);
        }

        [Fact]
        public async Task TextAnalyzerClientGetsPinyinFromTheService()
        {
            var app = await TextAnalyzerService.PinyinTextAnalyzer.StartAsync();
            try
            {
                // The client talks to the first address the started host listens on.
                using var channel = GrpcChannel.ForAddress(app.Urls.First());
                var client = new TextAnalyzer.TextAnalyzerClient(channel);
                var result = client.GetPronounceResult(new RawText { PlainText = "我爱你，中国" });

                Assert.Equal("我爱你，中国", result.OriginText);
                // Ranges exclude their end: 我爱你 spans characters 0 to 2, and the comma at 3
                // belongs to no item.
                Assert.Equal(new[] { "0-3 wo ai ni", "4-6 zhong guo" },
                    result.PronounceItems.Select(s => $"{s.StartLoc}-{s.EndLoc} {string.Join(" ", s.SyllableGroup.Pinyin)}"));
            }
            finally
            {
                // Stopping in finally frees the host even when an assertion fails.
                await app.StopAsync();
            }
        }
    }
}

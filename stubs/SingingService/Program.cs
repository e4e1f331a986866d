// Stand-in for the cloud singing service: GET /singers answers the singer catalogue from singers.json
// beside it, POST /synthesize sings one singing track as 48 kHz audio (a tone per note at its pitch
// line and volume, with the note's vibrato over its range), POST /feedback stores each posted JSON in a folder.
// Usage: SingingService <port> [feedback folder]; it listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using NAudio.Utils;
using NAudio.Wave;

const int SampleRate = 48000;
const int UnsetPitch = -100;

string feedbackFolder = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "feedback");
Directory.CreateDirectory(feedbackFolder);
var singers = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "singers.json")),
    documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });

var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
var app = builder.Build();
app.Urls.Add($"http://127.0.0.1:{args[0]}");

app.MapGet("/singers", () => Results.Text(singers.ToJsonString(), "application/json"));

app.MapPost("/synthesize", (SynthRequest request) =>
{
    float[] samples = Render(request);
    var wave = new MemoryStream();
    using (var writer = new WaveFileWriter(new IgnoreDisposeStream(wave), WaveFormat.CreateIeeeFloatWaveFormat(SampleRate, 1)))
    {
        writer.WriteSamples(samples, 0, samples.Length);
    }
    return Results.File(wave.ToArray(), "audio/wav");
});

app.MapPost("/feedback", async (HttpRequest request) =>
{
    string body = await new StreamReader(request.Body).ReadToEndAsync();
    string name = $"feedback-{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.json";
    await File.WriteAllTextAsync(Path.Combine(feedbackFolder, name), body);
    return Results.Ok(new { file = name });
});

app.Run();

// Positions are absolute (480 per quarter, the head bar included) and convert to seconds through
// the tempo list, as the editor does; the audio starts at position 0.
static float[] Render(SynthRequest request)
{
    var tempos = request.Tempos.OrderBy(t => t.Pos).ToList();
    var tempoStarts = new double[tempos.Count];
    for (int i = 1; i < tempos.Count; i++)
    {
        tempoStarts[i] = tempoStarts[i - 1] + 6000.0 / tempos[i - 1].Tempo / 480 * (tempos[i].Pos - tempos[i - 1].Pos);
    }
    double Time(double pos)
    {
        int i = Math.Max(0, tempos.FindLastIndex(t => t.Pos <= pos));
        return tempoStarts[i] + 6000.0 / tempos[i].Tempo / 480 * (pos - tempos[i].Pos);
    }

    var spans = request.Notes.Select(n => (Note: n, From: (int)(Time(n.Start) * SampleRate), To: (int)(Time(n.Start + n.Width) * SampleRate))).ToList();
    var samples = new float[spans.Count == 0 ? 0 : spans.Max(s => s.To) + SampleRate / 10];
    foreach (var (note, from, to) in spans)
    {
        double phase = 0;
        for (int s = from; s < to; s++)
        {
            double pos = note.Start + (double)(s - from) / (to - from) * note.Width;
            double pitch = ValueAt(request.PitchLine, pos, UnsetPitch);
            // A note's vibrato is its key's pitch with the swing (pitch units, 100 a key) over its
            // range; the swing rides on the sung pitch.
            double swing = note.Vibrato == null ? 0 : ValueAt(note.Vibrato, pos, int.MinValue) - note.Key * 100;
            double key = ((pitch == UnsetPitch ? note.Key * 100 : pitch) + swing) / 100;
            double gain = Math.Max(0, 1 + ValueAt(request.VolumeLine, pos, int.MinValue) / 1000);
            // 5 ms fades at both ends keep the tone from clicking.
            double fade = Math.Min(1, Math.Min(s - from, to - s) / (0.005 * SampleRate));
            phase += 2 * Math.PI * 440 * Math.Pow(2, (key - 81) / 12) / SampleRate;
            samples[s] += (float)(0.3 * gain * fade * Math.Sin(phase));
        }
    }
    return samples;
}

// Linear between two nodes; a node holding the unset value is not interpolated from.
static double ValueAt(List<LineNode> line, double pos, int unset)
{
    int i = line == null ? -1 : line.FindLastIndex(n => n.Pos <= pos);
    if (i < 0)
    {
        return unset == int.MinValue ? 0 : unset;
    }
    LineNode a = line[i], b = i + 1 < line.Count ? line[i + 1] : a;
    if (a.Value == unset || b.Value == unset || b.Pos == a.Pos)
    {
        return a.Value;
    }
    return a.Value + (b.Value - a.Value) * (pos - a.Pos) / (b.Pos - a.Pos);
}

record LineNode(int Pos, int Value);
record TempoItem(int Pos, int Tempo);
record NoteItem(int Start, int Width, int Key, List<LineNode> Vibrato);
record SynthRequest(List<TempoItem> Tempos, List<NoteItem> Notes, List<LineNode> PitchLine, List<LineNode> VolumeLine);

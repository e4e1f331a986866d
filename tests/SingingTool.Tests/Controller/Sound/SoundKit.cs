/*
 * Shared helpers for the sound tests. NewSong puts the app into a known state before notes are
 * added, WaitUntil and PlayToEndAsync block until playback finishes, and Frequency and Power
 * measure captured samples. Speaker collects buffers from WaveOut.PlayedIntoNothing, and Heard
 * collects the params of a static tool event. Both subscribe in their constructor and keep
 * collecting until Dispose unsubscribes, so tests create them before playback and dispose them
 * after. Their lists are locked because the handlers may run on another thread than the test
 * reading them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NAudio.Wave;
using SingingTool.Controller;
using SingingTool.Controller.SynthEngine;
using SingingTool.Library;
using SingingTool.Model;
using Xunit;

namespace SingingTool.Tests.Controller.Sound
{
    /// <summary>
    /// A fresh song at 120 BPM in 4/4 (the head bar ends at 1920, two seconds in), the singing
    /// service of SINGING_SERVICE_URL, and playback stopped with no play range.
    /// </summary>
    internal static class SoundKit
    {
        /// <summary>
        /// Captures are filtered to this sample rate, and Power assumes it for its input.
        /// </summary>
        public const int Rate = 48000;

        public static AppModel NewSong(params (int Start, int Width, int Key)[] notes)
        {
            // Read again on every call, so a test that points the service elsewhere does not carry
            // over into the next one.
            AppConfig.Default.SingingServiceUrl = Environment.GetEnvironmentVariable("SINGING_SERVICE_URL");
            PlayControllerMgr.StopPlay();
            var range = PlayRangeController.Instance;
            range.IsShowStartFlag = range.IsShowEndFlag = range.IsRepeatPlayRange = false;
            AppController.Instance.SetPlayMode(PlayMode.Singing);
            PianoAudioManager.InitAllPianoAudioBuffers();
            AppController.Instance.NewAppModel("singer-1");
            var model = (AppModel)AppController.Instance.AppModel;
            // The tempo is stored as BPM times 100, so 12000 is the 120 BPM of the summary. It is
            // set before the notes are added.
            model.TempoList[0].Tempo = 12000;
            AddNotes((SingingTrack)model.TrackList[0], notes);
            return model;
        }

        public static void AddNotes(SingingTrack track, params (int Start, int Width, int Key)[] notes)
        {
            // Builds one Note per tuple and inserts them all in a single call that keeps the list
            // in order.
            track.NoteList.InsertListItemsInOrder(notes.Select(n => new Note(n.Start, n.Width, n.Key)).ToList());
        }

        public static void WaitUntil(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                // The condition is polled every 10 ms, and the test fails after 20 seconds instead
                // of hanging.
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(20), "timed out");
                Thread.Sleep(10);
            }
        }

        public static async Task PlayToEndAsync()
        {
            // The start call is awaited, then the thread polls until the app reports it has
            // stopped, so this returns only after playback has ended.
            await PlayControllerMgr.StartPlayAsync(new CancellationTokenSource());
            WaitUntil(() => !AppController.Instance.IsPlaying());
        }

        /// <summary>
        /// From the first rising zero crossing to the last one.
        /// </summary>
        public static double Frequency(IReadOnlyList<float> samples, int rate)
        {
            // Indices where the signal goes from negative to zero or above. Example at 48000:
            // rises at 0, 480 and 960 span two cycles in 960 samples, giving 100 Hz. At least two
            // rises are needed for a finite result.
            var rises = Enumerable.Range(1, samples.Count - 1).Where(i => samples[i - 1] < 0 && samples[i] >= 0).ToList();
            return (rises.Count - 1) * (double)rate / (rises[^1] - rises[0]);
        }

        /// <summary>
        /// Goertzel power of one frequency.
        /// </summary>
        public static double Power(IEnumerable<float> samples, double frequency)
        {
            // Goertzel recurrence with coefficient 2cos(2πf/Rate), so the samples must be at 48
            // kHz.
            double coefficient = 2 * Math.Cos(2 * Math.PI * frequency / Rate), s1 = 0, s2 = 0;
            foreach (float x in samples)
            {
                double s0 = x + coefficient * s1 - s2;
                s2 = s1;
                s1 = s0;
            }
            // Squared magnitude of the frequency bin after the last sample.
            return s1 * s1 + s2 * s2 - coefficient * s1 * s2;
        }
    }

    /// <summary>
    /// What reaches the output stand-in in 48 kHz float with the given channel count; the left
    /// channel is kept.
    /// </summary>
    internal sealed class Speaker : IDisposable
    {
        /// <summary>
        /// Left-channel samples in arrival order, shared with the playback callback and guarded by
        /// locking the list itself.
        /// </summary>
        private readonly List<float> _left = new List<float>();
        private readonly int _channels;

        public Speaker(int channels = 2)
        {
            _channels = channels;
            WaveOut.PlayedIntoNothing += OnPlayed;
        }

        /// <summary>
        /// Returns a copy, so the caller can read while playback keeps appending.
        /// </summary>
        public float[] Left
        {
            get
            {
                lock (_left)
                {
                    return _left.ToArray();
                }
            }
        }

        public void Dispose()
        {
            WaveOut.PlayedIntoNothing -= OnPlayed;
        }

        private void OnPlayed(object sender, WaveInEventArgs e)
        {
            var format = ((WaveOut)sender).OutputWaveFormat;
            // Buffers in any other encoding, rate or channel count are ignored, so each Speaker
            // only hears the output it was built for.
            if (format.Encoding != WaveFormatEncoding.IeeeFloat || format.SampleRate != SoundKit.Rate || format.Channels != _channels)
            {
                return;
            }
            var samples = new float[e.BytesRecorded / sizeof(float)];
            // BytesRecorded counts bytes, and dividing by the size of a float gives whole samples.
            Buffer.BlockCopy(e.Buffer, 0, samples, 0, e.BytesRecorded);
            lock (_left)
            {
                // Interleaved frames put the left sample at every multiple of the channel count:
                // stereo L0 R0 L1 R1 keeps indices 0 and 2.
                _left.AddRange(samples.Where((s, i) => i % _channels == 0));
            }
        }
    }

    /// <summary>
    /// The params of a static event while it is listened to.
    /// </summary>
    internal sealed class Heard<T> : IDisposable
    {
        private readonly List<T> _values = new List<T>();
        /// <summary>
        /// Kept so Dispose removes the same handler the constructor added. Delegates made from
        /// OnEvent on this instance compare equal, so the removal matches.
        /// </summary>
        private readonly Action<EventHandler<ToolEventArgs>> _unsubscribe;

        public Heard(Action<EventHandler<ToolEventArgs>> subscribe, Action<EventHandler<ToolEventArgs>> unsubscribe)
        {
            _unsubscribe = unsubscribe;
            subscribe(OnEvent);
        }

        public T[] Values
        {
            get
            {
                lock (_values)
                {
                    return _values.ToArray();
                }
            }
        }

        public void Dispose()
        {
            _unsubscribe(OnEvent);
        }

        private void OnEvent(object sender, ToolEventArgs e)
        {
            lock (_values)
            {
                // Param must be a T; any other type throws inside the handler.
                _values.Add((T)e.Param);
            }
        }
    }
}

/*
 * Drives playback and export through PlayControllerMgr, capturing played samples with SoundKit's
 * Speaker and event values with Heard. It then checks pitch, length, cursor positions and the
 * order of events. Fakes replace the warning and MIDI-selection windows, so failures come back as
 * recorded messages and results. Tests run the normal singing path, piano mode that needs no
 * service, ranges, mute and solo, and a queued synchronisation context that shows on which thread
 * events are raised.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SingingTool.Controller;
using SingingTool.Controller.Interface;
using SingingTool.Controller.SynthEngine;
using SingingTool.Library.Audio;
using SingingTool.Library;
using SingingTool.Model;
using Xunit;
using static SingingTool.Tests.Controller.Sound.SoundKit;

namespace SingingTool.Tests.Controller.Sound
{
    public class PlayTests
    {
        private static AppController App => AppController.Instance;

        /// <summary>
        /// Records each warning in order, returns File as the chosen MIDI file and always picks the
        /// first track.
        /// </summary>
        private sealed class Warnings : IWarningMessageMgr, IMidiSelectWinMgr
        {
            public readonly List<string> Shown = new List<string>();
            public string File;

            public void ShowWarning(string message) => Shown.Add(message);

            public string SelectMidiFile() => File;

            public int SelectMidiTrack(IList<(int Id, string TrackName, int NoteCount)> tracks) => 0;
        }

        /// <summary>
        /// An unreachable service and files that cannot be written or read reach the user as the
        /// program's messages and results, not as a crash.
        /// </summary>
        [Fact]
        public async Task FailuresOfTheServiceAndOfFilesAreToldAndChangeNothing()
        {
            using var folder = new SampleProject();
            var model = NewSong((0, 960, 81));
            var warnings = new Warnings { File = folder.PathOf("song.txt") };
            ValidationController.WarningMessageMgr = warnings;
            MidiController.MidiSelectWinMgr = warnings;
            try
            {
                // A folder cannot be written as a file.
                Assert.False(await PlayControllerMgr.ExportAllTracksInOneWaveFile(folder.Folder, true, new CancellationTokenSource()));
                System.IO.File.WriteAllText(warnings.File, "no midi");
                // Text that is not MIDI must leave the track's single note and the empty undo
                // history unchanged.
                MidiController.Instance.DoImportMidiTrack();
                Assert.Single(((SingingTrack)model.TrackList[0]).NoteList);
                Assert.True(App.IsUndoListEmpty());
                // A MIDI header with a damaged track.
                System.IO.File.WriteAllBytes(warnings.File, Convert.FromHexString("4D546864000000060001000100604D54726B7FFFFFFF010203"));
                MidiController.Instance.DoImportMidiTrack();
                Assert.Single(((SingingTrack)model.TrackList[0]).NoteList);

                // The service URL is pointed where nothing answers, so synthesis fails for both
                // export and play.
                AppConfig.Default.SingingServiceUrl = "http://127.0.0.1:1";
                model.TempoList[0].Tempo = 9000;
                string path = folder.PathOf("song.wav");
                Assert.False(await PlayControllerMgr.ExportAllTracksInOneWaveFile(path, true, new CancellationTokenSource()));
                Assert.False(System.IO.File.Exists(path));
                // Loading is expected to switch on and then off even though the play fails.
                using var loading = new Heard<bool>(h => FastPlayController.LoadingStatusChangedEvent += h, h => FastPlayController.LoadingStatusChangedEvent -= h);
                await PlayControllerMgr.StartPlayAsync(new CancellationTokenSource());
                Assert.False(App.IsPlaying());
                Assert.Equal(new[] { true, false }, loading.Values);
                // Three warnings in all are expected from the failures above, and the third must
                // contain the given text.
                Assert.Equal(3, warnings.Shown.Count);
                Assert.Contains("网络", warnings.Shown[2]);
            }
            finally
            {
                ValidationController.WarningMessageMgr = null;
                AppConfig.Default.SingingServiceUrl = Environment.GetEnvironmentVariable("SINGING_SERVICE_URL");
            }
        }

        [Fact]
        public async Task PlayFromTheCursorSingsTheNoteThenPauseAndStop()
        {
            NewSong((0, 960, 81));
            App.SetPlayPos(1920);
            using var speaker = new Speaker();
            using var loading = new Heard<bool>(h => FastPlayController.LoadingStatusChangedEvent += h, h => FastPlayController.LoadingStatusChangedEvent -= h);
            using var status = new Heard<PlaybackStatus>(h => FastPlayController.ChangePlaybackStatusEvent += h, h => FastPlayController.ChangePlaybackStatusEvent -= h);

            await PlayToEndAsync();
            // The note (A, 440 Hz) sounds from the start for its second, then the song ends and the
            // cursor goes back.
            Assert.Equal(440, Frequency(speaker.Left.Skip(Rate / 10).Take(Rate * 8 / 10).ToArray(), Rate), 3.0);
            Assert.InRange(speaker.Left.Length, Rate, Rate * 12 / 10);
            Assert.Equal(new[] { true, false }, loading.Values);
            Assert.Equal(new[] { PlaybackStatus.Playing, PlaybackStatus.Stoped }, status.Values);
            // When the song ends, the cursor returns to 1920, where the play started.
            Assert.Equal(1920, App.AppStatus.PlayCursorPos);

            // The sung track is kept, so the second play does not load; pause keeps the cursor where
            // the sound was, stop takes it back where that play started.
            await PlayControllerMgr.StartPlayAsync(new CancellationTokenSource());
            // 400 ms of play at 960 pos per second moves about 384 pos, and the check accepts at
            // least 200.
            Thread.Sleep(400);
            PlayControllerMgr.Pause();
            double paused = App.AppStatus.PlayCursorPos;
            Assert.False(App.IsPlaying());
            Assert.InRange(paused, 1920 + 200, 2880);
            await PlayControllerMgr.StartPlayAsync(new CancellationTokenSource());
            // Waits until the cursor moves past the paused point before stopping.
            WaitUntil(() => App.AppStatus.PlayCursorPos > paused);
            PlayControllerMgr.StopPlay();
            // Stop returns to where this play started, which was the paused position.
            Assert.Equal(paused, App.AppStatus.PlayCursorPos);
            // Unless the settings keep the cursor where the sound stopped.
            AppConfig.Default.IsReturnPlayheadToStartPosOnStop = false;
            await PlayControllerMgr.StartPlayAsync(new CancellationTokenSource());
            WaitUntil(() => App.AppStatus.PlayCursorPos > paused);
            PlayControllerMgr.StopPlay();
            AppConfig.Default.IsReturnPlayheadToStartPosOnStop = true;
            // The setting is restored before the assertion, so a failed check does not leave it
            // changed for later tests.
            Assert.True(App.AppStatus.PlayCursorPos > paused);
            // Still one loading cycle across all plays, since the sung track was kept.
            Assert.Equal(new[] { true, false }, loading.Values);
        }

        [Fact]
        public async Task ARangePlaysToItsEndAndRepeatsFromItsStart()
        {
            NewSong((0, 1920, 81));
            // The range 2400..2880 is 480 pos, which is half a second.
            PlayRangeController.Instance.SetPlayStartPos(2400);
            PlayRangeController.Instance.SetPlayEndPos(2880);
            App.SetPlayPos(2400);
            using (var speaker = new Speaker())
            {
                await PlayToEndAsync();
                Assert.Equal(Rate / 2, speaker.Left.Length);
            }

            PlayRangeController.Instance.IsRepeatPlayRange = true;
            using var cursor = new Heard<double>(h => AppController.ChangePlayPosEvent += h, h => AppController.ChangePlayPosEvent -= h);
            await PlayControllerMgr.StartPlayAsync(new CancellationTokenSource());
            // Waits until a cursor value falls below the one before it, which means the play
            // jumped back to the range start.
            WaitUntil(() => cursor.Values.Zip(cursor.Values.Skip(1)).Any(p => p.Second < p.First));
            PlayControllerMgr.StopPlay();
            Assert.All(cursor.Values, p => Assert.InRange(p, 2400, 2880));
            // Stop returns the cursor to the range start.
            Assert.Equal(2400, App.AppStatus.PlayCursorPos);
        }

        [Fact]
        public async Task MuteAndSoloChangeWhatIsHeard()
        {
            var model = NewSong((0, 480, 81));
            // A second singing track whose note is 12 keys above the first, heard at 880 Hz
            // against 440.
            var second = new SingingTrack { AISingerId = "singer-2" };
            AddNotes(second, (0, 480, 93));
            model.TrackList.Add(second);
            var first = (SingingTrack)model.TrackList[0];

            async Task<(double A440, double A880)> Hear()
            {
                App.SetPlayPos(1920);
                using var speaker = new Speaker();
                await PlayToEndAsync();
                return (Power(speaker.Left, 440), Power(speaker.Left, 880));
            }

            first.Mute = true;
            var muted = await Hear();
            // Muting the first track leaves the 880 Hz power at least 100 times the 440 Hz power.
            Assert.True(muted.A880 > 100 * muted.A440);
            first.Mute = false;
            // Solo on the first track silences the other, reversing the ratio.
            first.Solo = true;
            var solo = await Hear();
            Assert.True(solo.A440 > 100 * solo.A880);
        }

        [Fact]
        public async Task PianoModePlaysTheNotesOnThePianoWithoutTheService()
        {
            NewSong((0, 480, 72));
            App.SetPlayMode(PlayMode.Piano);
            App.SetPlayPos(1920);
            using var speaker = new Speaker();
            using var loading = new Heard<bool>(h => FastPlayController.LoadingStatusChangedEvent += h, h => FastPlayController.LoadingStatusChangedEvent -= h);

            await PlayToEndAsync();
            // Key 72 on the piano must be 261.6 Hz within 3 Hz over the first 0.3 s; no loading
            // event means the service was not used.
            Assert.Equal(261.6, Frequency(speaker.Left.Take(Rate * 3 / 10).ToArray(), Rate), 3.0);
            Assert.Empty(loading.Values);
        }

        /// <summary>
        /// A thread that runs what is posted to it, as the UI thread does.
        /// </summary>
        private sealed class UiThread : SynchronizationContext, IDisposable
        {
            private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

            public UiThread()
            {
                Thread = new Thread(() =>
                {
                    SetSynchronizationContext(this);
                    foreach (var action in _queue.GetConsumingEnumerable())
                    {
                        action();
                    }
                }) { IsBackground = true };
                Thread.Start();
            }

            public Thread Thread { get; }

            public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));

            public void Dispose() => _queue.CompleteAdding();
        }

        [Fact]
        public void ThePlayRaisesItsEventsOnTheThreadThatStartedIt()
        {
            NewSong((0, 480, 72));
            App.SetPlayMode(PlayMode.Piano);
            App.SetPlayPos(1920);
            using var ui = new UiThread();
            var threads = new List<Thread>();
            EventHandler<ToolEventArgs> onEvent = (s, e) => { lock (threads) threads.Add(Thread.CurrentThread); };
            FastPlayController.ChangePlaybackStatusEvent += onEvent;
            AppController.ChangePlayPosEvent += onEvent;
            try
            {
                // Starting the play inside a posted action makes the UI thread the context it
                // captures.
                ui.Post(_ => PlayControllerMgr.StartPlayAsync(new CancellationTokenSource()), null);
                WaitUntil(() => App.IsPlaying());
                WaitUntil(() => !App.IsPlaying());
            }
            finally
            {
                FastPlayController.ChangePlaybackStatusEvent -= onEvent;
                AppController.ChangePlayPosEvent -= onEvent;
            }
            lock (threads)
            {
                // More than three events means cursor moves as well as status changes, and every
                // one of them must arrive on the UI thread.
                Assert.True(threads.Count > 3);
                Assert.All(threads, t => Assert.Same(ui.Thread, t));
            }
        }

        [Fact]
        public void APianoKeySoundsItsPitchAndKeysOffThePianoAreIgnored()
        {
            PianoAudioManager.InitAllPianoAudioBuffers();
            using var speaker = new Speaker(channels: 1);
            // Keys -1 and 200 are off the piano and must add no sound; only key 69 sounds, giving
            // 0.6 s of mono audio at 220 Hz.
            PianoAudioManager.PlayKey(-1);
            PianoAudioManager.PlayKey(200);
            PianoAudioManager.PlayKey(69);
            WaitUntil(() => speaker.Left.Length >= Rate * 6 / 10);
            Assert.Equal(Rate * 6 / 10, speaker.Left.Length);
            Assert.Equal(220, Frequency(speaker.Left.Take(Rate * 3 / 10).ToArray(), Rate), 3.0);
        }

        [Fact]
        public void TheDeviceCheckPlaysTheTestSound()
        {
            // The test sound is read from the Audio folder next to the assembly that holds
            // WaveOutDeviceInfo.
            string sound = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(WaveOutDeviceInfo).Assembly.Location), "Audio/TestWaveOut.wav");
            long length = new NAudio.Wave.WaveFileReader(sound).Length;
            long played = 0;
            // Sums the bytes reported by PlayedIntoNothing with Interlocked, because the handler
            // may run on another thread; the wait ends once the whole test file has been counted.
            EventHandler<NAudio.Wave.WaveInEventArgs> count = (s, e) => Interlocked.Add(ref played, e.BytesRecorded);
            NAudio.Wave.WaveOut.PlayedIntoNothing += count;
            try
            {
                Assert.True(PlayControllerMgr.CheckWaveOutDeviceWorks());
                WaitUntil(() => Interlocked.Read(ref played) >= length);
            }
            finally
            {
                NAudio.Wave.WaveOut.PlayedIntoNothing -= count;
            }
        }
    }
}

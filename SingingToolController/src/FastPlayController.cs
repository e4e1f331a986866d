using System;
using System.Threading;
using System.Threading.Tasks;
using NAudio.Wave;
using SingingTool.Controller.SynthEngine;
using SingingTool.Library;
using SingingTool.Model;

namespace SingingTool.Controller
{
    /// <summary>
    /// Playback: the mix played on the output device from the play cursor within the play range,
    /// the cursor following what is heard, and the playback status. Its events are raised through
    /// the SynchronizationContext that started the play.
    /// </summary>
    public class FastPlayController : BaseController
    {
        public static FastPlayController Instance { get; } = new FastPlayController();

        /// <summary>
        /// Param: the new PlaybackStatus.
        /// </summary>
        public static event EventHandler<ToolEventArgs> ChangePlaybackStatusEvent;

        /// <summary>
        /// Param: a boxed bool, true when the singing service starts singing the tracks, false when
        /// it is done.
        /// </summary>
        public static event EventHandler<ToolEventArgs> LoadingStatusChangedEvent;

        private SynchronizationContext _context;
        private WaveOut _waveOut;
        private RangePlayer _player;
        private Timer _cursorTimer;
        private int _startPos;

        private FastPlayController() : base()
        {
        }

        internal async Task StartAsync(CancellationToken token)
        {
            if (_waveOut != null)
            {
                return;
            }
            _context = SynchronizationContext.Current;
            SongMix mix = await SongMix.PrepareAsync(AppModel, AppStatus.PlayMode, token);
            token.ThrowIfCancellationRequested();

            var range = PlayRangeController.Instance;
            _startPos = (int)AppStatus.PlayCursorPos;
            double start = mix.Converter.GetTime(_startPos);
            double end = range.IsShowEndFlag ? mix.Converter.GetTime(range.RangeEndPos) : double.PositiveInfinity;
            double loop = range.IsShowStartFlag ? mix.Converter.GetTime(range.RangeStartPos) : start;
            _player = new RangePlayer(mix, start, end, range.IsRepeatPlayRange ? loop : double.NaN);

            var waveOut = new WaveOut { DeviceNumber = PlayControllerMgr.WaveOutDeviceInfo.InUseDeviceId };
            // The end of the sound is a stop; a Stop or Pause has already let go of this output.
            waveOut.PlaybackStopped += (s, e) => Post(() => Halt(waveOut, AppConfig.IsReturnPlayheadToStartPosOnStop));
            waveOut.Init(_player.ToWaveProvider());
            _waveOut = waveOut;
            SetPlaybackStatus(PlaybackStatus.Playing);
            // The timer is there before the sound starts, so that an end at once can stop it.
            _cursorTimer = new Timer(_ => Post(() =>
            {
                // A tick posted before a stop runs after it: the output is gone by then.
                if (_waveOut != waveOut)
                {
                    return;
                }
                int pos = GetHeardPos(waveOut);
                if (pos != (int)AppStatus.PlayCursorPos)
                {
                    AppController.Instance.SetPlayPos(pos);
                }
            }), null, 30, 30);
            waveOut.Play();
        }

        /// <summary>
        /// Stops the output; the cursor goes back where the play started, or stays at what was
        /// heard last.
        /// </summary>
        internal void Halt(bool returnCursor)
        {
            Halt(_waveOut, returnCursor);
        }

        internal void RaiseLoadingStatusChanged(bool isLoading)
        {
            LoadingStatusChangedEvent?.Invoke(this, new ToolEventArgs(isLoading));
        }

        private void Halt(WaveOut waveOut, bool returnCursor)
        {
            if (waveOut == null || Interlocked.CompareExchange(ref _waveOut, null, waveOut) != waveOut)
            {
                return;
            }
            _cursorTimer.Dispose();
            int pos = returnCursor ? _startPos : GetHeardPos(waveOut);
            waveOut.Dispose();
            SetPlaybackStatus(PlaybackStatus.Stoped);
            AppController.Instance.SetPlayPos(pos);
        }

        private int GetHeardPos(WaveOut waveOut)
        {
            double second = _player.SecondAt(waveOut.GetPosition() / waveOut.OutputWaveFormat.BlockAlign);
            return (int)_player.Converter.GetPos((float)second);
        }

        private void SetPlaybackStatus(PlaybackStatus status)
        {
            if (CurrentAppStatus.PlaybackStatus == status)
            {
                return;
            }
            CurrentAppStatus.PlaybackStatus = status;
            ChangePlaybackStatusEvent?.Invoke(this, new ToolEventArgs(status));
        }

        private void Post(Action action)
        {
            if (_context == null)
            {
                action();
            }
            else
            {
                _context.Post(_ => action(), null);
            }
        }
    }
}

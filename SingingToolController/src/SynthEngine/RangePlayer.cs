using System;
using System.Collections.Generic;
using System.Linq;
using NAudio.Wave;
using SingingTool.Model;

namespace SingingTool.Controller.SynthEngine
{
    /// <summary>
    /// Plays the mix from a second up to the end of the range (or of the song), and again from the
    /// loop start each time the end is reached when the range repeats.
    /// </summary>
    internal sealed class RangePlayer : ISampleProvider
    {
        private readonly SongMix _mix;
        private readonly double _endSecond;
        private readonly double _loopSecond;
        /// <summary>
        /// The output frame where each pass starts, and the second of the song it starts at.
        /// </summary>
        private readonly List<(long Frame, double Second)> _passes = new List<(long, double)>();
        private ISampleProvider _pass;
        private long _frames;
        private long _framesLeft;
        private bool _isFreshPass;

        /// <param name="endSecond">PositiveInfinity: the end of the song.</param>
        /// <param name="loopSecond">NaN: no repeat.</param>
        public RangePlayer(SongMix mix, double startSecond, double endSecond, double loopSecond)
        {
            _mix = mix;
            _endSecond = endSecond;
            _loopSecond = loopSecond;
            StartPass(startSecond);
        }

        public WaveFormat WaveFormat => _pass.WaveFormat;

        public PosTimeConverter Converter => _mix.Converter;

        public int Read(float[] buffer, int offset, int count)
        {
            int done = 0;
            while (done < count)
            {
                int wanted = (int)Math.Min((count - done) / 2, _framesLeft) * 2;
                int read = wanted > 0 ? _pass.Read(buffer, offset + done, wanted) : 0;
                done += read;
                _frames += read / 2;
                _framesLeft -= read / 2;
                if (read > 0)
                {
                    _isFreshPass = false;
                    continue;
                }
                // A pass that gives nothing at once (a loop start past the end) ends the play.
                if (double.IsNaN(_loopSecond) || _isFreshPass)
                {
                    break;
                }
                StartPass(_loopSecond);
            }
            return done;
        }

        /// <summary>
        /// The second of the song that sounds at the output frame.
        /// </summary>
        public double SecondAt(long frame)
        {
            lock (_passes)
            {
                var pass = _passes.Last(p => p.Frame <= frame);
                return pass.Second + (double)(frame - pass.Frame) / SongMix.SampleRate;
            }
        }

        private void StartPass(double second)
        {
            _pass = _mix.From(second);
            _framesLeft = double.IsPositiveInfinity(_endSecond) ? long.MaxValue : (long)((_endSecond - second) * SongMix.SampleRate);
            _isFreshPass = true;
            lock (_passes)
            {
                _passes.Add((_frames, second));
            }
        }
    }
}

/*
 * Draws an instrument track's audio waveform into a Direct2D target as one stroked path for mono
 * or two for stereo. The view redraws when a new track is assigned or when track-area, zoom, tempo
 * or instrument-offset events fire. DoRender holds a mutex that the InstrumentTrack setter also
 * takes, so the track cannot be swapped during a draw, and then calls DrawWave. DrawWave splits
 * the timeline from the track's start into tempo segments, because samples per pixel change with
 * tempo, and carries a running sample cursor across them. When there are many samples per pixel it
 * plots a max/min pair for each pixel column; otherwise it plots every sample.
 */
using SharpDX.Direct2D1;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Model;
using SingingTool.Model.SingingGeneralConcept;
using SingingTool.Library.UI;
using System.Threading;

namespace SingingTool.Module.TrackWin.Track
{
    class InstrumentTrackView : FastRenderView
    {
        /// <summary>
        /// Stays null until the setter assigns it; it is read and written only while _mutex is
        /// held, except inside KeepPointBufBigEnough.
        /// </summary>
        private IInstrumentTrack _instTrack = null;
        /// <summary>
        /// A Mutex is owned by the thread that acquires it, so each WaitOne here is released on the
        /// same thread, in the setter or in DoRender's finally block.
        /// </summary>
        private Mutex _mutex = new Mutex();
        private Pen _penForCurve = new Pen(Brushes.Red, 1);
        /// <summary>
        /// Read once from the controller singleton when the view is constructed and used for every
        /// later render.
        /// </summary>
        private IScrollZoomInfoProvider _scrollZoomInfoProvider
            = TrackWinController.Instance.TrackWinScrollZoomInfoProvider;

        /// <summary>
        /// Start empty; KeepPointBufBigEnough replaces them with larger arrays when needed.
        /// </summary>
        private SharpDX.Mathematics.Interop.RawVector2[] _leftChannelPoints
            = new SharpDX.Mathematics.Interop.RawVector2[0];
        private SharpDX.Mathematics.Interop.RawVector2[] _rightChannelPoints
            = new SharpDX.Mathematics.Interop.RawVector2[0];


        /// <summary>
        /// Each subscribed handler only calls InvalidateVisual, which asks for a re-render that
        /// reads the new area, zoom, tempo or offset.
        /// </summary>
        public InstrumentTrackView()
        {
            TrackWinController.ChangeTrackAreaEvent += TrackWinController_ChangeTrackAreaEvent;
            TrackWinController.ChangeTrackWinZoomEvent += TrackWinController_ChangeTrackWinZoomEvent;
            TempoController.TempoChangedEvent += TempoController_TempoChangedEvent;

            InstrumentController.ChangeEditingInstrumentPosOffsetEvent += InstrumentController_ChangeEditingInstrumentOffsetEvent;
        }

        private void TempoController_TempoChangedEvent(object sender, Library.ToolEventArgs e)
        {
            InvalidateVisual();
        }

        private void TrackWinController_ChangeTrackWinZoomEvent(object sender, Library.ToolEventArgs e)
        {
            InvalidateVisual();
        }

        private void TrackWinController_ChangeTrackAreaEvent(object sender, Library.ToolEventArgs e)
        {
            InvalidateVisual();
        }

        private void InstrumentController_ChangeEditingInstrumentOffsetEvent(object sender, Library.ToolEventArgs e)
        {
            InvalidateVisual();
        }


        /// <summary>
        /// Write-only; assigning the same track again skips the mutex but still invalidates.
        /// </summary>
        public IInstrumentTrack InstrumentTrack
        {
            set
            {
                if (value != _instTrack)
                {
                    _mutex.WaitOne();
                    _instTrack = value;
                    _mutex.ReleaseMutex();
                }

                InvalidateVisual();
            }
        }

        /// <summary>
        /// Buffers only grow, and they are reallocated without copying. The right buffer is
        /// replaced only for two-channel tracks, and _instTrack must be non-null.
        /// </summary>
        void KeepPointBufBigEnough(int needCount)
        {
            if (_leftChannelPoints.Length < needCount)
            {
                _leftChannelPoints = new SharpDX.Mathematics.Interop.RawVector2[needCount];

                if (_instTrack.ChannelCount == 2)
                {
                    _rightChannelPoints = new SharpDX.Mathematics.Interop.RawVector2[needCount];
                }
            }
        }

        /// <summary>
        /// Draws consecutive points as separate line segments and draws nothing when fewer than two
        /// points are used.
        /// </summary>
        void DrawWavePoints(
            SharpDX.Direct2D1.RenderTarget renderTarget,
            SharpDX.Mathematics.Interop.RawVector2[] drawPoints,
            int usedPointCount)
        {
            if (drawPoints.Length > 1 && usedPointCount > 1)
            {
                SharpDX.Mathematics.Interop.RawColor4 waveColor = new SharpDX.Mathematics.Interop.RawColor4(0x4e / 255f, 0x4e / 255f, 0x4e / 255f, 1);
                SharpDX.Direct2D1.SolidColorBrush waveBrush = new SharpDX.Direct2D1.SolidColorBrush(renderTarget, waveColor);

                for (int i = 0; i < usedPointCount - 1; i++)
                {
                    renderTarget.DrawLine(drawPoints[i], drawPoints[i + 1], waveBrush);
                }
            }
        }

        /// <summary>
        /// The first point opens a hollow figure and each later point adds a line to it, so the
        /// caller must end the figure before closing the sink.
        /// </summary>
        void AddPointToGeometrySink(SharpDX.Direct2D1.GeometrySink sink, float x, float y, bool isFirstPoint)
        {
            SharpDX.Mathematics.Interop.RawVector2 p = new SharpDX.Mathematics.Interop.RawVector2();
            p.X = x;
            p.Y = y;

            if (isFirstPoint)
            {
                sink.BeginFigure(p, SharpDX.Direct2D1.FigureBegin.Hollow);
            }
            else
            {
                sink.AddLine(p);
            }
        }

        /// <summary>
        /// posOffset is the track's offset in position units; the head-bar length is added to it to
        /// get where the audio starts on the timeline.
        /// </summary>
        void DrawWave(
            SharpDX.Direct2D1.RenderTarget renderTarget,
            int posOffset)
        {
            if (_instTrack == null)
            {
                return;
            }

            int validPointCount = 0;

            SharpDX.Mathematics.Interop.RawColor4 waveColor = new SharpDX.Mathematics.Interop.RawColor4(0x4e / 255f, 0x4e / 255f, 0x4e / 255f, 1);
            SharpDX.Direct2D1.SolidColorBrush waveBrush = new SharpDX.Direct2D1.SolidColorBrush(renderTarget, waveColor);

            float xPointValue = 0;

            var isStereo = _instTrack.ChannelCount == 2;

            // 获得绘制相关信息
            var posPixel = _scrollZoomInfoProvider.CurrentHorizontalPixPerUnit();
            // Positions per pixel; multiplied later by seconds per position and by the sample rate
            // to give samples per pixel.
            var pixInPos = 1 / posPixel;
            var viewLeftPos = _scrollZoomInfoProvider.CurrentHorizontalOffsetUnit;
            // Left edge of the view in absolute pixels from position 0; subtracting it turns an x
            // coordinate into a view-relative one.
            var viewLeftPix = viewLeftPos * posPixel;
            var actualWidth = ActualWidth;
            double leftLaneCenterY = 0;
            double rightLaneCenterY = 0;
            double yZoomFactor;

            // For example, at height 200 in stereo the lane centres are 50 and 150 with scale 50,
            // so a sample of 1.0 in the left lane maps to y=100 and -1.0 to y=0; y grows downward.
            if (isStereo)
            {
                leftLaneCenterY = ActualHeight * 0.25;
                rightLaneCenterY = ActualHeight * 0.75;
                yZoomFactor = ActualHeight * 0.25;
            }
            else
            {
                leftLaneCenterY = ActualHeight * 0.5;
                rightLaneCenterY = 0;
                yZoomFactor = ActualHeight * 0.5;
            }

            // Both geometries are created on every render and disposed at the end of DrawWave.
            SharpDX.Direct2D1.PathGeometry leftPath
                = new SharpDX.Direct2D1.PathGeometry(base.D2DFactory);
            SharpDX.Direct2D1.PathGeometry rightPath
                = null;

            SharpDX.Direct2D1.GeometrySink left_sink
                = leftPath.Open();
            SharpDX.Direct2D1.GeometrySink right_sink
                = null;

            if (isStereo)
            {
                rightPath = new SharpDX.Direct2D1.PathGeometry(base.D2DFactory);
                right_sink = rightPath.Open();
            }

            // 因为歌手类型变化，音轨会影响到这里，所以要重新找到BPM变化点，然后重新算
            int headBarsLenInPos = AppController.Instance.GetInvalidHeadBarsLenInPos();

            // In position units: head-bar length plus the track offset.
            int actualSingerStartPos = headBarsLenInPos + posOffset;

            var tempoList = AppController.Instance.AppModel.ReadOnlyTempoList;
            IList<SongTempo> segmentTempos = new List<SongTempo>();
            // A track that starts before position 0 is clamped to 0, so the first segment starts
            // at the visible timeline.
            int trackStartPos = actualSingerStartPos >= 0 ? actualSingerStartPos : 0;
            var headTempo = new SongTempo() { Pos = trackStartPos };
            segmentTempos.Add(headTempo);
            // The head segment takes the tempo of the last list entry at or before the start;
            // every later entry becomes its own segment.
            foreach (var s in tempoList)
            {
                if (s.Pos <= trackStartPos)
                {
                    // 如果歌头就改变了Tempo
                    headTempo.Tempo = s.Tempo;
                }
                else
                {
                    segmentTempos.Add(new SongTempo(s));
                }
            }

            var wavesSampleCnt = _instTrack.SampleCount;
            var offsetWaveSampleCnt = 0;
            // For a negative start, the time of that position from TimeController, negated and
            // multiplied by SampleRate, is the count of leading samples the cursor skips.
            if (actualSingerStartPos < 0)
            {
                offsetWaveSampleCnt = (int)(-(TimeController.Instance.GetTime(actualSingerStartPos)) * _instTrack.SampleRate);
            }
            for (int i = 0; i < segmentTempos.Count; i++)
            {
                // 每张新BPM表段都要重新算
                var oneBpmChg = segmentTempos[i];
                // Worked case: pixInPos 0.5 (2 px per position), secondsPerPos 0.001 and
                // SampleRate 44100 give 0.5*0.001*44100 = 22.05 samples per pixel.
                var secondsPerPos = 6000f / oneBpmChg.Tempo / (double)ToolConstValues.NposPerQuarter;
                var samplesPerPixel = pixInPos * secondsPerPos * _instTrack.SampleRate;

                #region 缩略的计算

                // 计算开始结束位置
                //  |      |_start         |_end
                // BPM----------------|---------BPM-----------|
                // |-------------|
                //             |----------|
                // 上面是BPm表，下面是当前正在绘制的图形片段，两者位置的关系共有4种
                var bpmStart = oneBpmChg.Pos * posPixel;
                var segmentEndPix = viewLeftPix + actualWidth + 1;
                // start is the later of the view's left edge and the segment start; end is the
                // earlier of the view's right edge + 1 and the next segment's start.
                var start = viewLeftPix > bpmStart ? viewLeftPix : bpmStart;
                var end = segmentEndPix;
                if ((i + 1) < segmentTempos.Count)
                {
                    segmentEndPix = segmentTempos[i + 1].Pos * posPixel;
                    end = (end < segmentEndPix ? end : segmentEndPix);
                }
                // end是本片段BPM的结束，以及视窗的结束的最小值（剪裁显示内容）

                if (bpmStart >= end || start >= end) // 完全不在显示区内
                {
                    // A segment that is not visible still moves the cursor by its full pixel
                    // width, so later segments read the right samples.
                    offsetWaveSampleCnt += Convert.ToInt32(samplesPerPixel * (segmentEndPix - bpmStart));
                    continue;
                }
                // start是本片段BPM的开始，以及视窗的开始的最大值（剪裁显示内容）

                if (samplesPerPixel >= 2)
                {
                    // Dense mode: each pixel column gives one vertical max/min stroke.
                    for (double j = start; j < end; j++)//每个像素点就一个了,不再做平均
                    {
                        // Caps reads at about 64 per column; for example 640 samples per pixel
                        // gives a stride of 10, and anything under 128 gives a stride of 1.
                        var skipCount = (int)(samplesPerPixel / 64);
                        int skip = skipCount > 1 ? skipCount : 1;
                        // With j - bpmStart = 3 and 22.05 samples per pixel, the column starts 66
                        // samples past the cursor.
                        int columnStartSample = offsetWaveSampleCnt + (int)((j - bpmStart) * samplesPerPixel);
                        double columnEndSample = columnStartSample + samplesPerPixel;
                        // Clamping to SampleCount makes columns past the end of the audio fail the
                        // next test and add no points.
                        double clampedColumnEndSample = columnEndSample <= wavesSampleCnt ? columnEndSample : wavesSampleCnt;

                        if (columnStartSample < clampedColumnEndSample)
                        {
                            // Starting from opposite extremes lets the first sample read set both
                            // the max and the min.
                            double maxValue = double.MinValue;
                            double minValue = double.MaxValue;
                            double maxValueRight = double.MinValue;
                            double minValueRight = double.MaxValue;
                            for (int k = columnStartSample; k < clampedColumnEndSample; k += skip)
                            {
                                float smpValue = _instTrack.GetLeftChannelData(k);
                                maxValue = maxValue >= smpValue ? maxValue : smpValue;
                                minValue = minValue <= smpValue ? minValue : smpValue;

                                if (isStereo)
                                {
                                    smpValue = _instTrack.GetRightChannelData(k);
                                    maxValueRight = maxValueRight >= smpValue ? maxValueRight : smpValue;
                                    minValueRight = minValueRight <= smpValue ? minValueRight : smpValue;

                                }
                            }
                            xPointValue = (float)(j - viewLeftPix);
                            if (isStereo)
                            {
                                // The max point and then the min point go into one open figure, so
                                // the columns are joined into a single zigzag path; the first
                                // column opens the figure in each sink.
                                AddPointToGeometrySink(left_sink,
                                    xPointValue, (float)((maxValue * yZoomFactor) + leftLaneCenterY), validPointCount == 0);
                                AddPointToGeometrySink(left_sink,
                                    xPointValue, (float)((minValue * yZoomFactor) + leftLaneCenterY), false);
                                AddPointToGeometrySink(right_sink,
                                    xPointValue, (float)((maxValueRight * yZoomFactor) + rightLaneCenterY), validPointCount == 0);
                                AddPointToGeometrySink(right_sink,
                                    xPointValue, (float)((minValueRight * yZoomFactor) + rightLaneCenterY), false);
                            }
                            else
                            {
                                AddPointToGeometrySink(left_sink,
                                    xPointValue, (float)((maxValue * yZoomFactor) + leftLaneCenterY), validPointCount == 0);
                                AddPointToGeometrySink(left_sink,
                                    xPointValue, (float)((minValue * yZoomFactor) + leftLaneCenterY), false);
                            }
                            // One count serves both channels, because each sink receives the same
                            // number of points.
                            validPointCount += 2; // 因为最大值与最小值各用了一个点
                        }
                    }
                }
                // 否则取全部采样点后重新采样
                else
                {
                    // Sparse mode: the sample range comes from the clipped start and end, and the
                    // end is capped at SampleCount.
                    var firstSample = offsetWaveSampleCnt + Convert.ToInt32(samplesPerPixel * (start - bpmStart));
                    // Sample-level drawing starts from the sample at the visible start and is
                    // placed from `start`, so x and sample index stay in step.
                    var endSample = Math.Min(offsetWaveSampleCnt + Convert.ToInt32(samplesPerPixel * (end - bpmStart)), wavesSampleCnt);
                    for (int j = firstSample; j < endSample; j++)
                    {
                        // Neighbouring samples are 1/samplesPerPixel pixels apart; for example, at
                        // 0.5 samples per pixel they sit 2 px apart.
                        double xPos = start + (j - firstSample) * (1 / samplesPerPixel);
                        float smpValue = _instTrack.GetLeftChannelData(j);
                        xPointValue = (float)(xPos - viewLeftPix);
                        AddPointToGeometrySink(left_sink,
                            xPointValue, (float)((smpValue * yZoomFactor) + leftLaneCenterY), validPointCount == 0);
                        if (isStereo)
                        {
                            smpValue = _instTrack.GetRightChannelData(j);
                            AddPointToGeometrySink(right_sink,
                                xPointValue, (float)((smpValue * yZoomFactor) + rightLaneCenterY), validPointCount == 0);
                        }
                        // Counts one for each sample, even in stereo, where both sinks get a
                        // point.
                        validPointCount++;
                    }
                }

                // Moves the cursor to the next segment's start. For the last segment, segmentEndPix is
                // the view's right edge.
                offsetWaveSampleCnt += Convert.ToInt32(samplesPerPixel * (segmentEndPix - bpmStart));
                #endregion 缩略的计算
            }
            // With fewer than two points nothing is drawn, but the path objects are still disposed
            // below.
            if (validPointCount > 1)
            {
                left_sink.EndFigure(SharpDX.Direct2D1.FigureEnd.Open);
                left_sink.Close();
                renderTarget.DrawGeometry(leftPath, waveBrush);

                if (isStereo)
                {
                    right_sink.EndFigure(SharpDX.Direct2D1.FigureEnd.Open);
                    right_sink.Close();
                    renderTarget.DrawGeometry(rightPath, waveBrush);
                }
            }

            // The brush, sinks and paths created in this call are released on every render.
            left_sink.Dispose();
            leftPath.Dispose();
            waveBrush.Dispose();

            if (right_sink != null)
            {
                right_sink.Dispose();
                rightPath.Dispose();
            }
        }

        /// <summary>
        /// The mutex is held for the whole draw so that DrawWave, which reads _instTrack many
        /// times, sees one track throughout.
        /// </summary>
        protected override void DoRender(SharpDX.Direct2D1.RenderTarget renderTarget)
        {
            _mutex.WaitOne();
            try
            {
                if (_instTrack != null)
                {
                    renderTarget.Clear(null);

                    // The position offset comes from InstrumentController for this specific track.
                    var offset = InstrumentController.Instance.GetOffsetInPos(_instTrack);
                    DrawWave(renderTarget, offset);

                }
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }


        /// <summary>
        /// Exceptions raised during rendering are passed to the log controller.
        /// </summary>
        protected override void HandleRenderException(Exception e)
        {
            LogController.Instance.LogException(e);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using NLayer;
using SingingTool.Library;
using SingingTool.Model;
using SingingTool.Model.Extensions;

namespace SingingTool.Controller
{
    /// <summary>
    /// Accompaniment tracks: reading one from a file, and moving a clip in time (a provisional
    /// shift while it is dragged, one undoable step on release).
    /// </summary>
    public partial class InstrumentController : BaseController
    {
        public static InstrumentController Instance { get; } = new InstrumentController();

        /// <summary>
        /// Raised while a clip is dragged and when its offset changes.
        /// </summary>
        public static event EventHandler<ToolEventArgs> ChangeEditingInstrumentPosOffsetEvent;

        private IInstrumentTrack _movingTrack;
        private int _movingDeltaPos;

        private InstrumentController() : base()
        {
        }

        /// <summary>
        /// Appends the file (wav, aiff or mp3) as an accompaniment track that starts where the song
        /// starts; a file that cannot be read adds nothing.
        /// </summary>
        public void ReadInstrumentFile(string filePath)
        {
            InstrumentTrack track = ReadTrack(filePath);
            if (track != null)
            {
                TrackWinController.Instance.AddTrack(track);
            }
        }

        /// <summary>
        /// The project file keeps no sound of its accompaniment: an opened track reads it again from
        /// its file, or from a file of that name beside the project.
        /// </summary>
        public static void ReloadSound(InstrumentTrack track, string projectFilePath)
        {
            string path = track.InstrumentFilePath ?? string.Empty;
            if (!File.Exists(path) && projectFilePath != null)
            {
                path = Path.Combine(Path.GetDirectoryName(projectFilePath), Path.GetFileName(path));
            }
            InstrumentTrack read = File.Exists(path) ? ReadTrack(path) : null;
            if (read != null)
            {
                track.WaveByteBuf = read.WaveByteBuf;
                track.OffsetWaveChannel32 = read.OffsetWaveChannel32;
            }
        }

        private static InstrumentTrack ReadTrack(string filePath)
        {
            return Path.GetExtension(filePath).Equals(".mp3", StringComparison.OrdinalIgnoreCase)
                ? ReadMp3File(filePath)
                : InstrumentTrackExtensions.BuildInstrumentTrack(filePath);
        }

        /// <summary>
        /// The offset from the song start in pos, with the provisional shift while the clip is
        /// dragged.
        /// </summary>
        public int GetOffsetInPos(IInstrumentTrack track)
        {
            return track.OffsetInPos + (track == _movingTrack ? _movingDeltaPos : 0);
        }

        /// <summary>
        /// The provisional shift of the dragged clip: the drag distance in pos, snapped to the
        /// quantize grid.
        /// </summary>
        public void CalcInstrumentMovingDeltaPos(double offsetPix, IInstrumentTrack track, double pixPerPos)
        {
            int quantize = CurrentAppModel.QuantizeLengthInPos;
            int delta = (int)Math.Round(offsetPix / pixPerPos / quantize) * quantize;
            if (track != _movingTrack || delta != _movingDeltaPos)
            {
                _movingTrack = track;
                _movingDeltaPos = delta;
                RaiseOffsetChanged();
            }
        }

        /// <summary>
        /// Commits the provisional shift of the dragged clip.
        /// </summary>
        public void UpdateInstrumentTrackOffset()
        {
            var track = _movingTrack as InstrumentTrack;
            int delta = _movingDeltaPos;
            _movingTrack = null;
            _movingDeltaPos = 0;
            int oldOffset = track?.OffsetInPos ?? 0;
            // Without a committed step the provisional shift is just dropped, and the views redraw.
            if (track == null || delta == 0
                || !TrackWinController.Instance.ChangeTrack(() => SetOffset(track, oldOffset + delta), () => SetOffset(track, oldOffset)))
            {
                RaiseOffsetChanged();
            }
        }

        /// <summary>
        /// The clip's left edge in pixels from the song start.
        /// </summary>
        public double CalcLeftInPix(IInstrumentTrack track, double pixPerPos)
        {
            return GetStartPos(track) * pixPerPos;
        }

        /// <summary>
        /// The clip's length in pixels; it follows the tempos.
        /// </summary>
        public double CalcWidthInPix(IInstrumentTrack track, double pixPerPos)
        {
            return (GetEndPos(track) - GetStartPos(track)) * pixPerPos;
        }

        /// <summary>
        /// Where the clip's audio ends, in pos.
        /// </summary>
        internal int GetEndPos(IInstrumentTrack track)
        {
            float startTime = TimeController.Instance.GetTime(GetStartPos(track));
            return (int)TimeController.Instance.GetPos(startTime + (float)(track.SampleCount / track.SampleRate));
        }

        private int GetStartPos(IInstrumentTrack track)
        {
            return Model.AppModel.GetInvalidHeadBarsLenInPos() + GetOffsetInPos(track);
        }

        /// <summary>
        /// The mix places the clip by this offset when playback starts.
        /// </summary>
        private void SetOffset(InstrumentTrack track, int offsetInPos)
        {
            track.OffsetInPos = offsetInPos;
            RaiseOffsetChanged();
        }

        private void RaiseOffsetChanged()
        {
            ChangeEditingInstrumentPosOffsetEvent?.Invoke(this, new ToolEventArgs("instrument_offset_changed"));
        }

        /// <summary>
        /// Decodes an mp3 file into interleaved 32-bit float samples; null when it cannot be read.
        /// </summary>
        private static InstrumentTrack ReadMp3File(string filePath)
        {
            try
            {
                using (var mpeg = new MpegFile(filePath))
                {
                    var samples = new List<float>();
                    var buffer = new float[4096 * mpeg.Channels];
                    int read;
                    while ((read = mpeg.ReadSamples(buffer, 0, buffer.Length)) > 0)
                    {
                        samples.AddRange(new ArraySegment<float>(buffer, 0, read));
                    }
                    var bytes = new byte[samples.Count * sizeof(float)];
                    Buffer.BlockCopy(samples.ToArray(), 0, bytes, 0, bytes.Length);
                    return new InstrumentTrack()
                    {
                        InstrumentFilePath = filePath,
                        Name = Path.GetFileNameWithoutExtension(filePath),
                        SampleRate = mpeg.SampleRate,
                        ChannelCount = mpeg.Channels,
                        SampleCount = samples.Count / mpeg.Channels,
                        WaveByteBuf = bytes,
                        OffsetWaveChannel32 = InstrumentTrackExtensions.BuildInstrumentTrackOffsetWaveChannel32(bytes, mpeg.Channels, mpeg.SampleRate),
                    };
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

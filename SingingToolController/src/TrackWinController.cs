using System;
using System.Collections.Generic;
using System.Linq;
using SingingTool.Const;
using SingingTool.Controller.TrackAct;
using SingingTool.Controller.ViewModel;
using SingingTool.Library;
using SingingTool.Library.Audio;
using SingingTool.Library.UI;
using SingingTool.Model;

namespace SingingTool.Controller
{
    /// <summary>
    /// The track window: adding, deleting and changing tracks (each change one undoable step), the
    /// active singing track, and the window's scroll and zoom state.
    /// </summary>
    public partial class TrackWinController : BaseController, IScrollZoomViewController
    {
        public static TrackWinController Instance { get; } = new TrackWinController();

        public static event EventHandler<ToolEventArgs> ChangeTrackEvent;
        public static event EventHandler<ToolEventArgs> ChangeTrackAreaEvent;
        public static event EventHandler<ToolEventArgs> ChangeTrackWinZoomEvent;
        public static event EventHandler<ToolEventArgs> ChangeSingingTrackAISingerEvent;

        private TrackWinController() : base()
        {
            ChangeAppModelEvent += (sender, e) => SyncTrackChannels();
            SyncTrackChannels();
        }

        public TrackWinViewModel TrackWinViewModelData { get; } = new TrackWinViewModel();

        /// <summary>
        /// The content width: the latest end of any track, plus MaxTrackBarsLeft bars.
        /// </summary>
        public double MaxTrackLengthInPos
        {
            get
            {
                int end = CurrentAppModel.TrackList.Select(track => track is IInstrumentTrack instrumentTrack
                    ? InstrumentController.Instance.GetEndPos(instrumentTrack)
                    : ((ISingingTrack)track).ReadOnlyNoteList.Select(n => n.StartPos + n.WidthPos).DefaultIfEmpty(0).Max())
                    .DefaultIfEmpty(0).Max();
                AppController.Instance.ParsePosToBarBeatPos(end, out int bar, out _, out _);
                return AppController.Instance.GetPosWithBarBeat(bar + ToolConstValues.MaxTrackBarsLeft, 0);
            }
        }

        #region - tracks -

        /// <summary>
        /// Appends a singing track with that singer; a null id (the singer picker was closed
        /// without a choice) adds nothing.
        /// </summary>
        public void AddSingingTrack(string aiSingerId)
        {
            if (aiSingerId != null)
            {
                AddTrack(new SingingTrack() { AISingerId = aiSingerId });
            }
        }

        /// <summary>
        /// A singing track added where there was none becomes the active one, and the views hear
        /// of it.
        /// </summary>
        internal void AddTrack(ITrack track)
        {
            var list = CurrentAppModel.TrackList;
            bool noActive = GetActiveSingingTrack() == null;
            ChangeTrack(() =>
            {
                list.Add(track);
                if (noActive)
                {
                    SetActiveSingingTrack(track as ISingingTrack);
                }
            }, () =>
            {
                list.Remove(track);
                if (noActive)
                {
                    SetActiveSingingTrack(null);
                }
            });
        }

        public void Deletetrack(ITrack track)
        {
            DeleteTracks(new List<ITrack> { track });
        }

        /// <summary>
        /// When the active singing track goes, the first singing track left becomes active; undo
        /// makes the old one active again.
        /// </summary>
        internal void DeleteTracks(IList<ITrack> tracks)
        {
            var list = CurrentAppModel.TrackList;
            var removed = tracks.Select(t => (Track: t, Index: list.IndexOf(t))).Where(x => x.Index >= 0).OrderBy(x => x.Index).ToList();
            if (removed.Count == 0)
            {
                return;
            }
            ISingingTrack active = null;
            ChangeTrack(() =>
            {
                active = GetActiveSingingTrack();
                removed.ForEach(x => list.Remove(x.Track));
                if (!list.Contains(active))
                {
                    SetActiveSingingTrack(list.OfType<ISingingTrack>().FirstOrDefault());
                }
            }, () =>
            {
                removed.ForEach(x => list.Insert(x.Index, x.Track));
                SetActiveSingingTrack(active);
            });
        }

        public void ChangeActiveTrack(ISingingTrack track)
        {
            SetActiveSingingTrack(track);
        }

        public bool IsActiveSingingTrack(ISingingTrack track)
        {
            return track != null && ReferenceEquals(GetActiveSingingTrack(), track);
        }

        public int GetIndexOfTrack(ITrack track)
        {
            return CurrentAppModel.TrackList.IndexOf(track);
        }

        /// <summary>
        /// The singer's theme colour as "#RRGGBB"; grey for a singer the catalogue does not know.
        /// </summary>
        public string GetSingerThemeColorCode(ISingingTrack track)
        {
            return AISingerController.Instance.TryGetAISingerById(track.AISingerId)?.ThemeColorCode ?? "#808080";
        }

        /// <summary>
        /// One undoable change of a track: the track list and the views hear of it after doIt
        /// and after undoIt. False when guidance refuses it.
        /// </summary>
        internal bool ChangeTrack(Action doIt, Action undoIt)
        {
            return ChangeAction.Push(() => { doIt(); RaiseTrackChanged(); }, () => { undoIt(); RaiseTrackChanged(); });
        }

        internal void ChangeAISinger(SingingTrack track, string aiSingerId)
        {
            string oldId = track.AISingerId;
            if (oldId != aiSingerId)
            {
                ChangeAction.Push(() => SetAISinger(track, aiSingerId), () => SetAISinger(track, oldId));
            }
        }

        private void SetAISinger(SingingTrack track, string aiSingerId)
        {
            track.AISingerId = aiSingerId;
            SyncTrackChannels();
            ChangeSingingTrackAISingerEvent?.Invoke(this, new ToolEventArgs(track));
        }

        /// <summary>
        /// The preset of the active singing track, NONE when it is not one of the valid presets.
        /// </summary>
        public ReverbPreset GetValidReverbPresetOfActiveSingingTrack()
        {
            return ValidReverbPresets.GetValidReverbPreset(GetActiveSingingTrack()?.ReverbPreset ?? ReverbPreset.NONE);
        }

        /// <summary>
        /// Sets the preset and its level on the active singing track.
        /// </summary>
        public void SetReverbPresetValueForActiveSingingTrack(ReverbPreset preset)
        {
            if (GetActiveSingingTrack() is SingingTrack track && track.ReverbPreset != preset)
            {
                var old = (track.ReverbPreset, track.ReverbDecibel);
                ValidReverbPresets.PresetToDb.TryGetValue(preset, out int decibel);
                ChangeTrack(() => (track.ReverbPreset, track.ReverbDecibel) = (preset, decibel),
                    () => (track.ReverbPreset, track.ReverbDecibel) = old);
            }
        }

        private void RaiseTrackChanged()
        {
            SyncTrackChannels();
            ChangeTrackEvent?.Invoke(this, new ToolEventArgs("track_changed"));
        }

        /// <summary>
        /// One row per track, in order; rows are rebuilt only when the tracks themselves change,
        /// so a row being edited stays.
        /// </summary>
        private void SyncTrackChannels()
        {
            var channels = TrackWinViewModelData.TrackChannelList;
            var tracks = CurrentAppModel.TrackList;
            if (!channels.Select(c => c.Track).SequenceEqual(tracks))
            {
                var old = channels.ToList();
                channels.Clear();
                foreach (var track in tracks)
                {
                    channels.Add(old.FirstOrDefault(c => c.Track == track) ?? new TrackChannelViewModel(track));
                }
            }
            foreach (var channel in channels)
            {
                channel.Refresh();
            }
        }

        #endregion

        #region - scroll and zoom -

        /// <summary>
        /// Offsets in pos and tracks, kept inside the content.
        /// </summary>
        public void SetVisibleAreaOffset(double posOffset, double channelOffset)
        {
            var status = CurrentAppStatus;
            posOffset = Math.Clamp(posOffset, 0, Math.Max(0, MaxTrackLengthInPos - status.TrackAreaWidthInPos));
            channelOffset = Math.Clamp(channelOffset, 0, Math.Max(0, CurrentAppModel.TrackList.Count - status.TrackAreaHeightInChannel));
            if (posOffset == status.TrackAreaPosOffset && channelOffset == status.TrackAreaChannelOffset)
            {
                return;
            }
            status.TrackAreaPosOffset = posOffset;
            status.TrackAreaChannelOffset = channelOffset;
            TrackWinViewModelData.TrackWinAreaPosOffset = posOffset;
            TrackWinViewModelData.TrackWinAreaCHOffset = channelOffset;
            ChangeTrackAreaEvent?.Invoke(this, new ToolEventArgs("track_area_changed"));
        }

        /// <summary>
        /// The visible size in pos and tracks, written back by the view (also after each zoom);
        /// the offsets are kept inside the content again.
        /// </summary>
        public void SetVisibleAreaSize(double widthInPos, double heightInChannel)
        {
            CurrentAppStatus.TrackAreaWidthInPos = widthInPos;
            CurrentAppStatus.TrackAreaHeightInChannel = heightInChannel;
            SetVisibleAreaOffset(CurrentAppStatus.TrackAreaPosOffset, CurrentAppStatus.TrackAreaChannelOffset);
        }

        public void SetHorizontalZoomLevel(int zoomLevel)
        {
            SetZoomLevels(zoomLevel, CurrentAppStatus.TrackWinVerticalZoomLevel);
        }

        public void SetVerticalZoomLevel(int zoomLevel)
        {
            SetZoomLevels(CurrentAppStatus.TrackWinHorizontalZoomLevel, zoomLevel);
        }

        /// <summary>
        /// The anchor (in pos) stays at the same place in the window.
        /// </summary>
        public void ZoomHorizontally(int deltaZoomLevel, double anchorPointInUnit)
        {
            var status = CurrentAppStatus;
            double oldPixPerPos = ToolConstValues.PixelPerPosInTrackWin[status.TrackWinHorizontalZoomLevel];
            double oldOffset = status.TrackAreaPosOffset;
            if (SetZoomLevels(status.TrackWinHorizontalZoomLevel + deltaZoomLevel, status.TrackWinVerticalZoomLevel))
            {
                double ratio = oldPixPerPos / ToolConstValues.PixelPerPosInTrackWin[status.TrackWinHorizontalZoomLevel];
                SetVisibleAreaOffset(anchorPointInUnit - (anchorPointInUnit - oldOffset) * ratio, status.TrackAreaChannelOffset);
            }
        }

        public void ZoomVertically(int deltaZoomLevel)
        {
            var status = CurrentAppStatus;
            if (SetZoomLevels(status.TrackWinHorizontalZoomLevel, status.TrackWinVerticalZoomLevel + deltaZoomLevel))
            {
                SetVisibleAreaOffset(status.TrackAreaPosOffset, status.TrackAreaChannelOffset);
            }
        }

        /// <summary>
        /// Default zoom, scrolled to the start.
        /// </summary>
        public void ReturnToDefaultTrakWinState()
        {
            SetZoomLevels(ToolConstValues.DefaultTrackWinHorizontalZoolLevel, ToolConstValues.DefaultTrackWinVerticalZoolLevel);
            SetVisibleAreaOffset(0, 0);
        }

        /// <summary>
        /// Levels are kept inside the zoom tables; false when nothing changed.
        /// </summary>
        private bool SetZoomLevels(int horizontalLevel, int verticalLevel)
        {
            var status = CurrentAppStatus;
            horizontalLevel = Math.Clamp(horizontalLevel, 0, ToolConstValues.PixelPerPosInTrackWin.Length - 1);
            verticalLevel = Math.Clamp(verticalLevel, 0, ToolConstValues.TrackWinChannelHeight.Length - 1);
            if (horizontalLevel == status.TrackWinHorizontalZoomLevel && verticalLevel == status.TrackWinVerticalZoomLevel)
            {
                return false;
            }
            status.TrackWinHorizontalZoomLevel = horizontalLevel;
            status.TrackWinVerticalZoomLevel = verticalLevel;
            ChangeTrackWinZoomEvent?.Invoke(this, new ToolEventArgs("track_win_zoom_changed"));
            return true;
        }

        #endregion
    }
}

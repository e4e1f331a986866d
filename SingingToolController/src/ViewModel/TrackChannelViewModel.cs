using System;
using System.Collections.Generic;
using System.ComponentModel;
using SingingTool.Controller.Interface;
using SingingTool.Model;

namespace SingingTool.Controller.ViewModel
{
    /// <summary>
    /// One row of the track list: mute, solo, volume, pan, name and, for a singing track, its
    /// singer. Each change the user makes is one undoable step.
    /// </summary>
    public class TrackChannelViewModel : INotifyPropertyChanged
    {
        public TrackChannelViewModel(ITrack track)
        {
            Track = track;
        }

        /// <summary>
        /// Picks the singer when the user switches it; App hands it in.
        /// </summary>
        public static ISelectSingerMgr SelectSingerMgr { private get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public ITrack Track { get; }

        public bool IsSingingTrack => Track is ISingingTrack;

        public string Name
        {
            get => Track.Name;
            set => Change(Track.Name, value, v => Track.Name = v);
        }

        public bool Mute
        {
            get => Track.Mute;
            set => Change(Track.Mute, value, v => Track.Mute = v);
        }

        public bool Solo
        {
            get => Track.Solo;
            set => Change(Track.Solo, value, v => Track.Solo = v);
        }

        /// <summary>
        /// 0 to 1.
        /// </summary>
        public double Volume
        {
            get => Track.Volume;
            set => Change(Track.Volume, value, v => Track.Volume = v);
        }

        /// <summary>
        /// -1 (left) to 1 (right).
        /// </summary>
        public double Pan
        {
            get => Track.Pan;
            set => Change(Track.Pan, value, v => Track.Pan = v);
        }

        /// <summary>
        /// Lets the user pick another singer for this singing track.
        /// </summary>
        public void SwitchSinger()
        {
            if (Track is SingingTrack singingTrack)
            {
                string singerId = SelectSingerMgr?.SelectSinger(singingTrack.AISingerId);
                if (singerId != null)
                {
                    TrackWinController.Instance.ChangeAISinger(singingTrack, singerId);
                }
            }
        }

        /// <summary>
        /// Tells the bindings that every value may have changed.
        /// </summary>
        internal void Refresh()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        private void Change<T>(T oldValue, T newValue, Action<T> set)
        {
            if (!EqualityComparer<T>.Default.Equals(oldValue, newValue))
            {
                TrackWinController.Instance.ChangeTrack(() => set(newValue), () => set(oldValue));
            }
        }
    }
}

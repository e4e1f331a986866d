using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SingingTool.Controller.ViewModel
{
    /// <summary>
    /// The track window's data context: its visible offsets and one row per track for the track
    /// list at its left.
    /// </summary>
    public class TrackWinViewModel : INotifyPropertyChanged
    {
        private double _trackWinAreaPosOffset;
        private double _trackWinAreaCHOffset;

        public event PropertyChangedEventHandler PropertyChanged;

        public double TrackWinAreaPosOffset
        {
            get => _trackWinAreaPosOffset;
            set
            {
                _trackWinAreaPosOffset = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TrackWinAreaPosOffset)));
            }
        }

        public double TrackWinAreaCHOffset
        {
            get => _trackWinAreaCHOffset;
            set
            {
                _trackWinAreaCHOffset = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TrackWinAreaCHOffset)));
            }
        }

        /// <summary>
        /// In the order of the project's track list.
        /// </summary>
        public ObservableCollection<TrackChannelViewModel> TrackChannelList { get; } = new ObservableCollection<TrackChannelViewModel>();
    }
}

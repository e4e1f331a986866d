/*
 * Holds a beat setting for binding: a start bar index and BeatX as range-limited int view models,
 * BeatY picked from a list of choices, and a flag for editing position. Only BeatY and
 * IsEnableEditPosition raise PropertyChanged here, and only when the value really changes; the two
 * range objects are exposed read-only, so bindings follow their own notifications.
 */
using SingingTool.Const;
using SingingTool.Library.UI;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SingingTool.Module.TempoAndBeat {

    public class BeatSettingViewModel : INotifyPropertyChanged {
        /// <summary>
        /// Num is held as text, so the start bar begins as "1" within 0 to 99999.
        /// </summary>
        private RestrictRangeIntViewModel _restrictStartBarIndex = new RestrictRangeIntViewModel() { Num = 1.ToString(), MinNum = 0, MaxNum = 99999 };
        public RestrictRangeIntViewModel StartBarIndex {
            get {
                return _restrictStartBarIndex;
            }
        }
        /// <summary>
        /// BeatX sets no Num and is limited to 1 to 255.
        /// </summary>
        private RestrictRangeIntViewModel _restrictBeatX = new RestrictRangeIntViewModel() { MinNum = 1, MaxNum = 255, IsCheckMode = true };
        public RestrictRangeIntViewModel BeatX {
            get {
                return _restrictBeatX;
            }
        }
        /// <summary>
        /// BeatY starts at 4 and is never checked against BeatYlist.
        /// </summary>
        private int _beatY = 4;
        public int BeatY {
            get {
                return _beatY;
            }
            set {
                if (_beatY != value) {
                    _beatY = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BeatY"));
                }
            }
        }

        /// <summary>
        /// The collection copies the constant selections.
        /// </summary>
        private ObservableCollection<int> _beatYlist = new ObservableCollection<int>(ToolConstValues.BeatYValueSelections);
        public ObservableCollection<int> BeatYlist { get { return _beatYlist; } }

        private bool _isEnableEditPosition;
        public bool IsEnableEditPosition {
            get {
                return _isEnableEditPosition;
            }
            set {
                if (_isEnableEditPosition != value) {
                    _isEnableEditPosition = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEnableEditPosition"));
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

    }
}

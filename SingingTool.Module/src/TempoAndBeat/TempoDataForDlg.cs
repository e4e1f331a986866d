/*
 * Holds the editable fields of a tempo dialog as range-limited view models for bar, beat, position
 * index and tempo value. Any change to the bar or beat number looks up the beat size at that bar
 * and resets the beat and position limits to match it, then restricts both fields again.
 */
using SingingTool.Controller;
using SingingTool.Library.UI;
using System.ComponentModel;

namespace SingingTool.Module.TempoAndBeat
{
    public class TempoDataForDlg : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The bar starts at 1 within 0 to 99999, and the tempo starts at 120 within 20 to 300 with
        /// IsCheckMode on; beat and position keep default limits until the first bar or beat
        /// change.
        /// </summary>
        private RestrictRangeIntViewModel _restrictBarNum = new RestrictRangeIntViewModel()
        {
            Num = 1.ToString(),
            MinNum = 0,
            MaxNum = 99999,
        };
        private RestrictRangeIntViewModel _restrictBeatNum = new RestrictRangeIntViewModel();
        private RestrictRangeIntViewModel _restrictPosIndex = new RestrictRangeIntViewModel();
        private RestrictRangeFloatViewModel _restrictTempoValue = new RestrictRangeFloatViewModel()
        {
            Num = 120f.ToString(),
            MinNum = 20,
            MaxNum = 300,
            IsCheckMode = true,
        };

        public TempoDataForDlg()
        {
            BarNum.PropertyChanged += Position_PropertyChanged;
            BeatNum.PropertyChanged += Position_PropertyChanged;
        }

        private void Position_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The argument works out to BarNum.ActualNum; X of the result caps the beat number and
            // Y divides 1920 into position slots.
            var beatSize = AppController.Instance.GetBeatSizeAtBarIndex(BarNum.ActualNum - 1 + 1);

            BeatNum.MinNum = 1;
            BeatNum.MaxNum = beatSize.X;

            PosIndex.MinNum = 0;
            // For example, Y of 4 gives 1920 / 4 - 1 = 479, so PosIndex runs from 0 to 479;
            // integer division drops any remainder.
            PosIndex.MaxNum = 1920 / beatSize.Y - 1;

            // The new limits are set before DoRestrict so both fields are checked against the
            // bar's current beat size.
            BeatNum.DoRestrict();
            PosIndex.DoRestrict();
        }

        public RestrictRangeIntViewModel BarNum => _restrictBarNum;

        public RestrictRangeIntViewModel BeatNum => _restrictBeatNum;

        public RestrictRangeIntViewModel PosIndex => _restrictPosIndex;

        public RestrictRangeFloatViewModel TempoValue => _restrictTempoValue;

        private bool _isEnableEditPosition = false;
        public bool IsEnableEditPosition
        {
            get => _isEnableEditPosition;
            set
            {
                // PropertyChanged is raised only when the value really changes.
                if (_isEnableEditPosition != value)
                {
                    _isEnableEditPosition = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnableEditPosition)));
                }
            }
        }
    }
}

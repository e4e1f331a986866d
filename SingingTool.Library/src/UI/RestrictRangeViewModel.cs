using System;
using System.ComponentModel;

namespace SingingTool.Library.UI
{
    /// <summary>
    /// A number typed as text that must lie in a range. In check mode a value out of range stays
    /// as typed until the dialog checks it; otherwise it is pulled into the range.
    /// </summary>
    public abstract class RestrictRangeViewModel : INotifyPropertyChanged
    {
        private string _num = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Num
        {
            get => _num;
            set
            {
                if (_num != value)
                {
                    _num = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Num)));
                }
            }
        }

        public bool IsCheckMode { get; set; }

        public abstract bool CheckIsNumValid();

        /// <summary>
        /// Replaces a text that is no number in range by the nearest one (the minimum for no
        /// number).
        /// </summary>
        public abstract void DoRestrict();
    }

    public abstract class RestrictRangeViewModel<T> : RestrictRangeViewModel where T : struct, IComparable<T>
    {
        public T MinNum { get; set; }

        public T MaxNum { get; set; }

        /// <summary>
        /// The typed number pulled into the range; the minimum when the text is no number.
        /// </summary>
        public T ActualNum
        {
            get
            {
                if (!TryParse(Num, out T value))
                {
                    return MinNum;
                }
                return value.CompareTo(MinNum) < 0 ? MinNum : value.CompareTo(MaxNum) > 0 ? MaxNum : value;
            }
        }

        public override bool CheckIsNumValid()
        {
            return TryParse(Num, out T value) && value.CompareTo(MinNum) >= 0 && value.CompareTo(MaxNum) <= 0;
        }

        public override void DoRestrict()
        {
            if (!CheckIsNumValid())
            {
                Num = ActualNum.ToString();
            }
        }

        protected abstract bool TryParse(string text, out T value);
    }

    public class RestrictRangeIntViewModel : RestrictRangeViewModel<int>
    {
        public RestrictRangeIntViewModel()
        {
            MaxNum = int.MaxValue;
        }

        protected override bool TryParse(string text, out int value)
        {
            return int.TryParse(text, out value);
        }
    }

    public class RestrictRangeFloatViewModel : RestrictRangeViewModel<float>
    {
        public RestrictRangeFloatViewModel()
        {
            MaxNum = float.MaxValue;
        }

        protected override bool TryParse(string text, out float value)
        {
            return float.TryParse(text, out value);
        }
    }
}

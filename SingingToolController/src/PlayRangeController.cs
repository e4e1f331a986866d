/*
 * Keeps the play range's two positions and three on/off flags in one shared instance, and raises
 * ChangePlayRangeFlagEvent with "play_range_flag_changed" after each change that alters a value.
 * Setting a flag to the value it already has raises nothing. SetPlayStartPos and SetPlayEndPos
 * write the backing fields directly, so moving and showing a flag together raise one event.
 */
using System;
using SingingTool.Library;

namespace SingingTool.Controller
{
    /// <summary>
    /// The play range: the loop-start flag, the play-end flag, and whether the range repeats.
    /// </summary>
    public class PlayRangeController : BaseController
    {
        public static PlayRangeController Instance { get; } = new PlayRangeController();

        public static event EventHandler<ToolEventArgs> ChangePlayRangeFlagEvent;

        /// <summary>
        /// Visibility is kept apart from the positions, so hiding a flag leaves its position in
        /// place for when it is shown again.
        /// </summary>
        private bool _isShowStartFlag;
        private bool _isShowEndFlag;
        private bool _isRepeatPlayRange;

        private PlayRangeController() : base()
        {
        }

        public int RangeStartPos { get; private set; }

        public int RangeEndPos { get; private set; }

        public bool IsShowStartFlag
        {
            get => _isShowStartFlag;
            set => SetFlag(ref _isShowStartFlag, value);
        }

        public bool IsShowEndFlag
        {
            get => _isShowEndFlag;
            set => SetFlag(ref _isShowEndFlag, value);
        }

        public bool IsRepeatPlayRange
        {
            get => _isRepeatPlayRange;
            set => SetFlag(ref _isRepeatPlayRange, value);
        }

        /// <summary>
        /// Puts the loop-start flag at the position and shows it.
        /// </summary>
        public void SetPlayStartPos(int pos)
        {
            // A hidden flag at the same position is still shown and still raises the event; only
            // an already shown flag at this position is skipped.
            if (RangeStartPos == pos && _isShowStartFlag)
            {
                return;
            }
            RangeStartPos = pos;
            // The field is written instead of IsShowStartFlag, so the move and the show raise a
            // single event rather than two.
            _isShowStartFlag = true;
            RaiseChanged();
        }

        /// <summary>
        /// Puts the play-end flag at the position and shows it.
        /// </summary>
        public void SetPlayEndPos(int pos)
        {
            if (RangeEndPos == pos && _isShowEndFlag)
            {
                return;
            }
            RangeEndPos = pos;
            _isShowEndFlag = true;
            RaiseChanged();
        }

        /// <summary>
        /// The ref parameter lets the three properties share this one compare, store and raise
        /// step.
        /// </summary>
        private void SetFlag(ref bool flag, bool value)
        {
            if (flag == value)
            {
                return;
            }
            flag = value;
            RaiseChanged();
        }

        private void RaiseChanged()
        {
            ChangePlayRangeFlagEvent?.Invoke(this, new ToolEventArgs("play_range_flag_changed"));
        }
    }
}

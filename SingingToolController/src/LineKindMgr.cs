using SingingTool.Controller.RedoUndo;
using SingingTool.Library.RedoUndo;
using SingingTool.Model;
using SingingTool.Model.Line;

namespace SingingTool.Controller
{
    /// <summary>
    /// The volume, breath and gender lines of the active singing track.
    /// </summary>
    public class LineKindMgr : BaseController
    {
        public static LineKindMgr Instance { get; } = new LineKindMgr();

        private LineKindMgr()
        {
        }

        /// <summary>
        /// The line of the edited parameter, or of the previewed one; null when that is no line kind.
        /// </summary>
        public LineParam GetEditedLineKindInActiveSingTrk(bool forPreview)
        {
            return GetLine(forPreview ? AppStatus.PreviewParamType : AppStatus.EditParamType);
        }

        /// <summary>
        /// The stroke replaces the edited parameter's line from its first to its last position, as
        /// one undoable step.
        /// </summary>
        public void EditLineKind(LineParam stroke)
        {
            ParamType type = AppStatus.EditParamType;
            LineParam line = GetLine(type);
            if (line != null)
            {
                HistoryMgr.Instance.DoAction(new LineParamEditAction(line, stroke, () => RaiseLineChanged(type)));
            }
        }

        private LineParam GetLine(ParamType type)
        {
            var track = GetActiveSingingTrack() as SingingTrack;
            switch (type)
            {
                case ParamType.Volume:
                    return track?.EditedVolumeLine;
                case ParamType.Breath:
                    return track?.EditedBreathLine;
                case ParamType.Gender:
                    return track?.EditedGenderLine;
                default:
                    return null;
            }
        }

        private void RaiseLineChanged(ParamType type)
        {
            switch (type)
            {
                case ParamType.Volume:
                    VolumeController.RaiseChangeVolume(this);
                    break;
                case ParamType.Breath:
                    BreathController.RaiseChangeBreath(this);
                    break;
                case ParamType.Gender:
                    GenderController.RaiseChangeGender(this);
                    break;
            }
        }
    }
}

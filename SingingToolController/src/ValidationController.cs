using System.Linq;
using SingingTool.Const;
using SingingTool.Controller.Interface;
using SingingTool.Model;

namespace SingingTool.Controller
{
    /// <summary>
    /// Checks of the notes: their length, and overlaps, which block parameter editing, playing and
    /// exporting.
    /// </summary>
    public class ValidationController : BaseController
    {
        public static ValidationController Instance { get; } = new ValidationController();

        /// <summary>
        /// Tells the user why a check failed; App hands it in.
        /// </summary>
        public static IWarningMessageMgr WarningMessageMgr { get; set; }

        private ValidationController() : base()
        {
        }

        /// <summary>
        /// Marks a note shorter than MinQuantifiedNoteDurationInSec under the tempo map as too
        /// short.
        /// </summary>
        public void ValidateNoteLength(INote note)
        {
            var theNote = (Note)note;
            PosTimeConverter converter = TimeController.Instance.Converter;
            float seconds = converter.GetTime(theNote.StartPos + theNote.WidthPos) - converter.GetTime(theNote.StartPos);
            theNote.LengthValidateTag = seconds < ToolConstValues.MinQuantifiedNoteDurationInSec ? NoteLengthValidateTag.TooShort : NoteLengthValidateTag.None;
        }

        /// <summary>
        /// True when notes of a singing track overlap; with showMessage the user is told so.
        /// </summary>
        public bool ValidateOverlapedNotes(bool showMessage)
        {
            bool overlaped = CurrentAppModel.TrackList.OfType<ISingingTrack>().SelectMany(t => t.ReadOnlyNoteList).Any(n => n.Overlaped);
            if (overlaped && showMessage)
            {
                WarningMessageMgr?.ShowWarning("存在重叠的音符，请先调整重叠的音符");
            }
            return overlaped;
        }

        /// <summary>
        /// True when the project can be played or exported; the user is told why not.
        /// </summary>
        public bool ValidateBeforePalyOrExport()
        {
            return !ValidateOverlapedNotes(true);
        }
    }
}

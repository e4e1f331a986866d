using System;
using System.Collections.Generic;
using SingingTool.Library;
using SingingTool.Model;
using SingingTool.Model.AITrigger;

namespace SingingTool.Controller
{
    /// <summary>
    /// Tells the singer's comment view what the user just did or what the opened project holds;
    /// silent while the AI interaction setting is off.
    /// </summary>
    public class AITriggerController : BaseController
    {
        public static AITriggerController Instance { get; } = new AITriggerController();

        /// <summary>
        /// Param is the AITriggerEvent.
        /// </summary>
        public static event EventHandler<ToolEventArgs> TriggerEvent;

        private AITriggerController() : base()
        {
        }

        /// <summary>
        /// The singer of a new project introduces itself.
        /// </summary>
        public void CreateNewProjectTriggerEvent()
        {
            Raise(AITriggerEventType.SelfIntroduction);
        }

        public void NotifySetAutoBreath()
        {
            Raise(AITriggerEventType.AutoBreathSetted);
        }

        /// <summary>
        /// The faults the active track was saved with (overlapping notes, notes marked too long or
        /// too short), or that it has none.
        /// </summary>
        public void TriggerOpenProjectFinishedEvent()
        {
            IReadOnlyList<INote> notes = GetActiveSingingTrack()?.ReadOnlyNoteList ?? new List<INote>();
            bool overlap = false, tooLong = false, tooShort = false;
            foreach (INote note in notes)
            {
                overlap |= note.Overlaped;
                tooLong |= note.LengthValidateTag == NoteLengthValidateTag.TooLong;
                tooShort |= note.LengthValidateTag == NoteLengthValidateTag.TooShort;
            }
            if (overlap)
            {
                Raise(AITriggerEventType.LoadWithOverlapedNote);
            }
            if (tooLong)
            {
                Raise(AITriggerEventType.LoadWithLongNote);
            }
            if (tooShort)
            {
                Raise(AITriggerEventType.LoadWithShortNote);
            }
            if (!overlap && !tooLong && !tooShort)
            {
                Raise(AITriggerEventType.LoadWithoutError);
            }
        }

        private void Raise(AITriggerEventType type)
        {
            if (AppConfig.AIInteractiveSetting)
            {
                TriggerEvent?.Invoke(this, new ToolEventArgs(new AITriggerEvent(type)));
            }
        }
    }
}

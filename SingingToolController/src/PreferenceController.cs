using System;
using SingingTool.Library;

namespace SingingTool.Controller
{
    /// <summary>
    /// Changes of the user's preferences (AppConfig), told to the views that show them.
    /// </summary>
    public class PreferenceController : BaseController
    {
        public static PreferenceController Instance { get; } = new PreferenceController();

        /// <summary>
        /// Param is the name of the changed setting.
        /// </summary>
        public static event EventHandler<ToolEventArgs> PreferenceSettingChangedEvent;

        private PreferenceController() : base()
        {
        }

        /// <summary>
        /// Whether the singer comments on the user's work (AITriggerController).
        /// </summary>
        public void ChangeAIInteractiveSetting(bool isOn)
        {
            if (AppConfig.AIInteractiveSetting == isOn)
            {
                return;
            }
            AppConfig.AIInteractiveSetting = isOn;
            PreferenceSettingChangedEvent?.Invoke(this, new ToolEventArgs(nameof(AppConfig.AIInteractiveSetting)));
        }

        public void SwitchAIInteractiveSetting()
        {
            ChangeAIInteractiveSetting(!AppConfig.AIInteractiveSetting);
        }
    }
}

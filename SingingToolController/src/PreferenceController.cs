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

        /// <summary>
        /// A timer's period is at most 2^32 - 2 ms.
        /// </summary>
        private const int MaxBackupIntervalInMinute = (int)((uint.MaxValue - 1L) / 60000);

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

        /// <summary>
        /// Whether the preference pages may save the typed text as the setting: a default tempo
        /// within the tempo dialog's 20 to 300, a beat numerator within the beat dialog's 1 to
        /// 255, and a backup interval from one minute to the longest the backup timer takes.
        /// </summary>
        public bool CanTakeSetting(string setting, string text)
        {
            switch (setting)
            {
                case nameof(Model.AppConfig.DefaultTempoValue):
                    return float.TryParse(text, out float tempo) && tempo >= 20 && tempo <= 300;
                case nameof(Model.AppConfig.DefaultBeatXValue):
                    return int.TryParse(text, out int beatX) && beatX >= 1 && beatX <= 255;
                case nameof(Model.AppConfig.AutoBackupIntervalInMinute):
                    return int.TryParse(text, out int minutes) && minutes >= 1 && minutes <= MaxBackupIntervalInMinute;
                default:
                    return true;
            }
        }
    }
}

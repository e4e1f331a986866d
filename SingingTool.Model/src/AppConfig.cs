/*
 * Stores application preferences as text entries in the inherited settings store, reached through
 * one shared instance that also serves as IAppConfig. These cover playback behaviour, editing
 * defaults, backup, recent projects and service endpoints. Each getter reads its key with a
 * default that applies when the key is absent, then converts the text with System.Convert. Each
 * setter writes the value's ToString form and calls Save at once, so every single change is
 * persisted on its own.
 */
using SingingTool.Library;

namespace SingingTool.Model
{
    public class AppConfig : Settings, IAppConfig
    {
        private static AppConfig _instance = null;
        private static readonly object _lockObj = new object();
        /// <summary>
        /// The first read creates the instance inside the lock, and later reads return that same
        /// object.
        /// </summary>
        public static AppConfig Default
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        _instance = new AppConfig();
                    }
                }

                return _instance;
            }
        }

        public bool IsNewUser
        {
            // This reads the key "IsNew", not the property name, so the stored entry must keep
            // that key. A missing entry counts as a new user.
            get { return System.Convert.ToBoolean(Get("IsNew", "true")); }
            // bool.ToString writes "True" or "False", and Convert.ToBoolean in the getter parses
            // either back regardless of case.
            set { Set("IsNew", value.ToString()); Save(); }
        }

        public bool IsReturnPlayheadToStartPosOnStop
        {
            get { return System.Convert.ToBoolean(Get("IsReturnPlayheadToStartPosOnStop", "true")); }
            set { Set("IsReturnPlayheadToStartPosOnStop", value.ToString()); Save(); }
        }

        public bool AIInteractiveSetting
        {
            get { return System.Convert.ToBoolean(Get("AIInteractiveSetting", "true")); }
            set { Set("AIInteractiveSetting", value.ToString()); Save(); }
        }

        public string DefaultAISingerId
        {
            get { return Get("DefaultAISingerId", string.Empty); }
            set { Set("DefaultAISingerId", value); Save(); }
        }

        public bool IsNumerialKeyName { get { return System.Convert.ToBoolean(Get("IsNumerialKeyName", "true")); } set { Set("IsNumerialKeyName", value.ToString()); Save(); } }
        public int FirstNumerialKeyNameAtIndex { get { return System.Convert.ToInt32(Get("FirstNumerialKeyNameAtIndex", "0")); } set { Set("FirstNumerialKeyNameAtIndex", value.ToString()); Save(); } }

        public int DefaultQuantizeValue
        {
            // The default of 8 matches the starting value that AppModel gives its own quantize
            // field.
            get { return System.Convert.ToInt32(Get("DefaultQuantizeValue", "8")); }
            set { Set("DefaultQuantizeValue", value.ToString()); Save(); }
        }

        public float DefaultTempoValue
        {
            // Convert.ToSingle parses with the current culture, the same culture that
            // float.ToString used when writing. The value must therefore be written and read under
            // one culture setting for the decimal separator to match.
            get { return System.Convert.ToSingle(Get("DefaultTempoValue", "90")); }
            set { Set("DefaultTempoValue", value.ToString()); Save(); }
        }

        public int DefaultBeatXValue
        {
            get { return System.Convert.ToInt32(Get("DefaultBeatXValue", "4")); }
            set { Set("DefaultBeatXValue", value.ToString()); Save(); }
        }

        public int DefaultBeatYValue
        {
            get { return System.Convert.ToInt32(Get("DefaultBeatYValue", "4")); }
            set { Set("DefaultBeatYValue", value.ToString()); Save(); }
        }

        public bool IsSingingWhenAddNote
        {
            get { return System.Convert.ToBoolean(Get("IsSingingWhenAddNote", "true")); }
            set { Set("IsSingingWhenAddNote", value.ToString()); Save(); }
        }

        public bool IsAutoBackup
        {
            get { return System.Convert.ToBoolean(Get("IsAutoBackup", "true")); }
            set { Set("IsAutoBackup", value.ToString()); Save(); }
        }

        /// <summary>
        /// The backup interval defaults to 3 minutes. As with the other integer entries, stored
        /// text that is not a number makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public int AutoBackupIntervalInMinute { get { return System.Convert.ToInt32(Get("AutoBackupIntervalInMinute", "3")); } set { Set("AutoBackupIntervalInMinute", value.ToString()); Save(); } }
        /// <summary>
        /// This class only stores the JSON text and never parses it into a list itself.
        /// </summary>
        public string RecentProjectListJsonStr { get { return Get("RecentProjectListJsonStr", string.Empty); } set { Set("RecentProjectListJsonStr", value); Save(); } }
        public string RecentExportPath { get { return Get("RecentExportPath", string.Empty); } set { Set("RecentExportPath", value); Save(); } }

        /// <summary>
        /// The storage account of the version records (AzureToolKit.Core); by default the local
        /// development storage.
        /// </summary>
        public string AzureStorageConnectionString { get { return Get("AzureStorageConnectionString", "UseDevelopmentStorage=true"); } set { Set("AzureStorageConnectionString", value); Save(); } }

        /// <summary>
        /// Base URL of the singing service (singer list, synthesis, feedback).
        /// </summary>
        public string SingingServiceUrl { get { return Get("SingingServiceUrl", SingingTool.Const.ToolConstValues.AiSingerUrl); } set { Set("SingingServiceUrl", value); Save(); } }
    }
}

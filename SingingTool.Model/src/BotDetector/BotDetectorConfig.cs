/*
 * Keeps one shared settings object, created on first use of Default, whose only value is a JSON
 * string stored through the base Settings class.
 */
namespace SingingTool.Model.BotDetector {
    public class BotDetectorConfig : Library.Settings {
        static BotDetectorConfig _instance = null;
        private static readonly object _lockObj = new object();

        public static BotDetectorConfig Default {
            get {
                if (_instance == null) {
                    lock (_lockObj) {
                        // The second null check inside the lock stops two threads that both saw
                        // null from creating two instances.
                        if (_instance == null) {
                            _instance = new BotDetectorConfig();
                        }
                    }
                }
                return _instance; ;
            }
        }

        public string BotDetectInfoJsonStr {
            get { return Get("BotDetectInfoJsonStr", string.Empty); }
            // Every assignment is saved at once; when the value was never set, the getter returns
            // an empty string.
            set { Set("BotDetectInfoJsonStr", value); Save(); }
        }
    }
}

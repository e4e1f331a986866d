/*
 * Holds one value, ExportTime, read from JSON key exportTime.
 */
using Newtonsoft.Json;
using System;

namespace SingingTool.Model.BotDetector {
    public class BotInfo {
        [JsonProperty("exportTime")]
        public DateTime ExportTime { get; set; }

    }
}

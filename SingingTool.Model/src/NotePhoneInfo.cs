/*
 * Holds a note's pre-render phone timing: when its head phone starts, and the time ratio of the
 * middle part to the tail phone.
 */
using System;
using SingingTool.Library;
using SingingTool.Library.Audio;
using SingingTool.Model.Serialize;
using SingingTool.Model.SingingGeneralConcept;
using Newtonsoft.Json;

namespace SingingTool.Model
{
    /// <summary>
    /// AI音素处理音符预渲染相关数据
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class NotePhoneInfo : INotePhoneInfo
    {
        /// <summary>
        /// Neither property carries JsonProperty, so opt-in JSON leaves both out. As an example, a
        /// ratio of 3 gives a tail share of 1.0 / (1.0 + 3) = 0.25.
        /// </summary>
        public NotePhoneInfo()
        {
        }

        /// <summary>
        /// 音符中头部音素start时间（单位：秒）
        /// </summary>
        public float HeadPhoneTimeInSec { get; set; }

        /// <summary>
        /// 音符中头部音素和尾部音素之间的跨音部分与尾部音素的时间比例
        /// <para>尾部音素比例 = 1.0 / (1.0 + MidPartOverTailPartRatio)</para>
        /// </summary>
        public float MidPartOverTailPartRatio { get; set; }
    }
}

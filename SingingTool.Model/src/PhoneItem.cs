/*
 * One phone in a doubly linked sequence. Start time, phone name, key index and type are JSON
 * fields, while the prev and next links and the owning note index are runtime-only under opt-in
 * JSON. Setting one link does not update the neighbour's opposite link, so callers must link both
 * directions themselves. The hash data covers this phone's start time, its key index and the next
 * phone's start time.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SingingTool.Library;
using SingingTool.Library.UI;
using System.ComponentModel.Design;

namespace SingingTool.Model
{
    /// <summary>
    /// 音素项
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class PhoneItem : IPhoneItem, IReadOnlyDoubleLinkItem<IPhoneItem>, IUniqueHashDataProvider, IDoubleLinkItem<PhoneItem>
    {
        // 记录后置音素项
        private PhoneItem _next;
        // 记录前置音素项
        private PhoneItem _prev;

        /// <summary>
        /// Index of the note this phone belongs to; it is not JSON-serialized.
        /// </summary>
        private Int32 _noteIndex;

        #region properties

        /// <summary>
        /// 绝对开始时间
        /// </summary>
        [JsonProperty("StartTime")]
        public float StartTimeInSec { get; set; }

        /// <summary>
        /// 音素名
        /// </summary>
        [JsonProperty("Phone")]
        public string PhoneName { get; set; }

        /// <summary>
        /// 音素唱名
        /// </summary>
        [JsonProperty("NoteNumber")]
        public int KeyIndex { get; set; }

        /// <summary>
        /// 音素类型
        /// </summary>
        [JsonProperty]
        public PhoneType Type { get; set; }

        /// <summary>
        /// 前置音素项引用
        /// </summary>
        public PhoneItem PrevItem
        {
            get { return _prev; }
            set { _prev = value; }
        }

        /// <summary>
        /// PrevItem的只读接口
        /// </summary>
        public IPhoneItem ReadOnlyPrevItem => _prev;

        /// <summary>
        /// 后置音素项引用
        /// </summary>
        public PhoneItem NextItem
        {
            get { return _next; }
            set { _next = value; }
        }

        /// <summary>
        /// NextItem的只读接口
        /// </summary>
        public IPhoneItem ReadOnlyNextItem => _next;

        /// <summary>
        /// 该项属于哪一个音符的下标(该项是哪个音符合成放声的结果)
        /// </summary>
        public int BelongToNoteIndex {get => _noteIndex; set => _noteIndex = value; }

        #endregion

        #region overrides

        /// <summary>
        /// 得到标识该对象的唯一性Hash数据
        /// </summary>
        public MD5Data BuildUniqueMD5Data()
        {
            // KeyIndex is widened to float so it fits the float hash buffer.
            List<float> dataBuf = new List<float>
            {
                StartTimeInSec,KeyIndex
            };
            // Including the next phone's start time makes this phone's hash change when its
            // successor moves. The last item in a chain hashes only two values.
            if (NextItem != null)
            {
                dataBuf.Add(NextItem.StartTimeInSec);
            }
            return new MD5Data(dataBuf);
        }
        #endregion
    }
}

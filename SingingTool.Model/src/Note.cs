/*
 * Models one note: raw start, width, key index, lyric, pronunciation, head tag, phone data and
 * vibrato data, plus editor-only selection and validation flags. StartPos adds the lead-in length
 * from AppModel's current model to the raw start, while ActualStartPos is the raw value that JSON
 * stores as "Start". Overlap checks and sorting both work on the raw start and width. The hash
 * data combines the binary-serialized note with the current lead-in length, so it changes whenever
 * either one changes.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Const;
using Newtonsoft.Json;

namespace SingingTool.Model
{
    /// <summary>
    /// 单个音符模型
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class Note : INote, IReadOnlyOverlapable, IReadOnlySelectable, IUniqueHashDataProvider, IOverlapable, IComparable, ISelectable
    {
        #region - 内部变量 -

        /// <summary>
        /// This holds the raw start in pos. With a 4/4 first beat the lead-in is 1920, so a raw
        /// start of 0 reads back from StartPos as 1920.
        /// </summary>
        private int _startPos;
        private int _widthPos;
        private int _keyIndex;
        private string _lyric;
        private string _pronouncing;               // 音符发音（仅发音容器占位静态显示）
        private NoteHeadTag _headTag;       // 音符头标记类型
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public Note()
        {
        }

        /// <summary>
        /// 音符初始化构造函数（初始默认无歌词）
        /// </summary>
        /// <param name="startPos"></param>
        /// <param name="widthPos"></param>
        /// <param name="keyIndex"></param>
        public Note(int startPos, int widthPos, int keyIndex)
        {
            _startPos = startPos;
            _widthPos = widthPos;
            _keyIndex = keyIndex;
            // New notes get the shared default lyric constant rather than null. The lyric-taking
            // constructor stores whatever is passed, null included.
            _lyric = ToolConstValues.DefaultNoteLyric;   // Set Default Nan Phone.
            // Selected is marked NonSerialized, so deserialized notes also come back unselected.
            Selected = false;
        }

        /// <summary>
        /// 音符初始化构造函数
        /// </summary>
        /// <param name="startPos"></param>
        /// <param name="widthPos"></param>
        /// <param name="keyIndex"></param>
        /// <param name="lyric"></param>
        public Note(int startPos, int widthPos, int keyIndex, string lyric)
        {
            _startPos = startPos;
            _widthPos = widthPos;
            _keyIndex = keyIndex;
            _lyric = lyric;
            Selected = false;
        }

        #region - 属性 -

        /// <summary>
        /// 起始位置(单位：pos)，经过绘图后应用将会将音符起始位置变为基于0对齐的值
        /// </summary>
        public int StartPos { get { return _startPos + AppModel.GetInvalidHeadBarsLenInPos(); } }

        /// <summary>
        /// 获取音符开始的实际位置（使用于保存及渲染合成等非绘图业务逻辑）
        /// </summary>
        [JsonProperty("Start")]
        public int ActualStartPos {get => _startPos; set => _startPos = value;}

        /// <summary>
        /// 音符长度(单位：pos)
        /// </summary>
        [JsonProperty("Width")]
        public int WidthPos { get => _widthPos; set => _widthPos = value;}

        /// <summary>
        /// 音高值
        /// </summary>
        [JsonProperty("NoteNumber")]
        public int KeyIndex { get => _keyIndex; set => _keyIndex = value;}
        /// <summary>
        /// 歌词
        /// </summary>
        [JsonProperty]
        public string Lyric { get => _lyric; set => _lyric = value;}
        /// <summary>
        /// 读音
        /// </summary>
        [JsonProperty]
        public string Pronouncing { get => _pronouncing; set => _pronouncing = value;}
        /// <summary>
        /// 音符头标记类型
        /// </summary>
        [JsonProperty]
        public NoteHeadTag HeadTag { get => _headTag; set => _headTag = value;}

        /// <summary>
        /// 是否与其他note重叠
        /// </summary>
        public bool Overlaped { get; set; }

        /// <summary>
        /// 该音符是否被选中状态
        /// </summary>
        [field: NonSerialized]
        public bool Selected { get; set; }

        /// <summary>
        /// 长度验证标记
        /// </summary>
        [field: NonSerialized]
        public NoteLengthValidateTag LengthValidateTag { get; set; }

        /// <summary>
        /// AI音素处理音符预渲染相关数据
        /// </summary>
        public NotePhoneInfo NotePhoneInfo { get; set; }

        /// <summary>
        /// NofePhonInfo的只读接口
        /// </summary>
        public INotePhoneInfo ReadOnlyNotePhoneInfo => NotePhoneInfo;

        #endregion

        #region - 实用方法(关于音符的重叠和排序逻辑) -
        /// <summary>
        /// 验证该Note是否与其他Note重叠
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool IsOverlapWithOther(object obj)
        {
            // The argument must be a non-null Note, because its members are read below without a
            // null check.
            var note = obj as Note;
            bool res = true;

            // Intervals are treated as half-open [start, start + width), so notes that only touch
            // do not overlap. Example: A at 0 with width 480 and B at 480 give 0 + 480 <= 480, so
            // the result is false. With B at 479 the result is true.
            if (((note.ActualStartPos + note.WidthPos) <= ActualStartPos) || ((ActualStartPos + WidthPos) <= note.ActualStartPos))
            {
                res = false;
            }

            return res;
        }

        /// <summary>
        /// 比较两个Note
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            var note = obj as Note;
            // This orders by raw start only, so notes that share a start compare equal whatever
            // their key or width. As in the overlap check, the argument must be a Note.
            return ActualStartPos.CompareTo(note.ActualStartPos);
        }
        #endregion
        /// <summary>
        /// 颤音比例
        /// </summary>
        public int VibratoPercent { get; set; }

        /// <summary>
        /// 颤音样式
        /// </summary>
        public VibratoStyle Vibrato { get; set; }

        /// <summary>
        /// 颤音比例参数数据
        /// /// </summary>
        public VibratoPercentInfo VibratoPercentInfo { get; set; }

        /// <summary>
        /// 得到标识该对象的唯一性Hash数据
        /// </summary>
        public MD5Data BuildUniqueMD5Data()
        {
            // BinaryFormatter writes every serializable field of this note, so a change to any of
            // them changes the hash. NonSerialized fields such as Selected do not affect it.
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, this);

            BinaryWriter writer = new BinaryWriter(stream);
            // The lead-in length is appended after the serialized note, so a change to that length
            // alone also gives a different hash.
            writer.Write(AppModel.GetInvalidHeadBarsLenInPos());

            return new MD5Data(stream.GetBuffer());
        }
    }
}

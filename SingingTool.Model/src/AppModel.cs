/*
 * Top-level project model holding tempo segments, beat segments, tracks, and the quantize and
 * key-naming options. JSON serialization is opt-in, so only the JsonProperty-marked lists and
 * options are written, some under renamed keys. The list getters create empty lists on first
 * access, so callers never see null. A static reference set through SetCurrentAppModel lets other
 * types, such as Note, ask for the length of the lead-in area at the start of the timeline, which
 * is computed from the first beat entry. QuantizeLengthInPos derives one quantize step in pos from
 * QuantizeValue and IsTriplet.
 */
using System;
using System.Collections.Generic;
using SingingTool.Library;
using SingingTool.Library.Audio;
using SingingTool.Model.Serialize;
using SingingTool.Model.SingingGeneralConcept;
using Newtonsoft.Json;
using System.IO;

namespace SingingTool.Model
{
    /// <summary>
    /// 声库标注到数据结构最顶层模型类
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class AppModel: IAppModel
    {
        #region - 内部字段 -

        /// <summary>
        /// GetInvalidHeadBarsLenInPos reads this reference. Until SetCurrentAppModel is called it
        /// stays null, and the lead-in length reads as 0.
        /// </summary>
        private static AppModel _currentAppModel;

        private SerialOverlapableItemList<SongTempo> _tempoList;
        private SerialOverlapableItemList<SongBeat> _beatList;
        private IList<ITrack> _trackList;

        /// <summary>
        /// The default of 8 gives a quantize step of 1920 / 8 = 240 pos. With triplets on it gives
        /// 240 * 2 / 3 = 160 pos, with integer division at each step.
        /// </summary>
        private int _quantize = 8;

        private bool _isTriplet;
        private bool _isNumerialKeyName = true;
        private int _firstNumerialKeyNameAtIndex;
        #endregion

        #region - 实用方法 -

        /// <summary>
        /// 在内部保存一个应用实例对象引用（手动调用保存时由外界必须保证该函数的执行）
        /// </summary>
        /// <param name="model"></param>
        public  static void SetCurrentAppModel(AppModel model)
        {
            // Only the reference is kept, so later edits to this model's beat list change what
            // GetInvalidHeadBarsLenInPos returns.
            _currentAppModel = model;
        }

        /// <summary>
        /// 获取当前位置标尺的无效长度(默认从有效端开始对齐)
        /// </summary>
        /// <returns></returns>
        public static int GetInvalidHeadBarsLenInPos()
        {
            var headBarsLen = 0;
            // Both a current model and at least one beat entry are required; without either, the
            // lead-in length stays 0.
            if (_currentAppModel !=null && (_currentAppModel.BeatList.Count > 0))
            {
                var beatSize = _currentAppModel.BeatList[0].BeatSize;
                // The integer division happens before the multiply. X = 4, Y = 4 gives 1920 / 4 *
                // 4 = 1920; X = 3, Y = 4 gives 480 * 3 = 1440; X = 6, Y = 8 gives 240 * 6 = 1440.
                headBarsLen = 1920 / beatSize.Y * beatSize.X;
            }

            return headBarsLen;
        }
        #endregion

        #region - 属性 -
        /// <summary>
        /// 声库文件路径（包含声库文件名）
        /// </summary>
        public string ProjectFilePath { get; set; }

        /// <summary>
        /// 内存中保持的会话声库文本文件的流
        /// </summary>
        [field: NonSerialized]
        public FileStream ProjectFileStream { get; set; }

        /// <summary>
        /// 保存当前分段的曲速值，键为分段起始位置，值为曲速值
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(SerialOverlapableItemListJsonConverter<SongTempo>))]
        public SerialOverlapableItemList<SongTempo> TempoList { get { if (_tempoList == null) { _tempoList = new SerialOverlapableItemList<SongTempo>(); } return _tempoList; } set { _tempoList = value; } }

        /// <summary>
        /// TempoList的只读接口
        /// </summary>
        public IReadOnlyList<ISongTempo> ReadOnlyTempoList => TempoList;

        /// <summary>
        /// 保存当前分段的拍子，键为分段起始位置
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(SerialOverlapableItemListJsonConverter<SongBeat>))]
        public SerialOverlapableItemList<SongBeat> BeatList { get { if (_beatList == null) { _beatList = new SerialOverlapableItemList<SongBeat>(); } return _beatList; } set { _beatList = value; } }

        /// <summary>
        /// BeatList的只读接口
        /// </summary>
        public IReadOnlyList<ISongBeat> ReadOnlyBeatList => BeatList;

        /// <summary>
        /// 轨道列表（物理存储格式为M*N矩阵）
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(TrackListJsonConverter))]
        public IList<ITrack> TrackList { get { if (_trackList == null) { _trackList = new List<ITrack>(); } return _trackList; } set { _trackList = value; } }

        /// <summary>
        /// 轨道列表ReadOnly对象
        /// </summary>
        public IReadOnlyList<ITrack> ReadOnlyTrackList => TrackList as IReadOnlyList<ITrack>;

        /// <summary>
        /// 量化精度值
        /// </summary>
        [JsonProperty("Quantize")]
        public int QuantizeValue { get => _quantize; set => _quantize = value; }

        /// <summary>
        /// 是否启用三连音音符
        /// </summary>
        [JsonProperty]
        public bool IsTriplet { get => _isTriplet; set => _isTriplet = value; }

        /// <summary>
        /// 量化精度值对应一个量化单位的pos值（启用三连音时取其三分之二）
        /// </summary>
        public int QuantizeLengthInPos => IsTriplet ? (1920 / QuantizeValue) * 2 / 3 : 1920 / QuantizeValue;

        /// <summary>
        /// 以数值标准作为简谱显示的当前编辑区键盘的音高名
        /// </summary>
        [JsonProperty("IsNumericalPitchName")]
        public bool IsNumerialKeyName { get => _isNumerialKeyName; set => _isNumerialKeyName = value; }


        /// <summary>
        /// 以数值标准作为简谱显示的当前编辑区键盘，第一个简谱应该从哪个音号开始（采用C3为0起始值，不依赖yaml配置中的发音音域范围)
        /// </summary>
        [JsonProperty("FirstNumericalPitchIndex")]
        public int FirstNumerialKeyNameAtIndex { get => _firstNumerialKeyNameAtIndex; set => _firstNumerialKeyNameAtIndex = value; }

        #endregion

    }
}

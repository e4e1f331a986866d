/*
 * Models an accompaniment track: its file path, mixing values, placement offset and in-memory
 * audio. JSON is opt-in, so Json.NET writes only FilePath, while binary serialization skips the
 * fields marked NonSerialized. The track's hash data is built from its name alone. Sample reads
 * view WaveByteBuf as 32-bit floats through an explicit-layout class, with channel samples
 * interleaved and ChannelCount as the stride.
 */
using System;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using System.Text;
using SingingTool.Library;
using SingingTool.Library.UI;
using SingingTool.Library.Audio;

namespace SingingTool.Model
{
    /// <summary>
    /// 伴奏轨
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class InstrumentTrack : IInstrumentTrack, ITrack, IReadOnlySelectable, IUniqueHashDataProvider, ISelectable
    {
        #region fields
        
        /// <summary>
        /// Both array fields sit at offset 0. Assigning the byte array therefore makes floatBuf
        /// refer to that same array and read its bytes as floats without a copy.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        class DataTransfer
        {
            [FieldOffset(0)]
            public Byte[] byteBuf;
            [FieldOffset(0)]
            public float[] floatBuf;
        }

        /// <summary>
        /// New tracks start at volume 0.3.
        /// </summary>
        private double _volume = 0.3; // 音量大小，取值范围 [ 0.0f,1.0f ]
        private double _pan; // 声道平衡，取值范围 [ -1.0f,1.0f ]
        private string _name = "伴奏轨";
        private Boolean _mute; // 静音标记
        private Boolean _solo; // 独奏标记
        /// <summary>
        /// This view is built on the first sample read and reused afterwards, so it keeps viewing
        /// whichever buffer WaveByteBuf held at that moment.
        /// </summary>
        [NonSerialized]
        private DataTransfer _dataTransfer;
        #endregion

        /// <summary>
        /// 资源名称
        /// </summary>
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public double SampleRate { get; set; }
        public int SampleCount { get; set; }
        public int ChannelCount { get; set; }

        /// <summary>
        /// 伴奏轨偏移位置（伴奏编辑时可以修改该属性）
        /// </summary>
        public int OffsetInPos { get; set; }

        /// <summary>
        /// 资源是否已被选中
        /// </summary>
        [field: NonSerialized]
        public Boolean Selected { get; set; }
        /// <summary>
        /// 伴奏WAV字节缓存
        /// </summary>
        [field: NonSerialized]
        public Byte[] WaveByteBuf { get; set; }
        /// <summary>
        /// 伴奏WAV文件路径
        /// </summary>
        [JsonProperty("FilePath")]
        public string InstrumentFilePath { get; set; }
        /// <summary>
        /// 伴奏自定义波形数据源
        /// </summary>
        [field: NonSerialized]
        public OffsetWaveChannel32 OffsetWaveChannel32 { get; set; }

        /// <summary>
        /// 音量大小，取值范围 [ 0.0f,1.0f ]
        /// </summary>
        public double Volume { get => _volume; set => _volume = value; }

        /// <summary>
        /// 声道平衡，取值范围 [ -1.0f,1.0f ]
        /// </summary>
        public double Pan { get => _pan; set => _pan = value; }

        /// <summary>
        /// 静音标记
        /// </summary>
        public Boolean Mute { get => _mute; set => _mute = value; }

        /// <summary>
        /// 独奏标记
        /// </summary>
        public Boolean Solo { get => _solo; set => _solo = value; }

        /// <summary>
        /// 得到标识该对象的唯一性Hash数据
        /// </summary>
        public MD5Data BuildUniqueMD5Data()
        {
            // Two tracks with the same Name produce the same hash data. The key text is UTF-8
            // encoded before hashing.
            String uniqueDataKey = "instrument_" + this.Name;
            return new MD5Data(Encoding.UTF8.GetBytes(uniqueDataKey));
        }

        /// <summary>
        /// 获取左声道指定索引位置声音样本数据
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public float GetLeftChannelData(int index)
        {
            if (_dataTransfer == null)
            {
                _dataTransfer = new DataTransfer();
                _dataTransfer.byteBuf = WaveByteBuf;
            }
            // The index counts frames. With ChannelCount 2, frame 3 reads float 6 here and float 7
            // in GetRightChannelData.
            return _dataTransfer.floatBuf[index * ChannelCount];
        }

        /// <summary>
        /// 获取右声道指定索引位置声音样本数据
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public float GetRightChannelData(int index)
        {
            if (_dataTransfer == null)
            {
                _dataTransfer = new DataTransfer();
                _dataTransfer.byteBuf = WaveByteBuf;
            }
            // This reads the sample right after the left one in the same frame, so it needs at
            // least two interleaved channels.
            return _dataTransfer.floatBuf[index * ChannelCount + 1];
        }
    }
}

/*
 * Holds one singing track's settings and data for two serializers: BinaryFormatter writes its
 * Serializable fields, and JSON, being OptIn, writes only the members marked JsonProperty. The
 * notes go to JSON as an array and are read back in sorted order by
 * SerialOverlapableItemListJsonConverter. Each edited line starts as a bounded curve at its kind's
 * zero or direct-current value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using SingingTool.Const;
using SingingTool.Library;
using SingingTool.Library.Audio;
using SingingTool.Library.UI;
using SingingTool.Model.Extensions;
using SingingTool.Model.Line;
using SingingTool.Model.Serialize;

namespace SingingTool.Model
{
    /// <summary>
    /// A singing track: an AI singer's notes with the pitch, volume, breath and gender lines the
    /// user drew over them. Each edited line holds its two bound nodes.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class SingingTrack : ISingingTrack, ITrack, IReadOnlySelectable, IUniqueHashDataProvider, ISelectable
    {
        /// <summary>
        /// BinaryFormatter writes the notes from this backing field, while JSON reaches them
        /// through NoteList.
        /// </summary>
        private SerialOverlapableItemList<Note> _noteList = new SerialOverlapableItemList<Note>();

        [JsonProperty]
        public string AISingerId { get; set; }

        [JsonProperty]
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// 音量大小，取值范围 [ 0.0f,1.0f ]
        /// </summary>
        [JsonProperty]
        public double Volume { get; set; } = 0.7;

        /// <summary>
        /// 声道平衡，取值范围 [ -1.0f,1.0f ]
        /// </summary>
        [JsonProperty]
        public double Pan { get; set; }

        [JsonProperty]
        public bool Mute { get; set; }

        [JsonProperty]
        public bool Solo { get; set; }

        /// <summary>
        /// Neither serializer writes this: NonSerialized keeps it out of the binary file, and it
        /// has no JsonProperty, so a loaded track always starts unselected.
        /// </summary>
        [field: NonSerialized]
        public bool Selected { get; set; }

        [JsonProperty]
        public ReverbPreset ReverbPreset { get; set; } = ReverbPreset.NONE;

        [JsonProperty]
        public int ReverbDecibel { get; set; }

        [JsonProperty]
        [JsonConverter(typeof(SerialOverlapableItemListJsonConverter<Note>))]
        public SerialOverlapableItemList<Note> NoteList { get => _noteList; set => _noteList = value; }

        /// <summary>
        /// Returns the same list object as NoteList, typed as a read-only list, not a copy, and it
        /// is not written to JSON.
        /// </summary>
        public IReadOnlyList<INote> ReadOnlyNoteList => NoteList;

        [JsonProperty]
        public LineParam EditedPitchLine { get; set; } = LineParamExtensions.BuildBoundedLineParam(ToolConstValues.DirectCurrentPitchValue);

        [JsonProperty]
        public LineParam EditedVolumeLine { get; set; } = LineParamExtensions.BuildBoundedLineParam(ToolConstValues.LineKindParamZeroValue);

        [JsonProperty]
        public LineParam EditedBreathLine { get; set; } = LineParamExtensions.BuildBoundedLineParam(ToolConstValues.LineKindParamZeroValue);

        [JsonProperty]
        public LineParam EditedGenderLine { get; set; } = LineParamExtensions.BuildBoundedLineParam(ToolConstValues.LineKindParamZeroValue);

        /// <summary>
        /// 得到标识该对象的唯一性Hash数据
        /// </summary>
        public MD5Data BuildUniqueMD5Data()
        {
            // The hash depends only on Name and AISingerId, so two tracks with the same name and
            // singer give equal data, and editing notes or lines leaves it unchanged.
            return new MD5Data(Encoding.UTF8.GetBytes("singing_" + Name + "_" + AISingerId));
        }
    }
}

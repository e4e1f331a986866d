using System;
using Newtonsoft.Json;
using SingingTool.Library;

namespace SingingTool.Model.SingingGeneralConcept
{
    /// <summary>
    /// A time signature that holds from the bar at BarIndex on. Beats are ordered by BarIndex, and
    /// two beats at the same bar overlap.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class SongBeat : ISongBeat, IOverlapable, IComparable, ISelectable
    {
        [JsonConstructor]
        private SongBeat()
        {
        }

        public SongBeat(int x, int y, int barIndex)
        {
            BeatSize = new BeatSize(x, y);
            BarIndex = barIndex;
        }

        [JsonProperty]
        public int BarIndex { get; set; }

        [JsonProperty]
        public BeatSize BeatSize { get; set; }

        IBeatSize ISongBeat.BeatSize => BeatSize;

        [field: NonSerialized]
        public bool Selected { get; set; }

        public bool Overlaped { get; set; }

        public bool IsOverlapWithOther(object obj)
        {
            return ((SongBeat)obj).BarIndex == BarIndex;
        }

        public int CompareTo(object obj)
        {
            return BarIndex.CompareTo(((SongBeat)obj).BarIndex);
        }
    }
}

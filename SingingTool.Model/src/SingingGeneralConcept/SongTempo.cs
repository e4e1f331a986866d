using System;
using Newtonsoft.Json;
using SingingTool.Library;

namespace SingingTool.Model.SingingGeneralConcept
{
    /// <summary>
    /// A tempo that holds from Pos on; Tempo is the BPM times 100, so 12000 is 120 BPM. Tempos are
    /// ordered by Pos, and two tempos at the same Pos overlap.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class SongTempo : ISongTempo, IOverlapable, IComparable, ISelectable
    {
        public SongTempo()
        {
        }

        public SongTempo(int pos, int tempo)
        {
            Pos = pos;
            Tempo = tempo;
        }

        public SongTempo(ISongTempo other) : this(other.Pos, other.Tempo)
        {
        }

        [JsonProperty]
        public int Pos { get; set; }

        [JsonProperty]
        public int Tempo { get; set; }

        [field: NonSerialized]
        public bool Selected { get; set; }

        public bool Overlaped { get; set; }

        public bool IsEqual(ISongTempo t1)
        {
            return t1.Pos == Pos && t1.Tempo == Tempo;
        }

        public bool IsOverlapWithOther(object obj)
        {
            return ((SongTempo)obj).Pos == Pos;
        }

        public int CompareTo(object obj)
        {
            return Pos.CompareTo(((SongTempo)obj).Pos);
        }
    }
}

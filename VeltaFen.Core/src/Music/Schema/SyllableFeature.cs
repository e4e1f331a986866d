/*
 * Groups the note and phone features of one syllable and derives its lyric, timing and rest flag
 * from them: lyric and start come from the first note, end from the last note, and rest from the
 * first phone. Both constructors leave the two lists non-null, and the copy constructor rebuilds
 * them from new element copies.
 */
using System.Collections.Generic;
using System.Linq;

namespace VeltaFen.Core.Music.Schema
{
    public class SyllableFeature
    {
        /// <summary>
        /// 音符特徵
        /// </summary>
        public List<NoteFeature> NoteFeatures { get; set; }
        /// <summary>
        /// 音名特徵
        /// </summary>
        public List<PhoneFeature> PhoneFeatures { get; set; }
        /// <summary>
        /// 顯示歌詞
        /// </summary>
        public string Lyric
        {
            get
            {
                // An empty note list gives null here, and 0 for start and end below.
                return (NoteFeatures?.Count == 0) ? null : this.NoteFeatures.First().Lyric;
            }
        }
        /// <summary>
        /// 以秒為單位, 紀錄歌聲開始時間
        /// </summary>
        public float StartTimeInSec
        {
            get
            {
                return (NoteFeatures?.Count == 0) ? 0 : this.NoteFeatures.First().StartTimeInSec;
            }
        }
        /// <summary>
        /// 以秒為單位, 紀錄歌聲結束時間
        /// </summary>
        public float EndTimeInSec
        {
            get
            {
                return (NoteFeatures?.Count == 0) ? 0 : this.NoteFeatures.Last().EndTimeInSec;
            }
        }
        /// <summary>
        /// 以秒為單位, 紀錄歌聲持續時間
        /// </summary>
        public float DurationInSec
        {
            get
            {
                // Notes starting at 1.0 for 0.5 s and at 1.5 for 0.25 s give 1.75 - 1.0 = 0.75,
                // gaps between notes included.
                return EndTimeInSec - StartTimeInSec;
            }
        }
        /// <summary>
        /// 是否為休息拍子
        /// </summary>
        public bool IsRest
        {
            get
            {
                // False when there are no phones; otherwise only the first phone's name decides.
                return (PhoneFeatures?.Count > 0) && MusicUtility.IsSilence(this.PhoneFeatures.First().PhoneName);
            }
        }

        public SyllableFeature()
        {
            this.NoteFeatures = new List<NoteFeature>();
            this.PhoneFeatures = new List<PhoneFeature>();
        }

        public SyllableFeature(SyllableFeature syllableFeature)
        {
            this.NoteFeatures = new List<NoteFeature>();
            foreach (NoteFeature noteFeature in syllableFeature.NoteFeatures)
            {
                // NoteFeature's copy constructor drops Lyric, so a copied syllable's Lyric is
                // null.
                this.NoteFeatures.Add(new NoteFeature(noteFeature));
            }
            
            this.PhoneFeatures = new List<PhoneFeature>();
            foreach (PhoneFeature phoneFeature in syllableFeature.PhoneFeatures)
            {
                this.PhoneFeatures.Add(new PhoneFeature(phoneFeature));
            }
        }
    }
}

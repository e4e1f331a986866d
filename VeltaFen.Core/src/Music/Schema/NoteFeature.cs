/*
 * Holds one note's timing in seconds plus a pitch byte and an optional lyric, with the end time
 * derived rather than stored.
 */
using System;

namespace VeltaFen.Core.Music.Schema
{
    public class NoteFeature
    {
        public float StartTimeInSec { get; set; }
        public float DurationInSec { get; set; }
        /// <summary>
        /// Recomputed on every read: start 1.5 and duration 0.25 give 1.75.
        /// </summary>
        public float EndTimeInSec { get { return this.StartTimeInSec + this.DurationInSec; } }
        public byte Pitch { get; set; }
        public String Lyric { get; set; }

        public NoteFeature(float startTime, float duration, byte pitch = 0, string lyric = null)
        {
            this.StartTimeInSec = startTime;
            this.DurationInSec = duration;
            this.Pitch = pitch;
            this.Lyric = lyric;
        }

        public NoteFeature(NoteFeature noteFeature)
        {
            this.StartTimeInSec = noteFeature.StartTimeInSec;
            this.DurationInSec = noteFeature.DurationInSec;
            // Lyric is not copied, so the copy's Lyric is null.
            this.Pitch = noteFeature.Pitch;
        }
    }
}

using System.Collections.Generic;

namespace VeltaFen.Core.Music.Schema
{
    /// <summary>
    /// One sung character (or silence) of a score with its phones, beats and pitch segments, as
    /// MusicUtility.GenerateScoreCharacterList builds it.
    /// </summary>
    public class ScoreCharacter
    {
        public List<string> PhoneSeq { get; set; } = new List<string>();

        public float Time { get; set; }

        public float Beats { get; set; }

        public float BeatTime { get; set; }

        public float AccBeats { get; set; }

        /// <summary>
        /// Pitch in Hz of each note of the character, with its beats in F0Beats.
        /// </summary>
        public List<float> F0List { get; set; } = new List<float>();

        public List<float> F0Beats { get; set; } = new List<float>();
    }
}

/*
 * Extension helpers for notes and octaves. The two note methods return 0 for every input, and only
 * the octave conversion inspects its argument.
 */
using System;
using VeltaFen.Core.Music.Numbered;

namespace VeltaFen.Core.Music
{
    public static class NoteExtensions
    {
        public static float GetNumberedNotation<TDuration>(this Note<TDuration> note)
        {
            var noteType = note.NoteType;
            return 0f;
        }
        public static int GetPitchValue<TDuration>(this Note<TDuration> notation)
        {
            return 0;
        }

        /// <summary>
        /// Octave를 MakingNeumatic의 Octave로 변환합니다.
        /// </summary>
        /// <param name="octave"></param>
        /// <returns></returns>
        public static NumberedOctave ConvertNumberedOctave(this Octave octave)
        {
            // The octave is matched by its numeric value, and a value with no NumberedOctave
            // member falls back to NumberedOctave.M.
            return Enum.IsDefined(typeof(NumberedOctave), Enum.ToObject(typeof(NumberedOctave), octave)) == false ? NumberedOctave.M : (NumberedOctave)octave;
        }
    }
}

namespace VeltaFen.Core.Music
{
    public enum Accidental
    {
        /// <summary>
        /// Accidentals applied to a note's pitch.
        /// </summary>
        Natural,//无升降
        Sharp,//升
        Flat//降
    }

}

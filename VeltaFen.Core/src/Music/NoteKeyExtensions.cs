/*
 * Piano-key helpers that return fixed values for any input: 0, an empty string and null, in that
 * order.
 */
namespace VeltaFen.Core.Music
{
    public static class NoteKeyExtensions
    {
        public static int GetAbsolutePianoKey(this Key noteKey)
        {
            return 0;
        }

        public static string BuildPianoKeyString(this Key noteKey)
        {
            return string.Empty;
        }

        public static Key ConvertFromAbsolutePianoKey(int absKeyIdx)
        {
            return null;

        }
    }
}

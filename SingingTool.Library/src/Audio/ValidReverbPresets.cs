/*
 * Restricts reverb choice to seven presets, each paired by list position with a display name.
 * Lookups by preset or by name fall back to the first entry, NONE, when the input is not in the
 * lists. PresetToDb gives an integer for each of the six presets other than NONE.
 */
using System.Collections.Generic;

namespace SingingTool.Library.Audio
{
    public static class ValidReverbPresets
    {
        /// <summary>
        /// Names and Presets are parallel lists, where index i in one matches index i in the other,
        /// so an entry added or removed in one must be mirrored in the other.
        /// </summary>
        public static IList<string> Names = new List<string> { "干声", "厅堂1", "厅堂2", "板式1", "板式2", "房间1", "房间2" };
        public static IList<ReverbPreset> Presets = new List<ReverbPreset> { ReverbPreset.NONE, ReverbPreset.LARGEHALL1, ReverbPreset.SMALLHALL1,
                                                                        ReverbPreset.PLATEPHATTANK,ReverbPreset.PLATECLEAR,
                                                                        ReverbPreset.LARGEROOM1,ReverbPreset.MEDIUMROOM1};

        /// <summary>
        /// NONE has no entry here, so reading it with the indexer throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<ReverbPreset, int> PresetToDb = new Dictionary<ReverbPreset, int>
        {

            {  ReverbPreset.LARGEHALL1, -18 },
            {  ReverbPreset.SMALLHALL1, -15 },
            {  ReverbPreset.PLATEPHATTANK, -25 },
            {  ReverbPreset.PLATECLEAR, -17 },
            {  ReverbPreset.LARGEROOM1, -15 },
            {  ReverbPreset.MEDIUMROOM1, -12 },
        };

        /// <summary>
        /// Maps a preset to the name at the same list position. A preset outside the list gets the
        /// first name.
        /// </summary>
        public static string GetValidReverbName(ReverbPreset preset)
        {
            string name = Names[0];
            if (Presets.Contains(preset))
            {
                name = Names[Presets.IndexOf(preset)];
            }
            return name;
        }

        /// <summary>
        /// Returns the preset unchanged if it is in the list. Otherwise it returns NONE.
        /// </summary>
        public static ReverbPreset GetValidReverbPreset(ReverbPreset preset)
        {
            ReverbPreset p = Presets[0];
            if (Presets.Contains(preset))
            {
                p = preset;
            }
            return p;
        }

        /// <summary>
        /// Names match by exact string equality, case included. An unknown name gives NONE.
        /// </summary>
        public static ReverbPreset GetValidReverbPreset(string name)
        {
            ReverbPreset p = Presets[0];
            if (Names.Contains(name))
            {
                p = Presets[Names.IndexOf(name)];
            }
            return p;
        }
    }
}

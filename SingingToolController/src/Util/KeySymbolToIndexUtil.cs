using System;
using System.Linq;
using SingingTool.Const;

namespace SingingTool.Controller.Util
{
    public static class KeySymbolToIndexUtil
    {
        /// <summary>
        /// The key index of a symbol such as "C4" or "Eb-1": a pitch name of
        /// ToolConstValues.PitchNameSelections and the octave number, as the keyboard labels its
        /// keys (key 0 is C-2, so C4 is 72).
        /// </summary>
        public static int GetKeyIndex(string keySymbol)
        {
            int octaveAt = keySymbol.IndexOfAny("-0123456789".ToCharArray(), 1);
            string name = keySymbol.Substring(0, octaveAt);
            int inOctave = Array.FindIndex(ToolConstValues.PitchNameSelections, names => names.Split('/').Contains(name));
            return (int.Parse(keySymbol.Substring(octaveAt)) - ToolConstValues.PianoGroupStartIndex) * 12 + inOctave;
        }
    }
}

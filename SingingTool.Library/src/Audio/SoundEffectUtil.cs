/*
 * Gives the reverb tail length in seconds for a ReverbPreset from a fixed table indexed by the
 * enum's integer value, returning 0 for NONE. PrintAllReverbDelayTime queries a native
 * SoundEffects library for preset indexes 0 to 18 at 44100 Hz and assembles the results as the
 * text of a C# float array literal.
 */
using System.Runtime.InteropServices;

namespace SingingTool.Library.Audio
{
    public class SoundEffectUtil
    {
        /// <summary>
        /// Native export taking a sample rate and a preset index and returning seconds as a float.
        /// </summary>
        [DllImport("SoundEffects", CharSet = CharSet.Unicode, EntryPoint ="CalcReverbDelayTimeInSec")]
        static extern float CalcReverbDelayTimeInSec(int sampleRate, int presetIndex);

        public static void PrintAllReverbDelayTime()
        {
            string text = "float[] reverbDelayTimes = {";
            // Covers indexes 0 to 18, which is 19 presets, matching the 19 entries in the table
            // below.
            for (int i = 0; i<= 18; i++)
            {
                text += CalcReverbDelayTimeInSec(44100, i).ToString();
                text += "f";

                if (i != 18)
                {
                    text += ", ";
                }
            }
            text += " };";
        }

        public static float GetReverbDelayTimeInSec(ReverbPreset preset)
        {
            // Indexed by the preset's integer value: a preset whose value is 17 gets 4.5 seconds.
            float[] reverbDelayTimes = { 1.7f, 1.1f, 1.2f, 1.3f, 1.3f, 1.7f, 1.7f, 0.6f, 0.7f, 0.7f, 0.8f, 1.0f, 1.0f, 0.3f, 0.3f, 1.0f, 1.0f, 4.5f, 10.0f };
            float delayTime = 0;
            // NONE returns 0 without touching the table, whatever its integer value.
            if (preset != ReverbPreset.NONE)
            {
                delayTime = reverbDelayTimes[(int)preset];
            }
            return delayTime;
        }
    }
}

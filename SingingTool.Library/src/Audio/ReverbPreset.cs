using System;

namespace SingingTool.Library.Audio
{
    /// <summary>
    /// Reverb presets of the native SoundEffects library, numbered by its preset index 0..18 (the
    /// order of SoundEffectUtil's delay table). NONE lies outside that range and means no reverb.
    /// </summary>
    [Serializable]
    public enum ReverbPreset
    {
        LARGEHALL1 = 0,
        SMALLHALL1 = 1,
        SMALLHALL2 = 2,
        MEDIUMHALL1 = 3,
        MEDIUMHALL2 = 4,
        LARGEHALL2 = 5,
        CONCERTHALL = 6,
        LARGEROOM1 = 7,
        MEDIUMROOM1 = 8,
        LARGEROOM2 = 9,
        MEDIUMROOM2 = 10,
        PLATEPHATTANK = 11,
        PLATECLEAR = 12,
        SMALLROOM1 = 13,
        SMALLROOM2 = 14,
        PLATEBRIGHT = 15,
        PLATEDARK = 16,
        CATHEDRAL = 17,
        CAVERN = 18,
        NONE = 19,
    }
}

using SingingTool.Library.RedoUndo;
using SingingTool.Model;
using System.Windows;

namespace SingingTool.Controller.Guidance
{
    /// <summary>
    /// Which part of the editor a tutorial step highlights.
    /// </summary>
    internal enum HighLightElementType
    {
        ToolPanel,
        EditWin,
        TrackWin,
        Note,
        PlayBtn,
        PianoRoller,
    }

    /// <summary>
    /// Defines the kind of mask used to display guidance.
    /// DarkMaskAround: Show a mask in the rest area. e.g. put a translucent darkblue mask around the rect we want to highlight.
    /// </summary>
    public enum GuideMaskMode { DarkMaskAround, HighlightCenter }
}

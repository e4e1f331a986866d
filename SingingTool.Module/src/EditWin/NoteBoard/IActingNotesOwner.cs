/*
 * Implementers lay out the acting-note indicator views and supply the canvas those indicators are
 * placed on.
 */
using SingingTool.Model;
using System.Collections.Generic;
using System.Windows.Controls;

namespace SingingTool.Module.EditWin.NoteBoard
{
    public interface IActingNotesOwner
    {
        void LayoutActingNoteIndicators(IReadOnlyList<ActingNoteView> noteIndicatorList);
        Canvas CanvasToPlaceIndicators();
    }
}

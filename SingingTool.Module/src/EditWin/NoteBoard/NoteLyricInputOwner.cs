/*
 * Callbacks that let a lyric editor be placed over a note and hand back its text on Enter, Tab,
 * Esc or lost focus.
 */
using SingingTool.Model;
using System;
using System.Windows.Controls;

namespace SingingTool.Module.EditWin.NoteBoard
{
    public interface NoteLyricInputOwner
    {
        void LayoutNoteLyricInputOnNote(INote onNote);
        void ActionForEnterKeyInLyricInput(String text, INote onNote);
        void ActionForTabKeyInLyricInput(String text, INote onNote);
        void ActionForEscKeyInLyricInput(String text, INote onNote);
        void ActionForLyricInputLostFocus(String text, INote onNote);
    }

}

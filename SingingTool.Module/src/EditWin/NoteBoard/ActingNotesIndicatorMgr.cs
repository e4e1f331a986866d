/*
 * Tracks the notes currently being acted on and shows one overlay view per note on a canvas
 * supplied by the owner. The calls go in a fixed order: InitIndicators records the extreme notes
 * and the anchor and adds hidden views, LayoutAndShowIndicators has the owner position them and
 * then reveals them, and RemoveIndicators takes them off the canvas again. The owner supplies both
 * the canvas and the layout logic.
 */
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Model;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SingingTool.Module.EditWin.NoteBoard
{
    //選択音符範囲のインジケーター管理クラス

    public class ActingNotesIndicatorMgr
    {

        /// <summary>
        /// Leftmost note by StartPos. On ties the earliest note in the list is kept, because the
        /// comparison is strict.
        /// </summary>
        public INote MostLeftNote
        {
            get { return _mostLeftNote; }
        }
        /// <summary>
        /// Note whose end (StartPos + WidthPos) is greatest. For example, a note at 10 with width 5
        /// ends at 15 and beats a note at 12 with width 2, which ends at 14.
        /// </summary>
        public INote MostRightNote
        {
            get { return _mostRightNote; }
        }
        public INote MostTopNote
        {
            get { return _mostTopNote; }
        }
        public INote MostBottomNote
        {
            get { return _mostBottomNote; }
        }
        public INote AnchorNote
        {
            get { return _anchorNote; }
        }



        private IActingNotesOwner _owner;

        public ActingNotesIndicatorMgr(IActingNotesOwner owner)
        {
            _owner = owner;
        }


        private INote _mostLeftNote = null;
        private INote _mostRightNote = null;
        private INote _mostTopNote = null;
        private INote _mostBottomNote = null;
        private INote _anchorNote = null;

        /// <summary>
        /// Views created by the latest InitIndicators call, in the same order as its note list.
        /// </summary>
        private IList<ActingNoteView> _noteIndicatorBuf = new List<ActingNoteView>();


        public void InitIndicators(IList<INote> noteList, INote anchorNote)
        {
            _noteIndicatorBuf.Clear();
            Canvas canvas = _owner.CanvasToPlaceIndicators();

            // An empty selection clears every extreme note and the anchor and adds no views.
            if (noteList.Count <= 0)
            {
                _mostLeftNote = null;
                _mostRightNote = null;
                _mostTopNote = null;
                _mostBottomNote = null;
                _anchorNote = null;
                return;
            }

            _anchorNote = anchorNote;

            _mostLeftNote = noteList[0];
            _mostRightNote = noteList[0];
            _mostTopNote = noteList[0];
            _mostBottomNote = noteList[0];

            // Every new view gets the child count from before any were added, so all indicators
            // share one z-index.
            int baseZIndex = canvas.Children.Count;

            foreach (INote n in noteList)
            {
                if (n.StartPos < _mostLeftNote.StartPos)
                {
                    _mostLeftNote = n;
                }
                if (_mostRightNote.StartPos + _mostRightNote.WidthPos < n.StartPos + n.WidthPos)
                {
                    _mostRightNote = n;
                }
                // Bottom means the lowest KeyIndex and top means the highest.
                if (n.KeyIndex < _mostBottomNote.KeyIndex)
                {
                    _mostBottomNote = n;
                }
                if (n.KeyIndex > _mostTopNote.KeyIndex)
                {
                    _mostTopNote = n;
                }

                ActingNoteView noteView = new ActingNoteView();
                noteView.Note = n;
                // Views stay collapsed until the owner has laid them out in
                // LayoutAndShowIndicators.
                noteView.Visibility = Visibility.Collapsed;

                canvas.Children.Add(noteView);
                Panel.SetZIndex(noteView, baseZIndex);
                _noteIndicatorBuf.Add(noteView);

            }

        }
        public void LayoutAndShowIndicators(Brush themeColorBrush)
        {
            // The owner has to set positions before the views become visible, or they would appear
            // at the canvas origin.
            _owner.LayoutActingNoteIndicators(_noteIndicatorBuf as IReadOnlyList<ActingNoteView>);

            foreach (ActingNoteView v in _noteIndicatorBuf)
            {
                v.Visibility = Visibility.Visible;
                v.noteBg.Background = themeColorBrush;
            }

        }
        public void RemoveIndicators()
        {
            Canvas canvas = _owner.CanvasToPlaceIndicators();
            foreach (ActingNoteView v in _noteIndicatorBuf)
            {
                canvas.Children.Remove(v);
            }
            // Clearing the buffer after removal keeps the buffer and the canvas children in step.
            _noteIndicatorBuf.Clear();
        }

    }

}

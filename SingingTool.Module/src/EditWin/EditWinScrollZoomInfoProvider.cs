/*
 * Exposes the edit window's zoom tables and live scroll state through IScrollZoomInfoProvider,
 * using one shared instance. The zoom level counts are the lengths of the quarter-note width and
 * key height tables. The current levels and offsets are read from EditWinController's AppStatus
 * each time they are accessed. The pixel-per-unit methods use the current level as an index into
 * those tables.
 */
using SingingTool.Controller;
using SingingTool.Library.UI;
using SingingTool.Model;
using System.Windows;

namespace SingingTool.Module.EditWin
{
    public class EditWinScrollZoomInfoProvider : IScrollZoomInfoProvider
    {
        /// <summary>
        /// Only instance. The private constructor below prevents any others, so every consumer
        /// reads the same controller state.
        /// </summary>
        static public readonly EditWinScrollZoomInfoProvider Instance = new EditWinScrollZoomInfoProvider();

        private EditWinScrollZoomInfoProvider()
        {
            
        }
        public int HorizontalZoomLevelCount => Const.ToolConstValues.EditWinQuarterNoteWidthVec.Length;

        public int VerticalZoomLevelCount => Const.ToolConstValues.EditWinKeyHeightVec.Length;

        /// <summary>
        /// The content is measured in units, not pixels: its width is a count of positions and its
        /// height is a count of piano keys.
        /// </summary>
        public Size ContentUnitSizeInTotal => new Size() { Width = EditWinController.Instance.TotalWidthOfPianoRollerInPos(), Height = Const.ToolConstValues.VisiblePianoKeysCount};

        public int CurrentHorizontalZoomLevel => EditWinController.Instance.AppStatus.EditWinHorizontalZoomLevel;

        public int CurrentVerticalZoomLevel => EditWinController.Instance.AppStatus.EditWinVerticalZoomLevel;

        public double CurrentHorizontalOffsetUnit => EditWinController.Instance.AppStatus.EditAreaPosOffset;

        public double CurrentVerticalOffsetUnit => EditWinController.Instance.AppStatus.EditAreaKeyOffset;

        public double CurrentHorizontalPixPerUnit()
        {
            // The current level must be a valid index into EditWinQuarterNoteWidthVec, because it
            // is used without a range check.
            var index = CurrentHorizontalZoomLevel;
            // The horizontal unit is one position. Dividing the on-screen width of a quarter note
            // at this zoom level by the positions per quarter gives pixels per position.
            return Const.ToolConstValues.EditWinQuarterNoteWidthVec[index] / Const.ToolConstValues.NposPerQuarter;
        }

        /// <summary>
        /// The vertical unit is one piano key, so the key height at the current zoom level is
        /// already pixels per unit.
        /// </summary>
        public double CurrentVerticalPixPerUnit() => Const.ToolConstValues.EditWinKeyHeightVec[CurrentVerticalZoomLevel];
    }
}

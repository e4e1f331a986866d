/*
 * A WPF user control that loads its child views from XAML and switches them all into preview mode
 * when SetPreviewMode is called.
 */
using System.Windows.Controls;
using SingingTool.Module.EditWin.ParamBoard.Pitch;
using SingingTool.Module.EditWin.ParamBoard.LineKind;

namespace SingingTool.Module.EditWin.ParamBoard
{
    public partial class ParamBoardAboveScroll : UserControl
    {
        public ParamBoardAboveScroll()
        {
            // Creates the named child controls, which SetPreviewMode uses, so it must run first.
            InitializeComponent();
        }

        /// <summary>
        /// 使控件進入預覽模式
        /// </summary>
        public void SetPreviewMode()
        {
            // Two children are switched by calling their own SetPreviewMode; the other three only
            // have their IsPreviewMode flag set.
            pitchParamView.SetPreviewMode();
            smoothPitchCurveView.IsPreviewMode = true;
            mergedPitchLine.IsPreviewMode = true;
            vibratoPreview.IsPreviewMode = true;
            lineKindContainer.SetPreviewMode();
        }
    }
}

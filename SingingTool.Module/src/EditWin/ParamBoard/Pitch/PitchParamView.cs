/*
 * Grid that stacks two pitch line views, one for base and merged pitch and one for the pitch being
 * edited, and can switch every hosted line view into preview mode.
 */
using System.Windows.Controls;

namespace  SingingTool.Module.EditWin.ParamBoard.Pitch
{
    /// <summary>
    /// 承载音高线视图的容器
    /// </summary>
    public class PitchParamView : Grid
    {
        public PitchParamView()
        {
            this.Children.Add(new PitchParamLineView(PitchParamLineView.Type.BaseAndMergedPitch));
            // Added second, so it draws above the base view in the same cell.
            this.Children.Add(new PitchParamLineView(PitchParamLineView.Type.EditingPitch));
        }

        /// <summary>
        /// 设置为预览模式
        /// </summary>
        public void SetPreviewMode()
        {
            for (int i = 0; i < this.Children.Count; i++)
            {
               // Children that are not PitchParamLineView are skipped.
               PitchParamLineView view = this.Children[i] as PitchParamLineView;
               if (view != null)
               {
                   view.IsPreviewMode = true;
               }
            }
        }
    }
}

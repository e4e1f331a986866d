/*
 * Implements IControlPointMgr with visible position and value bounds fixed to VibratoStyle's
 * minimum and maximum constants, plus a settable EditingLineParam that callers must assign.
 */
using System.Windows;
using SingingTool.Model;
using SingingTool.Model.Line;
using SingingTool.Module.Common;

namespace SingingTool.Module.EditWin.ParamBoard.Pitch.Vibrato
{
    /// <summary>
    /// 包含最大化的值限制，且拥有编辑线的管理器，为检测颤音提供作为依据的音高线。
    /// </summary>
    public class VibratoControlPointMgr : IControlPointMgr
    {
        public int VisiblePosLeftBound
        {
            get
            {
                return VibratoStyle.MinPos;
            }
        }

        public int VisiblePosRightBound
        {
            get
            {
                return VibratoStyle.MaxPos;
            }
        }

        /// <summary>
        /// The top bound is MaxValue and the bottom is MinValue, so values increase upward on the
        /// value axis.
        /// </summary>
        public int VisibleValueTopBound
        {
            get
            {
                return VibratoStyle.MaxValue;
            }
        }

        public int VisibleValueBottomBound
        {
            get
            {
                return VibratoStyle.MinValue;
            }
        }

        public LineParam EditingLineParam { get; set; }
    }
}

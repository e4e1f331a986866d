using SingingTool.Const;
using SingingTool.Model.Line;
using System.Collections.Generic;

namespace SingingTool.Model.Extensions {
    public static class LineParamExtensions {
        /// <summary>
        /// A line holding only its two bound nodes, at LineParamLeftBound and LineParamRightBound,
        /// with the value that means "not edited". Edits go between them, so every pos has a node
        /// on its left.
        /// </summary>
        public static LineParam BuildBoundedLineParam(int value) {
            var line = new LineParam();
            line.PushBack(new LineParamNode(ToolConstValues.LineParamLeftBound, value));
            line.PushBack(new LineParamNode(ToolConstValues.LineParamRightBound, value));
            return line;
        }

        /// <summary>
        /// A line of its own with the same nodes; replacing moves nodes out of the line it is
        /// given, so an edit that is done more than once works on copies.
        /// </summary>
        public static LineParam Copy(this LineParam line) {
            var copy = new LineParam();
            copy.Clone(line);
            return copy;
        }

        public static bool IsAbnormalPitchValueAndCanNotBeFixed(
            this LinkedListNode<LineParamNode> node, LineParam ownerLineParam) {
            //node is not abnormal pitch value.
            if (!IsInDirectCurrentPitchValueRange(node.Value)) {
                return false;
            }
            //if node value is direct current and the pos == pre or next pos, because of the LineParam's rule of preprocess,
            //we need to change it's value to "normal pitch value" but in ex. 4000, cause there is no a public normal pitch value now,
            //so we can use the 4000 to fix the pre or next LineParamNode, IMO, it is acceptable.

            //和相邻的节点都对齐，会发生覆盖问题，则直接修正值，已经会自动替换相邻节点
            if ((node.Previous != null && node.Value.Pos == node.Previous.Value.Pos)
                || (node.Next != null && node.Value.Pos == node.Next.Value.Pos)) {
                ownerLineParam.ResetNodeValueKeepPos(node, ToolConstValues.DirectCurrentPitchValue);
                return false;
            }
            return true;
        }

        private static bool IsInDirectCurrentPitchValueRange(LineParamNode node) {
            return node.Value != ToolConstValues.DirectCurrentPitchValue && node.Value < ToolConstValues.DirectCurrentPitchThreshold;
        }

    }
}

/*
 * Orders list nodes only by the Pos of their values; GetMostRightNodePosLessThanX binary-searches
 * with it, using a probe node.
 */
using SingingTool.Model.Line;
using System;
using System.Collections.Generic;

namespace SingingTool.Model.Line {
    public class LineParamPosComparer : IComparer<LinkedListNode<LineParamNode>> {

        public int Compare(LinkedListNode<LineParamNode> x, LinkedListNode<LineParamNode> y) {
            return x.Value.Pos.CompareTo(y.Value.Pos);
        }

    }
}

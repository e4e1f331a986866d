/*
 * Builds the replacement for a stretch of a parameter curve while a stroke is drawn over an
 * original line, which is only read. SetStartPoint finds the original nodes around the start pos
 * and seeds the new line. Each AddNewPoint extends the stroke left or right of the previous point
 * and rebuilds the line so that it opens and closes with pairs of nodes at the same pos, one
 * holding the curve underneath and one the stroke. SetStartPoint must run before AddNewPoint, and
 * BuildNewLineParamWithNewLinePoints runs the whole sequence for a finished point list.
 */
using SingingTool.Const;
using System.Collections.Generic;

namespace SingingTool.Model.Line {
    public class LineParamEditMgr {
        //记录是原始的参数
        LineParam _oriLineParam;
        //原始参数左右两个参考点用于区域插值
        LinkedListNode<LineParamNode> _leftOutOfNewPointsInOriLine;
        /// <summary>
        /// Original nodes around the stroke. AddNewPoint moves the left one leftwards and the right
        /// one rightwards as the stroke grows, and interpolates each with its neighbour to get the
        /// original's value at a new end.
        /// </summary>
        LinkedListNode<LineParamNode> _rightOutOfNewPointsInOriLine;
        //原始参数当前添加点的，如果有同一个点位置有多个节点时，这个是原对象最后插入的节点（方便后续重设第一个节点时复用最后插入的节点）
        LinkedListNode<LineParamNode> _firstNodeAtStartPosInOriLine;
        //原始参数当前添加点的位置是否有多个节点
        bool _isMultiNodesExistsAtStartPosInOriLine;
        //记录前一个插入的点
        LinkedListNode<LineParamNode> _prevInsertedPointInNewLine;

        /// <summary>
        /// _startPoint is where the stroke began and _prevPoint the last point given; AddNewPoint
        /// compares point.Pos with _prevPoint.Pos to pick the direction.
        /// </summary>
        LineParamNode _startPoint;

        LineParamNode _prevPoint;

        //正在编辑生成的新参数
        LineParam _newLineParam = new LineParam();

        /// <summary>
        /// The same instance is cleared and reused by every stroke, so a caller that keeps it must
        /// copy it first, for example with Copy.
        /// </summary>
        public LineParam NewLineParam => _newLineParam;

        /// <summary>
        /// 期间会清空新的参数
        /// </summary>
        /// <param name="oriLineParam"></param>
        /// <param name="newLinePoints"></param>
        /// <returns></returns>
        public LineParam BuildNewLineParamWithNewLinePoints(LineParam oriLineParam, LineParam newLinePoints) {
            this.ClearNewPoints();
            // Fewer than two points draw nothing and return the empty line. Otherwise the first
            // point starts the stroke, the last one is added in one step, and the points between
            // are handed over as insertNodes to sit unchanged between the ends. Example: on an
            // original that is 0 around them, points (10,5),(15,7),(20,6) give
            // (10,0),(10,5),(15,7),(20,6),(20,0).
            if (newLinePoints.Length() > 1) {
                var itSrc = newLinePoints.Begin;
                this.SetOriLineParam(oriLineParam);
                //执行添加的过程（通过抬笔方式，抬+一对插值）
                this.SetStartPoint(itSrc.Value);
                var addedNodes = new LineParam();
                var itAddedNodeItr = itSrc.Next;

                var endNode = newLinePoints.End.Previous;
                for (; itAddedNodeItr != endNode; itAddedNodeItr = itAddedNodeItr.Next) {
                    // The middle values go into new list nodes of addedNodes, so newLinePoints
                    // itself is left intact.
                    addedNodes.PushBack(itAddedNodeItr.Value);
                }
                // If the last Pos equals the first, AddNewPoint only updates _prevPoint and the
                // result holds just the start point.
                this.AddNewPoint(endNode.Value, addedNodes);
            }
            return this.NewLineParam;
        }

        public void SetOriLineParam(LineParam oriLineParam) {
            _oriLineParam = oriLineParam;
        }

        public void ClearNewPoints() {
            _newLineParam.Clear();
        }

        /// <summary>
        /// 描述开始添加点的位置（设置参考点，基于此点是否需要继续插入样本点）
        /// </summary>
        /// <param name="startPoint"></param>
        public void SetStartPoint(LineParamNode startPoint) {
            //查询当前位置左侧一个点和右侧最近的一个点，并插入当前位置的一个点（如果已经存在，则复用当前节点）
            //如果要编辑后半部分的节点，则查找右边界
            var leftMostOfNewlyAddedPoints = _oriLineParam.GetMostRightNodePosLessThanX(startPoint.Pos);
            // The node found above is the last original node before the start; it must exist, or
            // the walk dereferences null. From it, _right becomes the first node past the start,
            // and _left the node before that, the last one at or before the start.
            _rightOutOfNewPointsInOriLine = MoveRightFindMostLeftNodePosGreaterThanX(startPoint.Pos, leftMostOfNewlyAddedPoints, _oriLineParam);
            _leftOutOfNewPointsInOriLine = _rightOutOfNewPointsInOriLine.Previous;

            _firstNodeAtStartPosInOriLine = null;
            this._isMultiNodesExistsAtStartPosInOriLine = false;
            // When the original already has nodes at the start pos, the walk records the first
            // node of that run, and the flag says whether the run has more than one node. Example:
            // original 0,10(60),10(80),20 with start pos 10 stops at 0, records 10(60) and sets
            // the flag.
            if (_leftOutOfNewPointsInOriLine.Value.Pos == startPoint.Pos) {
                //说明操作点的pos在原本的参数已经出现了
                var it = _leftOutOfNewPointsInOriLine;
                for (; it.Value.Pos == startPoint.Pos; it = it.Previous) {
                    _firstNodeAtStartPosInOriLine = it;
                }
                //如果这个新点左边的节点也在同一个位置，说明这个位置原本就有两个及以上相同pos但是value不同的节点，记下这种情况，以便后续替换这些节点
                if (it.Next != _leftOutOfNewPointsInOriLine) {
                    this._isMultiNodesExistsAtStartPosInOriLine = true;
                }
            }

            // The new line starts as the start point alone, and that Length of 1 later tells
            // AddNewPoint it is adding the first point.
            _newLineParam.Clear();
            _newLineParam.PushBack(startPoint);//插入本身
            _prevInsertedPointInNewLine = _newLineParam.Begin;

            _startPoint.Clone(startPoint);
            _prevPoint.Clone(startPoint);
        }

        public void AddNewPoint(LineParamNode p) {
            AddNewPoint(p, null);
        }

        public void AddNewPoint(LineParamNode point, LineParam insertNodes) {
            var isTheFirstAddedPoint = _newLineParam.Length() == 1;
            //如果新添加的点和上一个添加的点位置一样，则忽略插值添加，只刷新点的值
            if (point.Pos == _prevPoint.Pos) {
                _prevPoint.Clone(point);
                return;
            }

            LineParamNode theFirstInterpPoint = new LineParamNode() {
                Pos = _startPoint.Pos,
                Value = _startPoint.Value
            };
            // Only on the first add is the opening node given the original's value at the start
            // pos, as the lower half of the step up.
            if (isTheFirstAddedPoint) {
                theFirstInterpPoint.Clone(GetInterpolationNode(_leftOutOfNewPointsInOriLine.Value, _rightOutOfNewPointsInOriLine.Value, _startPoint.Pos));
            }
            //计算插值区间
            //先计算新的点右边一个的插值值
            LineParamNode rightPoint = new LineParamNode() {
                Pos = point.Pos,
                Value = point.Value
            };
            //根据对数据的按x坐标递增的排序规律，从之前的节点开始查找
            if (point.Pos > _prevPoint.Pos) {
                //一、！！向后编辑(即X坐标增加)
                //1.更新插值点的值为和原曲线上的值相等
                if (point.Pos >= _rightOutOfNewPointsInOriLine.Value.Pos) {
                    //添加的点x坐标已经超过了原曲线右边那个点的的x坐标，则需要按顺序重新查找右边那个点
                    _rightOutOfNewPointsInOriLine = MoveRightFindMostLeftNodePosGreaterThanX(point.Pos, _rightOutOfNewPointsInOriLine, _oriLineParam);
                    // Past _right: it moves to the first original node after point.Pos, and
                    // rightPoint gets the original's value there. Throughout, rightPoint sits at
                    // the new point's pos with the value of the curve underneath, as the closing
                    // half of a step back to that curve.
                    rightPoint.Clone(GetInterpolationNode(_rightOutOfNewPointsInOriLine.Previous.Value, _rightOutOfNewPointsInOriLine.Value, point.Pos));
                } else if (point.Pos >= _newLineParam.Back.Pos) {
                    //添加的点x坐标不比插值后的最右侧端点还小，则按原来的端点插值
                    rightPoint.Clone(GetInterpolationNode(_rightOutOfNewPointsInOriLine.Previous.Value, _rightOutOfNewPointsInOriLine.Value, point.Pos));
                } else {
                    //因为是按顺序编辑的，所以不可能添加的点的x坐标早于上个添加的点，
                    //把[_prevInsertedPointInNewLine到头节点]之间的节点，删掉从_prevInsertedPointInNewLine开始的节点，得到剩下的节点到一个新列表里面
                    //让曲线插值脱节，重新插值后当成基础曲线，刷新后就得到新的插值曲线
                    var itBaseNode = MoveRightFindMostLeftNodePosGreaterThanX(point.Pos, _prevInsertedPointInNewLine, _newLineParam);
                    // The new point lies inside what this stroke already drew, so the value
                    // underneath comes from the new line itself.
                    rightPoint.Clone(GetInterpolationNode(itBaseNode.Previous.Value, itBaseNode.Value, point.Pos));
                }

                //2.删除鼠标上次划过两点之间已经插入的插值点，并更新位置至最新

                var removedPointsStart = _prevInsertedPointInNewLine;
                // Drops the nodes from the previous inserted point up to point.Pos, including the
                // old closing node, and puts back prevPoint, the new point and its closing node,
                // in that order. Example on a first add: [start] becomes [start, point,
                // under@point], and the front push below makes it [under@start, start, point,
                // under@point].
                var removedPointsEnd = MoveRightFindMostLeftNodePosGreaterThanX(point.Pos, _prevInsertedPointInNewLine, _newLineParam);

                _newLineParam.RemoveNodes(removedPointsStart, removedPointsEnd);

                _newLineParam.InsertBeforeTheNode(removedPointsEnd, _prevPoint);

                _prevInsertedPointInNewLine = _newLineParam.InsertBeforeTheNode(removedPointsEnd, point);

                _newLineParam.InsertBeforeTheNode(removedPointsEnd, rightPoint);

                //3.在所有的点之前插入起始位置，保证第一个点的位置无误
                if (isTheFirstAddedPoint) {
                    // When the original has several nodes at the start pos, the opening node takes
                    // the first one's value instead of an interpolated one.
                    if (_isMultiNodesExistsAtStartPosInOriLine) {
                        _newLineParam.PushFront(_firstNodeAtStartPosInOriLine.Value);
                    } else {
                        _newLineParam.PushFront(theFirstInterpPoint);
                    }
                }
            } else {

                //二、！！向前编辑（即X坐标减少）
                //1.更新插值点的值为和原曲线上的值相等

                //一片右边的插值点始终保持和原曲线一致
                if (point.Pos <= _leftOutOfNewPointsInOriLine.Value.Pos) {
                    //如果新添加的点位置比参考点的更靠左了，则需要继续向左查找可以参考的边界范围
                    _leftOutOfNewPointsInOriLine = MoveLeftFindMostRightNodePosLessThanX(point.Pos, _leftOutOfNewPointsInOriLine, _oriLineParam);
                    // Left of _left: it moves to the last original node before point.Pos and is
                    // interpolated with its next node.
                    rightPoint.Clone(GetInterpolationNode(_leftOutOfNewPointsInOriLine.Value, _leftOutOfNewPointsInOriLine.Next.Value, point.Pos));
                } else if (point.Pos <= _newLineParam.Begin.Value.Pos) {
                    //如果新添加的点的位置没有比新曲线的点更靠左，则不需要修改参考点，直接使用
                    rightPoint.Clone(GetInterpolationNode(_leftOutOfNewPointsInOriLine.Value, _leftOutOfNewPointsInOriLine.Next.Value, point.Pos));
                } else {
                    //新的添加的点的位置已经比插值后的端点还小了，则查找插值后的新编辑曲线中边界范围即可
                    var itBaseNode = MoveLeftFindMostRightNodePosLessThanX(point.Pos, _prevInsertedPointInNewLine, _newLineParam);
                    rightPoint.Clone(GetInterpolationNode(itBaseNode.Value, itBaseNode.Next.Value, point.Pos));
                }

                var removedPointsStartItr = _prevInsertedPointInNewLine;
                // Finds the leftmost node, at or right of point.Pos, in the run that ends at the
                // previous inserted point. Removing up to but not including that point drops the
                // old opening node and any drawn nodes the stroke passes back over.
                var removedPointsEndItr = MoveLeftFindMostLeftNodePosGreaterOrEqualThanX(point.Pos, _prevInsertedPointInNewLine, _newLineParam);

                _newLineParam.RemoveNodes(removedPointsEndItr, removedPointsStartItr);

                //3.在所有的点之前插入起始位置，保证第一个点的位置无误
                if (isTheFirstAddedPoint) {
                    // The first add going left mirrors the right case: [start] becomes
                    // [under@point, point, start, under@start].
                    _newLineParam.PushBack(theFirstInterpPoint);
                    _prevInsertedPointInNewLine = _newLineParam.PushFront(point);
                    _newLineParam.PushFront(rightPoint);
                } else {
                    _prevInsertedPointInNewLine = _newLineParam.InsertBeforeTheNode(_prevInsertedPointInNewLine, point);
                    _newLineParam.InsertBeforeTheNode(_prevInsertedPointInNewLine, rightPoint);
                }
            }

            //有要插入的节点（最后一个插入的点不为空）
            if (insertNodes != null && insertNodes.Length() > 0) {
                //新的输出节点
                var itInsertPoint = _prevInsertedPointInNewLine;
                // _prevPoint still holds the previous point here. Going left, the new point comes
                // before the previous one, so stepping to Next puts the inserted nodes between the
                // two points in either direction; insertNodes is emptied.
                if (_prevPoint.Pos > point.Pos) {
                    itInsertPoint = itInsertPoint.Next;
                }
                _newLineParam.ExtractSrcNodesAndInsertBeforeTheNode(itInsertPoint, insertNodes);
            }

            _prevPoint.Clone(point);
        }

        /// <summary>
        /// Restarts from the stored start and adds one point, so the new line becomes a straight
        /// stroke from start to point and any earlier middle points are dropped.
        /// </summary>
        public void UpdateNewPoint(LineParamNode point) {
            _newLineParam.Clear();
            this.SetStartPoint(_startPoint);
            this.AddNewPoint(point);
        }

        /// <summary>
        /// self defined function
        /// </summary>
        /// <param name="leftPoint"></param>
        /// <param name="rightPoint"></param>
        /// <param name="interpPos"></param>
        /// <returns></returns>
        private LineParamNode GetInterpolationNode(LineParamNode leftPoint, LineParamNode rightPoint, int interpPos) {
            LineParamNode result = new LineParamNode(interpPos, 0);
            // Equal positions would divide by zero, so the left value is taken. Otherwise ratio is
            // the left value's weight: left (0,100), right (20,200) and pos 5 give ratio 0.75 and
            // value 125. The result is cast to short, so values outside its range wrap.
            if (leftPoint.Pos == rightPoint.Pos) {
                result.Value = leftPoint.Value;
            } else {
                var ratio = (float)(rightPoint.Pos - interpPos) / (float)(rightPoint.Pos - leftPoint.Pos);
                result.Value = (short)(ratio * leftPoint.Value + (1f - ratio) * rightPoint.Value);
            }

            return result;
        }

        /// <summary>
        /// 从左往右移动，直到找到某个节点的pos严格大于给定的位置
        /// </summary>
        /// <param name="xPos"></param>
        /// <param name="fromNode"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        private LinkedListNode<LineParamNode> MoveRightFindMostLeftNodePosGreaterThanX(int xPos, LinkedListNode<LineParamNode> fromNode, LineParam line) {
            // The test starts with fromNode itself and returns the first node from there whose Pos
            // exceeds xPos, or End if none does.
            var it = fromNode;
            for (; it != line.End; it = it.Next) {
                if (it.Value.Pos > xPos) {
                    break;
                }
            }
            return it;
        }

        /// <summary>
        /// 从右往左移动，直到遇到比它的pos严格小于给定的位置
        /// </summary>
        /// <param name="xPos"></param>
        /// <param name="fromNode"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        private LinkedListNode<LineParamNode> MoveLeftFindMostLeftNodePosGreaterOrEqualThanX(int xPos, LinkedListNode<LineParamNode> fromNode, LineParam line) {
            // Returns the leftmost node of the run at or right of xPos that ends at fromNode, or
            // Begin when Begin.Pos is at least xPos. If fromNode itself is below xPos, the result
            // is fromNode.Next.
            var it = fromNode;
            for (; it != line.Begin; it = it.Previous) {
                if (it.Value.Pos < xPos) {
                    break;
                }
            }
            if (it == line.Begin) {
                if (it.Value.Pos < xPos) {
                    it = it.Next;
                }
            } else {
                it = it.Next;
            }
            return it;
        }

        /// <summary>
        /// 从右往左移动，直到遇到比它的pos严格小于给定的位置
        /// </summary>
        /// <param name="xPos"></param>
        /// <param name="fromNode"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        private LinkedListNode<LineParamNode> MoveLeftFindMostRightNodePosLessThanX(int xPos, LinkedListNode<LineParamNode> fromNode, LineParam line) {
            // Stops at the first node, from fromNode leftwards, whose Pos is below xPos; if none
            // is, it returns Begin even though Begin.Pos is not below xPos.
            var it = fromNode;
            for (; it != line.Begin; it = it.Previous) {
                if (it.Value.Pos < xPos) {
                    break;
                }
            }
            return it;
        }

    }
}

/*
 * Stores a parameter curve as (Pos, Value) nodes in a LinkedList in Pos order, with one extra
 * sentinel node last. Begin to End walks the real nodes, Length leaves the sentinel out, and
 * several nodes may share a Pos to form a vertical step. Position lookups binary-search a cached
 * array of the list nodes, which is rebuilt only when _isChanged is set, so each mutating method
 * sets that flag. Range edits move the list nodes themselves between lines instead of copying
 * them. InterpValueAtPos reads the curve through a cursor kept between calls, and InitLinearInterp
 * resets it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using SingingTool.Const;
using SingingTool.Model.Serialize;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace SingingTool.Model.Line {
    /// <summary>
    /// Binary serialization goes through ISerializable below, so the nodes are stored as one packed
    /// byte array rather than as fields.
    /// </summary>
    [Serializable]//@NOTICE 如果是 有继承关系的类，如果需要序列化，则每个类都需要标记Serializable，
    [JsonConverter(typeof(LineParamJsonConverter))]
    public class LineParam : ISerializable {
        #region 构造

        /// <summary>
        /// Even an empty line holds one node, the sentinel that End returns and PushBack inserts
        /// before; loops stop at End, so its Pos and Value are never read as curve data.
        /// </summary>
        public LineParam() {
            _nodeLinkedList.AddLast(new LineParamNode());
        }

        public void PrintForDebug(string tag) {
            string xLineStr = "x=[";
            string yLineStr = "y=[";
            for (var it = this.Begin; it != this.End; it = it.Next) {
                xLineStr += it.Value.Pos.ToString() + ",";
                yLineStr += it.Value.Value.ToString() + ",";
            }
            // Substring drops the trailing comma; on an empty line it drops the "[" instead, so
            // the output reads "x=]".
            xLineStr = xLineStr.Substring(0, xLineStr.Length - 1);
            yLineStr = yLineStr.Substring(0, yLineStr.Length - 1);
            xLineStr += "]";
            yLineStr += "]";
            Debug.Print(tag + ":" + xLineStr);
            Debug.Print(tag + ":" + yLineStr);

        }

        public void PrintArrayForDebug(string tag) {
            string printValue = "";
            for (var it = this.Begin; it != this.End; it = it.Next) {
                printValue += string.Format("[{0},{1}],",
                    it.Value.Pos, it.Value.Value.ToString());
            }

        }

        #region 序列化部分

        /// <summary>
        /// Use to serialize
        /// </summary>
        protected LineParam(SerializationInfo info, StreamingContext context) {
            // Field initializers have already made the list, but without a sentinel; Unpack starts
            // with Clear, which adds it, and then pushes the stored nodes in their stored order.
            var bytes = (byte[])info.GetValue(_serializationName, typeof(byte[]));
            LineParamBinaryPackager.Unpack(bytes, this);
        }

        /// <summary>
        /// use to serialize
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context) {
            var bytes = LineParamBinaryPackager.Pack(this);

            info.AddValue(_serializationName, bytes);
        }


        /// <summary>
        /// _isChanged marks _listForFastSearch as stale. It starts true so the first search builds
        /// the index, and every method that adds, removes or moves nodes sets it again.
        /// </summary>
        protected bool _isChanged = true;
        readonly string _serializationName = "LineParam";
        #endregion

        #endregion

        #region 属性

        /// <summary>
        /// Begin equals End when the line has no real nodes.
        /// </summary>
        public LinkedListNode<LineParamNode> Begin => _nodeLinkedList.First;
        public LinkedListNode<LineParamNode> End => _nodeLinkedList.Last;
        /// <summary>
        /// Back is the last real node; on an empty line it throws rather than hand out the
        /// sentinel.
        /// </summary>
        public LineParamNode Back => End.Previous == null ? throw new Exception("lineParam's empty.") : End.Previous.Value;

        #endregion

        #region 方法

        public int Length() => _nodeLinkedList.Count - 1;

        #region 插入

        /// <summary>
        /// Moves the list nodes in [fromSrcNode, toSrcNode) out of their own list to just before
        /// theNode, in the same order. Next is read before the removal, because removing a node
        /// detaches it. Only this line is marked changed here; the public overload marks the
        /// source.
        /// </summary>
        private void ExtractSrcNodesAndInsertBeforeTheNode(
            LinkedListNode<LineParamNode> theNode,
            LinkedListNode<LineParamNode> fromSrcNode,
            LinkedListNode<LineParamNode> toSrcNode) {
            var srcList = fromSrcNode.List;
            for (var i = fromSrcNode; i != toSrcNode;) {
                var temp = i.Next;
                srcList.Remove(i);
                _nodeLinkedList.AddBefore(theNode, i);
                i = temp;
            }
            this._isChanged = true;
        }
        /// <summary>
        /// 把srcLineParam中的所有节点移到theNode之前
        /// </summary>
        /// <param name="theNode"></param>
        /// <param name="srcLineParam"></param>
        public void ExtractSrcNodesAndInsertBeforeTheNode(LinkedListNode<LineParamNode> theNode, LineParam srcLineParam) {
            // An empty source moves nothing. Otherwise every real node moves, leaving the source
            // with only its sentinel.
            if (srcLineParam.Length() > 0) {
                this.ExtractSrcNodesAndInsertBeforeTheNode(theNode, srcLineParam.Begin, srcLineParam.End);
                srcLineParam._isChanged = true;
            }
        }

        /// <summary>
        /// 按顺序插入指定位置的节点之前
        /// </summary>
        /// <param name="theNode"></param>
        /// <param name="newParamNode"></param>
        /// <returns></returns>
        public LinkedListNode<LineParamNode> InsertBeforeTheNode(
            LinkedListNode<LineParamNode> theNode, LineParamNode newParamNode) {
            // Nothing checks the order: the caller must pick a theNode that keeps the line sorted
            // by Pos.
            _isChanged = true;
            return _nodeLinkedList.AddBefore(theNode, newParamNode);
        }

        #endregion

        /// <summary>
        /// Moves [fromNode, toNode) into a new line and returns it, while toNode stays here;
        /// passing End as toNode takes everything from fromNode on.
        /// </summary>
        public LineParam ExtractNodes(LinkedListNode<LineParamNode> fromNode, LinkedListNode<LineParamNode> toNode) {
            var extractedLine = new LineParam();
            for (var iNode = fromNode; iNode != toNode;) {
                var temp = iNode.Next;
                _nodeLinkedList.Remove(iNode);
                extractedLine.PushBack(iNode);
                iNode = temp;
            }
            _isChanged = true;
            return extractedLine;
        }

        /// <summary>
        /// Same range rule as ExtractNodes, but the nodes are dropped; fromNode equal to toNode
        /// removes nothing.
        /// </summary>
        public void RemoveNodes(LinkedListNode<LineParamNode> fromNode, LinkedListNode<LineParamNode> toNode) {
            for (var iNode = fromNode; iNode != toNode;) {
                var temp = iNode.Next;
                _nodeLinkedList.Remove(iNode);
                iNode = temp;
            }
            _isChanged = true;
        }
        public void RemoveNode(LinkedListNode<LineParamNode> node) {
            _nodeLinkedList.Remove(node);
            _isChanged = true;
        }

        /// <summary>
        /// Places a detached node after the last node with a smaller Pos, so it goes ahead of any
        /// nodes already at its Pos, or first when none is smaller. Example: pos 10 put into
        /// 0,10,20 lands between 0 and the old 10.
        /// </summary>
        public void InsertNodeInOrder(LinkedListNode<LineParamNode> node) {
            var leftNode = GetMostRightNodePosLessThanX(node.Value.Pos);
            if (leftNode == null) {
                _nodeLinkedList.AddFirst(node);
            } else {
                _nodeLinkedList.AddAfter(leftNode, node);
            }
            _isChanged = true;
        }

        /// <summary>
        /// reset node
        /// </summary>
        /// <param name="node"></param>
        /// <param name="newParamNode"></param>
        public void ResetNodeInside(LinkedListNode<LineParamNode> node, LineParamNode newParamNode) {
            // Removing first also marks the index stale, so the search that re-inserts the node
            // does not find it at its old place.
            this.RemoveNode(node);
            node.Value = newParamNode;
            this.InsertNodeInOrder(node);
        }

        public void ResetNodeValueKeepPos(LinkedListNode<LineParamNode> node, int newValue) {
            // The old next node is the anchor for putting the node back in the same slot; a real
            // node always has one, since the sentinel follows it.
            LinkedListNode<LineParamNode> oldNextNode = node.Next;
            this.RemoveNode(node);
            var newNode = new LineParamNode() {
                Pos = node.Value.Pos,
                Value = newValue
            };
            node.Value = newNode;
            _nodeLinkedList.AddBefore(oldNextNode, node);
            this._isChanged = true;
        }

        public LinkedListNode<LineParamNode> PushBack(LineParamNode newParam) {
            _isChanged = true;
            // Going before the sentinel makes the node the last real one; keeping Pos order is up
            // to the caller, as it is for PushFront.
            return _nodeLinkedList.AddBefore(_nodeLinkedList.Last, newParam);
        }

        public void PushBack(LinkedListNode<LineParamNode> newParamNode) {
            _isChanged = true;
            _nodeLinkedList.AddBefore(_nodeLinkedList.Last, newParamNode);
        }

        public LinkedListNode<LineParamNode> PushFront(LineParamNode newParam) {
            _isChanged = true;
            return _nodeLinkedList.AddFirst(newParam);
        }

        public void PushFront(LinkedListNode<LineParamNode> newParamNode) {
            _isChanged = true;
            _nodeLinkedList.AddFirst(newParamNode);
        }

        public void Clear() {
            // Clearing also drops the sentinel, so a fresh one is added back.
            _nodeLinkedList.Clear();
            _nodeLinkedList.AddLast(new LineParamNode());
            _isChanged = true;
        }

        public void Clone(LineParam other) {
            // Cloning from itself would clear the source before reading it. Other's values,
            // sentinel included, are appended in order, so this line ends up with list nodes of
            // its own.
            if (this == other) return;
            _nodeLinkedList.Clear();
            foreach (var item in other._nodeLinkedList) {
                this._nodeLinkedList.AddLast(item);
            }
            _isChanged = true;
        }

        /// <summary>
        /// 尝试查找在 (-∞，xPos) 范围内的最大的那个节点，
        /// 若没有找到返回 null
        /// </summary>
        /// <param name="xPos"></param>
        /// <returns></returns>
        public LinkedListNode<LineParamNode> GetMostRightNodePosLessThanX(int xPos) {
            LinkedListNode<LineParamNode> foundNode = null;
            // The index holds only real nodes, in list order, and is rebuilt only after a change.
            if (this._isChanged) {
                _listForFastSearch.Clear();
                for (var itNode = _nodeLinkedList.First; itNode != _nodeLinkedList.Last; itNode = itNode.Next) {
                    _listForFastSearch.Add(itNode);
                }
                _isChanged = false;
            }
            //搜索需要添加的位置，【二分法】
            var searchPointNode = new LinkedListNode<LineParamNode>(new LineParamNode(xPos, 0));//无关的参数，只需要pos
            var caparer = new LineParamPosComparer();

            int index = _listForFastSearch.BinarySearch(searchPointNode, caparer);
            // On a miss BinarySearch returns the complement of the insertion point, and ~ turns it
            // into the index of the first node with a larger Pos.
            if (index < 0) {
                index = ~index;
            }
            if (index > 0) {
                // On a hit BinarySearch may land anywhere in a run of equal Pos, so the walk goes
                // left past the whole run. Example: with 0,10,10,20, xPos 10 gives the node at 0,
                // xPos 15 gives the second 10, and xPos 0 or less gives null.
                if (index < _listForFastSearch.Count && _listForFastSearch[index].Value.Pos == xPos) {
                    while (index >= 0 && _listForFastSearch[index].Value.Pos == xPos) {
                        index--;
                    }
                    if (index >= 0) {
                        foundNode = _listForFastSearch[index];
                    } else {
                        foundNode = null;
                    }
                } else {
                    foundNode = _listForFastSearch[index - 1];
                }
            } else {
                foundNode = null;
            }

            return foundNode;
        }


        /// <summary>
        /// 替换区间内的参数节点（范围为：左边开区间，右边闭区间）
        /// </summary>
        /// <param name="rangeStartPos">新编辑器内绝对坐标的开始位置</param>
        /// <param name="rangeEndPos">新编辑器内绝对坐标的结束位置</param>
        /// <param name="insertedNodeList"></param>
        /// <returns></returns>
        public LineParam ReplaceParamNodesInPosRange(
            int rangeStartPos, int rangeEndPos, LineParam insertedNodeList) {
            // This is the first node with Pos at or after rangeStartPos. Some node must lie left
            // of rangeStartPos, or the search returns null and .Next throws.
            var oliginalLeftNode = this.GetMostRightNodePosLessThanX(rangeStartPos).Next;
            var editorRightEdgeNodes = this.GetMostRightNodePosLessThanX(rangeEndPos);
            //若右边界位置有多个节点,把它们都放入移除的列表内
            while (editorRightEdgeNodes.Next.Value.Pos == rangeEndPos) {
                editorRightEdgeNodes = editorRightEdgeNodes.Next;
            }
            editorRightEdgeNodes = editorRightEdgeNodes.Next;

            var removedNodeList = this.ExtractNodes(oliginalLeftNode, editorRightEdgeNodes);
            // insertedNodeList is emptied, because its nodes move into this line.
            this.ExtractSrcNodesAndInsertBeforeTheNode(editorRightEdgeNodes, insertedNodeList);

            _isChanged = true;

            return removedNodeList;
        }

        /// <summary>
        /// 从一个索引开始到结束的节点偏移节点的pos（保持节点位置不变）
        /// </summary>
        /// <param name="posOffset"></param>
        /// <param name="rangeFromIndex"></param>
        /// <param name="rangeToIndex"></param>
        public void OffsetNodesPosInRange(int posOffset, int rangeFromIndex, int rangeToIndex) {
            // Indexes count real nodes from 0; a negative, reversed or too large pair leaves the
            // line untouched.
            if (rangeFromIndex >= 0 && rangeToIndex >= rangeFromIndex && rangeToIndex < _nodeLinkedList.Count - 1) {

                //找到需要偏移的范围区间
                LinkedListNode<LineParamNode> rangeFromNode = _nodeLinkedList.First;
                int index = 0;
                while (index < rangeFromIndex) {
                    rangeFromNode = rangeFromNode.Next;
                    ++index;
                }

                // Walking back Count-2-rangeToIndex steps from the sentinel ends on the node after
                // rangeToIndex, which is the exclusive stop. Example: with four real nodes Count
                // is 5, and rangeToIndex 2 takes one step back, to index 3.
                LinkedListNode<LineParamNode> rangeToNode = _nodeLinkedList.Last;
                int reverseIndex = 0;
                while (reverseIndex < _nodeLinkedList.Count - 2 - rangeToIndex) {
                    rangeToNode = rangeToNode.Previous;
                    ++reverseIndex;
                }

                //删除节点重新插入以保持排序
                LinkedListNode<LineParamNode> itNode;
                // Each shifted value goes back in a new list node in the same slot. Nothing
                // re-sorts the line, so an offset that carries a node past a neighbour leaves it
                // out of order for the binary search.
                do {
                    itNode = rangeFromNode.Next;
                    LineParamNode nodeValue = rangeFromNode.Value;
                    nodeValue.Pos += posOffset;
                    _nodeLinkedList.Remove(rangeFromNode);
                    rangeFromNode = _nodeLinkedList.AddBefore(itNode, nodeValue);

                    rangeFromNode = itNode;
                } while (itNode != rangeToNode);
                _isChanged = true;
            }
        }

        /// <summary>
        /// 偏移所有节点的位置和值（保持节点位置不变），排除某个值
        /// </summary>
        /// <param name="posOffset"></param>
        /// <param name="valueOffset"></param>
        /// <param name="excludeValue"></param>
        public void OffsetNodesPosValue(int posOffset, int valueOffset, int excludeValue) {
            // All real nodes move by the same posOffset, so their order holds. A node whose Value
            // equals excludeValue keeps its Value, and each node is replaced in its own slot as
            // above.
            LinkedListNode<LineParamNode> itNode = _nodeLinkedList.First;
            LinkedListNode<LineParamNode> endNode = _nodeLinkedList.Last;
            while (itNode != endNode) {
                LinkedListNode<LineParamNode> tempNode = itNode.Next;
                LineParamNode nodeValue = itNode.Value;
                nodeValue.Pos += posOffset;
                if (nodeValue.Value != excludeValue)
                    nodeValue.Value += valueOffset;
                _nodeLinkedList.Remove(itNode);
                itNode = _nodeLinkedList.AddBefore(tempNode, nodeValue);
                itNode = itNode.Next;
            }
            _isChanged = true;
        }

        #region 插值部分

        /// <summary>
        /// 重置插值迭代器的位置，插值要求查询递增或递减，移动查询点后需重置位置
        /// </summary>
        public void InitLinearInterp() {
            // With End as the cursor, the next InterpValueAtPos finds its segment by binary
            // search. Calling this after edits keeps the method from using a cursor node that may
            // have left the line.
            _itRightNode = this.End;
        }

        /// <summary>
        /// 此方法会改变该对象本身的参数，注意使用场景
        /// Get the value associated with the specified pos. 
        /// </summary>
        /// <param name="pos">The pos whose value to get.</param>
        /// <returns>when the pos does not present or there is not enough point to find </returns>
        public int InterpValueAtPos(int pos) {
            // With fewer than two nodes nothing can be interpolated and 0 comes back; before the
            // first Pos or after the last, the end values are held flat.
            if (this.Length() <= 1) return 0;

            if (pos <= this.Begin.Value.Pos) {
                return this.Begin.Value.Value;
            } else if (pos >= this.Back.Pos) {
                return this.Back.Value;
            } else {
                // _itRightNode is the first node with Pos greater than the last pos asked for, so
                // queries that move slowly or rightwards reuse it without a search.
                if (_itRightNode == null || _itRightNode == this.End) {
                    //0.第一插值处理，（未初始化，或者插值曲线使用完毕）
                    var itLeftNewNode = GetMostRightNodePosLessThanX(pos);
                    if (itLeftNewNode == null) {
                        _itRightNode = this.End;
                    } else {
                        _itRightNode = itLeftNewNode.Next;
                    }
                } else {
                    // Moving right, the walk goes on from the cursor. Moving left, the cursor is
                    // kept while its left neighbour is still at or before pos; otherwise the scan
                    // starts again from Begin.
                    if (_itRightNode.Value.Pos <= pos) {
                        //递增
                        for (var itNode = _itRightNode; itNode != this.End; itNode = itNode.Next) {
                            if (itNode.Value.Pos > pos) {
                                _itRightNode = itNode;
                                break;
                            }
                        }
                    } else {
                        //递减
                        if (_itRightNode.Previous.Value.Pos > pos) {
                            for (var itNode = this.Begin; itNode != this.End; itNode = itNode.Next) {
                                if (itNode.Value.Pos > pos) {
                                    _itRightNode = itNode;
                                    break;
                                }
                            }
                        }
                    }
                }
                int intValue = 0;
                // Here the right node's Pos is always greater than its left neighbour's, so the
                // division is never by zero, and at a step the later value of the run is used.
                // Example: left (10,100), right (20,200) and pos 15 give 100*5/10+100 = 150,
                // truncated to int.
                if (_itRightNode != this.End) {
                    var itLeftNode = _itRightNode.Previous;
                    intValue = (int)((float)(_itRightNode.Value.Value - itLeftNode.Value.Value) * (float)(pos - itLeftNode.Value.Pos) / (_itRightNode.Value.Pos - itLeftNode.Value.Pos) + itLeftNode.Value.Value);
                }
                return intValue;
            }
        }
        #endregion

        #endregion

        #region 成员变量

        /// <summary>
        /// Nodes sorted by Pos, with the sentinel last.
        /// </summary>
        private LinkedList<LineParamNode> _nodeLinkedList = new LinkedList<LineParamNode>();

        private LinkedListNode<LineParamNode> _itRightNode;
        /// <summary>
        /// 为了快速搜索，使用记录索引的列表
        /// </summary>
        List<LinkedListNode<LineParamNode>> _listForFastSearch = new List<LinkedListNode<LineParamNode>>();

        #endregion

    }

}

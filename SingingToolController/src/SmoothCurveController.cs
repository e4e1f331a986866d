using System;
using System.Collections.Generic;
using SingingTool.Model.Line;
using SingingTool.Model.SmoothCurve;

namespace SingingTool.Controller
{
    /// <summary>
    /// Anchors placed one by one and the smooth curve through them (a cubic Hermite spline whose
    /// slope at each anchor follows its neighbours); submitting writes the curve into a line.
    /// </summary>
    public abstract partial class SmoothCurveController
    {
        private readonly List<SmoothCurveNode> _nodes = new List<SmoothCurveNode>();

        /// <summary>
        /// Sorted by position.
        /// </summary>
        public IReadOnlyList<ISmoothCurveNode> CurveNodeList => _nodes;

        public void AddNode(int pos, int value)
        {
            _nodes.Add(new SmoothCurveNode { Pos = pos, Value = ClampValue(value) });
            _nodes.Sort((a, b) => a.Pos.CompareTo(b.Pos));
            RaiseNodesChanged();
        }

        public void MoveNode(ISmoothCurveNode node, int pos, int value)
        {
            var moved = (SmoothCurveNode)node;
            moved.Pos = pos;
            moved.Value = ClampValue(value);
            _nodes.Sort((a, b) => a.Pos.CompareTo(b.Pos));
            RaiseNodeMoved();
        }

        public void DeleteNode(ISmoothCurveNode node)
        {
            if (_nodes.Remove((SmoothCurveNode)node))
            {
                RaiseNodesChanged();
            }
        }

        /// <summary>
        /// Raises the change even when there were no anchors: the boards show or hide themselves
        /// on it when the edited type or the input mode changes.
        /// </summary>
        public void DeleteAllNodes()
        {
            _nodes.Clear();
            RaiseNodesChanged();
        }

        /// <summary>
        /// Points of the curve every minStep positions (at least 1) over the part of
        /// [startPos, endPos] that the anchors span, its end included; empty below two anchors.
        /// </summary>
        public IList<LineParamNode> GetSmoothCurvePointListInRange(int startPos, int endPos, int minStep)
        {
            var points = new List<LineParamNode>();
            if (_nodes.Count < 2)
            {
                return points;
            }
            int step = Math.Max(1, minStep);
            int from = Math.Max(startPos, _nodes[0].Pos);
            int to = Math.Min(endPos, _nodes[_nodes.Count - 1].Pos);
            for (int pos = from; pos < to; pos += step)
            {
                points.Add(new LineParamNode(pos, ValueAt(pos)));
            }
            if (from <= to)
            {
                points.Add(new LineParamNode(to, ValueAt(to)));
            }
            return points;
        }

        /// <summary>
        /// Writes the curve over the anchors' span into the line, a point every tolerancePos
        /// positions, joined at both ends to the line's values there; one undoable step.
        /// </summary>
        public void SubmitEditCurve(int tolerancePos)
        {
            LineParam line = GetEditedLine();
            if (line == null || _nodes.Count < 2)
            {
                return;
            }
            int startPos = _nodes[0].Pos;
            int endPos = _nodes[_nodes.Count - 1].Pos;
            line.InitLinearInterp();
            var stroke = new LineParam();
            stroke.PushBack(new LineParamNode(startPos, line.InterpValueAtPos(startPos)));
            foreach (var point in GetSmoothCurvePointListInRange(startPos, endPos, tolerancePos))
            {
                stroke.PushBack(point);
            }
            stroke.PushBack(new LineParamNode(endPos, line.InterpValueAtPos(endPos)));
            EditLine(stroke);
        }

        private int ValueAt(int pos)
        {
            int i = 0;
            while (i < _nodes.Count - 2 && pos > _nodes[i + 1].Pos)
            {
                i++;
            }
            double h = _nodes[i + 1].Pos - _nodes[i].Pos;
            if (h <= 0)
            {
                return _nodes[i + 1].Value;
            }
            double t = (pos - _nodes[i].Pos) / h;
            double t2 = t * t, t3 = t2 * t;
            double value = (2 * t3 - 3 * t2 + 1) * _nodes[i].Value + (t3 - 2 * t2 + t) * h * Slope(i)
                + (-2 * t3 + 3 * t2) * _nodes[i + 1].Value + (t3 - t2) * h * Slope(i + 1);
            return ClampValue((int)Math.Round(value));
        }

        private double Slope(int i)
        {
            var left = _nodes[Math.Max(0, i - 1)];
            var right = _nodes[Math.Min(_nodes.Count - 1, i + 1)];
            int dPos = right.Pos - left.Pos;
            return dPos == 0 ? 0 : (double)(right.Value - left.Value) / dPos;
        }

        protected abstract int ClampValue(int value);

        protected abstract LineParam GetEditedLine();

        protected abstract void EditLine(LineParam stroke);

        protected abstract void RaiseNodesChanged();

        protected abstract void RaiseNodeMoved();
    }
}

using System;
using SingingTool.Library.RedoUndo;
using SingingTool.Model.Extensions;
using SingingTool.Model.Line;

namespace SingingTool.Controller.RedoUndo
{
    /// <summary>
    /// One edit of a parameter line: the stroke's nodes replace the line's nodes from the stroke's
    /// first to its last position; undo puts the replaced nodes back.
    /// </summary>
    public class LineParamEditAction : ToolAction
    {
        private readonly LineParam _line;
        private readonly LineParam _newNodes = new LineParam();
        private readonly int _startPos;
        private readonly int _endPos;
        private readonly Action _changed;
        private LineParam _removedNodes;

        public LineParamEditAction(LineParam line, LineParam stroke, Action changed)
        {
            _line = line;
            _newNodes.Clone(stroke);
            _startPos = stroke.Begin.Value.Pos;
            _endPos = stroke.Back.Pos;
            _changed = changed;
        }

        public override void Do()
        {
            _removedNodes = _line.ReplaceParamNodesInPosRange(_startPos, _endPos, _newNodes.Copy());
            _changed();
        }

        public override void Undo()
        {
            _line.ReplaceParamNodesInPosRange(_startPos, _endPos, _removedNodes.Copy());
            _changed();
        }
    }
}

using System;
using SingingTool.Library.RedoUndo;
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
            _removedNodes = _line.ReplaceParamNodesInPosRange(_startPos, _endPos, Copy(_newNodes));
            _changed();
        }

        public override void Undo()
        {
            _line.ReplaceParamNodesInPosRange(_startPos, _endPos, Copy(_removedNodes));
            _changed();
        }

        /// <summary>
        /// Replacing moves the nodes out of the list it is given, so each pass gets a copy.
        /// </summary>
        private static LineParam Copy(LineParam src)
        {
            var copy = new LineParam();
            copy.Clone(src);
            return copy;
        }
    }
}

using System;

namespace SingingTool.Model.Line {
    /// <summary>
    /// One point of a parameter curve. A value type: the curve code copies a node, changes the
    /// copy and puts it back.
    /// </summary>
    [Serializable]
    public struct LineParamNode {
        public LineParamNode(int pos, int value) {
            Pos = pos;
            Value = value;
        }

        public int Pos { get; set; }

        public int Value { get; set; }

        public void Clone(LineParamNode other) {
            Pos = other.Pos;
            Value = other.Value;
        }
    }
}

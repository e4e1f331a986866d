/*
 * Tests LineParam, a linked list of (pos, value) nodes. Nodes walks from Begin up to, but not
 * including, End. Line builds a line by appending points in the order given. The tests cover
 * merging pen strokes through SampleProject.Stroke, ordered insert, replacing a pos range, linear
 * interpolation, offsetting nodes, and a base64 round trip.
 */
using System.Collections.Generic;
using SingingTool.Const;
using SingingTool.Model;
using SingingTool.Model.Line;
using Xunit;

namespace SingingTool.Tests.Model
{
    public class LineParamTests
    {
        private static (int, int)[] Nodes(LineParam line)
        {
            var nodes = new List<(int, int)>();
            for (var node = line.Begin; node != line.End; node = node.Next)
            {
                nodes.Add((node.Value.Pos, node.Value.Value));
            }
            return nodes.ToArray();
        }

        private static LineParam Line(params (int Pos, int Value)[] points)
        {
            var line = new LineParam();
            foreach (var p in points)
            {
                // PushBack does not sort, so callers must give the points in pos order.
                line.PushBack(new LineParamNode(p.Pos, p.Value));
            }
            return line;
        }

        [Fact]
        public void PenStrokeLandsInTheLineAndJoinsItAtBothEnds()
        {
            var line = new SingingTrack().EditedPitchLine;
            int left = ToolConstValues.LineParamLeftBound, right = ToolConstValues.LineParamRightBound;

            SampleProject.Stroke(line, (100, 6000), (200, 6100), (300, 6200));
            // A new pitch line holds -100 at both bounds. The stroke joins it by dropping to -100
            // at pos 100 and at pos 300.
            Assert.Equal(new[] { (left, -100), (100, -100), (100, 6000), (200, 6100), (300, 6200), (300, -100), (right, -100) }, Nodes(line));
            line.InitLinearInterp();
            Assert.Equal(-100, line.InterpValueAtPos(50));
            // Pos 150 is halfway from (100, 6000) to (200, 6100), which gives 6050. Pos 250 gives
            // 6150 in the same way.
            Assert.Equal(6050, line.InterpValueAtPos(150));
            Assert.Equal(6150, line.InterpValueAtPos(250));

            // A stroke drawn right to left over the edit replaces what lies under it.
            SampleProject.Stroke(line, (250, 7000), (150, 6800));
            // The node at 200 is gone. The old curve is cut at 150 (6050) and at 250 (6150), and
            // the stroke is stored left to right.
            Assert.Equal(new[] { (left, -100), (100, -100), (100, 6000), (150, 6050), (150, 6800), (250, 7000), (250, 6150), (300, 6200), (300, -100), (right, -100) }, Nodes(line));
        }

        [Fact]
        public void InsertReplaceOffsetAndInterpolateKeepTheCurve()
        {
            var line = Line((0, 0), (100, 1000), (200, 0));
            // A node goes before the nodes already at its pos.
            line.InsertNodeInOrder(new LinkedListNode<LineParamNode>(new LineParamNode(100, 500)));
            Assert.Equal(new[] { (0, 0), (100, 500), (100, 1000), (200, 0) }, Nodes(line));

            // The range is open on the left and closed on the right; the removed nodes come back.
            var removed = line.ReplaceParamNodesInPosRange(50, 100, Line((60, 300), (90, 400)));
            // Both nodes at pos 100 fall inside (50, 100], while (0, 0) and (200, 0) stay.
            Assert.Equal(new[] { (100, 500), (100, 1000) }, Nodes(removed));
            Assert.Equal(new[] { (0, 0), (60, 300), (90, 400), (200, 0) }, Nodes(line));

            line.InitLinearInterp();
            // Pos 145 lies 55 of the 110 units from (90, 400) to (200, 0), so the value is 400 -
            // 200 = 200. Pos 75, halfway between (60, 300) and (90, 400), gives 350.
            Assert.Equal(200, line.InterpValueAtPos(145));
            Assert.Equal(350, line.InterpValueAtPos(75));
            // Both out-of-range positions give 0, which is also the value of each end node.
            Assert.Equal(0, line.InterpValueAtPos(-10));
            Assert.Equal(0, line.InterpValueAtPos(500));

            line.OffsetNodesPosValue(10, 5, 0);
            // Every pos moves by 10. The 300 and 400 nodes gain 5, while the two nodes at 0 stay
            // at 0.
            Assert.Equal(new[] { (10, 0), (70, 305), (100, 405), (210, 0) }, Nodes(line));
        }

        [Fact]
        public void PackedLineReadsBackAsItsPoints()
        {
            var line = Line((-5, 7), (3, -2));
            // Negative pos and value must come back unchanged from the base64 text.
            Assert.Equal(Nodes(line), Nodes(LineParamBase64Converter.FromBase64(LineParamBase64Converter.ToBase64(line))));
        }
    }
}

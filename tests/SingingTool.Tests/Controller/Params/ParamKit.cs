using System.Collections.Generic;
using System.Linq;
using SingingTool.Controller;
using SingingTool.Model;
using SingingTool.Model.Line;

namespace SingingTool.Tests.Controller.Params
{
    /// <summary>
    /// A fresh project whose active singing track gets the given notes, and the pen strokes the
    /// parameter boards build with LineParamEditMgr.
    /// </summary>
    internal static class ParamKit
    {
        public static SingingTrack NewTrack(params Note[] notes)
        {
            AppController.Instance.NewAppModel("");
            var track = (SingingTrack)AppController.Instance.GetActiveSingingTrack();
            foreach (var note in notes)
            {
                track.NoteList.Add(note);
            }
            return track;
        }

        /// <summary>
        /// Freehand: press at the first point, move through the rest.
        /// </summary>
        public static LineParam Freehand(LineParam line, params (int Pos, int Value)[] points)
        {
            var mgr = Press(line, points[0]);
            foreach (var p in points.Skip(1))
            {
                mgr.AddNewPoint(new LineParamNode(p.Pos, p.Value));
            }
            return mgr.NewLineParam;
        }

        /// <summary>
        /// Straight line or eraser: press at the first point, the stroke follows the last move.
        /// </summary>
        public static LineParam Straight(LineParam line, (int Pos, int Value) from, params (int Pos, int Value)[] moves)
        {
            var mgr = Press(line, from);
            foreach (var p in moves)
            {
                mgr.UpdateNewPoint(new LineParamNode(p.Pos, p.Value));
            }
            return mgr.NewLineParam;
        }

        private static LineParamEditMgr Press(LineParam line, (int Pos, int Value) p)
        {
            var mgr = new LineParamEditMgr();
            mgr.SetOriLineParam(line);
            mgr.ClearNewPoints();
            mgr.SetStartPoint(new LineParamNode(p.Pos, p.Value));
            return mgr;
        }

        public static int ValueAt(LineParam line, int pos)
        {
            line.InitLinearInterp();
            return line.InterpValueAtPos(pos);
        }

        public static List<(int, int)> Nodes(LineParam line)
        {
            var nodes = new List<(int, int)>();
            for (var n = line.Begin; n != line.End; n = n.Next)
            {
                nodes.Add((n.Value.Pos, n.Value.Value));
            }
            return nodes;
        }
    }
}

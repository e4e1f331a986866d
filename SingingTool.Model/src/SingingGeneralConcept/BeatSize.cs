/*
 * Holds a pair of integers that Json.NET writes as "Numerator" and "Denominator", the only members
 * opted in, and that prints as "X/Y".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace SingingTool.Model.SingingGeneralConcept
{
    [Serializable()]
    [JsonObject(MemberSerialization.OptIn)]
    public class BeatSize : IBeatSize
    {
        private int _x = 0;
        private int _y = 0;
        public BeatSize()
        {
        }

        public BeatSize(int x, int y)
        {
            _x = x;
            _y = y;
        }

        /// <summary>
        /// Compares both values rather than references, so 3/4 matches another 3/4; a null argument
        /// throws.
        /// </summary>
        public bool IsEqual(BeatSize b1) {return b1._x == _x && b1._y == _y; }

        [JsonProperty(PropertyName = "Numerator")]
        public int X { get => _x; set => _x = value; }
        [JsonProperty(PropertyName = "Denominator")]
        public int Y { get => _y; set => _y = value; }

        /// <summary>
        /// X=6, Y=8 gives "6/8".
        /// </summary>
        public override string ToString() { return $"{X}/{Y}"; }
    }
}

/*
 * Converts between timeline positions in pos and seconds over a tempo map that is constant within
 * each segment. Reset stores the tempos and precomputes when each segment begins in seconds, and
 * it skips that work when the list is unchanged. GetTime and GetPos then find the segment that
 * contains the input and convert linearly within it. Tempo values are scaled by 100, the list is
 * expected in ascending Pos order, and time 0 is taken at the first tempo's Pos.
 */
using SingingTool.Const;
using SingingTool.Model.SingingGeneralConcept;
using System.Collections.Generic;

namespace SingingTool.Model
{
    /// <summary>
    /// 应用使用的生成对应的单例接口完成Pos与时间的相互转换
    /// </summary>
    public class PosTimeConverter
    {
        private IList<ISongTempo> _tempos = new List<ISongTempo>();
        /// <summary>
        /// Start time in seconds of each tempo segment, index-aligned with _tempos; the first entry
        /// is always 0.
        /// </summary>
        private IList<float> _tempoTimes = new List<float>();

        /// <summary>
        /// 重置所有曲速
        /// </summary>
        public void Reset(ISongTempo headTempo)
        {
            // Only the head tempo's value is kept, placed at pos 0, so every conversion then runs
            // at one constant speed.
            IList<ISongTempo> tempoList = new List<ISongTempo>();
            tempoList.Add(new SongTempo(0, headTempo.Tempo));

            this.Reset(tempoList as IReadOnlyList<ISongTempo>);
        }

        /// <summary>
        /// 重置所有曲速
        /// </summary>
        public void Reset(IReadOnlyList<ISongTempo> tempoList)
        {
            bool isChanged = false;
            if (_tempos.Count != tempoList.Count)
            {
                isChanged = true;
            }
            else
            {
                for (int i = 0; i < tempoList.Count; i++)
                {
                    // Compares entry by entry with IsEqual. An equal list returns early and keeps
                    // the cached segment times.
                    if (!_tempos[i].IsEqual(tempoList[i]))
                    {
                        isChanged = true;
                        break;
                    }
                }
            }
            if (!isChanged)
            {
                return;
            }

            _tempos.Clear();
            foreach (var tempo in tempoList)
            {
                _tempos.Add(new SongTempo(tempo));
            }

            _tempoTimes.Clear();
            if (tempoList.Count > 0)
            {
                _tempoTimes.Add(0f);
                float time = 0f;
                for (int i = 1; i < tempoList.Count; i++)
                {
                    var leftTempo = _tempos[i - 1];
                    var rightTempo = _tempos[i];
                    float tempoValue = leftTempo.Tempo * 0.01f;
                    // Adds the length of the previous segment, with seconds per pos being 60 / bpm
                    // / NposPerQuarter. With a stored 12000 (120 bpm), a segment one quarter long,
                    // NposPerQuarter pos, adds 0.5 s.
                    time += (60.0f / tempoValue) / ToolConstValues.NposPerQuarter * (rightTempo.Pos - leftTempo.Pos);
                    _tempoTimes.Add(time);
                }
            }
        }

        /// <summary>
        /// 将Poa转换为时间（单位：秒）
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public float GetTime(float pos)
        {
            float time = 0f;
            if (_tempos.Count <= 0)
            {
                return time;
            }

            int index = 0;
            // Scans from the end for the last tempo that starts at or before pos. A pos before the
            // first tempo keeps index 0 and is extrapolated with the first tempo, which gives a
            // negative time.
            for (int i = _tempos.Count - 1; i >= 0; i--)
            {
                if (_tempos[i].Pos <= pos)
                {
                    index = i;
                    break;
                }
            }
            float leftTempoStartTime = _tempoTimes[index];
            var leftTempo = _tempos[index];
            float bpm = 0.01f * leftTempo.Tempo;
            time = GetTime(pos, leftTempo.Pos, leftTempoStartTime, bpm);
            return time;
        }

        private float GetTime(float pos, int leftTempoStartPos, float leftTempoStartTime, float bpm)
        {
            return leftTempoStartTime + 60.0f / bpm / ToolConstValues.NposPerQuarter * (pos - leftTempoStartPos);
        }

        /// <summary>
        /// 将时间（单位：秒）转换为Pos
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public float GetPos(float time)
        {
            float pos = 0f;
            if (_tempoTimes.Count <= 0)
            {
                return pos;
            }

            int index = 0;
            for (int i = _tempoTimes.Count - 1; i >= 0; i--)
            {
                if (_tempoTimes[i] <= time)
                {
                    index = i;
                    break;
                }
            }
            float leftTempoStartTime = _tempoTimes[index];
            var leftTempo = _tempos[index];
            float bpm = 0.01f * leftTempo.Tempo;
            pos = GetPos(time, leftTempoStartTime, leftTempo.Pos, bpm);
            return pos;
        }

        private float GetPos(float time, float leftTempoStartTime, int leftTempoStartPos, float bpm)
        {
            // The pos offset inside the segment is truncated to a whole number before the
            // segment's start pos is added. GetPos(GetTime(p)) can therefore return slightly less
            // than a fractional p.
            return (float)leftTempoStartPos + (int)((time - leftTempoStartTime) / (60.0f / bpm / ToolConstValues.NposPerQuarter));
        }
    }
}

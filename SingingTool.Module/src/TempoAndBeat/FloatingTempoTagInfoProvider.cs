/*
 * Tells the floating tag which tempo is in effect at a position and where the next tempo change
 * is, reading positions directly from the tempo list.
 */
namespace SingingTool.Module.TempoAndBeat
{
    class FloatingTempoTagInfoProvider : IFloatingTagInfoProvider
    {
        #region IFloatingTagInfoProvider

        /// <summary>
        /// Backward scan for the last tempo at or before fromPos; with none it falls back to
        /// position 0 and the first tempo's text, so the list must hold at least one entry.
        /// </summary>
        public void GetNearestLeftTagPosAndText(double fromPos, out int pos, out string text)
        {
            pos = 0;
            var tempoList = SingingTool.Controller.TempoController.Instance.GetTempoList();
            text = tempoList[0].ToString();
            for (int i = tempoList.Count - 1; i >= 0; i--)
            {
                int tmpPos = tempoList[i].Pos;
                if (tmpPos <= fromPos)
                {
                    pos = tmpPos;
                    text = tempoList[i].ToString();
                    break;
                }
            }
        }

        /// <summary>
        /// First tempo position at or after fromPos, or -1 if there is none; the forward scan
        /// relies on position order.
        /// </summary>
        public int GetNearestRightTagPos(double fromPos)
        {
            int ret = -1;
            var tempoList = SingingTool.Controller.TempoController.Instance.GetTempoList();
            foreach(var tempoElem in tempoList)
            {
                int pos = tempoElem.Pos;
                if(pos >= fromPos)
                {
                    ret = pos;
                    break;
                }
            }
            return ret;
        }
        #endregion
    }
}

/*
 * Tells the floating tag which time signature is in effect at a position and where the next one
 * starts, using each beat's bar start position.
 */
namespace SingingTool.Module.TempoAndBeat
{
    class FloatingBeatTagInfoProvider : IFloatingTagInfoProvider
    {
        #region IFloatingTagInfoProvider
        /// <summary>
        /// Scans backwards for the last beat starting at or before fromPos; if none qualifies it
        /// falls back to position 0 with the first beat's text, so the list must not be empty.
        /// </summary>
        public void GetNearestLeftTagPosAndText(double fromPos, out int pos, out string text)
        {
            pos = 0;
            var beaList = SingingTool.Controller.BeatController.Instance.GetBeatList();
            text = beaList[0].BeatSize.ToString();
            for (int i = beaList.Count - 1; i >= 0; i--)
            {
                int tmpPos = SingingTool.Controller.AppController.Instance.GetPosWithBarBeat(beaList[i].BarIndex, 0);
                if (tmpPos <= fromPos)
                {
                    pos = tmpPos;
                    text = beaList[i].BeatSize.ToString();
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the start of the first beat at or after fromPos, or -1 when none follows; the
        /// forward scan relies on the beats being in position order.
        /// </summary>
        public int GetNearestRightTagPos(double fromPos)
        {
            int ret = -1;
            var beaList = SingingTool.Controller.BeatController.Instance.GetBeatList();
            foreach(var beat in beaList)
            {
                int pos = Controller.AppController.Instance.GetPosWithBarBeat(beat.BarIndex, 0);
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

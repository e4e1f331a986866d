namespace SingingTool.Module.Dialogs
{
    /// <summary>
    /// 轨道选择界面的每一行数据
    /// </summary>
    public class SelectMidiTrackViewModel
    {
        /// <summary>
        /// 轨道编号
        /// </summary>
        private int _id;
        /// <summary>
        /// 轨道名
        /// </summary>
        private string _name;
        /// <summary>
        /// 音符数量
        /// </summary>
        private int _noteCount;

        /// <summary>
        /// 轨道编号
        /// </summary>
        public int Id
        {
            // Plain storage with no change notification, so the dialog reads each value once when
            // the row is bound; later changes are not shown.
            set { _id = value; }
            get { return _id; }
        }

        /// <summary>
        /// 轨道名
        /// </summary>
        public string TrackName
        {
            set { _name = value; }
            get { return _name; }
        }

        /// <summary>
        /// 音符数量
        /// </summary>
        public int NoteCount
        {
            set { _noteCount = value; }
            get { return _noteCount; }
        }
    }
}

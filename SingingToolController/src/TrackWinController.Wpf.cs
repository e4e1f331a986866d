using SingingTool.Library.UI;

namespace SingingTool.Controller
{
    public partial class TrackWinController
    {
        /// <summary>
        /// The track window's scroll and zoom figures; App sets it at start-up and the track views
        /// read it.
        /// </summary>
        public IScrollZoomInfoProvider TrackWinScrollZoomInfoProvider { get; set; }

        /// <summary>
        /// The track window's insert of an accompaniment: the file the user picks is read in, as
        /// with the main menu's import.
        /// </summary>
        public void AddInstrumentTrack()
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog { Filter = "伴奏文件|*.wav;*.mp3;*.aiff", Title = "导入伴奏" };
            if (openFileDialog.ShowDialog() == true)
            {
                InstrumentController.Instance.ReadInstrumentFile(openFileDialog.FileName);
            }
        }
    }
}

using System.Windows;
using SingingTool.Controller.Interface;
using SingingTool.Module.Singer;

namespace SingingTool.Module.TrackWin
{
    /// <summary>
    /// Picks the singer of a track (the track list's singer button) with the singer dialog.
    /// </summary>
    public class SelectSingerMgr : ISelectSingerMgr
    {
        public static SelectSingerMgr Instance { get; } = new SelectSingerMgr();

        private SelectSingerMgr()
        {
        }

        public string SelectSinger(string currentAISingerId)
        {
            var dialog = new AISingerSelectDialog(currentAISingerId)
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            return dialog.ShowDialog() == true ? (dialog.DataContext as AISingerSelectViewModel).SelectedSinger?.Id : null;
        }
    }
}

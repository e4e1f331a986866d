using System.ComponentModel;
using System.Windows;

namespace SingingTool.Module.Singer
{
    /// <summary>
    /// Lets the user pick a singer; its DataContext is an AISingerSelectViewModel whose
    /// SelectedSinger stays null unless the user confirms a choice.
    /// </summary>
    public partial class AISingerSelectDialog : Window
    {
        /// <summary>
        /// selectedSingerId is shown as the starting choice (null for none).
        /// </summary>
        public AISingerSelectDialog(string selectedSingerId)
        {
            InitializeComponent();
            DataContext = new AISingerSelectViewModel(selectedSingerId);
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// A singer code typed in picks that singer of the catalogue; an unknown code is refused
        /// and the dialog stays open.
        /// </summary>
        private void DirectInputBtn_Click(object sender, RoutedEventArgs e)
        {
            var input = new AISingerDirectInputDialog { Owner = this };
            if (input.ShowDialog() != true)
            {
                return;
            }
            if ((DataContext as AISingerSelectViewModel).SelectSingerByCode(input.UniqueCode))
            {
                DialogResult = true;
            }
            else
            {
                MessageBox.Show(this, "找不到歌手代码为“" + input.UniqueCode + "”的歌手。", Title);
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (DialogResult != true)
            {
                (DataContext as AISingerSelectViewModel).SelectedSinger = null;
            }
        }
    }
}

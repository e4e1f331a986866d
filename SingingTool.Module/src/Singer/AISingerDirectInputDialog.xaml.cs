/*
 * Modal prompt for a singer's unique code: OK copies the text box into UniqueCode and sets
 * DialogResult true, while Cancel sets it false, so UniqueCode is only filled on the OK path.
 */
using System.Windows;
using System.Windows.Controls;
using SingingTool.Const;

namespace SingingTool.Module.Singer
{
    /// <summary>
    /// AISingerDirectInputDialog.xaml 交互逻辑
    /// </summary>
    public partial class AISingerDirectInputDialog : Window
    {
        public string UniqueCode { get; set; }

        public AISingerDirectInputDialog()
        {
            InitializeComponent();
        }
        
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            this.UniqueCode = singerUniqueIdText.Text;
            DialogResult = true;
            Close();
        }
    }
}

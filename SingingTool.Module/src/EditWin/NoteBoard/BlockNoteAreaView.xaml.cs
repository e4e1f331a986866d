/*
 * A user control whose code-behind only loads its XAML layout and holds no state.
 */
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.EditWin.NoteBoard
{
    /// <summary>
    /// BlockNoteAreaView.xaml 的交互逻辑
    /// </summary>
    public partial class BlockNoteAreaView : UserControl
    {
        public BlockNoteAreaView()
        {
            InitializeComponent();
        }
    }
}

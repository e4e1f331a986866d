/*
 * A selection-area user control whose StartPoint and EndPoint are plain auto-properties, with no
 * change notification when callers set them.
 */
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.EditWin.NoteBoard
{
    /// <summary>
    /// SelectingAreaView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectingAreaView : UserControl
    {
        public SelectingAreaView()
        {
            InitializeComponent();
        }

        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
    }
}

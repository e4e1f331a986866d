/*
 * A user control that loads its XAML layout and holds an INote in its settable Note property.
 */
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.EditWin.NoteBoard
{
    /// <summary>
    /// ActingNoteView.xaml 的交互逻辑
    /// </summary>
    public partial class ActingNoteView : UserControl
    {
        public ActingNoteView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A plain auto-property, so setting it raises no change notification.
        /// </summary>
        public Model.INote Note { get; set; }
    }
}

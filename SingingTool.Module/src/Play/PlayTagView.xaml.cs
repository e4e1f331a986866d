using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.Play
{
    /// <summary>
    /// PlayTagView.xaml の相互作用ロジック
    /// </summary>
    public partial class PlayTagView : UserControl
    {
        #region コンストラクタ

        /// <summary>
        /// Code-behind holds no logic; the panel's content comes entirely from its XAML layout.
        /// </summary>
        public PlayTagView()
        {
            // Builds the element tree (the marker) from XAML.
            InitializeComponent();
        }

        #endregion
    }
}

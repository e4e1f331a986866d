using System.Windows;
using System.Windows.Controls;


using SingingTool.Util;
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Module.Singer;

namespace SingingTool.Module.Preferences
{
    /// <summary>
    /// AdvancedSettings.xaml 的交互逻辑
    /// </summary>
    public partial class AdvancedSettings : UserControl
    {
        public AdvancedSettings()
        {
            // The page only loads its XAML, which is an empty grid with no settings or handlers.
            InitializeComponent();
        }
    }
}

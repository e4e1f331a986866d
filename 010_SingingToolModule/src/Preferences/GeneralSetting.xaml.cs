using System.Runtime;
using System.Windows;
using System.Windows.Controls;
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Module.Singer;

namespace SingingTool.Module.Preferences
{
    /// <summary>
    /// GeneralSetting.xaml 的交互逻辑
    /// </summary>
    public partial class GeneralSetting : UserControl
    {
        public GeneralSetting()
        {
            // This page also only loads its XAML, an empty grid, and has no logic of its own.
            InitializeComponent();
        }
    }
}

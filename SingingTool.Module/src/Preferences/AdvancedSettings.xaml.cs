/*
 * Builds the advanced preferences panel and points its data context at the shared
 * AppConfig.Default settings object, so its bindings work against that object.
 */
using System.Windows;
using System.Windows.Controls;


using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Model;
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
            InitializeComponent();
            // This is set after InitializeComponent, so the loaded child elements inherit this
            // context.
            DataContext = AppConfig.Default;
        }
    }
}

using System.Windows.Controls;

namespace SingingTool.Module.Common
{
    /// <summary>
    /// The combo box of the parameter panel; its items are listed in the XAML that places it.
    /// </summary>
    public class CustomComboBox : ComboBox
    {
    }
}

using System.Windows.Controls;

namespace SingingTool.Module.Common
{
    /// <summary>
    /// A radio button drawn as a toggle button, one per line input mode.
    /// </summary>
    public class ModeRadioButton : RadioButton
    {
        public ModeRadioButton()
        {
            SetResourceReference(StyleProperty, ToolBar.RadioButtonStyleKey);
        }
    }
}

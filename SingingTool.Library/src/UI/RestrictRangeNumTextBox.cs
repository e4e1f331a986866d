using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace SingingTool.Library.UI
{
    /// <summary>
    /// A text box for a RestrictRangeViewModel (its DataContext): it takes digits and the decimal
    /// separator only, and out of check mode pulls the number into range when it loses focus.
    /// </summary>
    public class RestrictRangeNumTextBox : TextBox
    {
        public RestrictRangeNumTextBox()
        {
            MinWidth = 60;
            SetBinding(TextProperty, new Binding(nameof(RestrictRangeViewModel.Num)) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            PreviewTextInput += (sender, e) =>
                e.Handled = !e.Text.All(c => char.IsDigit(c) || NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.Contains(c));
            LostFocus += (sender, e) =>
            {
                if (DataContext is RestrictRangeViewModel viewModel && !viewModel.IsCheckMode)
                {
                    viewModel.DoRestrict();
                }
            };
        }

        public void SelectAllText()
        {
            Focus();
            SelectAll();
        }
    }
}

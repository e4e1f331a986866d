/*
 * Builds its row in code: a label, an editable combo box of preset names, and save and delete
 * buttons. Set PresetSource before the user acts, because the setter fills the list and every
 * handler calls the source. Save and delete pass the combo box's text, which may be a typed name
 * not yet in the list, and then reload the names.
 */
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.Common
{
    /// <summary>
    /// Picks a preset by name from an editable list, and saves or deletes the named preset
    /// through its <see cref="IPresetSource"/>.
    /// </summary>
    public class PresetView : UserControl
    {
        private readonly ComboBox _comboBox = new ComboBox { IsEditable = true, Width = 200 };
        private IPresetSource _presetSource;
        /// <summary>
        /// True while Refresh sets ItemsSource and SelectedIndex, so the SelectionChanged events
        /// those assignments raise are not reported back to the source as the user's choice.
        /// </summary>
        private bool _isFilling;

        public PresetView()
        {
            Button saveBtn = new Button { Content = "保存", Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(8, 0, 8, 0) };
            Button deleteBtn = new Button { Content = "删除", Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(8, 0, 8, 0) };
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(new TextBlock { Text = "预设", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 6, 0) });
            panel.Children.Add(_comboBox);
            panel.Children.Add(saveBtn);
            panel.Children.Add(deleteBtn);
            Content = panel;

            _comboBox.SelectionChanged += (sender, e) =>
            {
                // Only string items are reported, so a cleared selection, where SelectedItem is
                // null, is ignored.
                if (!_isFilling && _comboBox.SelectedItem is string name)
                {
                    _presetSource.SelectionChanged(name);
                }
            };
            saveBtn.Click += (sender, e) =>
            {
                // Because this passes the typed text, a new name saves a new preset, and the
                // reload then shows it.
                _presetSource.AddPreset(_comboBox.Text);
                Refresh();
            };
            deleteBtn.Click += (sender, e) =>
            {
                _presetSource.DeletePreset(_comboBox.Text);
                Refresh();
            };
        }

        public IPresetSource PresetSource
        {
            set
            {
                _presetSource = value;
                Refresh();
            }
        }

        /// <summary>
        /// Reloads the names and shows the source's selected preset, without reporting it back.
        /// </summary>
        private void Refresh()
        {
            _isFilling = true;
            _comboBox.ItemsSource = _presetSource.GetPresetCollection();
            // A SelectedPresetIndex of -1 leaves nothing selected in the combo box.
            _comboBox.SelectedIndex = _presetSource.SelectedPresetIndex;
            _isFilling = false;
        }
    }
}

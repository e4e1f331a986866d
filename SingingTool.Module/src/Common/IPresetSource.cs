/*
 * Lets a view list, add, select and delete named presets and read the index of the selected one.
 */
using System.Collections.ObjectModel;

namespace SingingTool.Module.Common
{
    public interface IPresetSource
    {
        ObservableCollection<string> GetPresetCollection();
        void AddPreset(string name);
        void SelectionChanged(string name);
        void DeletePreset(string name);
        int SelectedPresetIndex { get; }
    }
}

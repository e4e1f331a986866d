/*
 * Bindable item for one recent project, whose display name is derived from its file path.
 */
using System.IO;
using System.Windows;

namespace SingingTool.Module.InitWin
{
	public class RecentProjectViewModel : DependencyObject
	{
        public static readonly DependencyProperty ProjectShowNameProperty = DependencyProperty.Register(
            "ProjectShowName",
            typeof(string),
            typeof(RecentProjectViewModel), new PropertyMetadata(""));

        public static readonly DependencyProperty ProjectFilePathProperty = DependencyProperty.Register(
            "ProjectFilePath",
            typeof(string),
            typeof(RecentProjectViewModel), new PropertyMetadata(""));

		public string ProjectShowName
		{
			get => (string)GetValue(ProjectShowNameProperty);
			set => SetValue(ProjectShowNameProperty, value);
		}

		public string ProjectFilePath
        {
            get => (string)GetValue(ProjectFilePathProperty);
            // Only assignments through this property refresh the name: SetValue on
            // ProjectFilePathProperty, as a binding does, leaves ProjectShowName unchanged.
            set
            {
                SetValue(ProjectFilePathProperty, value);
                // Path.GetFileName keeps the last segment, e.g. "C:\songs\demo.proj" gives
                // "demo.proj".
                ProjectShowName = Path.GetFileName(value);
            }
        }
	}
}

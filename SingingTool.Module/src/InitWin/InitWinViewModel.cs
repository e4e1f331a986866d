/*
 * Backs the start window. The constructor fills a list of entries from RecentProjectController's
 * recent projects. Each command records the user's choice in Action and then closes InitWin. The
 * recent-project command also stores the chosen path in SelectedProjectFilePath. The caller reads
 * these properties after the window has closed. InitWin must be assigned before any command runs,
 * because every command calls its Close.
 */
using Microsoft.Win32;
using SingingTool.Controller;
using SingingTool.Library;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace SingingTool.Module.InitWin
{
    public class InitWinViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private ObservableCollection<RecentProjectViewModel> _recentProjectList = new ObservableCollection<RecentProjectViewModel>();
        /// <summary>
        /// 初始化窗口
        /// </summary>
        public InitWinViewModel()
        {
            // 遍历最近打开列表，依次加入到最近打开的视图模型列表中
            foreach(var recentProjectInfo in RecentProjectController.Instance.RecentProjectList)
            {
                // Only FilePath is copied into each entry, and the entries keep the controller's
                // order.
                _recentProjectList.Add(new RecentProjectViewModel() { ProjectFilePath = recentProjectInfo.FilePath });
            }
            // CancelOrEsc is the default, so a window closed without any command, such as from the
            // title bar or with Esc, reports CancelOrEsc.
            Action = InitWinAction.CancelOrEsc;
        }
        /// <summary>
        /// 窗口本身
        /// </summary>
        public Window InitWin { get; set; }
        /// <summary>
        /// 初始化窗口的动作
        /// </summary>
        public InitWinAction Action { get; set; }
        /// <summary>
        /// 选中的工程文件路径
        /// </summary>
        public string SelectedProjectFilePath { get; set; }

        /// <summary>
        /// 选中的音源名称
        /// </summary>
        public string SelectedSampleName { get; set; }

        /// <summary>
        /// 最近打开的文件列表
        /// </summary>
        public ObservableCollection<RecentProjectViewModel> RecentProjectList
        {
            get
            {
                return _recentProjectList;
            }
            set
            {
                if (_recentProjectList != value)
                {
                    _recentProjectList = value;
                    // The notice is raised only when the whole collection is replaced; item
                    // changes are reported by the ObservableCollection itself.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RecentProjectList"));
                }
            }
        }

        public RelayCommand SingleClickProjectCommand
        {
            // Each read of the property builds a new command. The command parameter is converted
            // to a string and taken as the chosen project path.
            get => new RelayCommand(new Action<object>((obj) =>
            {
                SelectedProjectFilePath = Convert.ToString(obj);
                Action = InitWinAction.OpenRecentProject;
                InitWin.Close();
            }));
        }

        public RelayCommand NewProjectCommand
        {
            get => new RelayCommand(new Action<object>((obj) =>
            {
                // SelectedProjectFilePath is left unchanged here, so the caller must act on Action
                // alone.
                Action = InitWinAction.NewProject;
                InitWin.Close();
            }));
        }
        
        public RelayCommand OpenProjectCommand
        {
            get => new RelayCommand(new Action<object>((obj) =>
            {
                Action = InitWinAction.OpenProject;
                InitWin.Close();
            }));
        }

    }
}

using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using SingingTool.Const;
using SingingTool.Library;
using SingingTool.Library.RedoUndo;
using SingingTool.Model;
using ITimer = SingingTool.Library.ITimer;

namespace SingingTool.Controller
{
    /// <summary>
    /// Backs the open project up every AppConfig.AutoBackupIntervalInMinute while it has unsaved
    /// changes, into the Backup folder of the user's app data: one file per project path (one for
    /// all projects never saved), so that opening a project finds the backup left by a crash.
    /// </summary>
    public class BackupController : BaseController
    {
        public static BackupController Instance { get; } = new BackupController();

        private readonly string _backupFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
            Environment.SpecialFolderOption.DoNotVerify), ToolConstValues.AppName, "Backup");

        /// <summary>
        /// The file last written, which may belong to the project's former path.
        /// </summary>
        private string _lastBackupFilePath;

        private BackupController() : base()
        {
        }

        /// <summary>
        /// Paces the backups; its Elapsed runs on the thread that started it.
        /// </summary>
        public ITimer BackupTimer { get; set; } = new ContextTimer();

        /// <summary>
        /// The backup of the current project, if one was left; it is read without holding its file.
        /// A backup that cannot be read is not offered.
        /// </summary>
        public bool DetectExistBackupFile(out IAppModel backupModel)
        {
            backupModel = null;
            string path = GetBackupFilePath(AppModel.ProjectFilePath);
            if (!File.Exists(path))
            {
                return false;
            }
            try
            {
                AppModel model = ProjectModelFileMgr.ReadModelFile(path, out _, out _);
                if (model == null)
                {
                    return false;
                }
                model.ProjectFileStream.Dispose();
                model.ProjectFileStream = null;
                backupModel = model;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The backup replaces the current project under the current project's path and file.
        /// </summary>
        public void RecoverBackupModel(IAppModel backupModel)
        {
            AppModel model = (AppModel)backupModel;
            AppModel current = CurrentAppModel;
            model.ProjectFilePath = current.ProjectFilePath;
            model.ProjectFileStream = current.ProjectFileStream;
            current.ProjectFileStream = null;
            SetAppModel(model);
            HistoryMgr.Instance.ClearSavePoint();
        }

        public void DeleteBackupFile()
        {
            try
            {
                File.Delete(GetBackupFilePath(AppModel.ProjectFilePath));
                if (_lastBackupFilePath != null)
                {
                    File.Delete(_lastBackupFilePath);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starts or stops the periodic backup as AppConfig.IsAutoBackup says.
        /// </summary>
        public void DoWorkWithBackupConfig()
        {
            ITimer timer = BackupTimer;
            timer.Stop();
            timer.Elapsed -= BackupTimer_Elapsed;
            if (!AppConfig.IsAutoBackup)
            {
                return;
            }
            timer.Interval = TimeSpan.FromMinutes(AppConfig.AutoBackupIntervalInMinute);
            timer.Elapsed += BackupTimer_Elapsed;
            timer.Start();
        }

        /// <summary>
        /// Writes the project through ProjectModelFileMgr without touching its own path and file.
        /// A failed backup is skipped; the next one tries again.
        /// </summary>
        private void BackupTimer_Elapsed(object sender, EventArgs e)
        {
            if (HistoryMgr.Instance.IsOnSavePoint())
            {
                return;
            }
            AppModel model = CurrentAppModel;
            string projectFilePath = model.ProjectFilePath;
            FileStream projectFileStream = model.ProjectFileStream;
            string path = GetBackupFilePath(projectFilePath);
            model.ProjectFileStream = null;
            try
            {
                if (_lastBackupFilePath != null && _lastBackupFilePath != path)
                {
                    File.Delete(_lastBackupFilePath);
                }
                Directory.CreateDirectory(_backupFolder);
                ProjectModelFileMgr.WriteModelFile(model, path);
                _lastBackupFilePath = path;
            }
            catch (Exception)
            {
            }
            finally
            {
                model.ProjectFileStream?.Dispose();
                model.ProjectFilePath = projectFilePath;
                model.ProjectFileStream = projectFileStream;
            }
        }

        private string GetBackupFilePath(string projectFilePath)
        {
            string name = string.IsNullOrEmpty(projectFilePath) ? "NewProject"
                : Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Path.GetFullPath(projectFilePath))));
            return Path.Combine(_backupFolder, name + ".svip");
        }

        /// <summary>
        /// Raises Elapsed through the SynchronizationContext that was current at Start (the UI
        /// thread's), so a backup never reads the project while the user changes it.
        /// </summary>
        private class ContextTimer : ITimer
        {
            private Timer _timer;

            public event EventHandler Elapsed;

            public TimeSpan Interval { get; set; }

            public void Start()
            {
                Stop();
                SynchronizationContext context = SynchronizationContext.Current;
                _timer = new Timer(_ =>
                {
                    if (context == null)
                    {
                        Elapsed?.Invoke(this, EventArgs.Empty);
                    }
                    else
                    {
                        context.Post(__ => Elapsed?.Invoke(this, EventArgs.Empty), null);
                    }
                }, null, Interval, Interval);
            }

            public void Stop()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }
    }
}

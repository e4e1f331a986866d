using System;
using System.Threading;
using System.Threading.Tasks;
using AzureToolKit.Core;
using AzureToolKit.Core.Schema;
using SingingTool.Const;
using SingingTool.Controller.Interface;

namespace SingingTool.Controller
{
    /// <summary>
    /// Compares this client's version with the version records in the storage account that
    /// AppConfig.AzureStorageConnectionString names, and shows the update window.
    /// </summary>
    public class UpdateController
    {
        public static UpdateController Instance { get; } = new UpdateController();

        public static IUpdateWinMgr UpdateWindowMgr { private get; set; }

        private string _updateUrl;

        private UpdateController()
        {
        }

        private static IVersionControl VersionControl => new VersionControl(Model.AppConfig.Default.AzureStorageConnectionString);

        /// <summary>
        /// True when this client is below the lowest one that the newest service supports, so it
        /// must be updated.
        /// </summary>
        public Task<bool> CheckNeedUpdateAsync(CancellationToken cancellationToken)
        {
            return VersionControl.CheckNeedUpdate(ToolConstValues.ClientVersion, cancellationToken);
        }

        /// <summary>
        /// Fetches the download of the newest client for ShowUpdateInfoAsync.
        /// </summary>
        public async Task GetUpdateUrl()
        {
            VersionInfo latest = await VersionControl.GetLatestVersion().ConfigureAwait(false);
            _updateUrl = latest.URL;
        }

        /// <summary>
        /// True when a newer client than this one is recorded; its download is kept for
        /// ShowUpdateInfoAsync.
        /// </summary>
        public async Task<bool> HasNewVersionClient()
        {
            VersionInfo latest = await VersionControl.GetLatestVersion().ConfigureAwait(false);
            _updateUrl = latest.URL;
            return latest.ClientVersion > Version.Parse(ToolConstValues.ClientVersion);
        }

        public void ShowUpdateInfoAsync(bool isForce)
        {
            UpdateWindowMgr.ShowUpdateWindow(isForce, _updateUrl);
        }
    }
}

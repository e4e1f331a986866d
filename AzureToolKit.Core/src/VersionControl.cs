using AzureToolKit.Core.Schema;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace AzureToolKit.Core
{
    /// <summary>
    /// Keeps the version records in a table (partition key: service version, row key: client
    /// version) and the release files in a blob container, both in the storage account that the
    /// connection string names. Versions are compared as <see cref="Version"/> values.
    /// </summary>
    public class VersionControl : IVersionControl
    {
        private readonly CloudStorageAccount _account;
        private readonly CloudTableOperator<VersionInfo> _tableOperator;
        private readonly string _tableName;
        private readonly string _containerName;

        public VersionControl(string connectionStr, string tableName = nameof(VersionInfo), string containerName = "releases")
        {
            _account = CloudStorageAccount.Parse(connectionStr);
            _tableOperator = new CloudTableOperator<VersionInfo>(connectionStr, tableName);
            _tableName = tableName;
            _containerName = containerName;
        }

        public Task<VersionInfo> GetSupportedLowestClientVersion(CancellationToken cancellationToken = default(CancellationToken))
        {
            return _tableOperator.GetSupportedLowestClientVersionAsync(cancellationToken);
        }

        /// <summary>
        /// True when the client is below the lowest client that the newest service version supports.
        /// </summary>
        public async Task<bool> CheckNeedUpdate(Version version, CancellationToken cancellationToken = default(CancellationToken))
        {
            var lowest = await GetSupportedLowestClientVersion(cancellationToken).ConfigureAwait(false);
            return version < lowest.ClientVersion;
        }

        public Task<bool> CheckNeedUpdate(string version, CancellationToken cancellationToken = default(CancellationToken))
        {
            return CheckNeedUpdate(Version.Parse(version), cancellationToken);
        }

        public Task<VersionInfo> GetLatestVersion(CancellationToken cancellationToken = default(CancellationToken))
        {
            return _tableOperator.GetLatestServiceVersionAsync(cancellationToken);
        }

        /// <summary>
        /// Records the client under the newest service version already recorded.
        /// </summary>
        public async Task InsertOrUpdateClientVersion(Version clientVersion, string url)
        {
            var latest = await GetLatestVersion().ConfigureAwait(false);
            await InsertOrUpdateVersion(latest.ServiceVersion, clientVersion, url).ConfigureAwait(false);
        }

        public Task InsertOrUpdateClientVersion(string clientVersion, string url)
        {
            return InsertOrUpdateClientVersion(Version.Parse(clientVersion), url);
        }

        public Task InsertOrUpdateVersion(Version serviceVersion, Version clientVersion, string url)
        {
            return SaveAsync(new VersionInfo(serviceVersion, clientVersion, url));
        }

        public Task InsertOrUpdateVersion(string serviceVersion, string clientVersion, string url)
        {
            return InsertOrUpdateVersion(Version.Parse(serviceVersion), Version.Parse(clientVersion), url);
        }

        /// <summary>
        /// Uploads the file as "client version/file name" into the container, which anyone may
        /// read blobs from, then records the release with the blob's URL and returns it.
        /// </summary>
        public async Task<VersionInfo> UploadFromFile(FileInfo file, VersionInfo versionInfo, CancellationToken token)
        {
            var container = _account.CreateCloudBlobClient().GetContainerReference(_containerName);
            await container.CreateIfNotExistsAsync(BlobContainerPublicAccessType.Blob, null, null, token).ConfigureAwait(false);
            var blob = container.GetBlockBlobReference(versionInfo.ClientVersion + "/" + file.Name);
            await blob.UploadFromFileAsync(file.FullName, null, null, null, token).ConfigureAwait(false);
            versionInfo.URL = blob.Uri.ToString();
            await SaveAsync(versionInfo).ConfigureAwait(false);
            return versionInfo;
        }

        private async Task SaveAsync(VersionInfo versionInfo)
        {
            await _account.CreateCloudTableClient().GetTableReference(_tableName).CreateIfNotExistsAsync().ConfigureAwait(false);
            await _tableOperator.InsertOrUpdateAsync(versionInfo).ConfigureAwait(false);
        }
    }
}

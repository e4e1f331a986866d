/*
 * Defines the version-checking and publishing operations callers use. These cover reading the
 * lowest supported and latest versions, deciding whether a given client version must update, and
 * recording or uploading a version with its download URL.
 */
using AzureToolKit.Core.Schema;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace AzureToolKit.Core
{
    public interface IVersionControl
    {
        Task<VersionInfo> GetSupportedLowestClientVersion(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// The string overload takes the same check as the Version overload, with the version given
        /// as text.
        /// </summary>
        Task<bool> CheckNeedUpdate(Version version, CancellationToken cancellationToken = default(CancellationToken));

        Task<bool> CheckNeedUpdate(string version, CancellationToken cancellationToken = default(CancellationToken));

        Task<VersionInfo> GetLatestVersion(CancellationToken cancellationToken = default(CancellationToken));

        Task InsertOrUpdateClientVersion(Version clientVersion, string url);        
        Task InsertOrUpdateClientVersion(string clientVersion, string url);

        /// <summary>
        /// The service and client versions together identify one stored version row, and url is
        /// stored with it.
        /// </summary>
        Task InsertOrUpdateVersion(Version serviceVersion, Version clientVersion, string url);

        Task InsertOrUpdateVersion(string serviceVersion, string clientVersion, string url);

        Task<VersionInfo> UploadFromFile(FileInfo file, VersionInfo versionInfo,CancellationToken token);
    }
}

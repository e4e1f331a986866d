/*
 * Defines how callers read and write VersionInfo rows, as paired synchronous and cancellable async
 * lookups over the whole table plus one async upsert.
 */
using AzureToolKit.Core.Schema;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace AzureToolKit.Core
{
    public interface ICloudTableOperator<TData>
    {
        IEnumerable<VersionInfo> ListAll();

        Task<IList<VersionInfo>> ListAllAsync(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Both lowest-client lookups resolve within the newest service version, not across all
        /// service versions.
        /// </summary>
        VersionInfo GetSupportedLowestClientVersion();

        Task<VersionInfo> GetSupportedLowestClientVersionAsync(CancellationToken cancellationToken = default(CancellationToken));

        VersionInfo GetLatestServiceVersion();

        Task<VersionInfo> GetLatestServiceVersionAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task InsertOrUpdateAsync(VersionInfo version);
    }
}

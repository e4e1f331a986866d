/*
 * Reads and writes VersionInfo rows in an Azure Storage table held in _cloudTable, and picks
 * version rows from the full table. Every lookup first loads all rows, sync or async, and then
 * sorts them in memory by the Version values parsed from each row's keys. The synchronous listing
 * yields rows lazily, page by page. The async listing buffers every page into one list before
 * returning.
 */
using AzureToolKit.Core.Schema;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AzureToolKit.Core
{
    public partial class CloudTableOperator<TData> : ICloudTableOperator<TData>
    {
        private readonly CloudTable _cloudTable;
        private readonly string _tableName;

        public CloudTableOperator(string connectionStr)
            : this(connectionStr, string.Empty)
        { }

        public async Task InsertOrUpdateAsync(VersionInfo version)
        {
            // A null version is ignored and the returned task completes without touching the
            // table.
            if (version == null)
            {
                return;
            }
            // InsertOrReplace overwrites the whole stored entity with the same keys rather than
            // merging properties.
            await _cloudTable.ExecuteAsync(TableOperation.InsertOrReplace(version)).ConfigureAwait(false);
        }

        public IEnumerable<VersionInfo> ListAll()
        {
            // A null token asks for the first page, and the service returns a non-null token while
            // more pages remain.
            var token = default(TableContinuationToken);
            do
            {
                // Each page is fetched on the thread pool, and .Result blocks the enumerating
                // thread until that page arrives, so pages load only as enumeration reaches them.
                var rs = Task.Run(async () =>
                {
                    return await _cloudTable.ExecuteQuerySegmentedAsync(new TableQuery<VersionInfo>(), token);
                }).Result;
                token = rs.ContinuationToken;
                foreach (var row in rs)
                {
                    yield return row;
                }
            } while (token != null);
        }

        public async Task<IList<VersionInfo>> ListAllAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            List<VersionInfo> ret = new List<VersionInfo>();
            var token = default(TableContinuationToken);
            do
            {
                // The cancellation token applies to each page request, so cancelling stops the
                // loop at the next request.
                var rs = await _cloudTable.ExecuteQuerySegmentedAsync(new TableQuery<VersionInfo>(), token, null, null, cancellationToken).ConfigureAwait(false);
                token = rs.ContinuationToken;
                ret.AddRange(rs.Results);
            } while (token != null);
            return ret;
        }

        public VersionInfo GetLatestServiceVersion()
        {
            // Sorting parsed Version values compares numerically, so a service version of 10.0
            // ranks above 9.0. For rows (9.0,5.0), (10.0,1.0) and (10.0,3.0) this returns
            // (10.0,3.0). First throws on an empty table.
            return ListAll().OrderByDescending(q => q.ServiceVersion).ThenByDescending(q => q.ClientVersion).First();
        }

        public async Task<VersionInfo> GetLatestServiceVersionAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await ListAllAsync(cancellationToken).ConfigureAwait(false)).OrderByDescending(q => q.ServiceVersion).ThenByDescending(q => q.ClientVersion).First();
        }

        public VersionInfo GetSupportedLowestClientVersion()
        {
            // For the same rows this returns (10.0,1.0), the smallest client version under the
            // newest service version.
            return ListAll().OrderByDescending(q => q.ServiceVersion).ThenBy(q => q.ClientVersion).First();
        }

        public async Task<VersionInfo> GetSupportedLowestClientVersionAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await ListAllAsync(cancellationToken).ConfigureAwait(false)).OrderByDescending(q => q.ServiceVersion).ThenBy(q => q.ClientVersion).First();
        }
    }
}

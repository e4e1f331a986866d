/*
 * A table row for one service and client version pair. The service version is kept as the
 * partition key and the client version as the row key, and each carries a URL.
 */
using Microsoft.WindowsAzure.Storage.Table;
using System;

namespace AzureToolKit.Core.Schema
{
    public class VersionInfo : TableEntity
    {
        /// <summary>
        /// TableQuery&lt;VersionInfo&gt; needs a public parameterless constructor to build rows
        /// read from the table.
        /// </summary>
        public VersionInfo()
        { }


        /// <summary>
        /// Parsed on every access, so a row key that is not a version string throws here.
        /// </summary>
        public Version ClientVersion { get { return Version.Parse(this.RowKey); } }

        public Version ServiceVersion { get { return Version.Parse(this.PartitionKey); } }

        public string URL { get; set; }

        public VersionInfo(string partitionKey, string rowKey, string url)
        {
            this.PartitionKey = partitionKey;
            this.RowKey = rowKey;
            this.URL = url;
        }

        public VersionInfo(Version serviceVersion, Version clientVersion, string url)
        {
            this.PartitionKey = serviceVersion.ToString();
            this.RowKey = clientVersion.ToString();
            this.URL = url;
        }
    }
}

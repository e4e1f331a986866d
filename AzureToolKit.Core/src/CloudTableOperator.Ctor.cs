using Microsoft.WindowsAzure.Storage;

namespace AzureToolKit.Core
{
    public partial class CloudTableOperator<TData>
    {
        /// <summary>
        /// Works on the table of the given name in the storage account that the connection string
        /// names. The table is not created here.
        /// </summary>
        public CloudTableOperator(string connectionStr, string tableName)
        {
            _tableName = tableName;
            _cloudTable = CloudStorageAccount.Parse(connectionStr).CreateCloudTableClient().GetTableReference(tableName);
        }
    }
}

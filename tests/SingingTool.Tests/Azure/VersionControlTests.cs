/*
 * Records release versions in the local storage emulator and checks which entry counts as the
 * latest, which client version is the lowest supported, and when a client must update. Versions
 * are compared as numbers, not as text. The upload test then fetches the stored release back over
 * plain HTTP.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AzureToolKit.Core;
using AzureToolKit.Core.Schema;
using Xunit;

namespace SingingTool.Tests.Azure
{
    /// <summary>
    /// Runs against azurite on 127.0.0.1 (started by run-tests.sh) through the connection string
    /// setting, whose default is the local development storage; each test works in a table and
    /// container of its own.
    /// </summary>
    public class VersionControlTests
    {
        /// <summary>
        /// A new GUID per test keeps tables and containers apart between tests and runs. The
        /// leading letters keep the names valid, because Azure table names must start with a
        /// letter.
        /// </summary>
        private static VersionControl NewVersionControl()
        {
            var id = Guid.NewGuid().ToString("N");
            return new VersionControl(new SingingTool.Model.AppConfig().AzureStorageConnectionString, "v" + id, "r" + id);
        }

        [Fact]
        public async Task RecordedVersionsGiveLatestServiceAndLowestClient()
        {
            var vc = NewVersionControl();
            // The service version becomes the partition key and the client version the row key;
            // both the string and the Version overloads are exercised.
            await vc.InsertOrUpdateVersion("1.0", "1.0", "u1");
            await vc.InsertOrUpdateVersion("2.0", "1.9", "u2");
            await vc.InsertOrUpdateVersion(new Version(2, 0), new Version(1, 10), "u3");
            // Recorded under the newest service version, 2.0.
            await vc.InsertOrUpdateClientVersion("1.2", "u4");
            // Recording the same keys again replaces the URL.
            await vc.InsertOrUpdateVersion("2.0", "1.10", "u5");

            var latest = await vc.GetLatestVersion();
            // Service 2.0 holds client rows 1.9, 1.10 and 1.2. 1.10 is chosen as the highest,
            // which a text comparison would not give.
            Assert.Equal(("2.0", "1.10", "u5"), (latest.PartitionKey, latest.RowKey, latest.URL));
            var lowest = await vc.GetSupportedLowestClientVersion();
            // Among the client rows under the latest service 2.0, the lowest is 1.2, and its row
            // is returned with its own URL.
            Assert.Equal(("2.0", "1.2", "u4"), (lowest.PartitionKey, lowest.RowKey, lowest.URL));
        }

        [Fact]
        public async Task ClientBelowLowestSupportedNeedsUpdate()
        {
            var vc = NewVersionControl();
            await vc.InsertOrUpdateVersion("1.0", "1.0", "old");
            await vc.InsertOrUpdateVersion("2.0", "1.9", "new");

            // The lowest supported client is 1.9, under the latest service 2.0, so 1.8 and 1.8.5
            // need an update. The 1.0 row under service 1.0 plays no part.
            Assert.True(await vc.CheckNeedUpdate("1.8"));
            Assert.True(await vc.CheckNeedUpdate(new Version(1, 8, 5)));
            Assert.False(await vc.CheckNeedUpdate("1.9"));
            // 1.10 is above 1.9 as a version, though below it as text.
            Assert.False(await vc.CheckNeedUpdate("1.10"));
        }

        [Fact]
        public async Task UploadedReleaseIsRecordedWithItsUrl()
        {
            var vc = NewVersionControl();
            var file = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip"));
            File.WriteAllText(file.FullName, "release 2.1");
            try
            {
                // The URL is left null, and the upload fills it with the place where it stored the
                // file.
                var release = await vc.UploadFromFile(file, new VersionInfo("2.0", "2.1", null), CancellationToken.None);

                // 10000 is azurite's default blob port; the blob path ends in the client version
                // followed by the file name.
                Assert.StartsWith("http://127.0.0.1:10000/", release.URL);
                Assert.EndsWith("/2.1/" + file.Name, release.URL);
                Assert.Equal(release.URL, (await vc.GetLatestVersion()).URL);
                using var http = new HttpClient();
                // The release is read back with no credentials, so the recorded URL can be fetched
                // exactly as it stands.
                Assert.Equal("release 2.1", await http.GetStringAsync(release.URL));
            }
            finally
            {
                // Deleted even when an assert fails, because every run creates a new randomly
                // named file in the temp folder.
                file.Delete();
            }
        }
    }
}

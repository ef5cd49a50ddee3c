/*
 * Walks Client's update checks on Version.txt: checkSize queues a file whose size differs,
 * checksumCompare one of equal size with different content, and checkTimeStamp one older than the
 * served time. DeleteFile then takes the file away.
 */
using System;
using System.IO;
using System.Net;
using Launcher.Src;
using Xunit;

namespace Launcher.Tests
{
    public class UpdateRulesTests : WithUpdateServer
    {
        [Fact]
        public void OnlyAFileThatDiffersIsQueuedAndADeletedOneIsRemoved()
        {
            Config.Setup();
            Client client = new Client();
            // Leaves the list's last entry, Version.txt in the root folder, in place.
            client.CheckLauncherVersion();
            string[] queued = { "Version.txt" };

            // Its size differs from the served copy, so checkSize alone queues it.
            File.WriteAllText("Version.txt", "1.0.0.0\n");
            client.checkSize();
            Assert.Equal(queued, client.FilesToUpdate);

            // The served copy is fetched through the proxy, so none of the three checks finds a
            // difference.
            new WebClient().DownloadFile(Config.UpdateUrlPath + "Version.txt", "Version.txt");
            client.FilesToUpdate.Clear();
            client.checkSize();
            client.checksumCompare();
            client.checkTimeStamp();
            Assert.Empty(client.FilesToUpdate);

            // The same length as the served content but different bytes, so checkSize passes it
            // and only checksumCompare queues it.
            File.WriteAllText("Version.txt", "2.0.0\n");
            client.checkSize();
            Assert.Empty(client.FilesToUpdate);
            client.checksumCompare();
            Assert.Equal(queued, client.FilesToUpdate);

            client.FilesToUpdate.Clear();
            // A 2020 write time is older than the served timestamp, so checkTimeStamp queues the
            // file even though its content is unchanged.
            File.SetLastWriteTimeUtc("Version.txt", new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            client.checkTimeStamp();
            Assert.Equal(queued, client.FilesToUpdate);

            client.DeleteFile();
            Assert.False(File.Exists("Version.txt"));
        }
    }
}

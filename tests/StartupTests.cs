/*
 * With the stub update server, Setup takes the served settings (game server address, update URLs,
 * language, mods flag) and writes the options and language files. An Options.xml older than the
 * served timestamp is replaced, while a newer one is kept and read. checkHttpConn follows the
 * listener, and CheckStatus follows a TCP listener on the served address.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Launcher.Src;
using Launcher.Src.Network;
using Xunit;

namespace Launcher.Tests
{
    public class StartupTests : WithUpdateServer
    {
        [Fact]
        public void SetupTakesTheServedSettingsAndWritesTheLocalFiles()
        {
            Config.Setup();

            Assert.Equal("127.0.0.1", Config.ServerIP);
            Assert.Equal("http://launcher.updates.example/Patch/Updates.xml", Config.UpdateFileUrl);
            Assert.Equal("http://launcher.updates.example/Patch/", Config.UpdateUrlPath);
            Assert.Equal("English", Config.Language);
            Assert.False(Config.AllowMods);
            foreach (string file in new[] { "Options.xml", "English.xml", "Portuguese.xml", "Indonesian.xml" })
                Assert.True(File.Exists(file), file);
        }

        [Fact]
        public void OptionsOlderThanTheServedTimestampIsWrittenAgain()
        {
            string options = "<Settings><Language>Portuguese</Language><AllowModifications>true</AllowModifications></Settings>";
            File.WriteAllText("Options.xml", options);
            // A 2020 write time is older than the served timestamp, so Setup writes the served
            // options and the language goes back to English.
            File.SetLastWriteTimeUtc("Options.xml", new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            Config.Setup();
            Assert.Equal("English", Config.Language);

            // Rewriting sets the write time to now, newer than the served timestamp, so this file
            // is kept and its Portuguese and true are read.
            File.WriteAllText("Options.xml", options);
            Config.Setup();
            Assert.Equal("Portuguese", Config.Language);
            Assert.True(Config.AllowMods);
        }

        [Fact]
        public void ConnectionIsUpOnlyWhileTheUpdateServerAnswers()
        {
            Assert.True(Connection.checkHttpConn(Config.configUrl + "?" + Guid.NewGuid()));
            // With the listener closed, the proxy port refuses connections, so the request throws
            // and checkHttpConn gives false.
            Server.Close();
            Assert.False(Connection.checkHttpConn(Config.configUrl + "?" + Guid.NewGuid()));
        }

        [Fact]
        public void GameServerStatusFollowsItsListenerAndMaintenanceTheServedValue()
        {
            // Set to 1 first so that the 0 read afterwards can only come from the served settings.
            Config.Maintenance = 1;
            Config.Setup();
            StatusChecker statusChecker = new StatusChecker();
            Assert.Equal(0, statusChecker.IsMaintenance());

            // Listens on the served IP and port, so CheckStatus connects while it runs and is
            // refused once Stop is called.
            TcpListener gameServer = new TcpListener(IPAddress.Parse(Config.ServerIP), Config.ServerPort);
            gameServer.Start();
            Assert.True(statusChecker.CheckStatus());
            gameServer.Stop();
            Assert.False(statusChecker.CheckStatus());
        }
    }
}

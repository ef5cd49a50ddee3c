using System;
using System.IO;
using Launcher.Src;
using Xunit;

namespace Plugin
{
    // This test assembly, copied into Plugins/, stands as the plug-in.
    public class Main
    {
        public static int Loads;

        public void onLoad() => Loads++;
    }
}

namespace Launcher.Tests
{
    public class PluginTests : WithUpdateServer
    {
        [Fact]
        public void OnlyARegisteredPluginIsLoaded()
        {
            string self = typeof(Plugin.Main).Assembly.Location;
            string suffix = Environment.Is64BitOperatingSystem ? "64.dll" : "86.dll";
            Directory.CreateDirectory("Plugins");

            File.Copy(self, "Plugins/Unlisted" + suffix);
            Config.Setup();
            Plugins.Install();
            Assert.Equal(0, Plugin.Main.Loads);

            File.Copy(self, "Plugins/Sample" + suffix);
            // The unregistered one first, so that it doesn't stop the registered one.
            Plugins.dllFileNames = new[] { "Plugins/Unlisted" + suffix, "Plugins/Sample" + suffix };
            Plugins.Install();
            Assert.Equal(1, Plugin.Main.Loads);
        }
    }
}

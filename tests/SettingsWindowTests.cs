/*
 * ResolutionReplace writes resolution and full-screen into NewOptionVer1.dat only when the file
 * already exists, and the getters read them back. Without the file, the defaults come back: 800 by
 * 600, windowed, index 0.
 */
using System.IO;
using Launcher.Src;
using Xunit;

namespace Launcher.Tests
{
    public class SettingsWindowTests : InTempFolder
    {
        [Fact]
        public void ResolutionAndFullScreenAreWrittenAndReadBack()
        {
            // The file must exist for anything to be written; the length check below shows that
            // writing keeps its ten bytes.
            File.WriteAllBytes("NewOptionVer1.dat", new byte[10]);

            SettingsManager.ResolutionReplace(1366, 768, true);
            // 1366 by 768 is read back as index 6, and 1920 by 1080 as index 0.
            Assert.Equal(6, SettingsManager.GetResolutionIndex());
            Assert.Equal(1366, SettingsManager.GetWidth());
            Assert.Equal(768, SettingsManager.GetHeight());
            Assert.True(SettingsManager.isFullScreenEnabled());
            Assert.Equal(10, new FileInfo("NewOptionVer1.dat").Length);

            SettingsManager.ResolutionReplace(1920, 1080, false);
            Assert.Equal(0, SettingsManager.GetResolutionIndex());
            Assert.False(SettingsManager.isFullScreenEnabled());
        }

        [Fact]
        public void WithoutTheFileNothingIsWrittenAndTheDefaultsComeBack()
        {
            SettingsManager.ResolutionReplace(1366, 768, true);

            // ResolutionReplace doesn't create the file when it is absent.
            Assert.False(File.Exists("NewOptionVer1.dat"));
            Assert.Equal(800, SettingsManager.GetWidth());
            Assert.Equal(600, SettingsManager.GetHeight());
            Assert.False(SettingsManager.isFullScreenEnabled());
            Assert.Equal(0, SettingsManager.GetResolutionIndex());
        }
    }
}

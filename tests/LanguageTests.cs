/*
 * Checks that downloadLanguageFile writes three language files, that GetString reads from
 * whichever file Config.LanguageFile names, and that changeLanguage stores the chosen language in
 * Options.xml.
 */
using System.Xml.Linq;
using Launcher.Src;
using Xunit;

namespace Launcher.Tests
{
    public class LanguageTests : InTempFolder
    {
        [Fact]
        public void LanguageFilesAreWrittenReadAndChosen()
        {
            Language.downloadLanguageFile();
            foreach (var (file, text) in new[] { ("English.xml", "Resolution"), ("Portuguese.xml", "Resolução"), ("Indonesian.xml", "Resolusi") })
            {
                Config.LanguageFile = file;
                Assert.Equal(text, Language.GetString("Resolution"));
            }

            // Options.xml is written first so that changeLanguage has a file to update.
            Config.DownloadOptionsFile();
            Language.changeLanguage("Portuguese");
            Assert.Equal("Portuguese", XDocument.Load("Options.xml").Root.Element("Language").Value);
        }
    }
}

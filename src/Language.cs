/*
 * Looks up UI strings by name in the current language XML file, and maintains both the language
 * files and the Language setting in Options.xml.
 */
using System.Xml;
using System.IO;

using Launcher.Src.Utils.XmlParser;
using Launcher.Src.Views.Themes.UNO_SKIN;

namespace Launcher.Src
{
    public static class Language
    {
        // Call the file that will be used in GetString Func.
        public static void SetLanguage(string FileName) => Config.LanguageFile = FileName;

        /// <summary>
        /// Builds a new XmlParser on every call. Config.LanguageFile must be set before the first
        /// lookup.
        /// </summary>
        public static string GetString(string strName)
        {
            XmlParser xmlParser = new XmlParser(Config.LanguageFile);
            return xmlParser.GetElement("Language", strName); // Function XML GetElementByName
        }

        /// <summary>
        /// Only Options.xml changes here; Config.LanguageFile keeps its value until SetLanguage or
        /// the next Load.
        /// </summary>
        public static void changeLanguage(string Language)
        {
            XmlDocument xmlFile = new XmlDocument();
            // A null XmlResolver stops the document from resolving external resources such as DTDs
            // while loading.
            xmlFile.XmlResolver = null;
            xmlFile.Load("Options.xml");
            XmlNode language = xmlFile.SelectSingleNode("Settings");
            language["Language"].InnerText = Language;
            xmlFile.Save("Options.xml");
        }

        /// <summary>
        /// If any one of the three files is missing, all three are rewritten from resources.
        /// </summary>
        public static void checkLanguageExist()
        {
            // If any file doesnt exist, redownload.
            if (!File.Exists("English.xml") ||
                !File.Exists("Portuguese.xml") ||
                !File.Exists("Indonesian.xml"))
            {
                Logger.Append("Downloading language file...");
                downloadLanguageFile();
            }
        }


        public static void downloadLanguageFile()
        {
            try
            {
                File.WriteAllText("English.xml", Properties.Resources.English);
                File.WriteAllText("Indonesian.xml", Properties.Resources.Indonesian);
                File.WriteAllText("Portuguese.xml", Properties.Resources.Portuguese);
            }
            catch (System.Exception e)
            {
                Logger.Append(e.Message);
                // A write failure ends the process with exit code -1.
                System.Environment.Exit(-1);
            }
        }

        public static string GetLanguage() => Config.Settings["Language"];
    }
}

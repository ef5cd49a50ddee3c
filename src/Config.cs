/*
 * Holds the launcher's global settings as static members and fills them from a remote settings XML
 * merged with the local Options.xml. Setup is the entry sequence. It makes sure Options.xml and
 * the language files exist, reads both XMLs, lets the local Language and AllowModifications values
 * override the remote ones, and passes the merged dictionary to Load. Load copies the values into
 * the static properties, derives local paths from the current directory, and scans the plugin
 * folder. The update checks read these statics, so Setup has to finish before they run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using Microsoft.Win32;
using Launcher.Src.Utils.XmlParser;
using Launcher.Src.Utils.Date;
using Launcher.Src.Views.Themes.UNO_SKIN;


namespace Launcher.Src
{
    static class Config
    {
        public static bool AllowMods { get; set; }
        public static string NewsUrl { get; set; }
        public static string ServerIP = "203.0.113.10";
        public static int ServerPort = 9500;
        public static int Maintenance { get; set; }
        public static string UpdateFile { get; set; }
        public static string LanguageFile { get; set; }
        public static string Language { get; set; }
        public static int ForceLauncherUpdate { get; set; }
        public static string LocalPath { get; set; }
        public static string UpdateUrlPath { get; set; }

        public static Dictionary<string, string> Settings { get; set; }

        public static string UpdateFileUrl { get; set; }

        /// <summary>
        /// Registry paths under HKLM that setupKey writes the install directory to. The Wow6432Node
        /// path is the 32-bit registry view on 64-bit Windows.
        /// </summary>
        public static string dirKey32 = @"SOFTWARE\netmarble\netmarblegrandchase";
        public static string dirKey64 = @"SOFTWARE\Wow6432Node\netmarble\netmarblegrandchase";

        public static string Parameter = "LAUNCH_PARAMETER_PLACEHOLDER";

        public static bool GMLauncher { get; set; }

        public static bool ExclusiveBuild { get; set; }

        /// <summary>
        /// Remote settings file. Setup appends "?" and a new GUID so each read bypasses caches.
        /// </summary>
        public static string configUrl = "http://launcher.updates.example/Settings/Settings.xml";

        public static string settingsUrlPath = "http://launcher.updates.example/Settings/";

        public static void Setup()
        {
            // Options.xml has to exist before it is parsed below, and the language files before
            // Language.GetString is used.
            CheckSettingsExists();
            Launcher.Src.Language.checkLanguageExist();

            XmlParser remoteConfiguration = new XmlParser(configUrl + "?" + Guid.NewGuid().ToString());
            XmlParser localServerOption = new XmlParser("Options.xml");

            remoteConfiguration.ParseToDictionary("Config");
            localServerOption.ParseToDictionary("Settings");

            // Local choices win: the user's Language and AllowModifications values replace
            // whatever the remote file holds, before Load reads them.
            remoteConfiguration.XmlDictionary["Language"] = localServerOption.XmlDictionary["Language"];
            remoteConfiguration.XmlDictionary["AllowModifications"] = localServerOption.XmlDictionary["AllowModifications"];

            Load(remoteConfiguration.XmlDictionary);

            remoteConfiguration.XmlDictionary.Clear();
            localServerOption.XmlDictionary.Clear();
        }


        /// <summary>
        /// Writes the current directory as DestDir under both registry paths in HKLM, which
        /// normally requires administrator rights. Any failure is shown, logged and reported as
        /// false.
        /// </summary>
        public static bool setupKey()
        {
            try
            {
                Registry.LocalMachine.CreateSubKey(dirKey32).SetValue("DestDir", Environment.CurrentDirectory);
                Registry.LocalMachine.CreateSubKey(dirKey64).SetValue("DestDir", Environment.CurrentDirectory);
            }
            catch (Exception e)
            {
                MessageBoxA messageBox = new MessageBoxA(e.Message);
                messageBox.Show();
                Logger.Append(e.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes the Options.xml text embedded in the resources to disk. If that fails, the error
        /// is logged and the process ends with exit code -1, because Setup parses this file next.
        /// </summary>
        public static void DownloadOptionsFile()
        {
            try
            {
                File.WriteAllText("Options.xml", Properties.Resources.Options);
            }
            catch (Exception e)
            {
                Logger.Append(e.Message);
                Environment.Exit(-1);
            }
        }

        public static void CheckSettingsExists()
        {
            // A missing file is restored from resources, and the remote timestamp check is
            // skipped.
            if (!File.Exists("Options.xml"))
            {
                Logger.Append("Options.xml not found!");
                DownloadOptionsFile();
                return;
            }

            // LauncherFiles.xml lists files with Unix timestamps. Options.xml is rewritten when
            // its last write time is older; for example, a local 1000 against a listed 2000
            // triggers a rewrite.
            string url = settingsUrlPath, cache = "LauncherFiles.xml?";
            Guid random = Guid.NewGuid();

            XmlParser xmlParser = new XmlParser(url + cache + random);

            foreach (XElement xmlElement in xmlParser.XmlFile.Descendants("File"))
            {
                string filename = xmlElement.Element("filename").Value;

                if (filename == "Options.xml")
                {
                    long timestamp = long.Parse(xmlElement.Element("timestamp").Value);
                    // On the first Setup, LocalPath is still null, and C# concatenation treats
                    // null as an empty string. The relative "Options.xml" in the current directory
                    // is therefore checked.
                    if (TimeConverter.ConvertToUnixTime(File.GetLastWriteTimeUtc(LocalPath + filename)) < timestamp)
                    {
                        DownloadOptionsFile();
                    }
                }
            }
        }

        /// <summary>
        /// Every key read here must be present in conf; a Dictionary indexer throws
        /// KeyNotFoundException for a missing one. Convert.ToInt32 and Convert.ToBoolean throw on
        /// text they cannot parse.
        /// </summary>
        public static void Load(Dictionary<string, string> conf) {
            Settings		    = conf;
            NewsUrl			    = conf["News"];
            ServerIP		    = conf["IPAddress"];
            Maintenance			= Convert.ToInt32(conf["Maintenance"]);
            // UpdateFile and LocalPath come from the current directory rather than the XML, so
            // file paths depend on where the process was started.
            UpdateFile		    = Environment.CurrentDirectory + "\\Updates.xml";
            UpdateUrlPath	    = conf["Updatepatch"];
            LanguageFile	    = conf["Language"] + ".xml";
            Language		    = conf["Language"];
            AllowMods		    = Convert.ToBoolean(conf["AllowModifications"]);
            LocalPath		    = Environment.CurrentDirectory + "\\";
            ForceLauncherUpdate = Convert.ToInt32(conf["ForceLauncherUpdate"]);
            UpdateFileUrl       = conf["Updatefile"];
            // ExclusiveBuild and GMLauncher are reset to false on every Load.
            ExclusiveBuild      = false;
            GMLauncher		    = false;
            Plugins.Load();
        }
    }
}

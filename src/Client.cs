/*
 * Compares local game files against entries read from an update XML and queues the outdated ones
 * for download. Each loop over the XML refills the shared rFileData and lFileData dictionaries for
 * one update element. The check methods read those dictionaries, so they only give meaningful
 * results while a loop has the current entry loaded. CheckClientIntegrity walks the local
 * Updates.xml, picks a check for each entry from its verify code, and then hands FilesToUpdate to
 * a Downloader. CheckHackTool and CheckLauncherVersion read the remote update list instead. The
 * first stops when a protected file is changed or missing, and the second restarts through
 * Updater.exe when the Launcher.exe checksum differs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Net;
using System.Net.Cache;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Security.Cryptography;
using System.Windows.Media.Animation;

using Launcher.Src.Utils.XmlParser;
using Launcher.Src.Views.Themes.UNO_SKIN;
using Launcher.Src.Utils.Date;

namespace Launcher.Src
{
    public class Client
    {
        /// <summary>
        /// Holds the fields of the XML entry currently being processed: FileName, Folder, Checksum,
        /// Size, TimeStamp, Verify and FileUrl. It is overwritten on every loop iteration, so it
        /// only ever describes one entry at a time.
        /// </summary>
        private Dictionary<string, string> rFileData = new Dictionary<string, string>();

        /// <summary>
        /// Local counterpart of rFileData. FilePath is LocalPath plus folder plus file name, and
        /// Checksum is only filled in by the methods that hash the local file.
        /// </summary>
        private Dictionary<string, string> lFileData = new Dictionary<string, string>();

        /// <summary>
        /// Relative paths (folder plus file name) queued for download. The list is cleared at the
        /// start of CheckHackTool and CheckClientIntegrity, and the Downloader keeps this same list
        /// instance as its queue.
        /// </summary>
        public List<string> FilesToUpdate = new List<string>();

        // Add filenames here that must not be touched by modification.
        private string[] ProtectedFiles = {"main.exe", "playertemplate.kom",
                                               "char_script.kom", "gcmp.dll",       
                                               "ai.kom", "script.kom"};

        // Have to call it right after main updater finish.
        public void DownloadUpdatedFiles()
        {
            // With an empty list the Downloader constructor only marks the update as finished in
            // the window, and startDownload then starts nothing.
            Downloader downloader = new Downloader(FilesToUpdate);
            downloader.startDownload();
        }

        // Verify the current checksum with the remote one.
        public void VerifyLauncherIntegrity()
        {
            // Calculate checksum
            lFileData["Checksum"] = FileManager.GetChecksum(lFileData["FilePath"]);

            // Update Updater file.
            if (lFileData["Checksum"] != rFileData["Checksum"])
            {
                // A checksum mismatch starts Updater.exe with the runas verb, which requests
                // elevation. This process then exits at once, so nothing after this call runs.
                if (File.Exists("Updater.exe"))
                {
                    Process process = new Process();
                    process.StartInfo = new ProcessStartInfo("Updater.exe");
                    process.StartInfo.Verb = "runas";
                    process.Start();
                    Environment.Exit(0);
                }
                else
                {
                    // Without a local updater, it is fetched first, bypassing any proxy and the
                    // HTTP cache. A download failure throws out of this method before any process
                    // is started.
                    using (WebClient client = new WebClient())
                    {
                        client.Headers.Add("User-Agent", "Mozilla/4.0 (compatible; MSIE 8.0)");
                        client.Proxy = null;
                        client.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore);
                        // The URL is built by plain concatenation, so UpdateUrlPath has to end
                        // with a slash for this to point at the updater file.
                        client.DownloadFile(Config.UpdateUrlPath + "Updater.exe", "Updater.exe");
                    }

                    Process process = new Process();
                    process.StartInfo = new ProcessStartInfo("Updater.exe");
                    process.StartInfo.Verb = "runas";
                    process.Start();
                    Environment.Exit(0);
                }
            }
        }

        /// <summary>
        /// Hashes the local file with FileManager and queues the entry when the hash differs from
        /// the remote one. The string comparison is case-sensitive and GetChecksum yields lowercase
        /// hex, so the XML has to carry lowercase hex to match.
        /// </summary>
        public void checksumCompare() 
        {
            // Calculate checksum
            lFileData["Checksum"] = FileManager.GetChecksum(lFileData["FilePath"]);

            if (lFileData["Checksum"] != rFileData["Checksum"])
            {
                Logger.Append("Difference found "+lFileData["FilePath"]+" Local: "+lFileData["Checksum"]+" Remote: "+rFileData["Checksum"]);
                FilesToUpdate.Add(rFileData["Folder"] + rFileData["FileName"]);
            }
        }

        /// <summary>
        /// The remote Unix timestamp is converted and compared with the local UTC last write time.
        /// When the local file is absent, getTimeStamp returns DateTime's default value, so any
        /// remote time counts as newer and the entry is queued.
        /// </summary>
        public void checkTimeStamp()
        { 
            // Compare timestamps.
            if(TimeConverter.UnixTimeToDateTime(Int64.Parse(rFileData["TimeStamp"])) > FileManager.getTimeStamp(lFileData["FilePath"]))
            {
                FilesToUpdate.Add(rFileData["Folder"] + rFileData["FileName"]);
                Logger.Append("Difference found "+lFileData["FilePath"]+" Local: "+FileManager.getTimeStamp(lFileData["FilePath"])+" Remote: "+TimeConverter.UnixTimeToDateTime(Int64.Parse(rFileData["TimeStamp"])));
            }
        }

        /// <summary>
        /// Used for verify code 3: the local copy is removed instead of being downloaded, and a log
        /// line is written only when a file was actually there.
        /// </summary>
        public void DeleteFile()
        {
            if (File.Exists(lFileData["FilePath"]))
            {
                File.Delete(lFileData["FilePath"]);
                Logger.Append("Deleting "+lFileData["FilePath"]);
            }

        }

        // Compare filesize
        public void checkSize() {
            // Size is compared as text against the decimal byte length. A remote value such as
            // "01024" would therefore not equal "1024" for a 1024-byte file, and the entry would
            // be queued.
            if (rFileData["Size"] != new FileInfo(lFileData["FilePath"]).Length.ToString())
            {
                FilesToUpdate.Add(rFileData["Folder"] + rFileData["FileName"]);
                Logger.Append("Difference found "+lFileData["FilePath"]+"Local: "+new FileInfo(lFileData["FilePath"]).Length+" Remote: "+rFileData["Size"]);
            }
        }

        /// <summary>
        /// Returns true as soon as a protected file is missing or its MD5 differs from the remote
        /// checksum, after showing a message. False means every protected entry matched. Other
        /// entries are parsed here but not checked.
        /// </summary>
        public bool CheckHackTool() {
            // A fresh GUID in the query string makes each request URL unique, so no cache along
            // the way can answer with an older copy of the list.
            string url = Config.UpdateFileUrl, cache = "?";
            Guid random = Guid.NewGuid();

            XmlParser xmlParser = new XmlParser(url + cache + random);
            FilesToUpdate.Clear();

            foreach (XElement xmlElement in xmlParser.XmlFile.Descendants("update")) {
                rFileData["FileName"] = xmlElement.Element("file").Value;
                rFileData["Folder"]   = xmlElement.Element("folder").Value;
                // A folder of length 0 or 1 is used as is, while longer ones get a trailing slash.
                // For example, "data" becomes "data/", and an empty folder places the file
                // directly under LocalPath.
                if (rFileData["Folder"].Length > 1)
                    rFileData["Folder"] = rFileData["Folder"] + "/";
                
                rFileData["Checksum"]  = xmlElement.Element("checksum").Value;
                rFileData["Size"]      = xmlElement.Element("size").Value;
                rFileData["TimeStamp"] = xmlElement.Element("TimeStamp").Value;
                rFileData["Verify"]    = xmlElement.Element("verify").Value;
                rFileData["FileUrl"]   = Config.UpdateUrlPath + "/" + rFileData["Folder"] + rFileData["FileName"];

                lFileData["FilePath"] = Config.LocalPath + rFileData["Folder"] + rFileData["FileName"];

                // Some files need to stay the same as the remote server, if the checksum doesnt match it means modification
                // have been made. then kill the program.
                if (ProtectedFiles.Contains(rFileData["FileName"])) {
                    // Cant delete these files.
                    if (!File.Exists(lFileData["FilePath"])) {
                        // ProtectedFiles.Contains is an exact, case-sensitive match on FileName. A
                        // missing protected file ends the scan with true, the same as a modified
                        // one.
                        MessageBoxA messageBox = new MessageBoxA(Language.GetString("ModificationAttempt")+" "+rFileData["FileName"]);
                        messageBox.Show();
                        return true;
                    }

                    if (FileManager.GetChecksum(lFileData["FilePath"]) != rFileData["Checksum"]) {
                        MessageBoxA messageBox = new MessageBoxA(Language.GetString("ModificationAttempt"));
                        messageBox.Show();
                        return true;
                    }
                }
            }
            // Reached only when every protected entry exists and matches its remote checksum.
            return false;
        }

        /// <summary>
        /// Needs Config.Load to have set UpdateFile, LocalPath and UpdateUrlPath. A verify value
        /// that is not numeric makes Convert.ToInt32 throw a FormatException, which aborts the
        /// whole check before anything is downloaded.
        /// </summary>
        public void CheckClientIntegrity() {
            XmlParser xmlParser = new XmlParser(Config.UpdateFile);
            FilesToUpdate.Clear();

            foreach (XElement xmlElement in xmlParser.XmlFile.Descendants("update"))  {
                rFileData["FileName"] = xmlElement.Element("file").Value;
                // Same folder rule as in CheckHackTool: only names longer than one character get a
                // trailing slash.
                rFileData["Folder"]   = xmlElement.Element("folder").Value.Length > 1 ? xmlElement.Element("folder").Value + "/" : xmlElement.Element("folder").Value;
                rFileData["Checksum"]  = xmlElement.Element("checksum").Value;
                rFileData["Size"]      = xmlElement.Element("size").Value;
                rFileData["TimeStamp"] = xmlElement.Element("TimeStamp").Value;
                rFileData["Verify"]    = xmlElement.Element("verify").Value;
                rFileData["FileUrl"]   = Config.UpdateUrlPath + "/" + rFileData["Folder"] + rFileData["FileName"];

                lFileData["FilePath"] = Config.LocalPath + rFileData["Folder"] + rFileData["FileName"];

                // Folders are created for every entry except delete entries (verify 3). The
                // relative path resolves against the current directory, which Load also uses for
                // LocalPath.
                if (Convert.ToInt32(rFileData["Verify"]) != 3) {
                    if (rFileData["Folder"].Length > 0) {
                        if (!Directory.Exists(rFileData["Folder"]))
                            Directory.CreateDirectory(rFileData["Folder"]);
                    }
                }

                // Copied into a local so the queued lambda keeps this entry's name. The dictionary
                // is overwritten by the next iteration before the UI thread may run the lambda.
                string fileName = rFileData["FileName"];
                // BeginInvoke posts the label update to the UI thread and returns without waiting.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ((UNO_Skin)Application.Current.MainWindow).label1.Content = Language.GetString("CheckingFile") + fileName;
                    }));

                // Launcher will always overwrite launcher.exe and remvoe updater.exe, so never need to check this files.
                if (rFileData["FileName"] != "Launcher.exe")
                {

                    // Create new files if the file doesnt exists.
                    if (Convert.ToInt32(rFileData["Verify"]) != 3 && !File.Exists(lFileData["FilePath"]))
                        FilesToUpdate.Add(rFileData["Folder"] + rFileData["FileName"]);

                    // File exists.
                    if (File.Exists(lFileData["FilePath"]))
                    {
                        // Useless to compare files with 0 length.
                        if (new FileInfo(lFileData["FilePath"]).Length <= 0)
                            FilesToUpdate.Add(rFileData["Folder"] + rFileData["FileName"]);

                        // 0 = SizeCheck
                        // 1 = ChecksumCheck
                        // 2 = TimeStamp
                        // 3 = Delete
                        switch(Convert.ToInt32(rFileData["Verify"]))
                        {
                            case 0:
                                // A zero-length file queued above can be added a second time here
                                // if its size check also fails, so FilesToUpdate may hold the same
                                // path twice.
                                checkSize();
                                break;
                            case 1:
                                checksumCompare();
                                break;
                            // Timestamps are compared only when mods are allowed or for
                            // Options.xml; any other verify 2 entry falls back to a size check.
                            case 2:
                                if (Config.AllowMods || rFileData["FileName"] == "Options.xml")
                                    checkTimeStamp();
                                else
                                    checkSize();
                                break;
                            // Verify 3 entries are never queued: the missing-file check above
                            // skips them, and here an existing file is deleted.
                            case 3:
                                DeleteFile();
                                break;
                            // Any verify number other than 0 to 3 is treated as a size check.
                            default:
                                checkSize();
                                break;
                        }
                    }
                }
            }
            // Finally execute updates
            DownloadUpdatedFiles();
        }

        // Launcher and Updater might have been
        // updated or files fixed.
        public void CheckLauncherVersion()
        {
            string url = Config.UpdateFileUrl, cache = "?";
            Guid random = Guid.NewGuid();

            XmlParser xmlParser = new XmlParser(url + cache + random);

            // Here Folder is taken exactly as written in the XML, with no slash appended.
            foreach (XElement xmlElement in xmlParser.XmlFile.Descendants("update"))
            {
                rFileData["FileName"] = xmlElement.Element("file").Value;
                rFileData["Folder"] = xmlElement.Element("folder").Value;
                rFileData["Checksum"] = xmlElement.Element("checksum").Value;
                rFileData["Size"] = xmlElement.Element("size").Value;                
                rFileData["TimeStamp"] = xmlElement.Element("TimeStamp").Value;
                rFileData["Verify"] = xmlElement.Element("verify").Value;
                rFileData["FileUrl"] = Config.UpdateUrlPath + "/" + rFileData["Folder"] + rFileData["FileName"];

                lFileData["FilePath"] = Config.LocalPath + rFileData["Folder"] + rFileData["FileName"];

                // Only the Launcher.exe entry triggers VerifyLauncherIntegrity. That call may
                // start Updater.exe and exit the process before the remaining entries are read.
                if (rFileData["FileName"] == "Launcher.exe")
                    VerifyLauncherIntegrity();
            }
            return;
        }
    }
}

using System;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Text;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Threading;

using Launcher.Src.Views.Themes.UNO_SKIN;
using Launcher.Src.Utils.Date;

namespace Launcher.Src
{
    /// <summary>
    /// Downloads the queued files one at a time. Each completion callback starts the next file,
    /// with FilesToDownloadOffset as the cursor into the shared list.
    /// </summary>
    public class Downloader
    {
        static readonly string[] SizeSuffixes = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

        private List<string> FilesToDownloadList;

        /// <summary>
        /// Advances only after a successful download, so a failed file is requested again until it
        /// succeeds.
        /// </summary>
        private int FilesToDownloadOffset = 0;

        public Downloader(List<string> OutdatedFiles)
        {
            FilesToDownloadList = OutdatedFiles;

            // If contains more than zero items, use ProgressBar Maximum 
            // value to count the downloads and Update Total Progress value.
            if (FilesToDownloadList.Count > 0)
            {
                // Total progress counts files: Maximum is the file count and each success adds
                // one.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ((UNO_Skin)Application.Current.MainWindow).progressTotal.Maximum = FilesToDownloadList.Count;
                }));
            }
            else
            {
                // An empty queue shows the finished state at once; startDownload then does
                // nothing.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ((UNO_Skin)Application.Current.MainWindow).label1.Content = Language.GetString("UpdateFinished");
                    ((UNO_Skin)Application.Current.MainWindow).downloadProgress.Value = 100;
                    ((UNO_Skin)Application.Current.MainWindow).progressTotal.Maximum = 100;
                    ((UNO_Skin)Application.Current.MainWindow).progressTotal.Value = 100;
                    ((UNO_Skin)Application.Current.MainWindow).PlayReady.Visibility = System.Windows.Visibility.Visible;
                }));
            }
        }

        // A testing download function
        public static int DownloadFileNoCache(string remoteFilename, string localFilename)
        {
            // Function will return the number of bytes processed
            // to the caller, or 0 when it fails. Initialize to 0 here.
            int bytesProcessed = 0;

            // Assign values to these objects here so that they can
            // be referenced in the finally block
            Stream remoteStream       = null;
            Stream localStream        = null;
            WebResponse response      = null;

            // Use a try/catch/finally block as both the WebRequest and Stream
            // classes throw exceptions upon error
            try
            {
                // Create a request for the specified remote file name
                WebRequest request = WebRequest.Create(remoteFilename);

                // NoCacheNoStore keeps the local HTTP cache out of the request, and a null Proxy
                // bypasses the system proxy.
                HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                request.CachePolicy = noCachePolicy;
                request.Proxy = null;

                // Don't continue if the download failed
                if (request != null)
                {
                    // Send the request to the server and retrieve the
                    // WebResponse object 
                    response = request.GetResponse();
                    // Once the WebResponse object has been retrieved,
                    // get the stream object associated with the response's data
                    if (response != null)
                    {
                        // Only a warning; the cached body is still written to disk.
                        if(response.IsFromCache)
                        {
                            MessageBox.Show("Cache system enabled, if you are receiving this message, try to clear your cache or contact an admin.");
                        }
                        remoteStream = response.GetResponseStream();

                        // Create the local file
                        localStream = File.Create(localFilename);

                        // Allocate a 1k buffer
                        byte[] buffer = new byte[1024];
                        // Read returns 0 only at the end of the stream; the last Write then writes
                        // nothing and the loop stops.
                        int bytesRead;

                        // Simple do/while loop to read from stream until
                        // no bytes are returned
                        do
                        {
                            // Read data (up to 1k) from the stream
                            bytesRead = remoteStream.Read(buffer, 0, buffer.Length);
                            // Write the data to the local file
                            localStream.Write(buffer, 0, bytesRead);
                            // Increment total bytes processed
                            bytesProcessed += bytesRead;
                        } while (bytesRead > 0);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // Any failure reports 0, even if part of the file was already written.
                bytesProcessed = 0;
            }
            finally
            {
                // Close the response and streams objects here 
                // to make sure they're closed even if an exception
                // is thrown at some point
                if (response != null) response.Close();
                if (remoteStream != null) remoteStream.Close();
                if (localStream != null) localStream.Close();
            }
            // Return total bytes processed to caller.
            return bytesProcessed;
        }

        public void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (e.Error != null && e.Error.GetHashCode() > 0)
                {
                    Logger.Append("Fail to download " + FilesToDownloadList[FilesToDownloadOffset]);
                    ((UNO_Skin)Application.Current.MainWindow).label1.Content = "Download failed, starting again...";
                }
                // Only increment Total Progress Bar counter when no errors were found.
                else
                {
                    ((UNO_Skin)Application.Current.MainWindow).progressTotal.Value += 1;
                    // fixTimeStamp reads the current offset, so it must run before the increment.
                    fixTimeStamp();
                    FilesToDownloadOffset++;
                }

                if (FilesToDownloadOffset < FilesToDownloadList.Count)
                    startDownload();
                else
                {
                    ((UNO_Skin)Application.Current.MainWindow).downloadProgress.Maximum = 100;
                    ((UNO_Skin)Application.Current.MainWindow).downloadProgress.Value = 100;
                    ((UNO_Skin)Application.Current.MainWindow).label1.Content = Language.GetString("UpdateFinished");
                    ((UNO_Skin)Application.Current.MainWindow).PlayReady.Visibility = System.Windows.Visibility.Visible;
                }
            }));
        }

        public void client_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            // Send method to the main thread, got to wait for GUI to intialize.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Byte percentage, e.g. 512 of 2048 bytes gives 25.
                double bytesIn = double.Parse(e.BytesReceived.ToString());
                double totalBytes = double.Parse(e.TotalBytesToReceive.ToString());
                double percentage = bytesIn / totalBytes * 100;

                ((UNO_Skin)Application.Current.MainWindow).label3.Content = string.Format("{0} {1} MB of {2} MB", Language.GetString("Downloaded"), (e.BytesReceived / 1024.0 / 1024.0).ToString("0.00"), (e.TotalBytesToReceive / 1024.0 / 1024.0).ToString("0.00"));
                ((UNO_Skin)Application.Current.MainWindow).downloadProgress.Value = int.Parse(Math.Truncate(percentage).ToString());
            }));
        }

        public void fixTimeStamp()
        {
            try
            {
                // Sets the local creation and write times to the server's Last-Modified, so a
                // later timestamp check does not see the new file as stale. Any failure is shown
                // and logged, and the download still counts as done.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Config.UpdateUrlPath + FilesToDownloadList[FilesToDownloadOffset]);
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                DateTime time = response.LastModified;
                response.Close();
                File.SetCreationTime(Config.LocalPath + FilesToDownloadList[FilesToDownloadOffset], time);
                File.SetLastWriteTime(Config.LocalPath + FilesToDownloadList[FilesToDownloadOffset], time);
            }
            catch(Exception e)
            {
                MessageBoxA messageBox = new MessageBoxA(e.Message);
                messageBox.Show();
                Logger.Append(e.Message);
            }
        }

        // Downloads the current outdated file on a separate thread,
        // the completed handler moves on with the rest.
        public void startDownload()
        { 
            // A new WebClient for each file, so its two handlers fire for this file's download
            // only.
            WebClient webClient = new WebClient();
            webClient.Headers.Add("User-Agent", "Mozilla/4.0 (compatible; MSIE 8.0)");
            webClient.Headers.Add("Cache-Control", "no-cache");
            webClient.Proxy = null;
            webClient.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
            
            webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
            webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);

            if (FilesToDownloadList.Count > 0)
            {
                // DownloadFileAsync only starts the transfer; this thread ends right after, and
                // the completed event drives the next step. The GUID query string keeps caches
                // from serving an older copy.
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        if (!webClient.IsBusy)
                            webClient.DownloadFileAsync(
                                new Uri(Config.UpdateUrlPath + FilesToDownloadList[FilesToDownloadOffset] + "?" + Guid.NewGuid().ToString()), 
                                Config.LocalPath + FilesToDownloadList[FilesToDownloadOffset]);
                    }
                    catch (Exception e)
                    {
                        MessageBoxA messageBox = new MessageBoxA(e.Message);
                        messageBox.Show();
                        Logger.Append(e.Message);
                    }
                });

                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ((UNO_Skin)Application.Current.MainWindow).label1.Content = Language.GetString("UpdatingFile") + FilesToDownloadList[FilesToDownloadOffset];
                }));

                // Start the thread for threaded DownloadFileAsync
                thread.Start();                
            }
        }

        /// <summary>
        /// Formats a byte count with a binary unit, e.g. 1536 gives "1.5 KB". A value that would
        /// round to 1000 or more moves up one unit, e.g. 1,048,000 bytes is 1023.4 KB and becomes
        /// "1.0 MB".
        /// </summary>
        static string SizeSuffix(Int64 value, int decimalPlaces = 1)
        {
            if (value < 0) { return "-" + SizeSuffix(-value); }
            if (value == 0) { return "0.0 bytes"; }

            int mag = (int)Math.Log(value, 1024);
            // 1L << (mag * 10) equals 1024 to the power of mag.
            decimal adjustedSize = (decimal)value / (1L << (mag * 10));

            if (Math.Round(adjustedSize, decimalPlaces) >= 1000)
            {
                mag += 1;
                adjustedSize /= 1024;
            }
            return string.Format("{0:n" + decimalPlaces + "} {1}",
                adjustedSize,
                SizeSuffixes[mag]);
        }
    }
}

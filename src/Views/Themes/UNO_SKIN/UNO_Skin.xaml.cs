/*
 * Main launcher window. On construction it exits the process if the configuration URL is
 * unreachable; once loaded it starts plugin installation, the runtime check and, when setupKey
 * allows, startChecking. startChecking downloads the update list, runs the launcher version check
 * and, if the server reports online and not in maintenance, starts the client integrity check on a
 * worker thread. The play button starts Main.exe, and the retry button resets progress and checks
 * again.
 */
using Launcher.Src;
using Launcher.Src.Network;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;



namespace Launcher.Src.Views.Themes.UNO_SKIN
{
    /// <summary>
    /// Lógica interna para UNO_Skin.xaml
    /// </summary>
    public partial class UNO_Skin : Window
    {
        /// <summary>
        /// Config.Setup runs on every read, before the paths are built from Config.Language.
        /// </summary>
        public Dictionary<string, string> resourcesPath
        {

            get
            {
                Config.Setup();
                return new Dictionary<string, string>()
                {
                   { "background", "Resources/" + Config.Language + "/bg.png" },
                    { "cancel", "Resources/" + Config.Language + "/cancel.png" },
                    { "play_click", "Resources/" + Config.Language + "/play_click.png" },
                    { "play_normal", "Resources/" + Config.Language + "/play_normal.png" },
                    { "play_ready", "Resources/" + Config.Language + "/play_ready.png" },
                    { "save", "Resources/" + Config.Language + "/save.png" },
                    { "settings", "Resources/" + Config.Language + "/settings_bg.png" }
                };
            }

        }

        private Client client;
        public UNO_Skin()
        {


            InitializeComponent();

            // A new GUID in the query string makes each URL unique, so a cache cannot answer the
            // request.
            if (!Src.Network.Connection.checkHttpConn(Config.configUrl + "?" + Guid.NewGuid().ToString()))
            {
                System.Windows.MessageBox.Show("Launcher offline. Check your connection or try to contact an administrator \n www.game-portal.example");
                // Exits before DataContext and client are set, so nothing else in the window runs.
                Environment.Exit(-1);

            }

            this.DataContext = this;

            client = new Client();
            // Marks every exception that reaches the dispatcher as handled, so the window stays
            // open and the error is discarded.
            this.Dispatcher.UnhandledException += OnDispatcherUnhandledException;
        }

        void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;
        }



        public void startChecking()
        {


            // Cleared on a failed or thrown download, so the checks after the try block are
            // skipped.
            bool PatchListExist = true;
            try
            {
                ((UNO_Skin)Application.Current.MainWindow).label1.Content = "Downloading updates list...";

                // The maintenance message does not stop the download, and GM launchers never see
                // it.
                if (Config.Maintenance == 1 && !Config.GMLauncher)
                {
                    ((UNO_Skin)Application.Current.MainWindow).label1.Content = "The server is under maintenance...";

                }

                int Result = Downloader.DownloadFileNoCache(Config.UpdateFileUrl + "?" + Guid.NewGuid().ToString(), "Updates.xml");


                // A result of zero or below counts as failure.
                if (Result <= 0)
                {


                    PatchListExist = false;
                    ((UNO_Skin)Application.Current.MainWindow).label1.Content = "Failed to get the update list.";

                }
            }
            catch (Exception Ex)
            {
                // The window closes and the checks below don't run.
                PatchListExist = false;
                // The window closes only after the user dismisses the message, because
                // MessageBox.Show blocks.
                System.Windows.MessageBox.Show(Ex.Message); this.Close();
            }

            if (PatchListExist)
            {
                ((UNO_Skin)Application.Current.MainWindow).PlayReady.Visibility = Visibility.Hidden;

                // Created here but started only after the status check below passes.
                Thread ThreadCheck = new Thread(client.CheckClientIntegrity);

                Launcher.Src.Network.StatusChecker StatusCheck = new Launcher.Src.Network.StatusChecker();
                // The version check runs when it is forced or when the build is not exclusive, and
                // never for a GM launcher.
                if (Config.ForceLauncherUpdate == 1 && !Config.GMLauncher)
                {
                    client.CheckLauncherVersion();
                }
                else if (!Config.GMLauncher && !Config.ExclusiveBuild)
                {
                    client.CheckLauncherVersion();
                }
                if (StatusCheck.CheckStatus() && StatusCheck.IsMaintenance() == 0)
                {
                    // BeginInvoke queues the label change on the UI dispatcher without waiting for
                    // it.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ((UNO_Skin)Application.Current.MainWindow).label2.Content = "Online";

                        Color cor2 = (Color)ColorConverter.ConvertFromString("#FF77F310");
                        ((UNO_Skin)Application.Current.MainWindow).label2.Foreground = new SolidColorBrush(cor2);
                    }), new object[] { });

                    // The integrity check runs on its own thread, so the window stays responsive.
                    ThreadCheck.Start();
                }
            }
        }

        private void Button_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // Opened with Show, so several settings windows can be open at once.
            UNO_Settings window = new UNO_Settings();
            window.Show();
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            // Both resets are queued and run only after this handler returns, which includes the
            // synchronous part of startChecking.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ((UNO_Skin)Application.Current.MainWindow).downloadProgress.Value = 0;
                ((UNO_Skin)Application.Current.MainWindow).progressTotal.Maximum = 100;
                ((UNO_Skin)Application.Current.MainWindow).progressTotal.Value = 0;
                ((UNO_Skin)Application.Current.MainWindow).PlayReady.Visibility = Visibility.Hidden;

            }), new object[] { });
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ((UNO_Skin)Application.Current.MainWindow).label3.Content = "";

            }), new object[] { });
            this.startChecking();
        }

        private void downloadProgress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }
        private void play_PreviewMouseDown(object sender, RoutedEventArgs e)
        {

        }

        private void PlayReady_Click(object sender, RoutedEventArgs e)
        {
            // A launch is attempted only when CheckHackTool returns false; otherwise the click
            // does nothing.
            if (!client.CheckHackTool())
            {
                if (File.Exists(Config.LocalPath + "Main.exe"))
                {
                    try
                    {
                        Process.Start(Config.LocalPath + "Main.exe", Config.Parameter);
                        // The launcher closes only if the process started without an exception.
                        this.Close();
                    }
                    catch (Exception Ex)
                    {
                        MessageBoxA k = new MessageBoxA(Ex.Message);
                        k.Show();

                    }

                }
                else
                {
                    MessageBoxA k = new MessageBoxA(Src.Language.GetString("FileNotFound"));
                    k.Show();
                }


            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Plugin installation runs on a separate thread while loading continues.
            Thread plugin = new Thread(Plugins.Install);
            plugin.Start();

            this.MouseLeftButtonDown += delegate { DragMove(); };
            // Runs on the UI thread but does not wait for any installer it starts.
            Utils.Redistributable.CheckAndInstall.CheckAndInstallAllRedistributablePackages();
            // If setupKey returns false, no update check starts until the retry button is pressed.
            if (Config.setupKey())
            {
                this.startChecking();
            }



        }
    }
}

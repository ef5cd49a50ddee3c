/*
 * Starts the application by creating and showing the UNO_Skin window when it starts up.
 */
using System;
using System.Windows;
using Launcher.Src.Views.Themes.UNO_SKIN;

namespace Launcher
{
    public partial class App
    {
        [STAThread]
        void App_Startup(object sender, StartupEventArgs e)
        {
            new UNO_Skin().Show();
        }
    }
}

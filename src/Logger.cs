/*
 * Appends a line stamped with the local time to LauncherError.txt in the current directory,
 * creating the file on first use.
 */
using System;
using System.IO;
using System.Windows;
using System.Net.Cache;

using Launcher.Src.Views.Themes.UNO_SKIN;
using Launcher.Src.Utils.Date;

namespace Launcher.Src
{
    public static class Logger
    {
        public static void Append(string Log) =>
            File.AppendAllText("LauncherError.txt", DateTime.Now.ToString() + " " + Log + Environment.NewLine);
    }
}

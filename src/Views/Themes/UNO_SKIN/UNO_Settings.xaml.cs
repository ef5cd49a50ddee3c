/*
 * Lets the user pick a resolution, a full-screen flag and a language, writing the display choices
 * into the settings file and switching the language on save. On load it fills the controls from
 * the current settings and the configured language. The same index-to-value tables appear in both
 * the load and save handlers, so they must stay in step with each other and with the resolution
 * table in SettingsManager.
 */
using Launcher.Src;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Launcher.Src.Views.Themes.UNO_SKIN
{
    /// <summary>
    /// Lógica interna para UNO_Settings.xaml
    /// </summary>
    public partial class UNO_Settings : Window
    {
        /// <summary>
        /// Builds a fresh dictionary on every read, so the image paths follow the current
        /// Config.Language; the window exposes it by setting DataContext to itself.
        /// </summary>
        public Dictionary<string, string> resourcesPath
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    { "background", "Resources/" + Config.Language + "/settings_bg.png" },
                    { "save", "Resources/" + Config.Language + "/save.png" },
                    { "cancel", "Resources/" + Config.Language + "/cancel.png" }
                };
            }
        }

        public UNO_Settings()
        {
            InitializeComponent();
            this.DataContext = this;

        }

        private void Button_cancel_click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_save_click(object sender, RoutedEventArgs e)
        {
            // Indices 0 to 6 match the sizes in SettingsManager's table; any other index, such as
            // -1 with nothing selected, writes nothing. A null IsChecked converts to false.
            switch (Resolution.SelectedIndex)
            {
                case 0:
                    SettingsManager.ResolutionReplace(800,600, Convert.ToBoolean (FullScreen.IsChecked));
                    break;

                case 1:
                    SettingsManager.ResolutionReplace(1024,768, Convert.ToBoolean(FullScreen.IsChecked));
                    break;

                case 2:
                    SettingsManager.ResolutionReplace(1280, 600, Convert.ToBoolean(FullScreen.IsChecked));
                    break;

                case 3:
                    SettingsManager.ResolutionReplace(1280, 720, Convert.ToBoolean(FullScreen.IsChecked));
                    break;

                case 4:
                    SettingsManager.ResolutionReplace(1280, 768, Convert.ToBoolean(FullScreen.IsChecked));
                    break;

                case 5:
                    SettingsManager.ResolutionReplace(1360, 768, Convert.ToBoolean(FullScreen.IsChecked));
                    break;

                case 6:
                    SettingsManager.ResolutionReplace(1366, 768, Convert.ToBoolean(FullScreen.IsChecked));
                    break;
            }

            // Unlike the resolution switch, an unknown index falls back to English.
            switch (GameLanguage.SelectedIndex)
            {
                case 0:
                    Src.Language.changeLanguage("English");
                    break;

                case 1:
                    Src.Language.changeLanguage("Portuguese");
                    break;

                case 2:
                    Src.Language.changeLanguage("Indonesian");
                    break;

                default:
                    Src.Language.changeLanguage("English");
                    break;
            }
            // The confirmation appears after both changes, and the settings window stays open.
            MessageBoxA w = new MessageBoxA(Src.Language.GetString("SettingsUpdated"));
            w.Show();

        }
        private void close_PreviewMouseDown(object sender, RoutedEventArgs e)
        {

        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Lets the window be moved by dragging with the left button anywhere on it.
            this.MouseLeftButtonDown += delegate { DragMove(); };
            // Reads the file twice, through GetWidth and GetHeight; an unknown or missing size
            // selects 800x600.
            Resolution.SelectedIndex = SettingsManager.GetResolutionIndex();
            FullScreen.IsChecked = SettingsManager.isFullScreenEnabled();
            
            // Mirrors the save switch: English 0, Portuguese 1, Indonesian 2, anything else 0.
            switch (Config.Language)
            {
                case "English":
                    GameLanguage.SelectedIndex = 0;
                    break;
                case "Portuguese":
                    GameLanguage.SelectedIndex = 1;
                    break;
                case "Indonesian":
                    GameLanguage.SelectedIndex = 2;
                    break;

                default:
                    GameLanguage.SelectedIndex = 0;
                    break;
            }

            FullScreenLabel.Content = Src.Language.GetString("FullScreen");
            LanguageLabel.Content = Src.Language.GetString("GameLanguage");
            ResolutionLabel.Content = Src.Language.GetString("Resolution");
            
        }


    }
}

/*
 * A small window that shows a given text in a label and closes when its button is clicked.
 */
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;

namespace Launcher.Src.Views.Themes.UNO_SKIN
{
    /// <summary>
    /// Lógica interna para MessageBoxA.xaml
    /// </summary>
    public partial class MessageBoxA : Window
    {

        public MessageBoxA(string Content)
        {
            InitializeComponent();
 
            // Callers open it with Show, so it does not block them.
            labelContent.Content = Content;

        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded()
        {
            
        }

        private void close_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            
        }


    }
}

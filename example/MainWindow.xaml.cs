/*
 * shows the window and, when a command-line argument is given, loads it as the panorama image
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace LanreVik.Example
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // the first argument is the panorama: a file path or a URI
            var Args = Environment.GetCommandLineArgs();
            if (Args.Length > 1)
            {
                Uri Source;
                if (!Uri.TryCreate(Args[1], UriKind.Absolute, out Source))
                {
                    // not an absolute URI, so it is read as a file path relative to the current
                    // directory
                    Source = new Uri(Path.GetFullPath(Args[1]));
                }

                Panorama.PanoramaSource = new BitmapImage(Source);
            }
        }
    }
}

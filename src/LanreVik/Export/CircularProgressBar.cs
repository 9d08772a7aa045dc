using System.Windows;
using System.Windows.Controls;

namespace LanreVik
{
    // a turning ring shown while a panorama downloads, its look comes from Themes/Generic.xaml
    public class CircularProgressBar : Control
    {
        static CircularProgressBar()
        {
            // Makes WPF look up this type's own style in Generic.xaml instead of Control's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CircularProgressBar), new FrameworkPropertyMetadata(typeof(CircularProgressBar)));
        }
    }
}

using System.Windows;

namespace LanreVik.Example
{
    public partial class App : Application
    {
    }
}

using Syncfusion.Licensing;
using System.Windows;

namespace Util.Video2Gif.Client
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
    }
}

using System.Windows;

namespace Waifu_Downloader
{
    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application
    {
    }
}

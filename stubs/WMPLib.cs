// Plain stand-in for Windows Media Player (WMPLib), used when the program is built off Windows: it plays nothing.
namespace WMPLib
{
    public class WindowsMediaPlayer
    {
        public string URL { get; set; }
        public Settings settings { get; } = new Settings();
        public Controls controls { get; } = new Controls();

        public class Settings
        {
            public int volume { get; set; }
            public void setMode(string mode, bool value) { }
        }

        public class Controls
        {
            public void play() { }
            public void stop() { }
        }
    }
}

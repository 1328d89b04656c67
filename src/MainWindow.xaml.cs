/*
 * Runs a set of batch scripts through cmd.exe from a WPF window and shows a timed progress bar
 * while each one runs. The constructor first runs a license script and reads its verdict from a
 * file under %APPDATA%, and the process may exit there. It then starts helper scripts, loads two
 * toggles from a config file, sets the background and starts looping music. Each action button
 * writes the text box to a file under %TEMP%, starts a WinForms timer that moves the bar, and runs
 * a script on a worker task, with the shared inProcess flag allowing one action at a time. Folder
 * pickers and toggles save settings by calling Config_Edit.bat with a line number, a key and a
 * value.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using WMPLib;
using System.Diagnostics;
using System.Media;
using System.Windows.Forms;

namespace Waifu_Downloader
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Expanded once, when the type is initialised. This folder holds both the config file and
        /// the license file.
        /// </summary>
        private static string APPDATA = Environment.ExpandEnvironmentVariables(@"%APPDATA%\Waifu Downloader");
        /// <summary>
        /// The action handlers write the text box into a WaifuURL file in this folder. StreamWriter
        /// does not create folders, so the folder must exist before any action runs.
        /// </summary>
        private static string TEMP = Environment.ExpandEnvironmentVariables(@"%TEMP%\Waifu_Downloader");
        private static string waifuConfig = APPDATA + @"\Waifu_Downloader.conf";
        /// <summary>
        /// checkActivation reads only the third line of this file.
        /// </summary>
        private static string license = APPDATA + @"\license";
        /// <summary>
        /// These resource paths are relative. The sound players and Windows Media Player resolve
        /// them against the current working directory, not the executable's folder.
        /// </summary>
        private static string musicName = @"Resources\Music\music.wav";
        private static string successSFX = @"Resources\SFX\success.wav";
        private static string errorSFX = @"Resources\SFX\error.wav";
        private static string buttonSFX = @"Resources\SFX\button.wav";
        private static string buttonConfigSFX = @"Resources\SFX\button config.wav";
        private static string checkSFX = @"Resources\SFX\toggle on.wav";
        private static string uncheckSFX = @"Resources\SFX\toggle off.wav";
        private static string backgroundImageSource = @"Resources\Image\background.png";


        /// <summary>
        /// Set on the UI thread when an action starts and cleared on the UI thread when it
        /// finishes. Every action handler refuses to start while it is set.
        /// </summary>
        private bool inProcess = false;
        /// <summary>
        /// Becomes true only when checkActivation finds "true" in the license file.
        /// </summary>
        private bool isActive = false;

        //Sound player
        private SoundPlayer music = new SoundPlayer(musicName);
        /// <summary>
        /// Each effect has its own player. SoundPlayer.Play plays asynchronously, and a second Play
        /// on the same player cuts off the first.
        /// </summary>
        private SoundPlayer successPlayer = new SoundPlayer(successSFX);
        private SoundPlayer errorPlayer = new SoundPlayer(errorSFX);
        private SoundPlayer ButtonSFXPlayer = new SoundPlayer(buttonSFX);
        private SoundPlayer ButtonConfigSFXPlayer = new SoundPlayer(buttonConfigSFX);
        private SoundPlayer CheckSFXPlayer = new SoundPlayer(checkSFX);
        private SoundPlayer UncheckSFXPlayer = new SoundPlayer(uncheckSFX);
        /// <summary>
        /// Plays the looping background music. Its volume is 0 to 100 and follows volumeSlider.
        /// </summary>
        private WindowsMediaPlayer WMPmusic = new WindowsMediaPlayer();


        //Functions init
        private bool inTimeProcess = true;
        /// <summary>
        /// While true, the next timer tick resets the bar to 0. Each finished action sets it back
        /// to true, so the next action's bar starts from empty.
        /// </summary>
        private bool firstRun = true;
        /// <summary>
        /// Stays true for the whole constructor. The Checked handlers fired when setToggle restores
        /// saved toggles therefore return early, so they don't rewrite the config or stop music
        /// that has not started.
        /// </summary>
        private bool inStartProcess = true;
        public MainWindow()
        {
            // Must come first, because every later step reads or sets controls declared in XAML.
            InitializeComponent();

            // Runs before anything else starts. On failure it ends the process, so start_process
            // never runs.
            checkActivation();

            start_process();

            // Cleared only after start-up, so toggles the user changes from now on are saved to
            // the config.
            inStartProcess = false;
        }

        private void checkActivation()
        {
            //Check the license state
            string batch = "checkLicense.bat";
            // runBatch already blocks until cmd exits. Starting it on a task and then calling Wait
            // still blocks the UI thread until the script is done, so the license file is complete
            // before it is read.
            Task f = new Task(() => {runBatch(batch); });
            f.Start();
            f.Wait();
            // The file must exist by now, or the StreamReader constructor throws and the window is
            // never built.
            StreamReader licenseStream = new StreamReader(license);

            int e = 3;
            string buffer = "";

            // Reads three lines and inspects only the third. If the file has fewer lines, ReadLine
            // returns null and the Substring call below throws.
            for (int i = 1; i <= e; i++)
            {
                buffer = licenseStream.ReadLine();

                switch (i)
                {
                    case 3:
                        // Drops an 8-character prefix and then tests the next four characters. For
                        // "12345678true" the remainder is "true", so the license counts as active.
                        // A third line shorter than 12 characters makes Substring throw.
                        buffer = buffer.Substring(8);

                        if (buffer.Substring(0, 4) == "true") isActive = true;

                        break;
                }
            }

            licenseStream.Close();

            // The update script runs in a normal, visible window (runBatchN), so the user can
            // interact with it. The same file is then re-read with the same parsing.
            if (!isActive)
            {
                System.Windows.Forms.MessageBox.Show("You need to activate the program.");
                batch = "updateLicense.bat";
                Task d = new Task(() => { runBatchN(batch); });
                d.Start();
                d.Wait();
                licenseStream = new StreamReader(license);

                e = 3;

                for (int i = 1; i <= e; i++)
                {
                    buffer = licenseStream.ReadLine();

                    switch (i)
                    {
                        case 3:
                            buffer = buffer.Substring(8);

                            if (buffer.Substring(0, 4) == "true") isActive = true;

                            break;
                    }
                }

                licenseStream.Close();

                // Environment.Exit ends the process at once. Shutdown alone only asks the
                // application to close, and the constructor would carry on into start_process.
                if (!isActive)
                {
                    System.Windows.Application.Current.Shutdown();
                    Environment.Exit(0);
                }
                System.Windows.Forms.MessageBox.Show("Activated.");
            }
        }

        /// <summary>
        /// ytdl_update and refresh_temp start scripts without waiting, so those scripts run
        /// alongside the remaining steps. setToggle must come before setMusic, because setMusic
        /// reads muteMusic to decide whether to play.
        /// </summary>
        private void start_process()
        {
            ytdl_update();
            refresh_temp();
            setToggle();
            setBackground();
            setMusic();
        }

        private void setBackground()
        {
            BitmapImage GetImage(string imageUri)
            {
                // siteoforigin resolves the path against the application's launch location, not
                // against resources compiled into the assembly, so the PNG must sit beside the
                // program on disk.
                var uri = new Uri("pack://siteoforigin:,,,/" + imageUri, UriKind.RelativeOrAbsolute);
                var source = new BitmapImage();
                // UriSource can only be set between BeginInit and EndInit. Setting it outside that
                // pair throws.
                source.BeginInit();
                source.UriSource = uri;
                source.EndInit();

                return source;
            }

            backgroundImage.Source = GetImage(backgroundImageSource);

        }

        private void setToggle()
        {
            StreamReader waifuConfigStream = new StreamReader(waifuConfig);
            int lines = 9;
            string buffer = "";

            for (int j = 1; j <= lines; j++)
            {
                buffer = waifuConfigStream.ReadLine();

                switch (j)
                {
                    case 7:
                        buffer = buffer.Substring(18);

                        if (buffer.Substring(0, 4) == "true")
                                replaceImage.IsChecked = true;
                        

                        break;

                    case 8:
                        buffer = buffer.Substring(12);

                        if (buffer.Substring(0, 4) == "true")
                            muteMusic.IsChecked = true;

                        break;
                }
            }

            waifuConfigStream.Close();
        }

        private void setMusic()
        {
            // The starting volume on Windows Media Player's 0–100 scale. The slider is set to
            // match, which also raises volumeSlider_ValueChanged.
            double musicSlideValue = 33;

            // With the default autoStart, setting URL starts playback. The stop call below halts
            // it, so nothing plays when the saved setting is muted.
            WMPmusic.URL = musicName;
            WMPmusic.settings.setMode("loop", true);

            volumeSlider.Value = musicSlideValue;
            WMPmusic.settings.volume = (int)musicSlideValue;

            WMPmusic.controls.stop();

            if (muteMusic.IsChecked == false) startMusic();
        }

        private void startMusic()
        {
            // Stopping first makes play restart the track from the beginning rather than resume.
            WMPmusic.controls.stop();
            WMPmusic.controls.play();
        }

        /// <summary>
        /// Rejects a click while another action runs or when the box is empty, before changing any
        /// state. Only after both checks pass does it set inProcess and start the script.
        /// </summary>
        private void thumbnail_Button_Click(object sender, RoutedEventArgs e)
        {
            if (inProcess)
            {
                if (muteMusic.IsChecked == false) errorPlayer.Play();
                System.Windows.Forms.MessageBox.Show("You can only run one process at a time. Please wait for the current process to complete.");
                return;
            }
            if (WaifuURL.Text == "")
            {
                if (muteMusic.IsChecked == false) errorPlayer.Play();
                System.Windows.Forms.MessageBox.Show("You need to provide a URL.");
                return;
            }

            if (muteMusic.IsChecked == false) ButtonSFXPlayer.Play();
            inProcess = true;
            processText.Text = "Processing...";
            // Only this handler clears the bar before the timer starts. The other actions rely on
            // the first tick's firstRun reset instead.
            progressbar.Value = 0;

            string URL = WaifuURL.Text;
            string batch = "Waifu Downloader Thumbnail.bat";

            // Overwrites the WaifuURL file with the text plus a newline on each run. It is closed
            // before the script starts, so the contents are flushed to disk first.
            StreamWriter URLStreamWriter = new StreamWriter(TEMP + @"\WaifuURL");
            URLStreamWriter.WriteLine(URL);
            URLStreamWriter.Close();

            // This is System.Windows.Forms.Timer, so timer_Tick runs on the UI thread and may
            // touch the bar. With Interval 50 ms and Maximum 50, the bar climbs one step per tick
            // and reaches 45 after about 2.25 s, where it holds until completion.
            Timer timer = new Timer();
            timer.Interval = 50;
            progressbar.Maximum = 50;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();

            // The script runs on a worker thread because runBatch blocks until cmd exits. The UI
            // changes at the end go through Dispatcher.Invoke. inProcess is cleared there, after the
            // script has exited and together with that update, so no new action starts before it.
            Task t = new Task(() => { runBatch(batch); firstRun = true;
                inTimeProcess = true;timer.Stop();
                Dispatcher.Invoke(new Action(() => { inProcess = false; processText.Text = "Complete!"; progressbar.Value = progressbar.Maximum;
                    // The success sound is wrapped in try/catch because Dispatcher.Invoke rethrows
                    // handler exceptions on the calling thread, which here is the worker task.
                    if (muteMusic.IsChecked == false) try { successPlayer.Play(); } catch { }; }));
            });
            t.Start();
        }

        /// <summary>
        /// Same flow as the thumbnail action, but with the MP3 script and a slower bar. At 100 ms
        /// per step, the bar reaches 95 of 100 after about 9.5 s.
        /// </summary>
        private void mp3_Button_Click(object sender, RoutedEventArgs e)
        {
            if (inProcess)
            {
                if (muteMusic.IsChecked == false) errorPlayer.Play();
                System.Windows.Forms.MessageBox.Show("You can only run one process at a time. Please wait for the current process to complete.");
                return;
            }
            if (WaifuURL.Text == "")
            {
                if (muteMusic.IsChecked == false) errorPlayer.Play();
                System.Windows.Forms.MessageBox.Show("You need to provide a URL.");
                return;
            }

            if (muteMusic.IsChecked == false) ButtonSFXPlayer.Play();
            inProcess = true;
            processText.Text = "Processing...";

            string URL = WaifuURL.Text;
            string batch = "Waifu Downloader MP3.bat";

            StreamWriter URLStreamWriter = new StreamWriter(TEMP + @"\WaifuURL");
            URLStreamWriter.WriteLine(URL);
            URLStreamWriter.Close();

            Timer timer = new Timer();
            timer.Interval = 100;
            progressbar.Maximum = 100;
            timer.Tick += new EventHandler(timer_Tick); 
            timer.Start();

            Task t = new Task(() => { runBatch(batch); firstRun = true;
                inTimeProcess = true; timer.Stop();
                Dispatcher.Invoke(new Action(() => { inProcess = false; processText.Text = "Complete!"; progressbar.Value = progressbar.Maximum;
                    if (muteMusic.IsChecked == false) try { successPlayer.Play(); } catch { }; }));
            });
            t.Start();
        }

        /// <summary>
        /// Same flow with the MP4 script. At 200 ms per step and Maximum 200, the bar reaches 195
        /// after about 39 s.
        /// </summary>
        private void mp4_Button_Click(object sender, RoutedEventArgs e)
        {
            if (inProcess)
            {
                if (muteMusic.IsChecked == false) errorPlayer.Play();
                System.Windows.Forms.MessageBox.Show("You can only run one process at a time. Please wait for the current process to complete.");
                return;
            }
            if (WaifuURL.Text == "")
            {
                if (muteMusic.IsChecked == false) errorPlayer.Play();
                System.Windows.Forms.MessageBox.Show("You need to provide a URL.");
                return;
            }

            if (muteMusic.IsChecked == false) ButtonSFXPlayer.Play();
            inProcess = true;
            processText.Text = "Processing...";


            string URL = WaifuURL.Text;
            string batch = "Waifu Downloader MP4.bat";

            StreamWriter URLStreamWriter = new StreamWriter(TEMP + @"\WaifuURL");
            URLStreamWriter.WriteLine(URL);
            URLStreamWriter.Close();

            Timer timer = new Timer();
            timer.Interval = 200;
            progressbar.Maximum = 200;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();

            Task t = new Task(() => { runBatch(batch); firstRun = true;
                inTimeProcess = true; timer.Stop();
                Dispatcher.Invoke(new Action(() => { inProcess = false; processText.Text = "Complete!"; progressbar.Value = progressbar.Maximum;
                    if (muteMusic.IsChecked == false) try { successPlayer.Play(); } catch { }; }));
            });
            t.Start();
        }

        /// <summary>
        /// Same flow with the images script and a 100 ms / 100-step bar.
        /// </summary>
        private void image_Button_Click(object sender, RoutedEventArgs e)
        {
            if (inProcess)
            {
                if (muteMusic.IsChecked == false) errorPlayer.Play();
                System.Windows.Forms.MessageBox.Show("You can only run one process at a time. Please wait for the current process to complete.");
                return;
            }
            if (WaifuURL.Text == "")
            {
                if (muteMusic.IsChecked == false) errorPlayer.Play();
                System.Windows.Forms.MessageBox.Show("You need to provide a URL.");
                return;
            }

            if (muteMusic.IsChecked == false) ButtonSFXPlayer.Play();
            inProcess = true;
            processText.Text = "Processing...";

            string URL = WaifuURL.Text;
            string batch = "Waifu Downloader Images.bat";

            StreamWriter URLStreamWriter = new StreamWriter(TEMP + @"\WaifuURL");
            URLStreamWriter.WriteLine(URL);
            URLStreamWriter.Close();

            Timer timer = new Timer();
            timer.Interval = 100;
            progressbar.Maximum = 100;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();

            Task t = new Task(() => { runBatch(batch); firstRun = true;
                inTimeProcess = true; timer.Stop();
                Dispatcher.Invoke(new Action(() => { inProcess = false; processText.Text = "Complete!"; progressbar.Value = progressbar.Maximum;
                    if (muteMusic.IsChecked == false) try { successPlayer.Play(); } catch { }; })); });
            t.Start();
        }

        /// <summary>
        /// Needs no URL, so it neither checks the text box nor writes the WaifuURL file. It starts
        /// the expand script directly, under the same one-at-a-time guard.
        /// </summary>
        private void image_expand_Button_Click(object sender, RoutedEventArgs e)
        {

            if (inProcess)
            {
                if (muteMusic.IsChecked == false) errorPlayer.Play();
                System.Windows.Forms.MessageBox.Show("You can only run one process at a time. Please wait for the current process to complete.");
                return;
            }

            if (muteMusic.IsChecked == false) ButtonSFXPlayer.Play();
            inProcess = true;
            processText.Text = "Processing...";

            string batch = "Waifu Edit Image Expand.bat";

            Timer timer = new Timer();
            timer.Interval = 100;
            progressbar.Maximum = 100;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();

            Task t = new Task(() => { runBatch(batch); firstRun = true;
                inTimeProcess = true;timer.Stop();
                Dispatcher.Invoke(new Action(() => { inProcess = false; processText.Text = "Complete!"; progressbar.Value = progressbar.Maximum;
                    if (muteMusic.IsChecked == false) try { successPlayer.Play(); } catch { };
                })); });
            t.Start();
        }

        /// <summary>
        /// Reuses the text box and the WaifuURL file to pass a format string instead of a URL. The
        /// convert script gets it through that same file.
        /// </summary>
        private void convert_format_Click(object sender, RoutedEventArgs e)
        {
            if (inProcess)
            {
                if (muteMusic.IsChecked == false) errorPlayer.Play();
                System.Windows.Forms.MessageBox.Show("You can only run one process at a time. Please wait for the current process to complete.");
                return;
            }
            if (WaifuURL.Text == "")
            {
                if (muteMusic.IsChecked == false) errorPlayer.Play();
                System.Windows.Forms.MessageBox.Show("You need to provide a format. Enter it in the URL section.");
                return;
            }

            if (muteMusic.IsChecked == false) ButtonSFXPlayer.Play();
            inProcess = true;
            processText.Text = "Processing...";

            string URL = WaifuURL.Text;
            string batch = "convertFormat.bat";

            StreamWriter URLStreamWriter = new StreamWriter(TEMP + @"\WaifuURL");
            URLStreamWriter.WriteLine(URL);
            URLStreamWriter.Close();

            Timer timer = new Timer();
            timer.Interval = 50;
            progressbar.Maximum = 50;
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();

            Task t = new Task(() => { runBatch(batch); firstRun = true;
                inTimeProcess = true; timer.Stop();
                Dispatcher.Invoke(new Action(() => { inProcess = false; processText.Text = "Complete!"; progressbar.Value = progressbar.Maximum;
                    if (muteMusic.IsChecked == false) try { successPlayer.Play(); } catch { }; }));
            });
            t.Start();
        }

        private void config_thumbnail_Click(object sender, RoutedEventArgs e)
        {

            if (muteMusic.IsChecked == false) ButtonConfigSFXPlayer.Play();
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = "Choose the download folder for thumbnails.";
            // Cancel, an empty path, or a path with % or " leaves the config unchanged. cmdc with
            // timeout 0 does not wait, so the handler returns while the script may still be
            // writing.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && isSafeArgument(dialog.SelectedPath))
                cmdc(@"call ""Config_Edit.bat"" 1 thumbnail-folder """ + dialog.SelectedPath + @"""",0,true);
        }

        private void config_audio_Click(object sender, RoutedEventArgs e)
        {

            if (muteMusic.IsChecked == false) ButtonConfigSFXPlayer.Play();
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = "Choose the download folder for audio.";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && isSafeArgument(dialog.SelectedPath))
                cmdc(@"call ""Config_Edit.bat"" 2 audio-folder """ + dialog.SelectedPath + @"""", 0, true);
        }

        private void config_video_Click(object sender, RoutedEventArgs e)
        {

            if (muteMusic.IsChecked == false) ButtonConfigSFXPlayer.Play();
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = "Choose the download folder for videos.";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && isSafeArgument(dialog.SelectedPath))
                cmdc(@"call ""Config_Edit.bat"" 3 video-folder """ + dialog.SelectedPath + @"""", 0, true);
        }

        private void config_images_Click(object sender, RoutedEventArgs e)
        {

            if (muteMusic.IsChecked == false) ButtonConfigSFXPlayer.Play();
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = "Choose the download folder for images.";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && isSafeArgument(dialog.SelectedPath))
                cmdc(@"call ""Config_Edit.bat"" 4 images-folder """ + dialog.SelectedPath + @"""", 0, true);
        }

        private void config_expand_input_Click(object sender, RoutedEventArgs e)
        {

            if (muteMusic.IsChecked == false) ButtonConfigSFXPlayer.Play();
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = "Choose the folder of the images you desire to expand.";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && isSafeArgument(dialog.SelectedPath))
                cmdc(@"call ""Config_Edit.bat"" 5 images-x2-input-folder """ + dialog.SelectedPath + @"""", 0, true);
        }

        private void config_expand_Click(object sender, RoutedEventArgs e)
        {

            if (muteMusic.IsChecked == false) ButtonConfigSFXPlayer.Play();
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = "Choose the download folder for expanded images.";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && isSafeArgument(dialog.SelectedPath))
                cmdc(@"call ""Config_Edit.bat"" 6 images-x2-folder """ + dialog.SelectedPath + @"""", 0, true);
        }

        /// <summary>
        /// The value is pasted inside double quotes on a cmd command line. A " would end the
        /// quoting, and % would trigger cmd variable expansion, so both are rejected. For example,
        /// C:\Media passes and C:\100%\x fails.
        /// </summary>
        private bool isSafeArgument(string value)
        {
            return !string.IsNullOrEmpty(value) && value.IndexOfAny(new[] { '%', '"' }) < 0;
        }

        /// <summary>
        /// Advances the bar one step per tick up to Maximum−5, then holds it there. With Maximum
        /// 100, the value goes 0, 1, …, 95 and stays at 95. The completion callback then jumps it
        /// to 100. The else branch only clamps values in the range Maximum−5 to Maximum back to
        /// Maximum−5.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (firstRun)
            {
                progressbar.Value = 0;
                firstRun = false;
            }
            if (progressbar.Value < progressbar.Maximum-5) progressbar.Value ++;
            else if (progressbar.Value >= progressbar.Maximum - 5 && progressbar.Value < progressbar.Maximum)
                progressbar.Value = progressbar.Maximum - 5;
        }

        /// <summary>
        /// Wraps the script name in quotes because the names contain spaces. /C makes cmd exit when
        /// the script ends, and WaitForExit blocks the calling thread until then, so it is called
        /// from worker tasks and from checkActivation.
        /// </summary>
        private void runBatch(string batch)
        {
            Process run = Process.Start(new ProcessStartInfo("cmd.exe", 
                "/C \"" + batch + "\"") { WindowStyle = ProcessWindowStyle.Hidden});
            run.WaitForExit();
            run.Close();
            inTimeProcess = false;
        }

        /// <summary>
        /// Same as runBatch, but shows the cmd window so the script can prompt the user.
        /// </summary>
        private void runBatchN(string batch)
        {
            Process run = Process.Start(new ProcessStartInfo("cmd.exe",
                "/C \"" + batch + "\"") { WindowStyle = ProcessWindowStyle.Normal });
            run.WaitForExit();
            run.Close();
            inTimeProcess = false;
        }

        /// <summary>
        /// /K keeps cmd open after the script ends. WaitForExit therefore returns only when the
        /// user closes the window.
        /// </summary>
        private void runBatchK(string batch)
        {
            Process run = Process.Start(new ProcessStartInfo("cmd.exe",
                "/K \"" + batch + "\"") { WindowStyle = ProcessWindowStyle.Normal });
            run.WaitForExit();
            run.Close();
            inTimeProcess = false;
        }

        /// <summary>
        /// The timeout is in seconds and converted to milliseconds; 2.5 becomes 2500. 0 or a
        /// negative value means no wait at all. WaitForExit(int) returns when the time runs out
        /// even if cmd is still running. Close only releases the handle; it does not end the
        /// process.
        /// </summary>
        private void cmdc(string command, double timeout, bool closeProcess)
        {
            timeout = timeout * 1000;
            Process shell = Process.Start(
                new ProcessStartInfo("cmd.exe", "/C " + command)
                {
                    WindowStyle = ProcessWindowStyle.Hidden
                });
            if (timeout > 0) shell.WaitForExit((int)timeout);
            if (closeProcess) shell.Close();
        }

        /// <summary>
        /// Same as cmdc, but uses /K in a visible window, so cmd stays open after the command and
        /// only closes when the user closes it.
        /// </summary>
        private void cmdk(string command, double timeout, bool closeProcess)
        {
            timeout = timeout * 1000;
            Process shell = Process.Start(
                new ProcessStartInfo("cmd.exe", "/K " + command)
                {
                    WindowStyle = ProcessWindowStyle.Normal
                });
            if (timeout > 0) shell.WaitForExit((int)timeout);
            if (closeProcess) shell.Close();
        }

        /// <summary>
        /// Opens a visible cmd that stays open after the command. Close releases the handle at once
        /// without waiting for cmd.
        /// </summary>
        private void cmd(string command)
        {
            Process shell = Process.Start(
                new ProcessStartInfo("cmd.exe", "/K " + command)
                {
                    WindowStyle = ProcessWindowStyle.Normal
                });
            shell.Close();
        }

        /// <summary>
        /// Starts the script without waiting. Close drops the handle, and the script keeps running
        /// on its own.
        /// </summary>
        private void ytdl_update()
        {
            Process refresh = Process.Start(
                new ProcessStartInfo("ytdl_update.bat") { WindowStyle = ProcessWindowStyle.Hidden});
            refresh.Close();
        }

        /// <summary>
        /// Same pattern as ytdl_update, for the cleaner script.
        /// </summary>
        private void refresh_temp()
        {
            Process refresh = Process.Start(
                new ProcessStartInfo("cleaner.bat") { WindowStyle = ProcessWindowStyle.Hidden });
            refresh.Close();
        }

        private void Mute_Checked(object sender, RoutedEventArgs e)
        {
            // Skipped during start-up, when setToggle restores a saved true and the config already
            // holds that value.
            if (inStartProcess) return;

            WMPmusic.controls.stop();
            cmdc(@"call ""Config_Edit.bat"" 8 mute-music ""true""", 0, true);
        }

        private void Mute_Unchecked(object sender, RoutedEventArgs e)
        {
            startMusic();
            cmdc(@"call ""Config_Edit.bat"" 8 mute-music ""false""", 0, true);
        }

        private void replace_image_Checked(object sender, RoutedEventArgs e)
        {
            if (inStartProcess) return;

            cmdc(@"call ""Config_Edit.bat"" 7 image-x2-replace ""true""", 0, true);
        }

        private void replace_image_Unchecked(object sender, RoutedEventArgs e)
        {
            cmdc(@"call ""Config_Edit.bat"" 7 image-x2-replace ""false""", 0, true);
        }

        private void test_Click(object sender, RoutedEventArgs e)
        {

        }

        private void volumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The cast truncates, so a slider value of 33.7 sets volume 33. WMPmusic is a field
            // initializer and exists before the constructor body runs, so this works even if the
            // slider raises the event during InitializeComponent.
            WMPmusic.settings.volume = (int)volumeSlider.Value;
        }
    }
}

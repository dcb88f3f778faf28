// Stand-in for the layout engine's VLC media renderer (Daltemex.Presentation.Zones.Resources: VlcHelper,
// VlcMoviePlayer). VLC is an outside program and is not hosted here: the player plays the stream through WPF's own
// MediaElement, and VLC counts as installed where its registry key (or, off Windows, its program) is found.
using System;
using System.IO;
using System.Windows.Controls;

namespace Daltemex.Presentation.Zones.Resources
{
    public static class VlcHelper
    {
        /// <summary>True when VLC is installed on this machine.</summary>
        public static bool IsVlcInstalled()
        {
            try
            {
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\VideoLAN\VLC"))
                {
                    if (key != null)
                        return true;
                }
            }
            catch (System.Security.SecurityException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            var path = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
            foreach (var folder in path.Split(Path.PathSeparator))
            {
                if (folder.Length > 0 && (File.Exists(Path.Combine(folder, "vlc")) || File.Exists(Path.Combine(folder, "vlc.exe"))))
                    return true;
            }
            return false;
        }
    }

    /// <summary>A stream player: its controller opens a stream's address and plays it.</summary>
    public class VlcMoviePlayer : ContentControl
    {
        readonly MediaElement _Media = new MediaElement { LoadedBehavior = MediaState.Manual, UnloadedBehavior = MediaState.Stop };

        public VlcMoviePlayer()
        {
            Content = _Media;
            Controller = new VlcController(_Media);
        }

        public VlcController Controller { get; private set; }
    }

    public class VlcController
    {
        readonly MediaElement _Media;

        internal VlcController(MediaElement media)
        {
            _Media = media;
        }

        public Uri Source
        {
            get { return _Media.Source; }
        }

        public void Open(Uri media)
        {
            _Media.Stop();
            _Media.Source = media;
        }

        public void Play()
        {
            _Media.Play();
        }

        public void Stop()
        {
            _Media.Stop();
        }
    }
}

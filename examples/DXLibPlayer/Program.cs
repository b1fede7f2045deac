/*
 * Plays one media file in a window through DXLibAVManager, as video when its lower-cased extension
 * is in a fixed list and as audio otherwise. Playback starts once the window is shown, either end
 * event closes the window, and closing it disposes the manager.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ElveTec.DXLib;

namespace ElveTec.Examples
{
    /// <summary>
    /// Plays the media file named on the command line in a window through DXLibAVManager, and closes when it has ended.
    /// </summary>
    class Program
    {
        private static readonly string[] VideoExtensions = { ".avi", ".mpg", ".mpeg", ".mp4", ".wmv", ".mov" };

        [STAThread]
        static void Main(string[] Args)
        {
            if (Args.Length == 0 || !File.Exists(Args[0]))
            {
                Console.WriteLine("Usage: DXLibPlayer MediaFile");
                return;
            }
            Form Window = new Form { Text = Path.GetFileName(Args[0]) };
            DXLibAVManager Manager = new DXLibAVManager(Window);
            // BeginInvoke runs Close on the window's thread, whichever thread raises the event,
            // and doesn't wait for it.
            EventHandler Ended = (s, e) => Window.BeginInvoke((Action)Window.Close);
            Manager.VideoEnded += Ended;
            Manager.AudioEnded += Ended;
            Window.Shown += delegate
            {
                if (Array.IndexOf(VideoExtensions, Path.GetExtension(Args[0]).ToLowerInvariant()) >= 0)
                    Manager.PlayVideo(Args[0]);
                else
                    Manager.PlayAudio(Args[0]);
            };
            Window.FormClosed += delegate { Manager.Dispose(); };
            Application.Run(Window);
        }
    }
}

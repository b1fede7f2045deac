using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ElveTec.DXLib;
using Xunit;

namespace ElveTec.Tests
{
    public class DXLibAudioTests
    {
        private static string Wav(double Seconds)
        {
            return MediaFiles.Wav(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav"), 1, 8000, new short[(int)(8000 * Seconds)]);
        }

        private static bool WaitFor(Func<bool> Condition, int Milliseconds)
        {
            Stopwatch Watch = Stopwatch.StartNew();
            while (!Condition() && Watch.ElapsedMilliseconds < Milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            return Condition();
        }

        [Fact]
        public void AudioPlaysPausesStopsFadesAndEnds()
        {
            using (DXLibAudio Audio = new DXLibAudio(Wav(0.8)))
            {
                bool Ended = false;
                Audio.Ending += delegate { Ended = true; };
                Assert.Equal(0.8, Audio.Duration, 3);

                Audio.Play();
                Assert.True(WaitFor(() => Audio.Position > 0.2, 2000));
                Audio.Pause();
                double Paused = Audio.Position;
                Audio.Play();
                Assert.True(WaitFor(() => Audio.Position > Paused + 0.1, 2000));
                Audio.Stop();
                Assert.Equal(0, Audio.Position);

                Audio.AudioFadeSync(0.2f, new[] { new DXLibFadeData(0, 1, 1) });
                Assert.Equal(0.2f, Audio.Volume, 2);

                Audio.Play();
                Assert.True(WaitFor(() => Ended, 3000));
            }
        }

        [Fact]
        public void LoopingAudioRestartsInsteadOfEnding()
        {
            using (DXLibAudio Audio = new DXLibAudio(Wav(0.5)))
            {
                bool Ended = false;
                Audio.Ending += delegate { Ended = true; };
                Audio.Loop = true;
                Audio.Play();
                Assert.True(WaitFor(() => Audio.Position > 0.4, 2000));
                Assert.True(WaitFor(() => Audio.Position < 0.3, 2000));
                Assert.False(Ended);
                Assert.Equal(DXLibObjectState.Playing, Audio.State);
            }
        }

        [Fact]
        public void AudioThatCannotOpenThrows()
        {
            Assert.Throws<FileNotFoundException>(() => new DXLibAudio(Path.Combine(Path.GetTempPath(), "missing.wav")));
            string Text = Path.GetTempFileName();
            File.WriteAllText(Text, "not audio");
            Assert.Throws<DXLibException>(() => new DXLibAudio(Text));
        }

        [Fact]
        public void ManagerPauseFadeAudioPausesAndResumesToTheEnd()
        {
            using (Form Container = new Form())
            using (DXLibAVManager Manager = new DXLibAVManager(Container))
            {
                bool Ended = false;
                Manager.AudioEnded += delegate { Ended = true; };
                Manager.PlayAudio(Path.Combine(Path.GetTempPath(), "missing.wav"));
                Assert.False(Manager.IsAudioActive);

                // The manager's fade out takes about 3.2 s, so the file outlasts it.
                Manager.PlayAudio(Wav(5));
                Assert.True(Manager.IsAudioActive);
                Manager.PauseFadeAudio();
                Assert.True(WaitFor(() => !Manager.IsAudioActive, 6000));
                Manager.PauseFadeAudio();
                Assert.True(Manager.IsAudioActive);
                Assert.True(WaitFor(() => Ended, 6000));
            }
        }
    }
}

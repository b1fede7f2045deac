/*
 * Checks DXLibAudio and the audio side of DXLibAVManager against silent mono WAV files of a chosen
 * length written into the test's temporary folder. Each test starts playback and then waits with
 * Ui.WaitFor, under a time limit, for a position, a state or an event. The limits are set well
 * above the clip lengths.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ElveTec.DXLib;
using Xunit;

namespace ElveTec.Tests
{
    public class DXLibAudioTests : TempFolderTest
    {
        private string Wav(double Seconds)
        {
            // Seconds sets both the sample count and the file name: 0.8 gives 6400 zero samples,
            // which is 0.8 s at 8000 Hz, so clips of different lengths in one test get separate
            // files.
            return MediaFiles.Wav(Path.Combine(_Folder, Seconds + ".wav"), 1, 8000, new short[(int)(8000 * Seconds)]);
        }

        [Fact]
        public void PlaysPausesStopsFadesAndEnds()
        {
            using (DXLibAudio Audio = new DXLibAudio(Wav(0.8)))
            {
                bool Ended = false;
                Audio.Ending += delegate { Ended = true; };
                Assert.Equal(0.8, Audio.Duration, 3);

                Audio.Play();
                Assert.True(Ui.WaitFor(() => Audio.Position > 0.2, 2000));
                Audio.Pause();
                double Paused = Audio.Position;
                // The paused position must hold still for the full 100 ms wait.
                Assert.False(Ui.WaitFor(() => Audio.Position != Paused, 100));
                Audio.Play();
                // Resuming continues from the paused point rather than from zero.
                Assert.True(Paused > 0.2 && Audio.Position >= Paused);
                Audio.Stop();
                Assert.Equal(0, Audio.Position);

                Audio.AudioFadeSync(0.2f, new[] { new DXLibFadeData(0, 1, 1) });
                // The synchronous fade has already reached its 0.2 target when it returns.
                Assert.Equal(0.2f, Audio.Volume, 2);

                Audio.Play();
                // Playing from the stopped state must run the whole 0.8 s clip and raise Ending
                // within 3 s.
                Assert.True(Ui.WaitFor(() => Ended, 3000));
            }
        }

        [Fact]
        public void LoopRestartsInsteadOfEnding()
        {
            using (DXLibAudio Audio = new DXLibAudio(Wav(0.5)))
            {
                bool Ended = false;
                Audio.Ending += delegate { Ended = true; };
                Audio.Loop = true;
                Audio.Play();
                Assert.True(Ui.WaitFor(() => Audio.Position > 0.4, 2000));
                // In a 0.5 s clip, a position above 0.4 followed by one below 0.3 means playback
                // wrapped to the start.
                Assert.True(Ui.WaitFor(() => Audio.Position < 0.3, 2000));
                Assert.False(Ended);
                Assert.Equal(DXLibObjectState.Playing, Audio.State);
            }
        }

        [Fact]
        public void FileThatCannotOpenThrows()
        {
            string Text = Path.Combine(_Folder, "text.wav");
            // A missing file fails with FileNotFoundException before its content is checked; the
            // same path holding text fails with DXLibException.
            Assert.Throws<FileNotFoundException>(() => new DXLibAudio(Text));
            File.WriteAllText(Text, "not audio");
            Assert.Throws<DXLibException>(() => new DXLibAudio(Text));
        }

        [Fact]
        public void ManagerPauseFadeAudioPausesThenResumesToTheEnd()
        {
            using (Form Container = new Form())
            using (DXLibAVManager Manager = new DXLibAVManager(Container))
            {
                bool Ended = false;
                Manager.AudioEnded += delegate { Ended = true; };
                Manager.PlayAudio(Path.Combine(_Folder, "missing.wav"));
                // A missing file makes the manager leave audio inactive without throwing.
                Assert.False(Manager.IsAudioActive);

                // The manager's fade out takes about 3.2 s: the file outlasts it.
                Manager.PlayAudio(Wav(5));
                Assert.True(Manager.IsAudioActive);
                Manager.PauseFadeAudio();
                // The first call fades out and then pauses, so audio goes inactive only after the
                // fade. The second call resumes at once, and the clip still plays to AudioEnded.
                Assert.True(Ui.WaitFor(() => !Manager.IsAudioActive, 6000));
                Manager.PauseFadeAudio();
                Assert.True(Manager.IsAudioActive);
                Assert.True(Ui.WaitFor(() => Ended, 6000));
            }
        }
    }
}

/*
 * Checks DXLibVideo, the video side of DXLibAVManager and DXLibPreview against small AVI files
 * generated in the test's temporary folder. Camera and audio renderer lists come from environment
 * variables. Playback, looping, fades, overlays and device naming are each driven through the
 * public members. They are judged by State, Position, Volume, Alpha and the events raised.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ElveTec.DXLib;
using Xunit;

namespace ElveTec.Tests
{
    public class DXLibVideoTests : TempFolderTest
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test owns this form, and Dispose
        /// below closes it before base.Dispose runs.
        /// </summary>
        private readonly Form _Form = new Form();

        public override void Dispose()
        {
            _Form.Dispose();
            base.Dispose();
        }

        private string Avi(bool WithAudio)
        {
            // The name holds the bool, giving clipTrue.avi and clipFalse.avi. The 0.32 s duration
            // asserted below equals 8 frames × 40000 µs, as FrameCount × FrameTime in the stub's
            // avih parsing.
            return MediaFiles.Avi(Path.Combine(_Folder, "clip" + WithAudio + ".avi"), 64, 48, 8, 40000, WithAudio);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PlaysToEndingAndLoops(bool WithAudio)
        {
            using (DXLibVideo Video = new DXLibVideo(Avi(WithAudio), _Form))
            {
                Assert.Equal(new Size(64, 48), Video.VideoSize);
                Assert.Equal(0.32, Video.Duration, 3);
                Assert.Equal(WithAudio, Video.HasAudio);

                int Endings = 0;
                Video.Ending += (s, e) => Endings++;
                Video.Loop = true;
                Video.Play();
                // With Loop on, no Ending may come within 900 ms, nearly three passes of the 0.32
                // s clip.
                Assert.False(Ui.WaitFor(() => Endings > 0, 900));
                Assert.Equal(DXLibObjectState.Playing, Video.State);

                Video.Loop = false;
                // Clearing Loop during playback lets the current pass end and raise Ending.
                Assert.True(Ui.WaitFor(() => Endings > 0, 2000));
                Video.Stop();
                Assert.Equal(0, Video.Position);

                // The sync fade ends with or without an audio track.
                System.Threading.Thread Fade = new System.Threading.Thread(() => Video.AudioFadeSync(0.2f, new[] { new DXLibFadeData(0, 1, 1) }));
                Fade.Start();
                Assert.True(Fade.Join(3000));
                Assert.Equal(0.2f, Video.Volume, 2);
            }
        }

        [Fact]
        public void OverlayAndFades()
        {
            using (DXLibVideo Video = new DXLibVideo(Avi(true), _Form, true))
            {
                Video.Play();
                Video.SetOverlay(new Bitmap(8, 8));
                Video.VideoFadeSync(0.5f);
                Assert.Equal(0.5f, Video.Alpha, 2);

                bool Faded = false;
                Video.AudioFadeComplete += (s, e) => Faded = true;
                // The fade is asynchronous, so only AudioFadeComplete marks its end, and Volume
                // then sits at the 0.3 target.
                Video.AudioFade(0.3f, new[] { new DXLibFadeData(0, 0.5f, 1), new DXLibFadeData(0.5f, 1, 2) });
                Assert.True(Ui.WaitFor(() => Faded, 2000));
                Assert.Equal(0.3f, Video.Volume, 2);

                bool Hidden = false;
                Video.VideoFadeComplete += (s, e) => Hidden = true;
                Video.VideoFade(0, new[] { new DXLibFadeData(0, 1, 1) });
                Assert.True(Ui.WaitFor(() => Hidden, 2000));
                Assert.Equal(0f, Video.Alpha, 2);
                // Assert.Throws requires exactly Exception, so a DXLibException or any other
                // subclass thrown here would fail the test.
                Assert.Throws<Exception>(() => Video.VideoFadeSync(1, new[] { new DXLibFadeData(0, 0.4f, 1), new DXLibFadeData(0.5f, 1, 1) }));
            }
        }

        [Fact]
        public void RefusesWhatIsNotVideo()
        {
            string Wav = MediaFiles.Wav(Path.Combine(_Folder, "a.wav"), 1, 8000, new short[800]);
            // A WAV with no video stream gives DXLibException; a missing path gives
            // FileNotFoundException.
            Assert.Throws<DXLibException>(() => new DXLibVideo(Wav, _Form));
            Assert.Throws<FileNotFoundException>(() => new DXLibVideo(Path.Combine(_Folder, "none.avi"), _Form));
        }

        [Fact]
        public void AudioRenderersGetUniqueNames()
        {
            Environment.SetEnvironmentVariable("DSHOW_AUDIO_RENDERERS", "Default WaveOut Device;Speakers;Speakers;Speakers");
            // The list drops the "Default WaveOut Device" entry and numbers repeated names from
            // the second one on: Speakers, Speakers 1, Speakers 2.
            Assert.Equal(new[] { "Speakers", "Speakers 1", "Speakers 2" }, DXLibAudioRenderer.Devices);
            // The renderer is chosen by its numbered name.
            using (DXLibVideo Video = new DXLibVideo(Avi(true), _Form, new DXLibAudioRenderer("Speakers 1")))
            {
                Video.Play();
                Assert.Equal(DXLibObjectState.Playing, Video.State);
            }
        }

        [Fact]
        public void AVManagerPlaysOneVideo()
        {
            using (DXLibAVManager Manager = new DXLibAVManager(_Form))
            {
                int Ended = 0, Stopped = 0;
                Manager.VideoEnded += (s, e) => Ended++;
                Manager.VideoStopped += (s, e) => Stopped++;
                Manager.PlayVideo(Avi(false));
                Assert.True(Manager.IsVideoActive);
                Manager.PauseVideo();
                Assert.True(Manager.IsVideoActive);
                // PauseVideo keeps the video active; StopVideo ends it and raises VideoStopped
                // exactly once.
                Manager.StopVideo();
                Assert.False(Manager.IsVideoActive);
                Assert.Equal(1, Stopped);

                Manager.PlayVideo(Avi(false));
                // A second PlayVideo after the stop runs to the end, raises VideoEnded and leaves
                // nothing active.
                Assert.True(Ui.WaitFor(() => Ended > 0, 2000));
                Assert.False(Manager.IsVideoActive);
            }
        }

        [Fact]
        public void PreviewsACamera()
        {
            Environment.SetEnvironmentVariable("DSHOW_VIDEO_INPUTS", "Cam A;Cam B");
            using (DXLibPreview Preview = new DXLibPreview(_Form, true))
            {
                Assert.Equal(new[] { "Cam A", "Cam B" }, Preview.Devices);
                Preview.StartPreview("Cam B");
                // 640x480 is the size the stub's CaptureSource gives every capture device.
                Assert.Equal(new Size(640, 480), Preview.VideoSize);
                Assert.Equal(DXLibObjectState.Playing, Preview.State);
                Preview.SetOverlay(new Bitmap(4, 4));
                Preview.VideoFadeSync(0.25f);
                Assert.Equal(0.25f, Preview.Alpha, 2);
                // EndPreview both clears Active and returns State to Stopped.
                Preview.EndPreview();
                Assert.False(Preview.Active);
                Assert.Equal(DXLibObjectState.Stopped, Preview.State);
            }
        }
    }
}

/*
 * Checks the waveform path: AudioWaveformLoader runs as a modal dialog that builds peaks from a
 * WAV file and closes itself with OK or Cancel. The peaks then round-trip through the peak file
 * writer and reader. DXLibAudioWaveform reports rising progress while it builds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ElveTec.DXLib;
using Xunit;

namespace ElveTec.Tests
{
    public class DXLibWaveformTests : TempFolderTest
    {
        private static AudioWaveformLoader Load(string FileName)
        {
            AudioWaveformLoader Loader = new AudioWaveformLoader(FileName);
            bool TimedOut = false;
            // The WinForms timer ticks inside the message loop of ShowDialog, so after 10 s it
            // closes a loader that never closed itself and marks the test failed.
            using (Timer Guard = new Timer { Interval = 10000, Enabled = true })
            {
                Guard.Tick += delegate { TimedOut = true; Loader.Close(); };
                Loader.ShowDialog();
            }
            Assert.False(TimedOut, "The loader did not close by itself.");
            // A form shown modally is not disposed on close, so the caller can still read Peaks
            // and DialogResult before its using disposes the loader.
            return Loader;
        }

        [Theory]
        [InlineData(2)]
        [InlineData(1)]
        public void LoaderBuildsPeaksPerHundredthThatRoundTripThroughPeakFile(short Channels)
        {
            // 2 s at 8000 Hz: hundredth s of 80 frames holds left values s*10 .. s*10+79, and right = -left.
            short[] Samples = new short[16000 * Channels];
            for (int Frame = 0; Frame < 16000; Frame++)
            {
                // Frame 85 lies in hundredth 1, so its value is 1 × 10 + 5 = 15; the largest
                // value, in hundredth 199, is 2069.
                short Value = (short)(Frame / 80 * 10 + Frame % 80);
                Samples[Frame * Channels] = Value;
                if (Channels == 2)
                    Samples[Frame * 2 + 1] = (short)-Value;
            }
            List<DXLibAudioWaveformSample> Expected = new List<DXLibAudioWaveformSample>();
            for (short Slice = 0; Slice < 200; Slice++)
            {
                short Min = (short)(Slice * 10), Max = (short)(Slice * 10 + 79);
                // Stereo peaks for hundredth 1 are (10, 89, -89, -10), the right channel's minimum
                // being minus the left maximum; mono repeats the left pair for both channels.
                Expected.Add(Channels == 2 ? new DXLibAudioWaveformSample(Min, Max, (short)-Max, (short)-Min) : new DXLibAudioWaveformSample(Min, Max, Min, Max));
            }

            string Wav = MediaFiles.Wav(Path.Combine(_Folder, "a.wav"), Channels, 8000, Samples);
            using (AudioWaveformLoader Loader = Load(Wav))
            {
                Assert.Equal(DialogResult.OK, Loader.DialogResult);
                Assert.Equal(Expected, Loader.Peaks);

                string PeakFile = Path.Combine(_Folder, "a.peaks");
                new DXLibAudioWaveformFileWriter(PeakFile).Write(Loader.Peaks);
                // Writing the peaks and reading them back must give the same 200 samples.
                Assert.Equal(Expected, new DXLibAudioWaveformFileReader(PeakFile).Read());
            }
        }

        [Fact]
        public void ProgressRisesToTheWhole()
        {
            List<double> Fractions = new List<double>();
            using (DXLibAudioWaveform Waveform = new DXLibAudioWaveform(MediaFiles.Wav(Path.Combine(_Folder, "p.wav"), 1, 8000, new short[16000])))
            {
                Waveform.Progress += Fractions.Add;
                Waveform.BuildWaveForm();
            }
            Assert.True(Fractions.Count > 1);
            // Equality with the sorted list means the fractions never fall; there must be at least
            // two, and the last must be exactly 1.
            Assert.Equal(Fractions.OrderBy(F => F), Fractions);
            Assert.Equal(1, Fractions.Last());
        }

        [Fact]
        public void LoaderCancelsForAFileThatIsNotAudio()
        {
            string Text = Path.Combine(_Folder, "text.wav");
            File.WriteAllText(Text, "not audio");
            using (AudioWaveformLoader Loader = Load(Text))
            {
                // Text in a .wav file makes the loader close itself with Cancel and leave Peaks
                // null.
                Assert.Equal(DialogResult.Cancel, Loader.DialogResult);
                Assert.Null(Loader.Peaks);
            }
        }
    }
}

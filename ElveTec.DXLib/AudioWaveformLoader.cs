/*
 * Builds the waveform of one audio file on a background thread while this form shows the progress,
 * then closes itself. On success it closes with OK and the peaks; on failure it closes with Cancel
 * and no peaks. The Load handler starts the worker. The worker sends its progress updates and its
 * close request through BeginInvoke, so they run on the form's thread. Closing the form while the
 * worker is still alive aborts the worker, and callers read Peaks once the form has closed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace ElveTec.DXLib
{
    /// <summary>
    /// A loader form that builds the waveform of an audio file in the background. It shows the progress and the file being processed, and closes at the end of the job.
    /// </summary>
    public partial class AudioWaveformLoader : Form
    {
        private string _FileName;
        private Thread _WaveformThread;
        /// <summary>
        /// Set by the worker just before it asks the form to close. It stays null when the build
        /// throws or the form closes before the worker finishes.
        /// </summary>
        private List<DXLibAudioWaveformSample> _Peaks;

        /// <summary>
        /// Creates a new loader with the given filename.
        /// </summary>
        /// <param name="FileName"></param>
        public AudioWaveformLoader(string FileName)
        {
            this.InitializeComponent();
            _FileName = FileName;
            this.lblDescription.Text = string.Format("Processing {0}", System.IO.Path.GetFileName(FileName));


        }

        /// <summary>
        /// Gets the peaks data.
        /// </summary>
        public List<DXLibAudioWaveformSample> Peaks
        {
            get
            {
                return _Peaks;
            }
        }

        void AudioWaveformLoader_Load(object sender, EventArgs e)
        {
            // The worker starts in Load rather than in the constructor, so the window handle
            // already exists when the worker and the progress handler call BeginInvoke.
            _WaveformThread = new Thread(GenerateWaveformThreadCallback);
            _WaveformThread.Name = "Waveform Generation Thread";
            _WaveformThread.IsBackground = true;
            _WaveformThread.Start();
        }

        void AudioWaveformLoader_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_WaveformThread != null && _WaveformThread.IsAlive)
            {
                // Only reached when the user closes or cancels mid-build. A worker that finished
                // has already set _WaveformThread to null, so it is skipped here.
                _WaveformThread.Abort();
            }
        }


        private void GenerateWaveformThreadCallback()
        {
            DXLibAudioWaveform Waveform = null;

            try
            {


                Waveform = new DXLibAudioWaveform(_FileName);
                Waveform.Progress += Waveform_Progress;
                Waveform.BuildWaveForm();

                _Peaks = Waveform.Peaks;
                // Cleared before Close is queued, so the FormClosing handler finds no live worker
                // and does not abort it.
                _WaveformThread = null;

                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.BeginInvoke(new Action(Close));
            }
            catch
            {
                _Peaks = null;
                _WaveformThread = null;
                // Any exception from building the waveform gives a Cancel result with Peaks left
                // null.
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.BeginInvoke(new Action(Close));
            }
            finally
            {
                // Waveform is still null when the DXLibAudioWaveform constructor itself threw.
                if(Waveform != null)
                {
                    Waveform.Dispose();
                }
            }
        }


        void Waveform_Progress(double Progress)
        {
            // Progress is raised from the sample callback of the waveform graph, not from the UI
            // thread, so the update is posted to the form.
            this.BeginInvoke(new Action<double>(SetProgress), Progress);
        }

        void SetProgress(double Progress)
        {
            // Progress is a fraction from 0 to 1. For example, 0.37 with Maximum 100 gives 37, and
            // the clamp keeps any rounding or overshoot within Minimum..Maximum.
            int scrollValue = (int)(Progress * progScroll.Maximum);
            this.progScroll.Value = Math.Min(Math.Max(progScroll.Minimum, scrollValue), progScroll.Maximum);
        }

        void cmdCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}

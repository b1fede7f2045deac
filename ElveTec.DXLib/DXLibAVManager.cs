using System;
using System.IO;
using System.Windows.Forms;

namespace ElveTec.DXLib
{
    /// <summary>
    /// DXLib Audio and Video manager class with special methods. This only allows for one audio and one video file to be played at a time.
    /// </summary>
    public sealed class DXLibAVManager : IDisposable
    {
        private Control _Container;
        private DXLibAudio _Audio;
        private DXLibVideo _Video;

        private bool _FadePauseAudio;

        /// <summary>
        /// Event that is fired when audio ends.
        /// </summary>
        public event EventHandler AudioEnded;

        /// <summary>
        /// Event that is fired when video ends.
        /// </summary>
        public event EventHandler VideoEnded;

        /// <summary>
        /// Event that is fired when video stops.
        /// </summary>
        public event EventHandler VideoStopped;


        #region Properties



        /// <summary>
        /// True if audio is playing, false if not.
        /// </summary>
        public bool IsAudioActive
        {
            get
            {
                return _Audio != null && _Audio.State == DXLibObjectState.Playing;
            }
        }

        /// <summary>
        /// True if video is playing, false if not.
        /// </summary>
        public bool IsVideoActive
        {
            get
            {
                return _Video != null && (_Video.State == DXLibObjectState.Playing || _Video.State == DXLibObjectState.Paused);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// DXLibAudio/Video Manager Constructor.
        /// </summary>
        /// <param name="VideoContainer">Video container.</param>
        public DXLibAVManager(Control VideoContainer)
        {
            _Container = VideoContainer;
        }

        /// <summary>
        /// DXLibAudio/Video Manager Finalizer.
        /// </summary>
        ~DXLibAVManager()
        {
            Dispose(false);
        }
        #endregion

        #region Dispose Overrides

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the object with the given parameters.
        /// </summary>
        /// <param name="Disposing"></param>
        public void Dispose(bool Disposing)
        {
            if (Disposing)
                StopAll();
        }
        #endregion

        #region API


        #region Audio

        /// <summary>
        /// Plays the specified audio file. If audio is active, it gets disposed and replaced with the new audio.
        /// </summary>
        /// <param name="FileName">Filename of audio file.</param>
        public void PlayAudio(string FileName)
        {
            if (!File.Exists(FileName))
            {
                return;
            }

            if (_Audio != null && !_Audio.IsDisposed)
            {
                _Audio.Dispose();
                _Audio = null;
            }

            _FadePauseAudio = false;

            _Audio = new DXLibAudio(FileName);
            _Audio.Ending += _Audio_Ending;
            _Audio.AudioFadeComplete += new EventHandler(_Audio_AudioFadeComplete);
            _Audio.Play();
        }

        void _Audio_Ending(object sender, EventArgs e)
        {
            if (_Audio != null)
            {
                _Audio.Dispose();
                _Audio = null;
            }

            if (AudioEnded != null)
            {
                AudioEnded(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Video
        /// <summary>
        /// Plays the specified video file. If a video is already playing, it gets disposed and replaced with the new video.
        /// </summary>
        /// <param name="FileName">File name of video file.</param>
        public void PlayVideo(string FileName)
        {
            if (!File.Exists(FileName))
            {
                return;
            }

            if (_Video != null && !_Video.IsDisposed)
            {
                _Video.Dispose();
                _Video = null;
            }

            _Video = new DXLibVideo(FileName, _Container);
            _Video.Ending += _Video_Ending;
            _Video.Play();
        }

        void _Video_Ending(object sender, EventArgs e)
        {
            if (_Video != null)
            {
                _Video.Dispose();
                _Video = null;
            }

            if (VideoEnded != null)
            {
                VideoEnded(this, EventArgs.Empty);
            }
        }

        private void ShowImage(string FileName)
        {
            PlayVideo(FileName);
        }
        #endregion

        /// <summary>
        /// Stops all objects.
        /// </summary>
        public void StopAll()
        {
            if (_Audio != null)
            {
                _Audio.Dispose();
                _Audio = null;
            }

            if (_Video != null)
            {
                _Video.Dispose();
                _Video = null;
                RaiseVideoStopped();
            }
        }

        /// <summary>
        /// Stops audio.
        /// </summary>
        public void StopAudio()
        {
            if (_Audio != null)
            {
                _Audio.Dispose();
                _Audio = null;
            }
        }

        /// <summary>
        /// Stops video.
        /// </summary>
        public void StopVideo()
        {
            if (_Video != null)
            {
                _Video.Dispose();
                _Video = null;
                RaiseVideoStopped();
            }
        }

        /// <summary>
        /// Pauses video.
        /// </summary>
        public void PauseVideo()
        {
            if (_Video != null)
            {
                _Video.Pause();
            }
        }

        /// <summary>
        /// Pauses audio with a fade out, or resumes it with a fade in.
        /// </summary>
        public void PauseFadeAudio()
        {
            if (!_FadePauseAudio)
            {
                FadeAudio();
            }
            else
            {
                UnFadeAudio();
            }
        }

        private void _Audio_AudioFadeComplete(object sender, EventArgs e)
        {
            if (_Audio.Volume < 0.01f)
            {
                _FadePauseAudio = true;
                _Audio.Pause();
            }
            else
            {
                _FadePauseAudio = false;
            }
        }

        /// <summary>
        /// Fades audio.
        /// </summary>
        public void FadeAudio()
        {
            if (_Audio == null || _Audio.State != DXLibObjectState.Playing)
                return;

            DXLibFadeData SlowToZero = new DXLibFadeData(0.2f, 1f, 30);
            DXLibFadeData Slow = new DXLibFadeData(0f, 0.2f, 40);

            _Audio.AudioFade(0, new DXLibFadeData[] { Slow, SlowToZero });
        }

        private void UnFadeAudio()
        {
            if (_Audio == null || _Audio.State != DXLibObjectState.Paused)
                return;

            DXLibFadeData SlowToZero = new DXLibFadeData(0.2f, 1f, 30);
            DXLibFadeData Slow = new DXLibFadeData(0f, 0.2f, 40);

            _Audio.Play();
            _Audio.AudioFade(1.0f, new DXLibFadeData[] { Slow, SlowToZero });
        }

        private void RaiseVideoStopped()
        {
            if (VideoStopped != null)
            {
                VideoStopped(null, EventArgs.Empty);
            }
        }
        #endregion
    }
}

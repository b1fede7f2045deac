/*
 * Plays a video file through a DirectShow filter graph and draws it into a Windows Forms control,
 * using the VMR-9 renderer in windowless mode. Construction builds and renders the graph,
 * optionally adding a filter for an audio device's moniker and a sample grabber that feeds an
 * overlay, then checks that video reached the renderer. It then starts a background thread that
 * drains graph events: on completion it either restarts playback (Loop) or raises Ending. Volume
 * and alpha fades run on their own threads in steps of 0.01 and stop when they reach the target,
 * when their terminate flag is set, or when the object is disposed. Dispose sets _IsDisposed so
 * those loops exit, joins the threads, and only then releases the COM objects.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing;
using Microsoft.Win32.SafeHandles;
using DirectShowLib;

namespace ElveTec.DXLib
{
    public sealed class DXLibVideo : IDXLibObject, IDisposable, IDXLibAudioRenderer, IDXLibVideoRenderer
    {
        public event EventHandler Ending;
        public event EventHandler AudioFadeComplete;
        public event EventHandler VideoFadeComplete;

        /// <summary>
        /// HRESULT that GetEvent returns when its zero timeout expires on an empty queue; EventWait
        /// treats it as the normal end of a drain, not as a failure.
        /// </summary>
        private const int E_ABORT = unchecked((int)0x80004004);
        /// <summary>
        /// Optional; when it has a Device, OpenInterfaces adds a filter for that device's moniker
        /// to the graph before rendering the file.
        /// </summary>
        private DXLibAudioRenderer _AudioRenderer;

        private IFilterGraph2 _FilterGraph;
        private IVMRMixerControl9 _VMR9MixerControl;
        private IVMRWindowlessControl9 _VMR9WindowlessControl;
        private IBaseFilter _VMR9;
        private IMediaControl _MediaControl;
        private IMediaEventEx _MediaEventEx;
        private IMediaPosition _MediaPosition;
        private IBasicAudio _BasicAudio;
        /// <summary>
        /// Wraps the graph's own event handle, which OpenInterfaces installs without ownership, so
        /// closing this wrapper leaves the graph's handle open.
        /// </summary>
        private ManualResetEvent _MediaEvent;
        private Thread _MediaEventThread;

        private DXLibObjectState _State;
        private string _FileName;
        private double _Duration;
        private bool _IsDisposed;
        private bool _Loop;
        /// <summary>
        /// Linear level from 0 to 1; SetVolume converts it to the hundredths of a decibel that
        /// IBasicAudio takes.
        /// </summary>
        private float _Volume = 1;
        private bool _HasAudio;

        /// <summary>
        /// Polled by AudioFadeCallback; set by TerminateAudioFade and Dispose and cleared again
        /// once the fade thread has been joined.
        /// </summary>
        private bool _FadeAudioTerminate;
        private Thread _FadeAudioThread;

        private Control _Container;
        /// <summary>
        /// Crop in video pixels applied to the source rectangle; the value Padding(-1) means the
        /// whole frame with no source rectangle.
        /// </summary>
        private Padding _Padding;
        private Size _VideoSize;
        private DXLibOverlay _Overlay;
        private bool _OverlayEnable;
        private float _Alpha = 1;
        private bool _PreserveAspect = false;

        private bool _FadeVideoTerminate;
        private Thread _FadeVideoThread;

        public float Volume
        {
            get { return _Volume; }
            set { SetVolume(value); }
        }
        /// <summary>
        /// Clamps to 0..1 and always stores the value; it only reaches the graph when the file has
        /// audio, so a fade still moves _Volume without audio.
        /// </summary>
        private void SetVolume(float Value)
        {
            _Volume = Math.Max(Math.Min(Value, 1), 0);
            if (_HasAudio)
            {
                // Maps the linear level to hundredths of a decibel as 2500 * log10(v), floored at
                // -10000. Example: 0.5 gives log10 -0.301, so -752; 0.01 gives -5000; 0.0001 and
                // smaller values reach the -10000 floor.
                int volume = Math.Max(-10000, (int)((25 * Math.Log10(_Volume)) * 100));
                DsError.ThrowExceptionForHR(_BasicAudio.put_Volume(volume));
            }
        }
        public bool HasAudio
        {
            get { return _HasAudio; }
        }

        public Control Container
        {
            get { return _Container; }
        }
        public Size VideoSize
        {
            get { return _VideoSize; }
        }
        public Padding Padding
        {
            get { return _Padding; }
            // Reapplies the source and destination rectangles at once rather than waiting for the
            // next container resize.
            set { _Padding = value; ContainerResize(null, null); }
        }
        public bool PreserveAspect
        {
            get { return _PreserveAspect; }
            set { _PreserveAspect = value; }
        }
        public float Alpha
        {
            get { return _Alpha; }
            set { SetAlpha(value); }
        }
        /// <summary>
        /// Runs only while the container exists and is not being disposed; otherwise nothing
        /// changes, not even _Alpha. All exceptions are swallowed.
        /// </summary>
        private void SetAlpha(float Value)
        {
            try
            {
                if (_Container != null && !_Container.Disposing && !_Container.IsDisposed)
                {
                    if (_Container.InvokeRequired)
                    {
                        // Posts the call to the container's thread and returns at once, so the
                        // caller sees the new _Alpha only after that posted call has run.
                        _Container.BeginInvoke((Action<float>)SetAlpha, Value);
                    }
                    else
                    {
                        _Alpha = Math.Max(Math.Min(Value, 1), 0);
                        // Stream 0 is the only stream, since ConfigureVMR9 sets the stream count
                        // to 1.
                        DsError.ThrowExceptionForHR(_VMR9MixerControl.SetAlpha(0, _Alpha));
                    }
                }
            }
            catch
            {
            }
        }

        public DXLibObjectState State
        {
            get { return _State; }
        }
        public bool IsDisposed
        {
            get { return _IsDisposed; }
        }
        public string FileName
        {
            get { return _FileName; }
        }
        public double Duration
        {
            get { return _Duration; }
        }
        public bool Loop
        {
            get { return _Loop; }
            set { _Loop = value; }
        }
        /// <summary>
        /// Reads and writes go straight to the graph's IMediaPosition, in seconds.
        /// </summary>
        public double Position
        {
            get
            {
                double position = 0;
                DsError.ThrowExceptionForHR(_MediaPosition.get_CurrentPosition(out position));
                return position;
            }
            set
            {
                DsError.ThrowExceptionForHR(_MediaPosition.put_CurrentPosition(value));
            }
        }

        public DXLibVideo(string FileName, Control Ctrl)
            : this(FileName, Ctrl, null, false)
        {
        }
        public DXLibVideo(string FileName, Control Ctrl, DXLibAudioRenderer AudioRenderer)
            : this(FileName, Ctrl, AudioRenderer, false)
        {
        }
        public DXLibVideo(string FileName, Control Ctrl, bool OverlayEnable)
            : this(FileName, Ctrl, null, OverlayEnable)
        {
        }
        /// <summary>
        /// Must be called on Ctrl's thread, because ConfigureVMR9 uses the control's window handle
        /// and OpenInterfaces hooks its Resize event. Any failure while building the graph disposes
        /// the partly built object and rethrows as a DXLibException that names the file.
        /// </summary>
        public DXLibVideo(string FileName, Control Ctrl, DXLibAudioRenderer AudioRenderer, bool OverlayEnable)
        {
            if (!File.Exists(FileName))
                throw new FileNotFoundException("Video file not found.", FileName);
            if (Ctrl.InvokeRequired)
                throw new DXLibException("Must be called from within Ctrl's thread.");

            _AudioRenderer = AudioRenderer;
            _OverlayEnable = OverlayEnable;

            try
            {
                _FileName = FileName;
                _State = DXLibObjectState.Stopped;
                // Has to be set before OpenInterfaces, which reads _Container for the clipping
                // window and the resize handler.
                _Container = Ctrl;
                OpenInterfaces(FileName);
            }
            catch (Exception ex)
            {
                string Exception = "DXLibVideo encountered an error with:" + Environment.NewLine;
                Exception += FileName + Environment.NewLine;
                Exception += Environment.NewLine + ex.Message;
                // Releases whatever OpenInterfaces had created before it failed; the null checks
                // in Dispose and CloseInterfaces allow for a partly built graph.
                Dispose();
                throw new DXLibException(Exception, ex);
            }
        }
        ~DXLibVideo()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Sets _IsDisposed first, because the event loop and both fade loops test it to exit; the
        /// joins below would otherwise wait forever. The threads are joined before CloseInterfaces
        /// so none of them touches a released COM object.
        /// </summary>
        private void Dispose(bool Disposing)
        {
            if (!_IsDisposed)
            {
                _State = DXLibObjectState.Disposed;
                _IsDisposed = true;

                // The event thread wakes at least every 10 ms and leaves its loop once it sees
                // _IsDisposed.
                if (_MediaEventThread != null)
                {
                    _MediaEventThread.Join();
                    _MediaEventThread = null;
                }
                // Copied to a local because a finishing fade thread sets _FadeVideoThread to null
                // on its own.
                Thread FadeThread = _FadeVideoThread;
                if (FadeThread != null)
                {
                    _FadeVideoTerminate = true;
                    FadeThread.Join();
                    _FadeVideoTerminate = false;
                    _FadeVideoThread = null;
                }
                FadeThread = _FadeAudioThread;
                if (FadeThread != null)
                {
                    _FadeAudioTerminate = true;
                    FadeThread.Join();
                    _FadeAudioTerminate = false;
                    _FadeAudioThread = null;
                }

                // Drops Ending subscribers, so a raise still pending on its helper thread finds no
                // handler.
                Ending = null;


                // Unhooked before CloseInterfaces, since ContainerResize calls the windowless
                // control that is about to be released.
                if (_Container != null)
                    _Container.Resize -= ContainerResize;

                CloseInterfaces();
                // Repaints the container after the renderer has been released.
                RefreshVideoContainer();

                _Container = null;
            }
        }

        /// <summary>
        /// The VMR-9 and, when enabled, the sample grabber are added before RenderFile, so
        /// rendering connects the video through those filters instead of adding defaults. The
        /// overlay is configured only after rendering, once the grabber's connection is made. Local
        /// filter references are released in the finally block; the graph keeps its own references
        /// to the filters it holds.
        /// </summary>
        private void OpenInterfaces(string FileName)
        {
            _FilterGraph = (IFilterGraph2)new FilterGraph();
            _VMR9 = (IBaseFilter)new VideoMixingRenderer9();
            ConfigureVMR9();

            IBaseFilter sourceFilter = null;
            ISampleGrabber sampleGrabber = null;

            try
            {
                DsError.ThrowExceptionForHR(_FilterGraph.AddFilter(_VMR9, "Video Mixing Renderer 9"));

                if (_AudioRenderer != null)
                    if (_AudioRenderer.Device != null)
                        DsError.ThrowExceptionForHR(_FilterGraph.AddSourceFilterForMoniker(_AudioRenderer.Device.Mon, null, _AudioRenderer.Device.Name, out sourceFilter));

                // Restricts the grabber to RGB32 video, so the overlay receives frames in that
                // format.
                if (_OverlayEnable)
                {
                    sampleGrabber = (ISampleGrabber)new SampleGrabber();
                    AMMediaType media = new AMMediaType();

                    media.majorType = MediaType.Video;
                    media.subType = MediaSubType.RGB32;
                    media.formatType = FormatType.VideoInfo;
                    DsError.ThrowExceptionForHR(sampleGrabber.SetMediaType(media));
                    DsUtils.FreeAMMediaType(media);
                    DsError.ThrowExceptionForHR(_FilterGraph.AddFilter((IBaseFilter)sampleGrabber, "Sample Grabber"));
                }

                DsError.ThrowExceptionForHR(_FilterGraph.RenderFile(FileName, null));
                Thread.Sleep(100);

                if (_OverlayEnable)
                {
                    _Overlay = new DXLibOverlay();
                    _Overlay.Configure(sampleGrabber);
                    // Mode 1 selects ISampleGrabber's buffer callback, which hands the overlay a
                    // copy of each frame's bytes.
                    DsError.ThrowExceptionForHR(sampleGrabber.SetCallback(_Overlay, 1));
                }

                int videoWidth;
                int videoHeight;
                int arWidth;
                int arHeight;

                // Only the native width and height are kept; ContainerResize crops from this size.
                // The aspect-ratio outputs are ignored.
                DsError.ThrowExceptionForHR(_VMR9WindowlessControl.GetNativeVideoSize(out videoWidth, out videoHeight, out arWidth, out arHeight));
                _VideoSize = new Size(videoWidth, videoHeight);

                // Applies the initial position after _VideoSize is known; later resizes repeat the
                // same call.
                ContainerResize(null, null);
                _Container.Resize += new EventHandler(ContainerResize);
            }
            finally
            {
                // Releases only this method's references; the filters stay alive inside the graph.
                if (sourceFilter != null)
                {
                    Marshal.ReleaseComObject(sourceFilter);
                    sourceFilter = null;
                }
                if (sampleGrabber != null)
                {
                    Marshal.ReleaseComObject(sampleGrabber);
                    sampleGrabber = null;
                }
            }

            // Fails the load when RenderFile did not connect any video into the VMR-9, for example
            // for an audio-only file or a missing decoder.
            CheckVideo();

            _MediaControl = (IMediaControl)_FilterGraph;
            _MediaEventEx = (IMediaEventEx)_FilterGraph;
            _MediaPosition = (IMediaPosition)_FilterGraph;

            // Volume 0 is full level (0 dB), matching the initial _Volume of 1. A COMException
            // from the cast or from the call leaves HasAudio false, and SetVolume then never
            // touches the graph.
            try
            {
                _BasicAudio = (IBasicAudio)_FilterGraph;
                DsError.ThrowExceptionForHR(_BasicAudio.put_Volume(0));
                _HasAudio = true;
            }
            catch (COMException)
            {
                _HasAudio = false;
            }

            // Duration in seconds, read once; Duration never updates afterwards.
            DsError.ThrowExceptionForHR(_MediaPosition.get_Duration(out _Duration));

            IntPtr eventHandle;
            // The ManualResetEvent is only a wrapper: its handle is replaced by the graph's event
            // handle with ownsHandle false.
            DsError.ThrowExceptionForHR(_MediaEventEx.GetEventHandle(out eventHandle));
            _MediaEvent = new ManualResetEvent(false);
            _MediaEvent.SafeWaitHandle = new SafeWaitHandle(eventHandle, false);

            _MediaEventThread = new Thread(EventWait);
            _MediaEventThread.Name = "Media Event Thread";
            _MediaEventThread.IsBackground = true;
            _MediaEventThread.Start();
        }
        /// <summary>
        /// Must run before the VMR-9 is added to the graph and before RenderFile, and needs
        /// _Container already set.
        /// </summary>
        private void ConfigureVMR9()
        {
            IVMRFilterConfig9 filterConfig = (IVMRFilterConfig9)_VMR9;
            // Setting a stream count switches the VMR-9 into mixing mode, which the
            // IVMRMixerControl9 alpha calls in SetAlpha rely on.
            DsError.ThrowExceptionForHR(filterConfig.SetNumberOfStreams(1));
            DsError.ThrowExceptionForHR(filterConfig.SetRenderingMode(VMR9Mode.Windowless));

            _VMR9WindowlessControl = (IVMRWindowlessControl9)_VMR9;
            DsError.ThrowExceptionForHR(_VMR9WindowlessControl.SetVideoClippingWindow(_Container.Handle));
            // With no aspect-ratio correction, the source rectangle is stretched to fill the whole
            // client area.
            DsError.ThrowExceptionForHR(_VMR9WindowlessControl.SetAspectRatioMode(VMR9AspectRatioMode.None));

            _VMR9MixerControl = (IVMRMixerControl9)_VMR9;
        }
        /// <summary>
        /// The destination is always the full client rectangle. Example: a 1920x1080 video with
        /// Padding(10, 20, 10, 20) gives a source rectangle at (10, 20) of size 1900x1040, cropping
        /// 10 pixels from each side and 20 from top and bottom. The default Padding of all zeros
        /// still takes this branch and gives the full frame.
        /// </summary>
        private void ContainerResize(object sender, EventArgs e)
        {
            if (_Padding != new Padding(-1))
            {
                DsRect srcRect = new DsRect(new Rectangle(_Padding.Left, _Padding.Top, _VideoSize.Width - _Padding.Horizontal, _VideoSize.Height - _Padding.Vertical));
                DsRect dstRect = DsRect.FromRectangle(_Container.ClientRectangle);
                DsError.ThrowExceptionForHR(_VMR9WindowlessControl.SetVideoPosition(srcRect, dstRect));
            }
            else
            {
                // Padding(-1) passes a null source rectangle, so the renderer uses the whole
                // frame.
                DsRect dstRect = DsRect.FromRectangle(_Container.ClientRectangle);
                DsError.ThrowExceptionForHR(_VMR9WindowlessControl.SetVideoPosition(null, dstRect));
            }
        }
        /// <summary>
        /// Checks the VMR-9's first input pin; a failing ConnectedTo means no video stream was
        /// routed to it. Both pins are released before the exception is thrown.
        /// </summary>
        private void CheckVideo()
        {
            bool status = true;
            IPin pin = null;
            IPin connected = null;

            try
            {
                pin = DsFindPin.ByDirection(_VMR9, PinDirection.Input, 0);
                if (pin.ConnectedTo(out connected) < 0)
                {
                    status = false;
                }
            }
            finally
            {
                if (pin != null)
                {
                    Marshal.ReleaseComObject(pin);
                    pin = null;
                }
                if (connected != null)
                {
                    Marshal.ReleaseComObject(connected);
                    connected = null;
                }
            }

            if (!status)
            {
                throw new DXLibException("Unknown video interface or missing filter.");
            }
        }

        /// <summary>
        /// Uses a blocking Invoke off the UI thread; any failure, such as a container torn down
        /// meanwhile, is swallowed.
        /// </summary>
        private void RefreshVideoContainer()
        {
            try
            {
                if (_Container != null)
                {
                    if (!_Container.IsDisposed && !_Container.Disposing)
                    {
                        if (_Container.InvokeRequired)
                            _Container.Invoke((Action)_Container.Refresh);
                        else
                            _Container.Refresh();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Every error is swallowed, so Dispose always goes on to the refresh and to clearing
        /// _Container.
        /// </summary>
        private void CloseInterfaces()
        {
            try
            {
                // Shares the lock with EventWait's event drain, so the graph is not released while
                // events are being read from it.
                lock (this)
                {
                    if (_MediaControl != null)
                        _MediaControl.Stop();

                    // These fields are interface casts of _VMR9 and _FilterGraph, so they are only
                    // cleared; each underlying COM object is released once below.
                    _MediaEventEx = null;
                    _MediaPosition = null;
                    _MediaControl = null;
                    _BasicAudio = null;
                    _VMR9MixerControl = null;
                    _VMR9WindowlessControl = null;

                    if (_VMR9 != null)
                    {
                        Marshal.ReleaseComObject(_VMR9);
                        _VMR9 = null;
                    }
                    if (_FilterGraph != null)
                    {
                        Marshal.ReleaseComObject(_FilterGraph);
                        _FilterGraph = null;
                    }

                    GC.Collect();
                }
            }
            catch { }
        }

        /// <summary>
        /// Wakes when the graph signals its event handle, or every 10 ms, so it notices disposal
        /// without needing a signal.
        /// </summary>
        private void EventWait()
        {
            do
            {
                if (_MediaEvent.WaitOne(10, true))
                {
                    if (!_IsDisposed)
                    {
                        int e;
                        IntPtr param1, param2;
                        EventCode evCode;

                        lock (this)
                        {
                            // Drains every queued event with a zero timeout; the parameters of
                            // each event are freed before it is handled.
                            while ((e = _MediaEventEx.GetEvent(out evCode, out param1, out param2, 0)) >= 0)
                            {
                                DsError.ThrowExceptionForHR(_MediaEventEx.FreeEventParams(evCode, param1, param2));

                                // On completion with Loop set, Stop rewinds to 0 and Play
                                // restarts, all on this thread and inside the lock.
                                if (evCode == EventCode.Complete)
                                {
                                    if (_Loop)
                                    {
                                        Stop(); Play();
                                    }
                                    else
                                    {
                                        // Ending is raised on a separate thread so that a handler
                                        // can call Dispose, which joins this thread, without
                                        // waiting on itself.
                                        Thread t = new Thread(RaiseMediaEnding);
                                        t.IsBackground = true;
                                        t.Start();
                                    }
                                }
                            }

                            // Any result other than E_ABORT, the normal empty-queue result, is
                            // thrown.
                            if (e != E_ABORT)
                                DsError.ThrowExceptionForHR(e);
                        }
                    }
                }
            } while (!_IsDisposed);

            // Closes only the wrapper; the handle belongs to the graph.
            _MediaEvent.Close();
            _MediaEvent = null;
        }


        /// <summary>
        /// Blocks until the running fade thread has seen the flag and returned, then clears the
        /// flag so the next fade can run.
        /// </summary>
        public void TerminateAudioFade()
        {
            Thread FadeThread = _FadeAudioThread;
            if (FadeThread != null)
            {
                _FadeAudioTerminate = true;
                FadeThread.Join();
                _FadeAudioTerminate = false;
            }
        }
        public void AudioFade(float Target)
        {
            this.AudioFade(Target, new DXLibFadeData[] { DXLibFadeData.Default });
        }
        /// <summary>
        /// Returns at once when the volume already equals the target exactly, without raising
        /// AudioFadeComplete. Otherwise any running fade is stopped and joined before the new
        /// thread starts.
        /// </summary>
        public void AudioFade(float Target, IEnumerable<DXLibFadeData> FadeData)
        {
            if (_Volume == Target) return;

            TerminateAudioFade();

            DXLibFadeDataContainer data = new DXLibFadeDataContainer(Target, FadeData);
            _FadeAudioThread = new Thread(AudioFadeCallback);
            _FadeAudioThread.Name = "DXLibVideo Audio Fade";
            _FadeAudioThread.IsBackground = true;
            _FadeAudioThread.Start(data);
        }

        public void AudioFadeSync(float Target)
        {
            this.AudioFadeSync(Target, new DXLibFadeData[] { DXLibFadeData.Default });
        }
        /// <summary>
        /// Runs the same loop on the caller's thread and returns only when the target is reached,
        /// the object is disposed, or the terminate flag is seen.
        /// </summary>
        public void AudioFadeSync(float Target, IEnumerable<DXLibFadeData> FadeData)
        {
            if (_Volume == Target) return;

            TerminateAudioFade();

            DXLibFadeDataContainer data = new DXLibFadeDataContainer(Target, FadeData);
            AudioFadeCallback(data);
        }

        /// <summary>
        /// The direction is fixed once, from the level at the start. `time` is the stopwatch time
        /// in ms when the next step is due; each step adds the Time of the first fade segment whose
        /// range contains the current level. Example: fading 1 to 0.5 with one segment of Time 20
        /// takes about 50 steps, roughly one second. If no segment contains the level, nothing
        /// changes and the loop keeps waiting.
        /// </summary>
        private void AudioFadeCallback(object Data)
        {
            DXLibFadeDataContainer data = (DXLibFadeDataContainer)Data;
            float step = (_Volume > data.Target) ? -0.01f : 0.01f;
            long time = 0;

            System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
            watch.Start();

            while (!_IsDisposed)
            {
                if (_FadeAudioTerminate)
                    return;

                if (time <= watch.ElapsedMilliseconds)
                {
                    foreach (DXLibFadeData fadeData in data.FadeData)
                    {
                        if (fadeData.Contains(_Volume))
                        {
                            time += fadeData.Time;
                            Volume += step;

                            // Finishes within 0.01 of the target, since steps of 0.01 in float
                            // seldom land on it exactly.
                            if (Math.Abs(_Volume - data.Target) < 0.01f)
                            {
                                // Cleared before the event is raised, so a handler that starts a
                                // new fade does not join this thread.
                                _FadeAudioThread = null;
                                RaiseAudioFadeComplete();
                                return;
                            }
                            else
                                break;
                        }
                    }
                }

                // The 1 ms sleep sets the polling rate; steps only fire once `time` has been
                // reached.
                Thread.Sleep(1);
            }
        }


        /// <summary>
        /// Has no effect unless the overlay was enabled at construction, because only then does
        /// _Overlay exist.
        /// </summary>
        public void SetOverlay(Image Overlay)
        {
            if (_OverlayEnable)
            {
                _Overlay.SetImage(Overlay);
            }
        }

        public void TerminateVideoFade()
        {
            Thread FadeThread = _FadeVideoThread;
            if (FadeThread != null)
            {
                _FadeVideoTerminate = true;
                FadeThread.Join();
                _FadeVideoTerminate = false;
            }
        }
        public void VideoFade(float Target)
        {
            this.VideoFade(Target, new DXLibFadeData[] { DXLibFadeData.Default });
        }
        /// <summary>
        /// Same scheme as AudioFade, applied to the mixer alpha of the video stream.
        /// </summary>
        public void VideoFade(float Target, IEnumerable<DXLibFadeData> FadeData)
        {
            if (_Alpha == Target) return;

            TerminateVideoFade();

            DXLibFadeDataContainer data = new DXLibFadeDataContainer(Target, FadeData);
            _FadeVideoThread = new Thread(VideoFadeCallback);
            _FadeVideoThread.Name = "DXLibVideo Video Fade";
            _FadeVideoThread.IsBackground = true;
            _FadeVideoThread.Start(data);
        }

        public void VideoFadeSync(float Target)
        {
            this.VideoFadeSync(Target, new DXLibFadeData[] { DXLibFadeData.Default });
        }
        public void VideoFadeSync(float Target, IEnumerable<DXLibFadeData> FadeData)
        {
            if (_Alpha == Target) return;

            TerminateVideoFade();

            DXLibFadeDataContainer data = new DXLibFadeDataContainer(Target, FadeData);
            VideoFadeCallback(data);
        }

        /// <summary>
        /// Because Alpha goes through SetAlpha, off the UI thread the value of _Alpha read for the
        /// next step and for the completion check changes only after the posted update runs.
        /// </summary>
        private void VideoFadeCallback(object Data)
        {
            DXLibFadeDataContainer data = (DXLibFadeDataContainer)Data;
            float step = (_Alpha > data.Target) ? -0.01f : 0.01f;
            long time = 0;

            System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
            watch.Start();

            while (!_IsDisposed)
            {
                if (_FadeVideoTerminate)
                    return;

                if (time <= watch.ElapsedMilliseconds)
                {
                    foreach (DXLibFadeData fadeData in data.FadeData)
                    {
                        if (fadeData.Contains(_Alpha))
                        {
                            time += fadeData.Time;
                            Alpha += step;

                            if (Math.Abs(_Alpha - data.Target) < 0.01f)
                            {
                                _FadeVideoThread = null;
                                RaiseVideoFadeComplete();
                                return;
                            }
                            else
                                break;
                        }
                    }
                }

                Thread.Sleep(1);
            }
        }
      

        /// <summary>
        /// State changes only after the graph call succeeds; a failing HRESULT throws and leaves
        /// the previous state.
        /// </summary>
        public void Play()
        {
            DsError.ThrowExceptionForHR(_MediaControl.Run());
            _State = DXLibObjectState.Playing;
        }
        public void Pause()
        {
            DsError.ThrowExceptionForHR(_MediaControl.Pause());
            _State = DXLibObjectState.Paused;
        }
        /// <summary>
        /// Rewinds to 0 after stopping, so the next Play starts from the beginning, unlike Pause,
        /// which keeps the position.
        /// </summary>
        public void Stop()
        {
            DsError.ThrowExceptionForHR(_MediaControl.Stop());
            DsError.ThrowExceptionForHR(_MediaPosition.put_CurrentPosition(0));
            _State = DXLibObjectState.Stopped;
        }

        /// <summary>
        /// Event raisers run on whichever thread calls them, a fade thread or a helper thread, so
        /// handlers that touch controls must marshal to the UI thread themselves.
        /// </summary>
        private void RaiseMediaEnding()
        {
            if (Ending != null)
                Ending(this, EventArgs.Empty);
        }
        private void RaiseAudioFadeComplete()
        {
            if (AudioFadeComplete != null)
                AudioFadeComplete(this, EventArgs.Empty);
        }
        private void RaiseVideoFadeComplete()
        {
            if (VideoFadeComplete != null)
                VideoFadeComplete(this, EventArgs.Empty);
        }
    }
}

/*
 * Shows a live video capture device in a WinForms control through a DirectShow graph rendered by
 * VMR9 in windowless mode, optionally passing frames through an RGB32 sample grabber so an overlay
 * image can be drawn onto them. The constructor lists video input devices and hooks the
 * container's Resize event. StartPreview(string) matches a device by name, builds and runs the
 * graph, reads the native frame size and positions the video. EndPreview stops any fade thread,
 * stops the graph and releases the COM objects, and Dispose calls it. Alpha fades step the VMR9
 * mixer alpha by 0.01, either on a background thread or on the caller's thread, with _Alpha,
 * _Device and _FadeVideoThread shared between those threads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DirectShowLib;

namespace ElveTec.DXLib
{
    /// <summary>
    /// DXLib Preview object to show a preview of a web cam and possible add an alpha overlay.
    /// </summary>
    public sealed class DXLibPreview : IDisposable, IDXLibVideoRenderer
    {
       
         /// <summary>
         /// Raised on whichever thread ran the fade loop: a background thread for VideoFade, or the
         /// caller's thread for VideoFadeSync. Handlers that touch controls may therefore be off
         /// the UI thread.
         /// </summary>
         public event EventHandler VideoFadeComplete;

        #region Variables

        private bool _IsDisposed;
        private DXLibObjectState _State;
        /// <summary>
        /// Filled once in the constructor, so devices plugged in later are not listed. StartPreview
        /// matches against these names, and only an explicit Dispose disposes them.
        /// </summary>
        private List<DsDevice> _Devices;
        /// <summary>
        /// Name of the running device. It is set in StartPreview and cleared in EndPreview, and it
        /// drives Active, which gates SetAlpha, ContainerResize and the fade loop.
        /// </summary>
        private string _Device;

        private IFilterGraph2 _FilterGraph;
        private ICaptureGraphBuilder2 _CaptureGraph;
        private IMediaControl _MediaControl;
        private IBaseFilter _Source;
        private IBaseFilter _VMR9;
        /// <summary>
        /// _VMR9MixerControl and _VMR9WindowlessControl are casts of _VMR9 made in ConfigureVMR9.
        /// EndPreview only nulls them, because releasing _VMR9 covers the same object.
        /// </summary>
        private IVMRMixerControl9 _VMR9MixerControl;
        private IVMRWindowlessControl9 _VMR9WindowlessControl;

        private Control _Container;
        /// <summary>
        /// Pixels cropped from the source frame before stretching. Padding(-1) means no crop at
        /// all.
        /// </summary>
        private Padding _Padding;
        private Size _VideoSize;
        private bool _PreserveAspect;

        private DXLibOverlay _Overlay;
        private bool _OverlayEnable;
        /// <summary>
        /// Last alpha applied to the mixer. The fade loop reads it to choose a direction and to
        /// detect completion.
        /// </summary>
        private float _Alpha;

        /// <summary>
        /// Polled by the fade loop. Callers set it, Join the thread, then reset it so the next fade
        /// can run.
        /// </summary>
        private bool _FadeVideoTerminate;
        private Thread _FadeVideoThread;
        #endregion

        #region Public Properties

        /// <summary>
        /// State of the video.
        /// </summary>
        public DXLibObjectState State
        {
            get { return _State; }
        }

        /// <summary>
        /// True if video is loaded, false if not.
        /// </summary>
        public bool Active
        {
            get
            {
                // True only between StartPreview setting _Device and EndPreview clearing it.
                return !string.IsNullOrEmpty(_Device);
            }
        }

        /// <summary>
        /// Gets the devices display name.
        /// </summary>
        public string Source
        {
            get { return _Device; }
        }

        /// <summary>
        /// Gets a list of devices.
        /// </summary>
        public List<string> Devices
        {
            get { return _Devices.ConvertAll<string>(DsConverter); }
        }

        /// <summary>
        /// Gets if video has audio.
        /// </summary>
        public bool HasAudio
        {
            // Only a video path is ever built, so there is never audio.
            get { return false; }
        }

        /// <summary>
        /// Video container.
        /// </summary>
        public Control Container
        {
            get { return _Container; }
        }


        /// <summary>
        /// Video size.
        /// </summary>
        public Size VideoSize
        {
            get { return _VideoSize; }
        }

        /// <summary>
        /// Padding within the container object.
        /// </summary>
        public Padding Padding
        {
            get { return _Padding; }
            set
            {
                _Padding = value;
                // Reapplies the video position at once. ContainerResize returns early when no
                // device is active.
                ContainerResize(null, null);
            }
        }

        /// <summary>
        /// Preserves aspect ratio.
        /// </summary>
        public bool PreserveAspect
        {
            get { return _PreserveAspect; }
            set
            {
                _PreserveAspect = value;
                ContainerResize(null, null);
            }
        }

        /// <summary>
        /// Gets or sets the alpha level.
        /// </summary>
        public float Alpha
        {
            get { return _Alpha; }
            set { SetAlpha(value); }
        }

        /// <summary>
        /// Does nothing when no device is active or the container is gone. Calls from another
        /// thread are queued to the UI thread with BeginInvoke, so _Alpha changes later, and a fade
        /// loop reading it straight after may still see the old value.
        /// </summary>
        private void SetAlpha(float Value)
        {
            if (!Active)
            {
                return;
            }

            try
            {
                if (_Container == null || _Container.Disposing || _Container.IsDisposed)
                    return;

                if (_Container.InvokeRequired)
                {
                    // The queued call re-enters SetAlpha on the UI thread, where the checks run
                    // again.
                    _Container.BeginInvoke(new Action<float>(SetAlpha), Value);
                    return;
                }

                // Stream 0 is the only stream ConfigureVMR9 sets up. _Alpha is stored only if the
                // call succeeds; any exception is swallowed, leaving _Alpha unchanged.
                DsError.ThrowExceptionForHR(_VMR9MixerControl.SetAlpha(0, Value));
                _Alpha = Value;
            }
            catch
            {
            }
        }
        #endregion

        #region Constructors / Destructors

        /// <summary>
        /// Creates a new video player without overlay support.
        /// </summary>
        /// <param name="Container"></param>
        public DXLibPreview(Control Container)
            : this(Container, false)
        {
        }

        /// <summary>
        /// Creates a new video player.
        /// </summary>
        /// <param name="Container">Container.</param>
        /// <param name="OverlayEnable">Enable Overlay.</param>
        public DXLibPreview(Control Container, bool OverlayEnable)
        {
            _Container = Container;
            // Keeps the video rectangle following the container. Dispose unsubscribes this
            // handler.
            _Container.Resize += ContainerResize;

            _OverlayEnable = OverlayEnable;

            _Devices = new List<DsDevice>();
            _Devices.AddRange(DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice));

            // An all-zero Padding takes ContainerResize's crop branch with nothing cropped, so the
            // whole frame is shown.
            _Padding = new Padding();
            _PreserveAspect = false;

            _State = DXLibObjectState.Stopped;

            // Starts fully opaque. The mixer itself is not touched until the first SetAlpha call.
            _Alpha = 1.0f;
        }

        /// <summary>
        /// Finalizer for player.
        /// </summary>
        ~DXLibPreview()
        {
            Dispose(false);
        }
        #endregion

        #region Dispose overrides

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _IsDisposed guard makes repeat calls harmless. Device monikers are disposed only on
        /// explicit Dispose, while unhooking Resize and EndPreview also run from the finalizer.
        /// </summary>
        private void Dispose(bool Disposing)
        {
            if (!_IsDisposed)
            {
                if (Disposing)
                {
                    foreach (var item in _Devices)
                    {
                        item.Dispose();
                    }
                }
                _Container.Resize -= ContainerResize;

                EndPreview();
                _IsDisposed = true;
                _State = DXLibObjectState.Disposed;
            }
        }
        #endregion

        #region Internal Code

        private static Converter<DsDevice, string> DsConverter = new Converter<DsDevice, string>(DsDeviceToString);

        private static string DsDeviceToString(DsDevice Device)
        {
            return Device.Name;
        }
        #endregion

        #region API

        /// <summary>
        /// Plays a web cam
        /// </summary>
        /// <param name="Device"></param>
        public void StartPreview(string Device)
        {
            // Each matching name calls StartPreview. After the first succeeds, later calls return
            // early because _FilterGraph is set. An unknown name does nothing.
            foreach (var item in _Devices)
            {
                if (item.Name == Device)
                {
                    StartPreview(item);
                }
            }
        }

        /// <summary>
        /// Plays a web cam
        /// </summary>
        /// <param name="Device"></param>
        private void StartPreview(DsDevice Device)
        {
            // Only one graph exists at a time, so call EndPreview before switching devices.
            if (_FilterGraph != null)
            {
                return;
            }

            _FilterGraph = new FilterGraph() as IFilterGraph2;

            _CaptureGraph = new CaptureGraphBuilder2() as ICaptureGraphBuilder2;
            _CaptureGraph.SetFiltergraph(_FilterGraph);

            DsError.ThrowExceptionForHR(_FilterGraph.AddSourceFilterForMoniker(Device.Mon, null, Device.Name, out _Source));

            _VMR9 = new VideoMixingRenderer9() as IBaseFilter;
            // Sets windowless mode and the clipping window before the renderer is connected. It
            // also fills _VMR9WindowlessControl, which is needed for the native size query below.
            ConfigureVMR9();

            // Set here so Active is already true for the ContainerResize call inside the try
            // block.
            _Device = Device.Name;

            ISampleGrabber SampleGrabber = null;

            try
            {

                DsError.ThrowExceptionForHR(_FilterGraph.AddFilter(_VMR9, "Video Mixing Renderer 9"));

                if (_OverlayEnable)
                {   
                    // The grabber accepts only RGB32 video, so the overlay gets 32-bit frames. The
                    // media type is freed once the grabber has taken it.
                    SampleGrabber = new SampleGrabber() as ISampleGrabber;
                    AMMediaType amt = new AMMediaType();
                    amt.majorType = MediaType.Video;
                    amt.subType = MediaSubType.RGB32;
                    amt.formatType = FormatType.VideoInfo;
                    DsError.ThrowExceptionForHR(SampleGrabber.SetMediaType(amt));
                    DsUtils.FreeAMMediaType(amt);

                    DsError.ThrowExceptionForHR(_FilterGraph.AddFilter(SampleGrabber as IBaseFilter, "Sample Grabber"));
                }

                // Builds the path from the capture source's preview pin to the VMR9 renderer.
                _CaptureGraph.RenderStream(
                    PinCategory.Preview,
                    MediaType.Video,
                    _Source,
                    null,
                    _VMR9
                    );

                System.Threading.Thread.Sleep(100);

                if (_OverlayEnable)
                {
                    _Overlay = new DXLibOverlay();
                    // The overlay is configured from the grabber after the stream is rendered.
                    // Callback mode 1 selects ISampleGrabber's BufferCB, which hands over a copy
                    // of each frame buffer.
                    _Overlay.Configure(SampleGrabber);
                    DsError.ThrowExceptionForHR(SampleGrabber.SetCallback(_Overlay, 1));
                }

                int VideoWidth, VideoHeight, ARWidth, ARHeight;
                // For example, a 640x480 camera gives _VideoSize 640x480, which ContainerResize
                // uses for the crop rectangle.
                DsError.ThrowExceptionForHR(_VMR9WindowlessControl.GetNativeVideoSize(
                    out VideoWidth,
                    out VideoHeight,
                    out ARWidth,
                    out ARHeight
                    ));
                _VideoSize = new Size(VideoWidth, VideoHeight);
                ContainerResize(null, null);
            }
            finally
            {
                // Releases only this local reference to the grabber. The graph holds its own
                // reference from AddFilter.
                if (SampleGrabber != null)
                {
                    Marshal.ReleaseComObject(SampleGrabber);
                    SampleGrabber = null;
                }
            }

            ContainerResize(null, null);

            _MediaControl = _FilterGraph as IMediaControl;
            DsError.ThrowExceptionForHR(_MediaControl.Run());

            // State becomes Playing only after Run succeeds. If an earlier step throws, State
            // stays as it was.
            _State = DXLibObjectState.Playing;
        }

        /// <summary>
        /// Stops a web cam.
        /// </summary>
        public void EndPreview()
        {
            if (_FilterGraph != null)
            {
                // Clearing the name first makes Active false, which ends the fade loop's while
                // condition and turns SetAlpha and ContainerResize into no-ops.
                _Device = null;
                _VideoSize = Size.Empty;

                Thread FadeThread = _FadeVideoThread;
                if (FadeThread != null)
                {
                    // Same terminate-and-Join handshake as TerminateVideoFade, but it also clears
                    // the thread reference.
                    _FadeVideoTerminate = true;
                    FadeThread.Join();
                    _FadeVideoTerminate = false;
                    _FadeVideoThread = null;
                }

                if (_MediaControl != null)
                    _MediaControl.Stop();
                _MediaControl = null;
                _VMR9MixerControl = null;
                _VMR9WindowlessControl = null;

                if (_Source != null)
                {
                    Marshal.ReleaseComObject(_Source);
                    _Source = null;
                }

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
                if (_CaptureGraph != null)
                {
                    Marshal.ReleaseComObject(_CaptureGraph);
                    _CaptureGraph = null;
                }

                _State = DXLibObjectState.Stopped;
                GC.Collect();
                // Repaints the container so the area of the last frame is redrawn.
                _Container.Invalidate();
            }
        }


        /// <summary>
        /// Sets the VMR9 to the correct settings.
        /// </summary>
        private void ConfigureVMR9()
        {
            IVMRFilterConfig9 FilterConfig = _VMR9 as IVMRFilterConfig9;

            DsError.ThrowExceptionForHR(FilterConfig.SetNumberOfStreams(1));
            DsError.ThrowExceptionForHR(FilterConfig.SetRenderingMode(VMR9Mode.Windowless));

            _VMR9WindowlessControl = _VMR9 as IVMRWindowlessControl9;
            // Windowless mode draws into the container's window handle. Aspect mode None lets VMR9
            // stretch the source rectangle to fill the destination.
            DsError.ThrowExceptionForHR(_VMR9WindowlessControl.SetVideoClippingWindow(_Container.Handle));
            DsError.ThrowExceptionForHR(_VMR9WindowlessControl.SetAspectRatioMode(VMR9AspectRatioMode.None));

            _VMR9MixerControl = _VMR9 as IVMRMixerControl9;

        }

        /// <summary>
        /// This handles the containers resize event.
        /// </summary>
        private void ContainerResize(object sender, EventArgs e)
        {
            // Crops by padding, then stretches to the whole client area. Example: 640x480 video
            // with Left=10, Right=10, Top=20, Bottom=20 gives Horizontal 20 and Vertical 40, so
            // the source rectangle is (10, 20, 620, 440). Padding(-1) passes a null source, which
            // means the full frame.
            if (!Active)
            {
                return;
            }

            if (_Padding != new Padding(-1))
            {
                DsRect SourceRect = new DsRect(new Rectangle(
                    _Padding.Left, _Padding.Top,
                    _VideoSize.Width - _Padding.Horizontal, _VideoSize.Height - _Padding.Vertical
                    ));
                DsRect DestRect = DsRect.FromRectangle(_Container.ClientRectangle);
                DsError.ThrowExceptionForHR(_VMR9WindowlessControl.SetVideoPosition(SourceRect, DestRect));
            }
            else
            {
                DsRect DestRect = DsRect.FromRectangle(_Container.ClientRectangle);
                DsError.ThrowExceptionForHR(_VMR9WindowlessControl.SetVideoPosition(null, DestRect));
            }
        }
        
        /// <summary>
        /// Pauses preview.
        /// </summary>
        public void Pause()
        {
            // Needs StartPreview first, because _MediaControl is null until the graph is running.
            DsError.ThrowExceptionForHR(_MediaControl.Pause());
            _State = DXLibObjectState.Paused;
        }

        /// <summary>
        /// Plays preview.
        /// </summary>
        public void Play()
        {
            DsError.ThrowExceptionForHR(_MediaControl.Run());
            _State = DXLibObjectState.Playing;
        }

        /// <summary>
        /// Set alpha layer.
        /// </summary>
        /// <param name="Overlay">Overlay to draw.</param>
        public void SetOverlay(Image Overlay)
        {
            // Ignored unless the overlay was enabled at construction and a preview has started.
            if (_OverlayEnable && _Overlay != null)
            {
                _Overlay.SetImage(Overlay);
            }
        }

        /// <summary>
        /// Terminates the video fade.
        /// </summary>
        public void TerminateVideoFade()
        {
            // Blocks until the fade thread exits. It leaves _FadeVideoThread set, which EndPreview
            // or the loop itself clears.
            Thread FadeThread = _FadeVideoThread;
            if (FadeThread != null)
            {
                _FadeVideoTerminate = true;
                FadeThread.Join();
                _FadeVideoTerminate = false;
            }
        }

        /// <summary>
        /// Sets the alpha of the video up to the target.
        /// </summary>
        /// <param name="Target"></param>
        public void VideoFade(float Target)
        {
            VideoFade(Target, new DXLibFadeData[] { DXLibFadeData.Default });
        }

        /// <summary>
        /// Sets the alpha of the video up to the target.
        /// </summary>
        /// <param name="Target">Target value.</param>
        /// <param name="FadeData">Fade data.</param>
        public void VideoFade(float Target, IEnumerable<DXLibFadeData> FadeData)
        {
            // Exact equality skips the fade. Otherwise any running fade is stopped before a new
            // background thread starts.
            if (_Alpha == Target)
            {
                return;
            }

            TerminateVideoFade();

            DXLibFadeDataContainer container = new DXLibFadeDataContainer(Target, FadeData);

            _FadeVideoThread = new Thread(VideoFadeCallback);
            _FadeVideoThread.Name = "DXLibVideo Video Fade";
            _FadeVideoThread.IsBackground = true;
            _FadeVideoThread.Start(container);
        }


        /// <summary>
        /// Sets the alpha of the video up to the target.
        /// </summary>
        /// <param name="Target"></param>

        public void VideoFadeSync(float Target)
        {
            VideoFadeSync(Target, new DXLibFadeData[] { DXLibFadeData.Default });
        }

        /// <summary>
        /// Sets the alpha of the video up to the target.
        /// </summary>
        /// <param name="Target">Target value.</param>
        /// <param name="FadeData">Fade data.</param>
        public void VideoFadeSync(float Target, IEnumerable<DXLibFadeData> FadeData)
        {
            if (_Alpha == Target)
            {
                return;
            }

            TerminateVideoFade();

            // Runs the loop on the caller's thread. Called from the UI thread, SetAlpha applies
            // directly and the caller blocks until the fade ends.
            VideoFadeCallback(new DXLibFadeDataContainer(Target, FadeData));
        }

        /// <summary>
        /// Each tick finds the first fade segment whose Contains accepts the current alpha, steps
        /// alpha by 0.01, and waits that segment's Time in milliseconds. With Time 30, going from
        /// 1.0 to 0.2 takes 80 steps, about 2.4 seconds. If no segment matches, alpha stops moving
        /// and the loop keeps polling.
        /// </summary>
        private void VideoFadeCallback(object Data)
        {
            DXLibFadeDataContainer container = (DXLibFadeDataContainer)Data;
            float Target = container.Target;

            float Add = _Alpha > Target ? -0.01f : 0.01f;
            long NextAlphaTime = 0;

            Stopwatch watch = new Stopwatch();
            watch.Start();

            // The loop ends without raising completion when the preview stops or a terminate is
            // requested.
            while (Active)
            {
                if (_FadeVideoTerminate)
                {
                    return;
                }

                if (NextAlphaTime <= watch.ElapsedMilliseconds)
                {
                    foreach (var data in container.FadeData)
                    {
                        if (data.Contains(_Alpha))
                        {
                            NextAlphaTime += data.Time;
                            this.Alpha += Add;
                            // A tolerance is used instead of equality because repeated float steps
                            // drift, so the final alpha may be up to 0.01 off the target.
                            if (Math.Abs(_Alpha - container.Target) < 0.01f)
                            {
                                // Cleared before raising the event, so a handler that starts a new
                                // fade does not Join this same thread.
                                _FadeVideoThread = null;
                                RaiseVideoFadeComplete();
                                return;
                            }
                            break;
                        }
                    }
                }
                // A one-millisecond sleep keeps the polling loop from spinning a core, so step
                // timing follows the scheduler's resolution.
                Thread.Sleep(1);
            }
        }

        private void RaiseVideoFadeComplete()
        {
            if (VideoFadeComplete != null)
            {
                VideoFadeComplete(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}

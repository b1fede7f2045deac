// Stand-in for DirectShowLib's FilterGraph (see DsTypes.cs): renders what MediaSource reads, drives a media clock
// with Run, Pause and Stop, hands the stream's data to the sample grabbers in the graph while it runs, and queues
// EventCode.Complete on the event handle when the clock reaches the end. Without a sync source it runs as fast as it can.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;

namespace DirectShowLib
{
    public class FilterGraph : IFilterGraph2, IMediaControl, IMediaEventEx, IMediaPosition, IBasicAudio, IMediaFilter
    {
        private enum GraphState { Stopped, Paused, Running }

        private readonly object _Lock = new object();
        private readonly List<IBaseFilter> _Filters = new List<IBaseFilter>();
        private readonly Queue<EventCode> _Events = new Queue<EventCode>();
        private ManualResetEvent _Event;
        private Thread _Worker;

        private MediaSource _Media;
        private SampleGrabber _VideoGrabber;
        private SampleGrabber _AudioGrabber;
        private byte[] _BlankFrame;
        private int _AudioSlice;
        private int _Volume;

        private GraphState _State;
        private bool _HasClock = true;
        private readonly Stopwatch _Clock = new Stopwatch();
        private double _Position;
        private long _NextFrame;
        private int _NextAudioByte;
        private bool _Completed;

        public int AddFilter(IBaseFilter pFilter, string pName)
        {
            lock (_Lock)
                _Filters.Add(pFilter);
            return 0;
        }

        /// <summary>
        /// Gives a CaptureSource for a video input moniker, an AudioOutput for any other, and
        /// E_INVALIDARG for one not made by DsDevice; DirectShow instead binds the moniker to that
        /// device's own filter.
        /// </summary>
        public int AddSourceFilterForMoniker(object pMoniker, object pCtx, string lpcwstrFilterName, out IBaseFilter ppFilter)
        {
            DeviceMoniker Moniker = pMoniker as DeviceMoniker;
            ppFilter = null;
            if (Moniker == null)
                return HResult.E_INVALIDARG;
            if (Moniker.Category == FilterCategory.VideoInputDevice)
                ppFilter = new CaptureSource();
            else
                ppFilter = new AudioOutput();
            return AddFilter(ppFilter, lpcwstrFilterName);
        }

        /// <summary>
        /// Only hooks the read media up to the renderer and grabbers already in the graph and adds
        /// no filters, unlike DirectShow's RenderFile, which builds the chain of source, decoders
        /// and renderers itself.
        /// </summary>
        public int RenderFile(string lpcwstrFile, string lpcwstrPlayList)
        {
            MediaSource Media = MediaSource.FromFile(lpcwstrFile);
            if (Media == null)
                return HResult.VFW_E_UNSUPPORTED_STREAM;
            Connect(Media);
            return 0;
        }

        /// <summary>
        /// Connects a source's streams: video to the renderer and audio to the sound output, each through the sample
        /// grabber in the graph that asks for its kind of data.
        /// </summary>
        internal void Connect(MediaSource Media)
        {
            lock (_Lock)
            {
                _Media = Media;
                foreach (IBaseFilter Filter in _Filters)
                {
                    SampleGrabber Grabber = Filter as SampleGrabber;
                    VideoMixingRenderer9 Renderer = Filter as VideoMixingRenderer9;
                    if (Media.HasVideo && Renderer != null)
                        Renderer.Connect(new Size(Media.Width, Media.Height));
                    if (Media.HasVideo && Grabber != null && Grabber.MajorType == MediaType.Video)
                    {
                        VideoInfoHeader Header = new VideoInfoHeader();
                        Header.BmiHeader.Width = Media.Width;
                        Header.BmiHeader.Height = Media.Height;
                        Header.BmiHeader.BitCount = 32;
                        Grabber.Connect(Header);
                        _VideoGrabber = Grabber;
                        _BlankFrame = new byte[Media.Width * Media.Height * 4];
                    }
                    if (Media.AudioData != null && Grabber != null && Grabber.MajorType == MediaType.Audio)
                    {
                        Grabber.Connect(Media.AudioFormat);
                        _AudioGrabber = Grabber;
                        _AudioSlice = Math.Max(Media.AudioFormat.nBlockAlign, Media.AudioFormat.nAvgBytesPerSec / 10 / Media.AudioFormat.nBlockAlign * Media.AudioFormat.nBlockAlign);
                    }
                }
            }
        }

        public int Run()
        {
            lock (_Lock)
            {
                if (_State != GraphState.Running)
                {
                    _State = GraphState.Running;
                    _Clock.Restart();
                }
                StartWorker();
            }
            return 0;
        }

        public int Pause()
        {
            lock (_Lock)
            {
                _Position = CurrentPosition();
                _State = GraphState.Paused;
            }
            return 0;
        }

        public int Stop()
        {
            lock (_Lock)
            {
                _Position = CurrentPosition();
                _State = GraphState.Stopped;
            }
            return 0;
        }

        public int get_Duration(out double pLength)
        {
            pLength = _Media == null ? 0 : _Media.Duration;
            return _Media == null ? HResult.VFW_E_NOT_CONNECTED : 0;
        }

        public int get_CurrentPosition(out double pllTime)
        {
            lock (_Lock)
                pllTime = CurrentPosition();
            return 0;
        }

        public int put_CurrentPosition(double llTime)
        {
            if (_Media == null)
                return HResult.VFW_E_NOT_CONNECTED;
            lock (_Lock)
            {
                _Position = Math.Max(0, Math.Min(llTime, _Media.Duration));
                _Clock.Restart();
                _Completed = false;
                _NextFrame = _Media.FrameTime > 0 ? (long)Math.Ceiling(_Position / _Media.FrameTime) : 0;
                if (_Media.AudioData != null)
                    _NextAudioByte = (int)(_Position * _Media.AudioFormat.nAvgBytesPerSec) / _Media.AudioFormat.nBlockAlign * _Media.AudioFormat.nBlockAlign;
                if (_State == GraphState.Running)
                    StartWorker();
            }
            return 0;
        }

        /// <summary>
        /// Accepts any value and only stores it, so the sound is unchanged; DirectShow's
        /// IBasicAudio takes -10000 to 0 and returns E_INVALIDARG outside that range.
        /// </summary>
        public int put_Volume(int lVolume)
        {
            if (_Media == null || !_Media.HasAudio)
                return HResult.E_NOTIMPL;
            _Volume = lVolume;
            return 0;
        }

        public int SetSyncSource(IReferenceClock pClock)
        {
            _HasClock = pClock != null;
            return 0;
        }

        public int GetEventHandle(out IntPtr hEvent)
        {
            lock (_Lock)
            {
                // The graph owns the handle: the caller waits on it and doesn't close it.
                if (_Event == null)
                    _Event = new ManualResetEvent(false);
                hEvent = _Event.SafeWaitHandle.DangerousGetHandle();
            }
            return 0;
        }

        public int GetEvent(out EventCode lEventCode, out IntPtr lParam1, out IntPtr lParam2, int msTimeout)
        {
            lParam1 = IntPtr.Zero;
            lParam2 = IntPtr.Zero;
            lock (_Lock)
            {
                if (_Events.Count == 0 && msTimeout != 0)
                    Monitor.Wait(_Lock, msTimeout);
                if (_Events.Count > 0)
                {
                    lEventCode = _Events.Dequeue();
                    return 0;
                }
                if (_Event != null)
                    _Event.Reset();
            }
            lEventCode = 0;
            return HResult.E_ABORT;
        }

        public int FreeEventParams(EventCode lEvCode, IntPtr lParam1, IntPtr lParam2)
        {
            return 0;
        }

        private double CurrentPosition()
        {
            if (_State != GraphState.Running || !_HasClock || _Media == null)
                return _Position;
            return Math.Min(_Position + _Clock.Elapsed.TotalSeconds, _Media.Duration);
        }

        private void StartWorker()
        {
            if (_Worker == null && _Media != null && !_Completed)
            {
                _Worker = new Thread(Work);
                _Worker.Name = "Filter Graph";
                _Worker.IsBackground = true;
                _Worker.Start();
            }
        }

        /// <summary>
        /// The time of the next sample that a grabber waits for, or the end.
        /// </summary>
        private double NextSampleTime()
        {
            double Next = _Media.Duration;
            if (_VideoGrabber != null && _NextFrame < _Media.FrameCount)
                Next = Math.Min(Next, _NextFrame * _Media.FrameTime);
            if (_AudioGrabber != null && _NextAudioByte < _Media.AudioData.Length)
                Next = Math.Min(Next, _NextAudioByte / (double)_Media.AudioFormat.nAvgBytesPerSec);
            return Next;
        }

        private void Work()
        {
            while (true)
            {
                List<KeyValuePair<double, int>> Frames = new List<KeyValuePair<double, int>>();
                List<KeyValuePair<double, int>> Audio = new List<KeyValuePair<double, int>>();
                lock (_Lock)
                {
                    if (_State != GraphState.Running || _Completed)
                    {
                        _Worker = null;
                        return;
                    }
                    if (!_HasClock)
                    {
                        _Position = NextSampleTime();
                        _Clock.Restart();
                    }
                    double Position = CurrentPosition();
                    while (_VideoGrabber != null && _NextFrame < _Media.FrameCount && _NextFrame * _Media.FrameTime <= Position)
                        Frames.Add(new KeyValuePair<double, int>(_NextFrame * _Media.FrameTime, (int)_NextFrame++));
                    while (_AudioGrabber != null && _NextAudioByte < _Media.AudioData.Length && _NextAudioByte / (double)_Media.AudioFormat.nAvgBytesPerSec <= Position)
                    {
                        Audio.Add(new KeyValuePair<double, int>(_NextAudioByte / (double)_Media.AudioFormat.nAvgBytesPerSec, _NextAudioByte));
                        _NextAudioByte += _AudioSlice;
                    }
                }

                // Every video frame delivered is the same blank buffer sized from the width and
                // height, not a decoded picture as DirectShow would hand a grabber.
                foreach (KeyValuePair<double, int> Frame in Frames)
                    _VideoGrabber.Deliver(Frame.Key, _BlankFrame, 0, _BlankFrame.Length);
                foreach (KeyValuePair<double, int> Slice in Audio)
                    _AudioGrabber.Deliver(Slice.Key, _Media.AudioData, Slice.Value, Math.Min(_AudioSlice, _Media.AudioData.Length - Slice.Value));

                lock (_Lock)
                {
                    if (_State == GraphState.Running && !_Completed && CurrentPosition() >= _Media.Duration && NextSampleTime() >= _Media.Duration)
                    {
                        _Completed = true;
                        _Events.Enqueue(EventCode.Complete);
                        Monitor.PulseAll(_Lock);
                        if (_Event != null)
                            _Event.Set();
                    }
                }
                if (_HasClock)
                    Thread.Sleep(5);
            }
        }
    }
}

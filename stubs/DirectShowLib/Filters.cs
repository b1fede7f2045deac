// Stand-in for DirectShowLib's filters (see DsTypes.cs): the sample grabber, the video mixing renderer, the capture
// graph builder and the filters that a device moniker gives. Nothing is drawn on screen and no sound is played.
using System;
using System.Drawing;
using InteropMarshal = System.Runtime.InteropServices.Marshal;

namespace DirectShowLib
{
    public class SampleGrabber : ISampleGrabber, IBaseFilter
    {
        private Guid _MajorType;
        private Guid _SubType;
        private object _Format;
        private ISampleGrabberCB _Callback;
        private int _WhichCallback;
        private IntPtr _Buffer;
        private int _BufferSize;

        internal Guid MajorType
        {
            get { return _MajorType; }
        }

        public int SetMediaType(AMMediaType pType)
        {
            _MajorType = pType.majorType;
            _SubType = pType.subType;
            return 0;
        }

        /// <summary>
        /// Connects the grabber to a stream: a VideoInfoHeader or a WaveFormatEx describes its data.
        /// </summary>
        internal void Connect(object Format)
        {
            _Format = Format;
        }

        public int GetConnectedMediaType(AMMediaType pType)
        {
            if (_Format == null)
                return HResult.VFW_E_NOT_CONNECTED;
            pType.majorType = _MajorType;
            pType.subType = _SubType;
            pType.formatType = _Format is VideoInfoHeader ? FormatType.VideoInfo : FormatType.WaveEx;
            pType.formatPtr = InteropMarshal.AllocCoTaskMem(InteropMarshal.SizeOf(_Format));
            InteropMarshal.StructureToPtr(_Format, pType.formatPtr, false);
            return 0;
        }

        public int SetCallback(ISampleGrabberCB pCallback, int WhichMethodToCallback)
        {
            _Callback = pCallback;
            _WhichCallback = WhichMethodToCallback;
            return 0;
        }

        /// <summary>
        /// Hands a sample of the stream to the BufferCB callback, in unmanaged memory as DirectShow does.
        /// </summary>
        internal void Deliver(double SampleTime, byte[] Data, int Offset, int Count)
        {
            // Only BufferCB is ever called here: a WhichMethodToCallback of 0, which in DirectShow
            // selects SampleCB, delivers nothing in this stub.
            if (_Callback == null || _WhichCallback != 1)
                return;
            if (_BufferSize < Count)
            {
                InteropMarshal.FreeHGlobal(_Buffer);
                _Buffer = InteropMarshal.AllocHGlobal(Count);
                _BufferSize = Count;
            }
            InteropMarshal.Copy(Data, Offset, _Buffer, Count);
            _Callback.BufferCB(SampleTime, _Buffer, Count);
        }

        ~SampleGrabber()
        {
            InteropMarshal.FreeHGlobal(_Buffer);
        }
    }

    public class VideoMixingRenderer9 : IBaseFilter, IVMRFilterConfig9, IVMRWindowlessControl9, IVMRMixerControl9
    {
        private Size _NativeSize;
        private int _Streams;
        private VMR9Mode _Mode;
        private IntPtr _Window;
        private VMR9AspectRatioMode _AspectRatioMode;
        private DsRect _Source;
        private DsRect _Destination;
        private float _Alpha = 1;

        internal bool Connected
        {
            get { return !_NativeSize.IsEmpty; }
        }

        internal void Connect(Size NativeSize)
        {
            _NativeSize = NativeSize;
        }

        public int SetNumberOfStreams(int dwMaxStreams)
        {
            _Streams = dwMaxStreams;
            return 0;
        }

        public int SetRenderingMode(VMR9Mode Mode)
        {
            _Mode = Mode;
            return 0;
        }

        public int GetNativeVideoSize(out int lpWidth, out int lpHeight, out int lpARWidth, out int lpARHeight)
        {
            lpWidth = lpARWidth = _NativeSize.Width;
            lpHeight = lpARHeight = _NativeSize.Height;
            return Connected ? 0 : HResult.VFW_E_NOT_CONNECTED;
        }

        public int SetVideoPosition(DsRect lpSRCRect, DsRect lpDSTRect)
        {
            _Source = lpSRCRect;
            _Destination = lpDSTRect;
            return 0;
        }

        public int SetVideoClippingWindow(IntPtr hwnd)
        {
            _Window = hwnd;
            return 0;
        }

        public int SetAspectRatioMode(VMR9AspectRatioMode AspectRatioMode)
        {
            _AspectRatioMode = AspectRatioMode;
            return 0;
        }

        public int SetAlpha(int dwStreamID, float Alpha)
        {
            _Alpha = Alpha;
            return 0;
        }
    }

    public class CaptureGraphBuilder2 : ICaptureGraphBuilder2
    {
        private FilterGraph _Graph;

        public int SetFiltergraph(IFilterGraph2 pfg)
        {
            _Graph = (FilterGraph)pfg;
            return 0;
        }

        public int RenderStream(Guid PinCategory, Guid MediaType, object pSource, IBaseFilter pfCompressor, IBaseFilter pfRenderer)
        {
            CaptureSource Source = pSource as CaptureSource;
            if (_Graph == null || Source == null)
                return HResult.E_INVALIDARG;
            // The pin category, media type, compressor and renderer arguments are ignored. The
            // stub only hands the capture source's stream to the graph, where DirectShow would
            // build and connect the filters between source and renderer.
            _Graph.Connect(Source.Media);
            return 0;
        }
    }

    /// <summary>
    /// A video input device: a live 640x480 video stream.
    /// </summary>
    internal sealed class CaptureSource : IBaseFilter
    {
        public readonly MediaSource Media = MediaSource.Capture(640, 480);
    }

    /// <summary>
    /// An audio renderer device: the graph's sound output.
    /// </summary>
    internal sealed class AudioOutput : IBaseFilter
    {
    }

    internal sealed class FilterPin : IPin
    {
        private IBaseFilter _Filter;
        private PinDirection _Direction;

        public FilterPin(IBaseFilter Filter, PinDirection Direction)
        {
            _Filter = Filter;
            _Direction = Direction;
        }

        public int ConnectedTo(out IPin ppPin)
        {
            VideoMixingRenderer9 Renderer = _Filter as VideoMixingRenderer9;
            bool Connected = _Direction == PinDirection.Input && Renderer != null && Renderer.Connected;
            ppPin = Connected ? new FilterPin(null, PinDirection.Output) : null;
            return Connected ? 0 : HResult.VFW_E_NOT_CONNECTED;
        }
    }
}

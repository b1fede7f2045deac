// Stand-in for DirectShowLib, the managed binding of DirectShow (Windows' media framework), which no registry here
// serves and which has no DirectShow under it on these machines. Only the types and members that the DXLib files call.
// This file: the interfaces, constants, structures and helpers.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    /// <summary>
    /// These are plain .NET interfaces holding only the members called, unlike DirectShowLib's
    /// COM-imported ones with full method lists.
    /// </summary>
    public interface IBaseFilter { }
    public interface IMediaSample { }
    public interface IReferenceClock { }

    public interface IPin
    {
        int ConnectedTo(out IPin ppPin);
    }

    public interface IFilterGraph2
    {
        int AddFilter(IBaseFilter pFilter, string pName);
        int AddSourceFilterForMoniker(object pMoniker, object pCtx, string lpcwstrFilterName, out IBaseFilter ppFilter);
        int RenderFile(string lpcwstrFile, string lpcwstrPlayList);
    }

    public interface IMediaControl
    {
        int Run();
        int Pause();
        int Stop();
    }

    public interface IMediaEventEx
    {
        int GetEventHandle(out IntPtr hEvent);
        int GetEvent(out EventCode lEventCode, out IntPtr lParam1, out IntPtr lParam2, int msTimeout);
        int FreeEventParams(EventCode lEvCode, IntPtr lParam1, IntPtr lParam2);
    }

    public interface IMediaPosition
    {
        int get_Duration(out double pLength);
        int get_CurrentPosition(out double pllTime);
        int put_CurrentPosition(double llTime);
    }

    public interface IBasicAudio
    {
        int put_Volume(int lVolume);
    }

    public interface IMediaFilter
    {
        int SetSyncSource(IReferenceClock pClock);
    }

    public interface ISampleGrabber
    {
        int SetMediaType(AMMediaType pType);
        int GetConnectedMediaType(AMMediaType pType);
        int SetCallback(ISampleGrabberCB pCallback, int WhichMethodToCallback);
    }

    public interface ISampleGrabberCB
    {
        int SampleCB(double SampleTime, IMediaSample pSample);
        int BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen);
    }

    public interface IVMRFilterConfig9
    {
        int SetNumberOfStreams(int dwMaxStreams);
        int SetRenderingMode(VMR9Mode Mode);
    }

    public interface IVMRWindowlessControl9
    {
        int GetNativeVideoSize(out int lpWidth, out int lpHeight, out int lpARWidth, out int lpARHeight);
        int SetVideoPosition(DsRect lpSRCRect, DsRect lpDSTRect);
        int SetVideoClippingWindow(IntPtr hwnd);
        int SetAspectRatioMode(VMR9AspectRatioMode AspectRatioMode);
    }

    public interface IVMRMixerControl9
    {
        int SetAlpha(int dwStreamID, float Alpha);
    }

    public interface ICaptureGraphBuilder2
    {
        int SetFiltergraph(IFilterGraph2 pfg);
        int RenderStream(Guid PinCategory, Guid MediaType, object pSource, IBaseFilter pfCompressor, IBaseFilter pfRenderer);
    }

    public enum EventCode
    {
        Complete = 0x01
    }

    public enum PinDirection
    {
        Input,
        Output
    }

    public enum VMR9Mode
    {
        Windowless = 0x2
    }

    public enum VMR9AspectRatioMode
    {
        None
    }

    public static class MediaType
    {
        public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00aa00389b71");
        public static readonly Guid Audio = new Guid("73647561-0000-0010-8000-00aa00389b71");
    }

    public static class MediaSubType
    {
        public static readonly Guid RGB32 = new Guid("e436eb7e-524f-11ce-9f53-0020af0ba770");
        public static readonly Guid PCM = new Guid("00000001-0000-0010-8000-00aa00389b71");
    }

    public static class FormatType
    {
        public static readonly Guid VideoInfo = new Guid("05589f80-c356-11ce-bf01-00aa0055595a");
        public static readonly Guid WaveEx = new Guid("05589f81-c356-11ce-bf01-00aa0055595a");
    }

    public static class FilterCategory
    {
        public static readonly Guid AudioRendererCategory = new Guid("e0f158e1-cb04-11d0-bd4e-00a0c911ce86");
        public static readonly Guid VideoInputDevice = new Guid("860bb310-5d01-11d0-bd3b-00a0c911ce86");
    }

    public static class PinCategory
    {
        public static readonly Guid Preview = new Guid("fb6c4282-0353-11d1-905f-0000c0cc16ba");
    }

    public class AMMediaType
    {
        public Guid majorType;
        public Guid subType;
        public Guid formatType;
        public IntPtr formatPtr;
    }

    /// <summary>
    /// Only Width, Height and BitCount, unlike DirectShowLib's BitmapInfoHeader, which begins with
    /// Size and carries Planes, Compression and the rest, so this layout doesn't match a real
    /// format block.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BitmapInfoHeader
    {
        public int Width;
        public int Height;
        public short BitCount;
    }

    /// <summary>
    /// Holds only BmiHeader, whereas DirectShowLib's VideoInfoHeader puts the source and target
    /// rectangles, bit rates and AvgTimePerFrame ahead of it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class VideoInfoHeader
    {
        public BitmapInfoHeader BmiHeader;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class WaveFormatEx
    {
        public short wFormatTag;
        public short nChannels;
        public int nSamplesPerSec;
        public int nAvgBytesPerSec;
        public short nBlockAlign;
        public short wBitsPerSample;
        public short cbSize;
    }

    public class DsRect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public DsRect(Rectangle rectangle)
        {
            left = rectangle.Left;
            top = rectangle.Top;
            right = rectangle.Right;
            bottom = rectangle.Bottom;
        }

        public static DsRect FromRectangle(Rectangle r)
        {
            return new DsRect(r);
        }
    }

    public static class DsError
    {
        public static void ThrowExceptionForHR(int hr)
        {
            if (hr < 0)
                throw new COMException(string.Format("DirectShow call failed (0x{0:X8}).", hr), hr);
        }
    }

    public static class DsUtils
    {
        public static void FreeAMMediaType(AMMediaType mediaType)
        {
            if (mediaType.formatPtr != IntPtr.Zero)
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(mediaType.formatPtr);
            mediaType.formatPtr = IntPtr.Zero;
        }
    }

    public static class DsFindPin
    {
        /// <summary>
        /// iIndex is ignored and a pin is always returned, unlike DirectShowLib, which gives the
        /// iIndex-th pin of that direction or null.
        /// </summary>
        public static IPin ByDirection(IBaseFilter vSource, PinDirection vDir, int iIndex)
        {
            return new FilterPin(vSource, vDir);
        }
    }

    internal static class HResult
    {
        public const int E_NOTIMPL = unchecked((int)0x80004001);
        public const int E_ABORT = unchecked((int)0x80004004);
        public const int E_INVALIDARG = unchecked((int)0x80070057);
        public const int VFW_E_NOT_CONNECTED = unchecked((int)0x80040209);
        public const int VFW_E_UNSUPPORTED_STREAM = unchecked((int)0x80040265);
    }
}

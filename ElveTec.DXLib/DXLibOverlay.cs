using System;
using System.Runtime.InteropServices;
using DirectShowLib;
using System.Drawing;
using System.Drawing.Imaging;

namespace ElveTec.DXLib
{
    internal sealed class DXLibOverlay : ISampleGrabberCB
    {
        private Bitmap _Overlay;
        private int _Width;
        private int _Height;
        private int _Stride;

        public Size Size
        {
            get
            {
                return new Size(_Width, _Height);
            }
        }

        public DXLibOverlay()
        {
        }

        public void Configure(ISampleGrabber Grabber)
        {
            // Get the mediatype for the grabber
            AMMediaType MediaType = new AMMediaType();
            DsError.ThrowExceptionForHR(Grabber.GetConnectedMediaType(MediaType));

            // Ensure the format is of video type
            if (MediaType.formatType != FormatType.VideoInfo || MediaType.formatPtr == IntPtr.Zero)
            {
                DsUtils.FreeAMMediaType(MediaType);
                throw new NotSupportedException("Unknown Grabber Media Format");
            }

            // Get the video info header and apply the settings
            VideoInfoHeader Header = (VideoInfoHeader)Marshal.PtrToStructure(MediaType.formatPtr, typeof(VideoInfoHeader));
            _Width = Header.BmiHeader.Width;
            _Height = Header.BmiHeader.Height;
            _Stride = _Width * (Header.BmiHeader.BitCount / 8);

            // Free the media type
            DsUtils.FreeAMMediaType(MediaType);
        }

        public void SetImage(Image Img)
        {
            // Release the previous image; BufferCB draws it under the same lock
            lock (this)
            {
                if (_Overlay != null)
                    _Overlay.Dispose();
                _Overlay = null;
            }

            // No image
            if (Img == null)
            {
                _Overlay = null;
                return;
            }

            // We need to create a new bitmap to make it the "right size"
            Bitmap NewImg = new Bitmap(Img, _Width, _Height);
            NewImg.RotateFlip(RotateFlipType.Rotate180FlipX);
            _Overlay = NewImg;
        }

        #region Interface Members

        public int BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen)
        {
            // No image to draw is okay
            lock (this)
            if (_Overlay != null)
            {
                using (Bitmap Frame = new Bitmap(_Width, _Height, _Stride, PixelFormat.Format32bppArgb, pBuffer))
                {
                    GC.SuppressFinalize(Frame);
                    using (Graphics Graph = Graphics.FromImage(Frame))
                    {
                        Graph.DrawImage(_Overlay, 0, 0, _Width, _Height);
                    }
                }
            }
            return 0;
        }

        public int SampleCB(double SampleTime, IMediaSample pSample)
        {
            Marshal.ReleaseComObject(pSample);
            return 0;
        }

        #endregion
    }
}

/*
 * Builds a min/max waveform of an audio file. It runs the file through a DirectShow graph whose
 * Sample Grabber accepts only PCM, with no reference clock, so the file is decoded as fast as it
 * can be read. BuildWaveForm blocks on the graph's events until playback completes. Meanwhile
 * BufferCB, called by the graph, reads each buffer as 16-bit samples, folds them into slices of
 * one hundredth of a second, and reports progress. Dispose stops and releases the graph.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DirectShowLib;

namespace ElveTec.DXLib
{
    /// <summary>
    /// Builds the waveform of an audio file: the lowest and highest left and right samples of each hundredth of a second.
    /// </summary>
    public sealed class DXLibAudioWaveform : ISampleGrabberCB, IDisposable
    {
        /// <summary>
        /// Event that is fired with the fraction of the file read so far, 0 to 1.
        /// </summary>
        public event Action<double> Progress;

        /// <summary>
        /// Passed to GetEvent to wait with no timeout.
        /// </summary>
        private const int INFINITE = -1;

        private IFilterGraph2 _FilterGraph;
        private ISampleGrabber _SampleGrabber;

        private string _FileName;
        /// <summary>
        /// Expected byte count, duration × average bytes per second, used as the progress
        /// denominator.
        /// </summary>
        private double _TotalBytes;
        private long _Bytes;
        private int _Channels;
        /// <summary>
        /// Frames per slice; for example, 44100 Hz / 100 gives 441.
        /// </summary>
        private int _SliceSize;
        /// <summary>
        /// Frames already folded into _Slice. It carries over between BufferCB calls, so a slice
        /// can span buffers.
        /// </summary>
        private int _SliceLength;
        private DXLibAudioWaveformSample _Slice;
        private List<DXLibAudioWaveformSample> _Peaks;

        /// <summary>
        /// Gets the waveform, one sample per hundredth of a second.
        /// </summary>
        public List<DXLibAudioWaveformSample> Peaks
        {
            get { return _Peaks; }
        }

        /// <summary>
        /// Creates a waveform builder for the given audio file.
        /// </summary>
        /// <param name="FileName">Filename of audio file.</param>
        public DXLibAudioWaveform(string FileName)
        {
            _FileName = FileName;
        }

        /// <summary>
        /// Reads the whole file and builds the waveform. Returns when the file has been read.
        /// </summary>
        public void BuildWaveForm()
        {
            _FilterGraph = (IFilterGraph2)new FilterGraph();
            _SampleGrabber = (ISampleGrabber)new SampleGrabber();

            // Constrains only the major type, subtype and format type, so RenderFile has to place
            // a decoder that outputs PCM into the grabber.
            AMMediaType media = new AMMediaType();
            media.majorType = MediaType.Audio;
            media.subType = MediaSubType.PCM;
            media.formatType = FormatType.WaveEx;
            DsError.ThrowExceptionForHR(_SampleGrabber.SetMediaType(media));
            DsUtils.FreeAMMediaType(media);
            DsError.ThrowExceptionForHR(_FilterGraph.AddFilter((IBaseFilter)_SampleGrabber, "Sample Grabber"));

            // RenderFile routes the file's audio through the grabber that is already in the graph.
            DsError.ThrowExceptionForHR(_FilterGraph.RenderFile(_FileName, null));

            media = new AMMediaType();
            // Reads the format actually negotiated, which sets the channel count and slice size
            // below.
            DsError.ThrowExceptionForHR(_SampleGrabber.GetConnectedMediaType(media));
            WaveFormatEx format = (WaveFormatEx)Marshal.PtrToStructure(media.formatPtr, typeof(WaveFormatEx));
            DsUtils.FreeAMMediaType(media);

            double duration;
            DsError.ThrowExceptionForHR(((IMediaPosition)_FilterGraph).get_Duration(out duration));
            // For example, 10 s at 176400 bytes/s (44.1 kHz, stereo, 16-bit) gives 1,764,000
            // bytes.
            _TotalBytes = duration * format.nAvgBytesPerSec;
            _Channels = format.nChannels;
            _SliceSize = format.nSamplesPerSec / 100;
            _Peaks = new List<DXLibAudioWaveformSample>();

            // Without a sync source the graph does not pace samples in real time.
            DsError.ThrowExceptionForHR(((IMediaFilter)_FilterGraph).SetSyncSource(null));
            // 1 selects BufferCB, which receives a pointer to a copy of each buffer; 0 would
            // select SampleCB.
            DsError.ThrowExceptionForHR(_SampleGrabber.SetCallback(this, 1));

            DsError.ThrowExceptionForHR(((IMediaControl)_FilterGraph).Run());

            IMediaEventEx mediaEventEx = (IMediaEventEx)_FilterGraph;
            EventCode evCode;
            IntPtr param1, param2;
            // Events other than Complete are read and freed, then ignored; a failing GetEvent
            // throws out of BuildWaveForm.
            do
            {
                DsError.ThrowExceptionForHR(mediaEventEx.GetEvent(out evCode, out param1, out param2, INFINITE));
                DsError.ThrowExceptionForHR(mediaEventEx.FreeEventParams(evCode, param1, param2));
            } while (evCode != EventCode.Complete);

            // Adds the final partial slice. For example, 1000 frames at a slice size of 441 give
            // three samples, the last built from 118 frames.
            if (_SliceLength > 0)
                _Peaks.Add(_Slice);
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            if (_FilterGraph != null)
            {
                ((IMediaControl)_FilterGraph).Stop();
                Marshal.ReleaseComObject(_FilterGraph);
                _FilterGraph = null;
            }
            if (_SampleGrabber != null)
            {
                Marshal.ReleaseComObject(_SampleGrabber);
                _SampleGrabber = null;
            }
        }

        #region Interface Members

        public int BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen)
        {
            // BufferLen is in bytes and is read as 16-bit values. Frames are interleaved with the
            // left channel first.
            short[] samples = new short[BufferLen / 2];
            Marshal.Copy(pBuffer, samples, 0, samples.Length);

            for (int i = 0; i < samples.Length; i += _Channels)
            {
                short left = samples[i];
                // Mono copies left into right, so both channels get the same extremes.
                short right = _Channels > 1 ? samples[i + 1] : left;

                // The first frame of a new slice seeds all four extremes, so values from the
                // previous slice never leak into it.
                if (_SliceLength == 0)
                    _Slice = new DXLibAudioWaveformSample(left, left, right, right);

                _Slice.LeftMin = Math.Min(_Slice.LeftMin, left);
                _Slice.LeftMax = Math.Max(_Slice.LeftMax, left);
                _Slice.RightMin = Math.Min(_Slice.RightMin, right);
                _Slice.RightMax = Math.Max(_Slice.RightMax, right);

                // A full slice is appended, and the next frame starts a new one.
                if (++_SliceLength == _SliceSize)
                {
                    _Peaks.Add(_Slice);
                    _SliceLength = 0;
                }
            }

            _Bytes += BufferLen;
            if (Progress != null)
                Progress(Math.Min(_Bytes / _TotalBytes, 1));
            return 0;
        }

        public int SampleCB(double SampleTime, IMediaSample pSample)
        {
            // Not selected by SetCallback(this, 1); it only releases the sample it is given.
            Marshal.ReleaseComObject(pSample);
            return 0;
        }

        #endregion
    }
}

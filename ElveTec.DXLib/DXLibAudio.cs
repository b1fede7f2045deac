/*
 * Plays one audio file through a DirectShow filter graph, with play, pause, stop, seeking, volume
 * and stepped fades. A background thread waits on the graph's event handle. When the stream
 * completes, that thread either restarts playback (if Loop is set) or raises Ending on a new
 * thread. Fades change Volume by 0.01 per step, at intervals taken from the DXLibFadeData items,
 * on their own thread or on the caller's for the Sync variants, and raise AudioFadeComplete on
 * reaching the target. Dispose waits for both threads, then stops and releases the graph under the
 * same lock the event thread uses.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32.SafeHandles;
using DirectShowLib;

namespace ElveTec.DXLib
{
    public sealed class DXLibAudio : IDXLibObject, IDisposable, IDXLibAudioRenderer
    {
        public event EventHandler Ending;
        public event EventHandler AudioFadeComplete;

        /// <summary>
        /// GetEvent returns this HRESULT when no event arrives within its timeout. The event loop
        /// uses it to recognise an empty queue rather than a failure.
        /// </summary>
        private const int E_ABORT = unchecked((int)0x80004004);

        private IFilterGraph2 _FilterGraph;
        private IMediaControl _MediaControl;
        private IMediaEventEx _MediaEventEx;
        private IMediaPosition _MediaPosition;
        private IBasicAudio _BasicAudio;
        /// <summary>
        /// Wraps the graph's own event handle so the event thread can wait on it with a timeout.
        /// </summary>
        private ManualResetEvent _MediaEvent;
        private Thread _MediaEventThread;

        private DXLibObjectState _State;
        private string _FileName;
        private double _Duration;
        private bool _IsDisposed;
        private bool _Loop;
        /// <summary>
        /// Linear volume from 0 to 1. It starts at 1 to match the put_Volume(0) in OpenInterfaces,
        /// which is full volume in IBasicAudio units.
        /// </summary>
        private float _Volume = 1;

        /// <summary>
        /// Set by TerminateAudioFade and Dispose to make a running fade loop return, and reset once
        /// that fade thread has been joined.
        /// </summary>
        private bool _FadeAudioTerminate;
        private Thread _FadeAudioThread;

        public float Volume
        {
            get { return _Volume; }
            set { SetVolume(value); }
        }
        private void SetVolume(float Value)
        {
            // Clamps the value to 0..1 before converting, so callers may pass out-of-range values.
            _Volume = Math.Max(Math.Min(Value, 1), 0);
            // Converts to IBasicAudio's hundredths of a decibel (0 is full volume, -10000 is
            // silence) as 25·log10(v)·100. For example, 0.5 gives about -752 and 0.01 gives -5000;
            // anything below the -10000 floor is held there.
            int volume = Math.Max(-10000, (int)((25 * Math.Log10(_Volume)) * 100));
            DsError.ThrowExceptionForHR(_BasicAudio.put_Volume(volume));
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
        public double Position
        {
            get
            {
                double position = 0;
                // IMediaPosition reports the position in seconds as a double.
                DsError.ThrowExceptionForHR(_MediaPosition.get_CurrentPosition(out position));
                return position;
            }
            set
            {
                DsError.ThrowExceptionForHR(_MediaPosition.put_CurrentPosition(value));
            }
        }

        public DXLibAudio(string FileName)
        {
            // Checked before building the graph, so a missing file surfaces as
            // FileNotFoundException instead of being wrapped in DXLibException.
            if (!File.Exists(FileName))
                throw new FileNotFoundException("Audio file not found.", FileName);

            try
            {
                _FileName = FileName;
                _State = DXLibObjectState.Stopped;
                OpenInterfaces(FileName);
            }
            catch (Exception ex)
            {
                // Any failure while building the graph is rethrown as DXLibException. Its message
                // names the file, and the original exception is kept as the inner one.
                string Exception = "DXLibAudio encountered an error with:" + Environment.NewLine;
                Exception += FileName + Environment.NewLine;
                Exception += Environment.NewLine + ex.Message;
                throw new DXLibException(Exception, ex);
            }
        }
        ~DXLibAudio()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Runs only once. Setting _IsDisposed first makes the event loop and any fade loop leave;
        /// they are joined before CloseInterfaces releases the COM objects they use.
        /// </summary>
        private void Dispose(bool Disposing)
        {
            if (!_IsDisposed)
            {
                _State = DXLibObjectState.Disposed;
                _IsDisposed = true;

                if (_MediaEventThread != null)
                {
                    // The event loop checks _IsDisposed after each 10 ms wait, so this join
                    // returns shortly after the flag is set.
                    _MediaEventThread.Join();
                    _MediaEventThread = null;
                }
                // Local copy, because a finishing fade sets _FadeAudioThread to null on its own
                // thread.
                Thread FadeThread = _FadeAudioThread;
                if (FadeThread != null)
                {
                    _FadeAudioTerminate = true;
                    FadeThread.Join();
                    _FadeAudioTerminate = false;
                    _FadeAudioThread = null;
                }

                Ending = null;

                CloseInterfaces();
            }
        }

        private void OpenInterfaces(string FileName)
        {
            // RenderFile lets DirectShow choose and connect the filters needed to play the file.
            _FilterGraph = (IFilterGraph2)new FilterGraph();
            DsError.ThrowExceptionForHR(_FilterGraph.RenderFile(FileName, null));

            // The filter graph manager implements each of these interfaces, so they are casts of
            // the same COM object; only _FilterGraph is released later.
            _MediaControl = (IMediaControl)_FilterGraph;
            _MediaEventEx = (IMediaEventEx)_FilterGraph;
            _MediaPosition = (IMediaPosition)_FilterGraph;
            _BasicAudio = (IBasicAudio)_FilterGraph;
            DsError.ThrowExceptionForHR(_BasicAudio.put_Volume(0));

            // Duration in seconds, read once here and never refreshed.
            DsError.ThrowExceptionForHR(_MediaPosition.get_Duration(out _Duration));

            IntPtr eventHandle;
            DsError.ThrowExceptionForHR(_MediaEventEx.GetEventHandle(out eventHandle));
            _MediaEvent = new ManualResetEvent(false);
            // ownsHandle is false because the handle belongs to the graph; closing this wrapper
            // leaves the graph's handle alone.
            _MediaEvent.SafeWaitHandle = new SafeWaitHandle(eventHandle, false);

            _MediaEventThread = new Thread(EventWait);
            _MediaEventThread.Name = "Media Event Thread";
            _MediaEventThread.IsBackground = true;
            // Started last, after every interface field is assigned, because the loop uses
            // _MediaEventEx as soon as an event is signalled.
            _MediaEventThread.Start();
        }

        private void CloseInterfaces()
        {
            try
            {
                // Shares the instance lock with the event loop, so the graph is not stopped and
                // released while queued events are being read.
                lock (this)
                {
                    if (_MediaControl != null)
                        _MediaControl.Stop();

                    _MediaEventEx = null;
                    _MediaPosition = null;
                    _MediaControl = null;
                    _BasicAudio = null;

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

        private void EventWait()
        {
            do
            {
                // The 10 ms timeout lets the loop notice _IsDisposed even when the graph sends no
                // events.
                if (_MediaEvent.WaitOne(10, true))
                {
                    if (!_IsDisposed)
                    {
                        int e;
                        IntPtr param1, param2;
                        EventCode evCode;

                        lock (this)
                        {
                            // A zero timeout drains every queued event. The loop stops on the
                            // first failing HRESULT, normally E_ABORT once the queue is empty, and
                            // each event's parameters are freed right after reading.
                            while ((e = _MediaEventEx.GetEvent(out evCode, out param1, out param2, 0)) >= 0)
                            {
                                DsError.ThrowExceptionForHR(_MediaEventEx.FreeEventParams(evCode, param1, param2));

                                if (evCode == EventCode.Complete)
                                {
                                    if (_Loop)
                                    {
                                        // With Loop set, playback is rewound to 0 and run again
                                        // from this thread while it still holds the lock.
                                        Stop(); Play();
                                    }
                                    else
                                    {
                                        // Ending runs on a separate thread, so handlers run
                                        // outside the lock and do not hold up the event loop. This
                                        // also means a handler that calls Dispose does not join
                                        // the thread it is running on.
                                        Thread t = new Thread(RaiseMediaEnding);
                                        t.IsBackground = true;
                                        t.Start();
                                    }
                                }
                            }

                            // Any failure other than the empty-queue code is thrown out of this
                            // thread.
                            if (e != E_ABORT)
                                DsError.ThrowExceptionForHR(e);
                        }
                    }
                }
            } while (!_IsDisposed);

            // Reached only after disposal. Because the handle is not owned, this closes the
            // wrapper only.
            _MediaEvent.Close();
            _MediaEvent = null;
        }


        /// <summary>
        /// Makes a running fade return and waits for it. When no fade thread is recorded, nothing
        /// happens.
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
        public void AudioFade(float Target, IEnumerable<DXLibFadeData> FadeData)
        {
            // Exact float comparison. When equal, the method returns at once and AudioFadeComplete
            // is not raised.
            if (_Volume == Target) return;

            // Stops any earlier fade first, so only one fade changes Volume at a time.
            TerminateAudioFade();

            DXLibFadeDataContainer data = new DXLibFadeDataContainer(Target, FadeData);
            _FadeAudioThread = new Thread(AudioFadeCallback);
            _FadeAudioThread.Name = "DXLibAudio Audio Fade";
            _FadeAudioThread.IsBackground = true;
            _FadeAudioThread.Start(data);
        }

        public void AudioFadeSync(float Target)
        {
            this.AudioFadeSync(Target, new DXLibFadeData[] { DXLibFadeData.Default });
        }
        public void AudioFadeSync(float Target, IEnumerable<DXLibFadeData> FadeData)
        {
            if (_Volume == Target) return;

            TerminateAudioFade();

            DXLibFadeDataContainer data = new DXLibFadeDataContainer(Target, FadeData);
            // Runs the fade on the caller's thread. It returns when the target is reached, the
            // fade is terminated, or the object is disposed.
            AudioFadeCallback(data);
        }

        private void AudioFadeCallback(object Data)
        {
            DXLibFadeDataContainer data = (DXLibFadeDataContainer)Data;
            // The direction is fixed at the start: 0.01 per step toward Target.
            float step = (_Volume > data.Target) ? -0.01f : 0.01f;
            // The elapsed time, in milliseconds, at which the next step is due; it grows by each
            // step's delay.
            long time = 0;

            System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
            watch.Start();

            while (!_IsDisposed)
            {
                if (_FadeAudioTerminate)
                    return;

                // When a step is due, the first FadeData item whose Contains accepts the current
                // volume supplies the delay before the next step. For example, a Time of 18 from 1
                // down to 0 takes about 100 steps of 18 ms, close to 1.8 s.
                if (time <= watch.ElapsedMilliseconds)
                {
                    foreach (DXLibFadeData fadeData in data.FadeData)
                    {
                        if (fadeData.Contains(_Volume))
                        {
                            time += fadeData.Time;
                            Volume += step;

                            // Finishes once within 0.01 of Target, so the final Volume can differ
                            // from Target by up to that amount.
                            if (Math.Abs(_Volume - data.Target) < 0.01f)
                            {
                                // Cleared before the event is raised, so a handler that starts a
                                // new fade finds no thread to join, including this one.
                                _FadeAudioThread = null;
                                RaiseAudioFadeComplete();
                                return;
                            }
                            else
                                break;
                        }
                    }
                }

                // The 1 ms sleep keeps the polling loop from spinning at full CPU between steps.
                Thread.Sleep(1);
            }
        }


        public void Play()
        {
            // State changes only after DirectShow accepts the call; a failing HRESULT throws and
            // leaves State as it was.
            DsError.ThrowExceptionForHR(_MediaControl.Run());
            _State = DXLibObjectState.Playing;
        }
        public void Pause()
        {
            DsError.ThrowExceptionForHR(_MediaControl.Pause());
            _State = DXLibObjectState.Paused;
        }
        public void Stop()
        {
            DsError.ThrowExceptionForHR(_MediaControl.Stop());
            // Stop also rewinds to 0, so the next Play starts from the beginning rather than where
            // playback stopped.
            DsError.ThrowExceptionForHR(_MediaPosition.put_CurrentPosition(0));
            _State = DXLibObjectState.Stopped;
        }

        private void RaiseMediaEnding()
        {
            // Runs on whichever thread calls this method, which is the new thread started by the
            // event loop.
            if (Ending != null)
                Ending(this, EventArgs.Empty);
        }
        private void RaiseAudioFadeComplete()
        {
            if (AudioFadeComplete != null)
                AudioFadeComplete(this, EventArgs.Empty);
        }
    }
}

/*
 * Wraps a capture manager so that captured audio comes out in a chosen output format. Each chunk
 * of device bytes is queued in a buffer, then read through a Media Foundation resampler in whole
 * latency-sized periods and raised again through DataAvailable. The constructor subscribes the
 * handlers, computes the per-latency byte counts, builds the buffer and resampler, and only then
 * initializes the device. Start, stop and skew events are passed on with this object as sender.
 * Start and stop calls go straight to the manager.
 */
using System;
using EvtaZa.CoreAudio.Capture;
using Dratavo.Logging;
using EvtaZa.Common.Structures;
using EvtaZa.Common.Interfaces;
using System.Runtime.CompilerServices;
using EvtaZa.Common;

namespace EvtaZa.RalroRen
{
    public class DratavoCaptureCoreClient : IWaveIn, IDisposable
    {
        #region Fields

        protected readonly LogCategory Logger;

        private readonly CoreCaptureManager _coreCaptureManager;
        private WaveFormat _waveSourceFormat;
        private WaveFormat _waveOutputFormat;
        private BufferedWaveProvider _waveSourceBuffer;
        private MediaFoundation.MFResampler _mfWaveResampler;
        private int _bytesPerLatencySourceFormat;
        private int _bytesPerLatencyOutputFormat;
        private byte[] _waveOutputBuffer;

        #endregion

        #region Events

        public event EventHandler<CaptureStartedEventArgs> CaptureStarted;
        public event EventHandler<WaveInEventArgs> DataAvailable;
        public event EventHandler<SoundStoppedEventArgs> RecordingStopped;
        public event EventHandler<SkewCalculatedEventArgs> SkewCalculated;

        #endregion
        
        #region Properties

        public IVolumeController DeviceVolume
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _coreCaptureManager.DeviceVolume; }
        }

        public WaveFormat WaveFormat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _coreCaptureManager.WaveFormat; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _coreCaptureManager.WaveFormat = value; }
        }

        /// <summary>
        /// Set once from the constructor argument in ConfigureCapture.
        /// </summary>
        public int LatencyMilliseconds { get; private set; }

        #endregion

        #region Constructors

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DratavoCaptureCoreClient(string deviceID, int latencyMilliseconds, WaveFormat outputFormat = null)
        {
            Logger = new LogCategory("DratavoCaptureCoreClient") {BetaLevel = Dratavo.Logging.LogLevel.Trace};
            Logger.Debug("Building recording manager with {0}ms latency request for AudioInterface {1}",
                         new { deviceID, latencyMilliseconds });
            _coreCaptureManager = new CoreCaptureManager(deviceID, latencyMilliseconds);
            // If configuration throws, the caller never receives an instance it could dispose, so
            // the manager is disposed here before the exception is rethrown.
            try{
                ConfigureCapture(latencyMilliseconds, outputFormat);
            }catch(Exception ex){
                Logger.Error(ex, "Error while configuring new device", null);
                _coreCaptureManager.Dispose();
                throw;
            }
        }

        //config capture and output settings
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ConfigureCapture(int latencyMilliseconds, WaveFormat outputFormat = null)
        {
            LatencyMilliseconds = latencyMilliseconds;

            // The four handlers subscribed here are the ones Dispose(true) removes again.
            this._coreCaptureManager.CaptureStarted += OnCaptureStarted;
            this._coreCaptureManager.SkewCalculated +=OnSkewCalculated;
            this._coreCaptureManager.RecordingStopped += OnCaptureStopped;
            this._coreCaptureManager.DataAvailable += OnDataAvailable;

            _waveSourceFormat = _coreCaptureManager.WaveFormat;
            // A null outputFormat makes the output format the same as the device format.
            _waveOutputFormat = outputFormat ?? _coreCaptureManager.WaveFormat;

            // Holds raw device-format bytes until enough have built up for a read; with
            // DiscardOnBufferOverflow set, bytes that do not fit are dropped instead of raising an
            // error.
            _waveSourceBuffer = new BufferedWaveProvider(_coreCaptureManager.WaveFormat, 5)
            {
                DiscardOnBufferOverflow = true
            };

            // Integer arithmetic runs left to right and divides before multiplying by the latency.
            // For example, stereo 48000 Hz 16-bit audio at 10 ms gives 2*48000*2 = 192000, /1000 =
            // 192, *10 = 1920 bytes. Mono 44100 Hz 16-bit gives 88200/1000 = 88, so 880 bytes
            // instead of 882.
            _bytesPerLatencySourceFormat = _waveSourceFormat.Channels*
                                           _waveSourceFormat.SampleRate*
                                           (_waveSourceFormat.BitsPerSample/8)/
                                           1000*latencyMilliseconds;

            _bytesPerLatencyOutputFormat = _waveOutputFormat.Channels*
                                           _waveOutputFormat.SampleRate*
                                           (_waveOutputFormat.BitsPerSample/8)/
                                           1000*latencyMilliseconds;

            Logger.Debug("Device Source Format: " + _waveSourceFormat.ToLabel(), null);
            Logger.Debug("Device Output Format: " + _waveOutputFormat.ToLabel(), null);

            //actually initialize the resampler, making sure our input is latencymilliseconds delay,
            //and output is matched to our dratavo output buffer according to the output's average bytes 
            //per second.
            _mfWaveResampler = new MediaFoundation.MFResampler(_waveSourceBuffer, _waveOutputFormat, _waveOutputFormat.AverageBytesPerSecond / 1000 * latencyMilliseconds);
            // One second of output audio, which is the upper limit for each read in
            // OnDataAvailable.
            _waveOutputBuffer = new byte[_waveOutputFormat.AverageBytesPerSecond];

            // Runs last, so the handlers, buffer and resampler that OnDataAvailable uses already
            // exist.
            _coreCaptureManager.InitializeCaptureDevice();
        }

        #endregion

        #region EventHandling
        /// <summary>
        /// Reads only whole latency periods: buffered bytes divided by the source period, times the
        /// output period, capped at the output buffer length. With 1920-byte source and output
        /// periods and 5000 bytes buffered, 5000/1920 = 2 periods, so 3840 bytes are requested.
        /// Under one period, the request is 0.
        /// </summary>
        void OnDataAvailable(object sender, WaveInEventArgs e)
        {   
            //first, add samples to our sample buffer.
            _waveSourceBuffer.AddSamples(e.Buffer, 0, e.BytesRecorded);

            //once our buffer holds at least latencyMilliseconds of audio, we read from it and resample the result,
            //so that we output the appropriate amount of data and process lagging audio from the capture device.
            var bytesRead = _mfWaveResampler.Read(_waveOutputBuffer, 0, Math.Min(_waveOutputBuffer.Length,
                                                   (_waveSourceBuffer.BufferedBytes/_bytesPerLatencySourceFormat) * _bytesPerLatencyOutputFormat));

            // The event is skipped when the resampler returns nothing. The same _waveOutputBuffer
            // array is passed on every call, so subscribers must not rely on its contents after
            // the next callback.
            if (DataAvailable != null && bytesRead > 0)
            {
                DataAvailable(this, new WaveInEventArgs(_waveOutputBuffer, bytesRead));
            }
        }

        /// <summary>
        /// Copying the delegate to a local before the null check means that an unsubscribe between
        /// the check and the call cannot leave a null to invoke. The other two forwarders follow
        /// the same pattern.
        /// </summary>
        void OnCaptureStopped(object sender, SoundStoppedEventArgs e)
        {
            var handler = RecordingStopped;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        void OnCaptureStarted(object sender, CaptureStartedEventArgs e)
        {
            var handler = CaptureStarted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        void OnSkewCalculated(object sender, SkewCalculatedEventArgs e)
        {
            var handler = SkewCalculated;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region Public Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartRecording()
        {
            _coreCaptureManager.StartRecording();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopRecording()
        {
            _coreCaptureManager.StopRecording();   
        }

        #endregion

        #region IDisposable

        public bool DeviceIsActive { get { return _coreCaptureManager.DeviceIsActive; } }
        public bool DeviceHasFaulted { get { return _coreCaptureManager.DeviceHasFaulted; }}

        /* Dispose IDisposable resources and workers */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Dispose(bool disposing)
        {
            // The finalizer passes false, which does nothing here; only an explicit Dispose
            // unsubscribes the handlers and disposes the manager.
            if (!disposing) return;
            this._coreCaptureManager.CaptureStarted -= OnCaptureStarted;
            this._coreCaptureManager.SkewCalculated -= OnSkewCalculated;
            this._coreCaptureManager.RecordingStopped -= OnCaptureStopped;
            this._coreCaptureManager.DataAvailable -= OnDataAvailable;

            _coreCaptureManager.Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        ~DratavoCaptureCoreClient()
        {
            Dispose(false);
        }
        #endregion
    }
}

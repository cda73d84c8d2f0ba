/*
 * Captures audio from one endpoint in WASAPI shared mode on a dedicated high-priority thread. The
 * constructor opens the device and reads its mix format, and InitializeCaptureDevice must then run
 * once to set up the audio client and record buffer before StartRecording. The record thread polls
 * the capture client at half the buffer period. Each time, it drains every pending packet into a
 * reused byte buffer and raises DataAvailable with each filled chunk. StopRecording only changes a
 * shared volatile state; the thread notices it, stops and resets the client, then raises
 * RecordingStopped with any exception that ended capture.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using EvtaZa.Common;
using EvtaZa.Common.Interfaces;
using EvtaZa.Common.Structures;
using EvtaZa.CoreAudio.Devices;
using EvtaZa.Muting;
using Dratavo.Logging;

namespace EvtaZa.CoreAudio.Capture
{
  public class CoreCaptureManager : IWaveIn, IDisposable
  {
    protected readonly LogCategory Logger;

    /// <summary>
    /// Occurs when audio recording data is available
    /// </summary>
    public event EventHandler<WaveInEventArgs> DataAvailable;

    /// <summary>
    /// Occurs when recording stops
    /// </summary>
    public event EventHandler<SoundStoppedEventArgs> RecordingStopped;

    public event EventHandler<SkewCalculatedEventArgs> SkewCalculated;

    public event EventHandler<CaptureStartedEventArgs> CaptureStarted;

    private bool _initialized;
    private int _bytesInFrame;
    private byte[] _recordBuffer;
    private Thread _recordThread;
    /// <summary>
    /// Written by callers of StartRecording and StopRecording and read by the record thread's loop,
    /// which is why it is volatile.
    /// </summary>
    private volatile RecordingState _recordingState;
    private readonly CoreAudioClient _audioClient;
    private WaveFormat _waveFormat;
    private WaveFormat _mixFormat;
    private readonly int _desiredLatencyRequestMilliseconds;
    private readonly string _deviceId;
    private CoreDevice _captureDevice;
    private readonly VolumeMuteSuspender _muteSuspender;
    private bool _deviceHasFaulted;

    /// <summary>
    /// Runs from StartRecording until the first chunk is transmitted, and its reading gives the
    /// reported skew.
    /// </summary>
    private readonly Stopwatch _startElapsedTimer = new Stopwatch();

    /// <summary>
    /// Never set back to true, so SkewCalculated fires only for the first chunk this instance ever
    /// sends, even across later recordings.
    /// </summary>
    private bool _firstEvent = true;
    private int _numberOfPackets;

    /// <summary>
    /// Initializes a new instance of the <see cref="CoreCaptureManager" /> class.
    /// </summary>
    /// <param name="deviceID">The device identifier.</param>
    /// <param name="desiredLatencyMilliseconds">The desired latency milliseconds request.</param>
    public CoreCaptureManager(string deviceID, int desiredLatencyMilliseconds)
    {
      Logger = new LogCategory("Audio") {BetaLevel = LogLevel.Debug};

      _deviceId = deviceID;

      _captureDevice = new CoreDevice();
      // If opening the device fails, the device is disposed and the exception rethrown, so no
      // partly built instance is returned.
      try {
        _captureDevice.Initialize(deviceID);
      }
      catch (Exception ex) {
        Logger.Error(ex, "Failed to initialize recording device");
        _captureDevice.Dispose();
        throw;
      }

      _deviceId = deviceID;
      _desiredLatencyRequestMilliseconds = desiredLatencyMilliseconds;
      _audioClient = _captureDevice.AudioClient;
      SetupWaveFormat();
      // The lambda defers reading DeviceVolume until the suspender asks for it.
      _muteSuspender = new VolumeMuteSuspender(() => DeviceVolume);
    }

    private void SetupWaveFormat()
    {
      // The extended query is preferred, and the plain one is used only when it returns null.
      _mixFormat = _audioClient.GetMixFormatEx() ?? _audioClient.GetMixFormat();

      // The extensible form stays in _mixFormat for client setup, while callers see its standard
      // equivalent through WaveFormat.
      if (_mixFormat is WaveFormatExtensible) {
        _waveFormat = (_mixFormat as WaveFormatExtensible).ToStandardWaveFormat();
      }
      else {
        _waveFormat = _mixFormat;
      }

      if (_mixFormat == null) {
        throw new Exception("Failed to get Mix Format on device");
      }
    }

    ///<summary>
    /// Recording wave format
    ///</summary>
    public virtual WaveFormat WaveFormat {
      get { return _waveFormat; }
      set { _waveFormat = value; }
    }

    public void InitializeCaptureDevice()
    {
      // Repeated calls return early, so the audio client is initialized only once.
      if (_initialized) {
        return;
      }

      // Core Audio durations are in 100-nanosecond units, so a 20 ms request becomes 200000.
      var requestedDuration = 10000L*_desiredLatencyRequestMilliseconds;
      if (!_audioClient.IsFormatSupported(_mixFormat)) {
        throw new ArgumentException("WaveFormat is not supported by CoreAudio");
      }

      int streamFlags = GetAudioClientStreamFlags();
      int hr = _audioClient.Initialize(AUDCLNT_SHAREMODE.SHARED, (uint) streamFlags, (ulong) requestedDuration, 0, _mixFormat,
        System.Guid.Empty);
      if (hr != 0) {
        throw new Exception("Audio Client Initialize failed with Result = " + hr);
      }

      Logger.Debug("CAPTUREROLLBACK 000002A");

      var actualDuration = _audioClient.GetStreamLatencyEx();
      // Converts back to milliseconds, so a latency of 300000 units gives 30 ms.
      DeviceLatencyMilliseconds = (int) (actualDuration/10000);

      if (DeviceLatencyMilliseconds > _desiredLatencyRequestMilliseconds) {
        Logger.Warn(
          string.Format(
            "The device supports a lower latency than {0}ms. The desired value has been replaced with {1} ({2} ms).",
            _desiredLatencyRequestMilliseconds
            , actualDuration
            , DeviceLatencyMilliseconds));
      }
      else {
        Logger.Debug("The device will record at the desired latency of {0}ms",
          new {
            R = _desiredLatencyRequestMilliseconds,
            A = DeviceLatencyMilliseconds
          });
      }

      var bufferFrameCount = _audioClient.GetBufferSizeEx();
      FrameCount = (int) (bufferFrameCount);
      // For example, 2 channels of 32-bit samples give 8 bytes per frame, so a 480-frame buffer
      // needs 3840 bytes.
      _bytesInFrame = BytesPerFrame =
        _mixFormat.Channels*_mixFormat.BitsPerSample/8;
      _recordBuffer = new byte[FrameCount*_bytesInFrame];

      // AudioClient is initialized
      _initialized = true;
    }

    /// <summary>
    /// Hook for subclasses to pass stream flags to the client's Initialize call; the base class
    /// requests none.
    /// </summary>
    protected virtual int GetAudioClientStreamFlags()
    {
      return 0;
    }

    public int FrameCount { get; private set; }

    public int BytesPerFrame { get; private set; }

    public int DeviceLatencyMilliseconds { get; private set; }

    /// <summary>
    /// False while Stopping, even though the record thread may still be draining packets.
    /// </summary>
    public bool DeviceIsActive {
      get { return _recordingState == RecordingState.Recording; }
    }

    public bool DeviceHasFaulted {
      get { return _deviceHasFaulted; }
      private set { _deviceHasFaulted = value; }
    }

    public void StartRecording()
    {
      if (_recordThread != null) {
        throw new InvalidOperationException("Previous recording still in progress");
      }

      if (!_initialized) {
        throw new InvalidOperationException("Device has not been initialized for recording yet");
      }

      _startElapsedTimer.Start();
      ThreadStart recordThread = () => RecordThread(_audioClient);
      _recordThread = new Thread(recordThread) {IsBackground = true, Priority = ThreadPriority.Highest};
      // The state is set before the thread starts so that its loop sees Recording on its first
      // check.
      _recordingState = RecordingState.Recording;
      _recordThread.Start();

      _muteSuspender.Suspend();
    }

    public void StopRecording()
    {
      // Only signals the record thread, and returns before capture has actually ended.
      _recordingState = RecordingState.Stopping;

      _muteSuspender.Resume();
    }

    private void RecordThread(CoreAudioClient audioClient)
    {
      Exception startException = null;

      try {
        PerformRecording(audioClient);
      }
      catch (Exception e) {
        startException = e;
      }
      finally {
        // Stop and Reset failures are logged rather than thrown, so the state still reaches
        // Stopped and listeners are still told.
        try {
          audioClient.Stop();
          audioClient.Reset();
        }
        catch(Exception exc) {
          Logger.Error(exc, "Stopping Capture may have failed.");
        }
        _recordingState = RecordingState.Stopped;
      }

      // Cleared before RecordingStopped is raised, so a handler may call StartRecording again
      // without hitting the in-progress check.
      _recordThread = null;

      OnRecordingStopped(startException);
    }

    private void PerformRecording(CoreAudioClient client)
    {
      var bufferFrameCount = (int)client.GetBufferSizeEx();
      // Sleeps for half the buffer period, so 480 frames at 48000 Hz gives 5 ms.
      var sleepMilliseconds =
        (int)(1000.0*bufferFrameCount/WaveFormat.SampleRate/2);

      var capture = client.AudioCaptureClient;

      // You must call the CoCreateInstance, IAudioClient::GetService,
      // and IAudioClient::Initialize methods before calling this method.
      client.Start();

      while (_recordingState == RecordingState.Recording) {
        Thread.Sleep(sleepMilliseconds);
        CaptureSound(capture);
      }
    }

    private void OnRecordingStopped(Exception exception)
    {
      // Once set, the fault flag stays true; a later clean stop does not clear it.
      DeviceHasFaulted = DeviceHasFaulted || exception != null;
      var handler = RecordingStopped;
      if (handler != null) {
        handler(this, new SoundStoppedEventArgs(_deviceId, exception));
      }
    }

    private void CaptureSound(CoreCaptureClient client)
    {
      // Count of bytes already placed in _recordBuffer during this drain.
      int offset = 0;

      int packetSize;
      // Keeps reading until the capture client reports no pending packet.
      while ((packetSize = (int) client.GetNextPacketSize()) != 0) {
        uint numFramesAvailable;
        AUDCLNT_BUFFERFLAGS flags;
        IntPtr dataPointer;

        client.GetBufferEx(out dataPointer, out numFramesAvailable, out flags);

        try {
          // If the next packet would not fit after earlier ones, the accumulated bytes are sent
          // first and filling restarts at offset 0.
          var bytesAvailable = (int) numFramesAvailable*_bytesInFrame;

          // write captured bytes to the buffer
          if (Math.Max(0, _recordBuffer.Length - offset) < bytesAvailable &&
              offset > 0) {
            // buffer is full
            OnTransmit(_recordBuffer, offset);
            offset = 0;
          }

          // always check flag, otherwise may skip record silence
          if ((flags & AUDCLNT_BUFFERFLAGS.SILENT) != AUDCLNT_BUFFERFLAGS.SILENT) {
            Marshal.Copy(dataPointer, _recordBuffer, offset, bytesAvailable);
          }
          else {
            // Silent packets are written as zeros, so the chunk keeps its length and timing.
            Array.Clear(_recordBuffer, offset, bytesAvailable);
          }

          offset += bytesAvailable;
        }
        finally {
          // make sure we free the buffer that we've captured
          client.ReleaseBufferEx(numFramesAvailable);
        }
      }

      // The remainder is always sent, so listeners get a zero-length chunk when no packet was
      // waiting.
      OnTransmit(_recordBuffer, offset);
    }

    private void OnTransmit(byte[] buffer, int bytesRecorded)
    {
      _numberOfPackets++;
      // Skew is the elapsed time beyond the requested latency: 130 ms elapsed against 100 ms
      // desired gives 30, and anything at or below the request gives 0.
      if (_firstEvent) {
        Logger.Debug("CAPTUREROLLBACK 000002B");
        _firstEvent = false;
        _startElapsedTimer.Stop();
        var skewMs = 0;
        if (_startElapsedTimer.ElapsedMilliseconds > _desiredLatencyRequestMilliseconds) {
          skewMs = (int)(_startElapsedTimer.ElapsedMilliseconds - _desiredLatencyRequestMilliseconds);
        }
        var skewHandler = SkewCalculated;
        if (skewHandler != null)
          skewHandler(this, new SkewCalculatedEventArgs(skewMs));
      }

      // Handlers run on the record thread and receive the shared buffer, which the next drain
      // overwrites.
      var dataHandler = DataAvailable;
      if (dataHandler != null)
        dataHandler(this, new WaveInEventArgs(buffer, bytesRecorded));

      // Raised after every chunk, not just the first.
      var startedHandler = CaptureStarted;
      if (startedHandler != null)
        startedHandler(this, new CaptureStartedEventArgs());
    }

    public IVolumeController DeviceVolume {
      get {
        try {
          return new EndpointVolumeController(_captureDevice.AudioEndpointVolume, false);
        }
        catch (InvalidCastException) {
          using (var device = new CoreDevice()) {
            device.Initialize(_deviceId);
            return new EndpointVolumeController(device.AudioEndpointVolume, false);
          }
        }
      }
    }

    /// <summary>
    /// Dispose method
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    ~CoreCaptureManager()
    {
      Dispose(false);
    }

    /// <summary>
    /// To be run on Dispose
    /// </summary>
    /// <param name="disposing">are we to be disposing managed objects</param>
    protected virtual void Dispose(bool disposing)
    {
      // Only an explicit Dispose stops recording and waits for the record thread; the finalizer
      // just releases the device.
      if (disposing) {
        StopRecording();

        var recordThread = _recordThread;
        if (recordThread != null) // wait for thread to end
        {
          // Joining makes sure the thread has stopped and reset the client before the device is
          // disposed.
          recordThread.Join();
          _recordThread = null;
        }
      }

      if (_captureDevice != null) {
        _captureDevice.Dispose();
        _captureDevice = null;
      }
    }
  }
}

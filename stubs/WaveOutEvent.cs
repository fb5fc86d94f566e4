// Stand-in for NAudio's WaveOutEvent, the Windows sound device: it reads the provider in real time
// on its own thread and writes what it would have played to a WAV file (WAVEOUT_FILE, default
// waveout.wav); WAVEOUT_NO_FLOAT=1 makes it refuse float output, as a device without it does.
using System;
using System.Diagnostics;
using System.Threading;
namespace NAudio.Wave {
    public sealed class WaveOutEvent : IDisposable {
        private IWaveProvider provider; private Thread thread; private WaveFileWriter writer; private volatile bool stopping; private long played;
        public int DesiredLatency { get; set; } = 300;
        public int NumberOfBuffers { get; set; } = 2;
        public WaveFormat OutputWaveFormat { get; private set; }
        public event EventHandler<StoppedEventArgs> PlaybackStopped;
        public void Init(IWaveProvider waveProvider) {
            if (waveProvider.WaveFormat.Encoding == WaveFormatEncoding.IeeeFloat && Environment.GetEnvironmentVariable("WAVEOUT_NO_FLOAT") == "1") throw new NotSupportedException("The device has no IEEE float output.");
            provider = waveProvider; OutputWaveFormat = waveProvider.WaveFormat;
        }
        public void Play() {
            writer = new WaveFileWriter(Environment.GetEnvironmentVariable("WAVEOUT_FILE") ?? "waveout.wav", OutputWaveFormat);
            thread = new Thread(Run) { IsBackground = true, Name = "WaveOutEvent" }; thread.Start();
        }
        /// <summary>
        /// Bytes played so far.
        /// </summary>
        public long GetPosition() => Interlocked.Read(ref played);
        /// <summary>
        /// Reads one buffer (latency ÷ buffers) at a time and keeps at most the latency ahead of the
        /// clock; PlaybackStopped is raised once at the end, with the exception when a read threw.
        /// </summary>
        private void Run() {
            Exception error = null;
            try {
                byte[] buffer = new byte[OutputWaveFormat.ConvertLatencyToByteSize(DesiredLatency / NumberOfBuffers)];
                Stopwatch clock = Stopwatch.StartNew();
                while (!stopping) {
                    int n = provider.Read(buffer, 0, buffer.Length);
                    if (n <= 0) break;
                    writer.Write(buffer, 0, n);
                    double ahead = Interlocked.Add(ref played, n) * 1000d / OutputWaveFormat.AverageBytesPerSecond - clock.Elapsed.TotalMilliseconds - DesiredLatency;
                    if (ahead > 0) Thread.Sleep((int)Math.Ceiling(ahead));
                }
            } catch (Exception ex) { error = ex; }
            finally { PlaybackStopped?.Invoke(this, new StoppedEventArgs(error)); }
        }
        public void Dispose() {
            stopping = true;
            if (thread != null && thread != Thread.CurrentThread) thread.Join();
            writer?.Dispose(); writer = null;
        }
    }
}

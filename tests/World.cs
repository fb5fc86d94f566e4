// Test helper: joins the plug-in as the example host does (AddComponent, Time, SendMessage) with a
// test WAV next to the plug-in, a fresh config file and a temporary device output file.
using BepInEx.Configuration;
using NAudio.Wave;
using RoR2;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
internal sealed class World : IDisposable {
    internal static readonly string Wav = Path.Combine(Path.GetDirectoryName(typeof(RiskOfRaveRevival).Assembly.Location), "Caramelldansen.wav");
    internal static readonly string Cfg = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BepInEx", "config", "local.riskofraverevival.cfg");
    private readonly StringWriter log = new StringWriter(); private readonly TextWriter console = Console.Out;
    private readonly Stopwatch clock = Stopwatch.StartNew(); private readonly List<string> outputs = new List<string>();
    private readonly GameObject run, teleporter;
    internal readonly TeleporterInteraction Tp; internal readonly GameObject Player; internal GameObject Plugin; internal string Output;
    internal string Log => log.ToString();
    internal Image Tint => UnityEngine.Object.FindObjectsOfType<Image>().FirstOrDefault();
    /// <summary>
    /// bits 0 leaves no WAV; config null starts from no config file. The player stands inside the
    /// 60 m zone.
    /// </summary>
    internal World(string config = null, int bits = 16) {
        Console.SetOut(TextWriter.Synchronized(log)); NewOutput(); Time.unscaledTime = 0;
        if (bits == 0) File.Delete(Wav); else WriteWav(Wav, bits);
        run = new GameObject("Run", typeof(Run)); teleporter = new GameObject("Teleporter", typeof(TeleporterInteraction), typeof(HoldoutZoneController)); Player = new GameObject("Player", typeof(CharacterBody));
        Tp = teleporter.GetComponent<TeleporterInteraction>(); teleporter.GetComponent<HoldoutZoneController>().currentRadius = 60;
        Player.transform.position = new Vector3(10, 0, 0); LocalUserManager.localUsers.Add(new LocalUser { cachedBody = Player.GetComponent<CharacterBody>() });
        Start(config);
    }
    internal void Start(string config) {
        if (config == null) File.Delete(Cfg); else { Directory.CreateDirectory(Path.GetDirectoryName(Cfg)); File.WriteAllText(Cfg, config); }
        Plugin = new GameObject("Plugin"); Plugin.AddComponent<RiskOfRaveRevival>();
    }
    internal void NewOutput() { Output = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav"); outputs.Add(Output); Environment.SetEnvironmentVariable("WAVEOUT_FILE", Output); }
    internal void Set<T>(string section, string key, T value) => Plugin.GetComponent<RiskOfRaveRevival>().Config.Bind(section, key, value, (ConfigDescription)null).Value = value;
    /// <summary>
    /// Runs real-time frames for the given seconds, at least one.
    /// </summary>
    internal void Frames(double seconds) {
        double end = clock.Elapsed.TotalSeconds + seconds;
        do { float now = (float)clock.Elapsed.TotalSeconds; Time.unscaledDeltaTime = now - Time.unscaledTime; Time.unscaledTime = now; Plugin.SendMessage("Update"); Thread.Sleep(15); } while (clock.Elapsed.TotalSeconds < end);
    }
    /// <summary>
    /// Two channels of a 4410 Hz cosine at half scale (8-bit: silence), one second long.
    /// </summary>
    internal static void WriteWav(string path, int bits) {
        using WaveFileWriter w = new WaveFileWriter(path, new WaveFormat(44100, bits, 2));
        for (int i = 0; i < 88200; i++) { if (bits == 8) w.WriteByte(128); else w.WriteSample(0.5f * (float)Math.Cos(Math.PI * (i / 2) / 5)); }
    }
    /// <summary>
    /// Peak of what the device wrote between from and to seconds; the file must be closed.
    /// </summary>
    internal static float Peak(string path, double from, double to) {
        using WaveFileReader r = new WaveFileReader(path);
        int channels = r.WaveFormat.Channels, rate = r.WaveFormat.SampleRate; float[] all = new float[r.SampleCount * channels];
        int n = r.ToSampleProvider().Read(all, 0, all.Length), end = (int)Math.Min(n, to * rate * channels);
        float peak = 0; for (int i = (int)(from * rate) * channels; i < end; i++) peak = Math.Max(peak, Math.Abs(all[i]));
        return peak;
    }
    public void Dispose() {
        foreach (GameObject g in new[] { Plugin, run, teleporter, Player }) UnityEngine.Object.Destroy(g);
        LocalUserManager.localUsers.Clear(); VolumeSettings.cvVolumeMaster.SetString("100"); VolumeSettings.cvVolumeMsx.SetString("100");
        Environment.SetEnvironmentVariable("WAVEOUT_FILE", null); Environment.SetEnvironmentVariable("WAVEOUT_NO_FLOAT", null);
        Console.SetOut(console); foreach (string o in outputs) File.Delete(o);
    }
}

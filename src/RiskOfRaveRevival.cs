/*
 * Plays a looping WAV and a full-screen color tint while the teleporter charges. Each frame,
 * Update polls game volume, detects when charging starts or stops, and advances a fade envelope
 * and an outside-the-zone mix. It then combines these into gain and filter targets for the audio
 * and tint strength for the overlay. The audio runs on an NAudio device thread and reads its
 * targets from volatile fields, smoothing them per sample. After a fade-out has been silent for
 * 0.3 s, the device is closed. Settings are read from their config entries on every frame, so
 * edits apply immediately.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using NAudio.Wave;
using RoR2;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
[BepInPlugin(PluginGuid, PluginName, PluginVersion)]
public sealed class RiskOfRaveRevival : BaseUnityPlugin {
    private const string PluginGuid = "local.riskofraverevival";
    private const string PluginName = "RiskOfRave Revival";
    private const string PluginVersion = "1.0.4";
    private ModSettings settings;
    private AudioEngine audio;
    private GameVolume gameVolume;
    private ScreenOverlay overlay;
    /// <summary>
    /// Holds the envelope and outside mix across frames and events; only OnDisable resets it.
    /// </summary>
    private readonly RaveSession session = new RaveSession();
    private bool charging;
    /// <summary>
    /// Set once per event so a failed Start is not retried every frame; cleared when an event
    /// begins with audio closed, or once the fade has ended and audio is closed.
    /// </summary>
    private bool attempted;
    /// <summary>
    /// Starts true so OutsideMix does not rise before the zone is known; it also gates the zone
    /// warning below.
    /// </summary>
    private bool inside = true;
    /// <summary>
    /// -1 cannot equal a real gain (always 0 or more), so the first active frame always logs.
    /// </summary>
    private float lastGain = -1f;
    private float silentTime;
    /// <summary>
    /// Unscaled time when the event began, used as the hue clock when the device position is
    /// unavailable.
    /// </summary>
    private double startedAt;
    private void Awake() {
        settings = new ModSettings(Config);
        gameVolume = new GameVolume(Logger);
        string directory = Path.GetDirectoryName(GetType().Assembly.Location), path = Path.Combine(directory, "Caramelldansen.wav");
        audio = new AudioEngine(settings, Logger, path); overlay = new ScreenOverlay(settings, Logger);
        Logger.LogInfo("Rave " + PluginVersion + " initialized; WAV exists=" + File.Exists(path));
    }
    private void Update() {
        if (settings == null) return;
        gameVolume.Poll(Time.unscaledTime);
        TeleporterInteraction tp = TeleporterInteraction.instance;
        // Turning the mod off in config reads as charging ending, so the music fades out rather
        // than cutting.
        bool active = settings.enabledRave.Value && Run.instance != null && tp != null && tp.isCharging;
        if (active != charging) {
            charging = active;
            Logger.LogInfo("Rave teleporter charging: " + active);
            if (active) {
                overlay.ResetFailure();
                // If a new charge starts during a fade-out, the open stream and startedAt are
                // kept, so the music and hue continue without restarting.
                if (!audio.IsOpen) { attempted = false; startedAt = Time.unscaledTime; }
                silentTime = 0;
            }
        }
        float dt = Time.unscaledDeltaTime;
        if (active) {
            // A failed zone check counts as inside; the warning logs only when the player was
            // outside before, so repeated failures log once.
            try { inside = TeleporterZone.IsInside(tp); } catch (Exception ex) { if (!inside) Logger.LogWarning("Zone unavailable: " + ex.Message); inside = true; }
            if (!attempted && !audio.IsOpen) { attempted = true; audio.Start(); }
        }
        // Runs on inactive frames too, which is what carries the fade-out after charging ends.
        session.Advance(active, inside, settings.fadeIn.Value, settings.fadeOut.Value, dt);
        // The device thread sets HasStopped; attempted stays true, so playback resumes only at the
        // next event.
        if (audio.IsOpen && audio.HasStopped) { Logger.LogWarning("Rave audio ended unexpectedly; retry on next event."); audio.Stop(); }
        // Example: OutsideVolumePercent 25 gives 0.25; with OutsideMix 0.5, distance = lerp(1,
        // 0.25, 0.5) = 0.625.
        float phase = session.Strength, distance = Mathf.Lerp(1f, RaveSignal.Gain(settings.outsideVolume.Value), session.OutsideMix);
        // Example: volume 10, master 80, music not followed gives 0.10 × 0.80 × 1.00 = 0.08.
        float master = settings.followMaster.Value ? gameVolume.Master : 100f, music = settings.followMusic.Value ? gameVolume.Music : 100f, gain = RaveSignal.CombinedGain(settings.volume.Value, master, music);
        if (active && lastGain != gain) {
            lastGain = gain;
            Logger.LogInfo("Rave gain: mod=" + settings.volume.Value.ToString("G6") + "%, master=" + master.ToString("G6") + "%, music=" + music.ToString("G6") + "%, effective=" + (gain * 100f).ToString("G6") + "% (before fade and distance)");
        }
        if (!active) lastGain = -1f;
        // Example: gain 0.08, phase 0.5, distance 1 gives a target of 0.04; the filter mix follows
        // OutsideMix only when muffling is on.
        audio.SetTargets(gain * phase * distance, settings.muffle.Value ? session.OutsideMix : 0f, settings.cutoff.Value);
        // The hue follows the audio device position when it is available, so color cycles stay
        // tied to the looping track.
        overlay.Render(phase, audio.PlaybackSeconds(Math.Max(0, Time.unscaledTime - startedAt)));
        if (!active && session.Envelope <= 0f) {
            // Waiting 0.3 s at zero lets the sample-level gain smoothing (about a 25 ms time
            // constant) settle before the device closes.
            if (audio.IsOpen) { silentTime += dt; if (silentTime >= 0.3f) { audio.Stop(); Logger.LogInfo("Rave fade-out completed."); } }
            else attempted = false;
        }
    }
    private void OnDisable() {
        // Disposing the audio stops it; resetting the session means the next event fades in from
        // zero.
        audio?.Dispose(); overlay?.Dispose(); session.Reset();
        charging = attempted = false; inside = true; silentTime = 0;
    }
    private void OnDestroy() => OnDisable();
}
internal sealed class ModSettings {
    internal ConfigEntry<bool> enabledRave, rainbow, muffle, followMaster, followMusic;
    internal ConfigEntry<float> volume, outsideVolume, cutoff, fadeIn, fadeOut, opacity, bpm, offset;
    internal ConfigEntry<int> beatsPerCycle;
    /// <summary>
    /// Binds a float setting with the given inclusive range attached to its description.
    /// </summary>
    private ConfigEntry<float> FloatSetting(ConfigFile config, string section, string name, float value, float min, float max, string description) => config.Bind(section, name, value, new ConfigDescription(description, new AcceptableValueRange<float>(min, max)));
    internal ModSettings(ConfigFile config) {
        enabledRave = config.Bind("General", "Enabled", true, (ConfigDescription)null);
        volume = FloatSetting(config, "Audio", "VolumePercent", 10f, 0f, 100f, "Linear music level in percent; 20 = 20%, 1 = 1%, 0.01 = 0.01%, 0 = mute. Multiplied by enabled game volume controls. Restart after external edits.");
        followMaster = config.Bind("Audio", "FollowGameMasterVolume", true, "Apply the game master volume (0-100) to rave music.");
        followMusic = config.Bind("Audio", "FollowGameMusicVolume", false, "Apply the game music volume (0-100) to rave music.");
        outsideVolume = FloatSetting(config, "Audio", "OutsideVolumePercent", 25f, 0f, 100f, "Relative music level outside the teleporter circle.");
        muffle = config.Bind("Audio", "MuffleOutside", true, "Apply a low-pass filter outside the charging zone.");
        cutoff = FloatSetting(config, "Audio", "OutsideLowPassHz", 850f, 100f, 12000f, "Low-pass cutoff outside the charging zone.");
        fadeIn = FloatSetting(config, "Audio", "FadeInSeconds", 0.6f, 0.1f, 10f, "Fade duration at the start of an event.");
        fadeOut = FloatSetting(config, "Audio", "FadeOutSeconds", 3f, 0.2f, 15f, "Fade duration after charging ends.");
        rainbow = config.Bind("Visuals", "RainbowScreen", true, "Full-screen color tint. Disable if sensitive to changing colors.");
        opacity = FloatSetting(config, "Visuals", "ScreenOpacity", 0.2f, 0f, 0.4f, "Tint opacity, 0 = off. No flashing or abrupt color changes.");
        bpm = FloatSetting(config, "Visuals", "BPM", 165f, 60f, 240f, "Tempo used for the color animation.");
        // Hue also enforces a minimum of 4 beats, independently of this range.
        beatsPerCycle = config.Bind("Visuals", "BeatsPerCycle", 4, new ConfigDescription("Beats per full smooth rainbow cycle.", new AcceptableValueRange<int>(4, 16)));
        offset = FloatSetting(config, "Visuals", "BeatOffsetSeconds", 0.4f, 0f, 3f, "Delay before the first color cycle.");
    }
}
internal sealed class RaveSession {
    internal float Envelope { get; private set; }
    internal float OutsideMix { get; private set; }
    /// <summary>
    /// Smoothstep of the linear envelope eases both ends of the fade; Envelope 0.25 gives 0.0625 ×
    /// 2.5 = 0.15625.
    /// </summary>
    internal float Strength => RaveSignal.Smooth(Envelope);
    internal void Advance(bool active, bool inside, float fadeIn, float fadeOut, float dt) {
        // A linear ramp; with FadeInSeconds 0.6 and dt 0.016, the envelope rises by about 0.027
        // per frame.
        Envelope = RaveSignal.Step(Envelope, active ? 1f : 0f, active ? fadeIn : fadeOut, dt);
        // A full inside/outside swing takes 0.45 s; while inactive the mix is held, then snapped
        // to 0 once silent so the next event starts as inside.
        if (active) OutsideMix = RaveSignal.Step(OutsideMix, inside ? 0f : 1f, 0.45f, dt);
        else if (Envelope == 0f) OutsideMix = 0f;
    }
    internal void Reset() => Envelope = OutsideMix = 0;
}
internal static class RaveSignal {
    /// <summary>
    /// NaN maps to the low bound, so bad input yields silence or the minimum rather than
    /// propagating.
    /// </summary>
    internal static float Clamp(float x, float low, float high) => float.IsNaN(x) ? low : Math.Max(low, Math.Min(high, x));
    internal static float Gain(float percent) => Clamp(percent, 0f, 100f) / 100f;
    internal static float CombinedGain(float rave, float master, float music) => Gain(rave) * Gain(master) * Gain(music);
    /// <summary>
    /// Moves toward target by dt/seconds without overshooting; negative dt counts as 0, and a
    /// non-positive duration jumps straight to target.
    /// </summary>
    internal static float Step(float value, float target, float seconds, float dt) {
        if (seconds <= 0) return target;
        float change = Math.Max(0f, dt) / seconds;
        return value < target ? Math.Min(value + change, target) : Math.Max(value - change, target);
    }
    internal static float Smooth(float x) { x = Clamp(x, 0f, 1f); return x * x * (3f - 2f * x); }
    /// <summary>
    /// One-pole low-pass coefficient 1 − exp(−2π·fc/fs), with fc clamped to [20, 0.45·fs]; 850 Hz
    /// at 44100 Hz gives about 0.114.
    /// </summary>
    internal static float LowPassCoefficient(float hz, int sampleRate) => (float)(1d - Math.Exp(-2d * Math.PI * Clamp(hz, 20f, sampleRate * 0.45f) / sampleRate));
    internal static float Hue(double seconds, float bpm, int beatsPerCycle, float offset) {
        // Cycles per second = bpm / (60 × beats); with 165 bpm, 4 beats, offset 0.4 and 2.4 s,
        // value = 2 × 0.6875 = 1.375, so hue is 0.375.
        double value = Math.Max(0d, seconds - offset) * bpm / (60d * Math.Max(4, beatsPerCycle));
        return (float)(value - Math.Floor(value));
    }
}
internal sealed class AudioEngine : IDisposable {
    private readonly ModSettings settings; private readonly ManualLogSource log; private readonly string audioPath;
    /// <summary>
    /// output is volatile because the PlaybackStopped handler reads it on the device thread;
    /// audioStopped is an int so it can be changed with Interlocked.
    /// </summary>
    private PcmLoop signal; private volatile WaveOutEvent output; private int outputBytesPerSecond; private int audioStopped;
    /// <summary>
    /// CompareExchange with equal values is an atomic read of the stopped flag.
    /// </summary>
    internal bool IsOpen => output != null; internal bool HasStopped => Interlocked.CompareExchange(ref audioStopped, 0, 0) != 0;
    internal AudioEngine(ModSettings settings, ManualLogSource log, string path){ this.settings=settings;this.log=log;audioPath=path; }
    internal void SetTargets(float gain, float wet, float cutoff)=>signal?.SetTargets(gain,wet,cutoff);
    public void Dispose()=>Stop();
    /// <summary>
    /// Loads the whole WAV and zeroes the targets so playback ramps up from silence. It tries float
    /// output first; on failure it frees the device, rewinds, and reopens as 16-bit. Any failure is
    /// logged, fully stopped, and returns false.
    /// </summary>
    internal bool Start() { try { if(!File.Exists(audioPath))throw new FileNotFoundException("Place Caramelldansen.wav next to the plugin DLL.",audioPath);signal=PcmLoop.Load(audioPath);signal.SetTargets(0,0,settings.cutoff.Value);try{OpenOutput(false);}catch(Exception ex){log.LogWarning("Float output unavailable; retrying PCM16: "+ex.Message);ReleaseOutput();signal.Rewind();OpenOutput(true);}log.LogInfo("Rave audio started; "+output.OutputWaveFormat+"; volume="+settings.volume.Value.ToString()+"%");return true;}catch(Exception ex){log.LogError("Rave audio start failed: "+ex);Stop();return false;} }
    /// <summary>
    /// output is assigned before Init so a throwing Init still leaves the device for ReleaseOutput
    /// to dispose. Bytes per second come from the chosen provider, so the float and 16-bit paths
    /// differ. The handler ignores stop events from any device that is no longer current.
    /// </summary>
    private void OpenOutput(bool pcm16) { WaveOutEvent w = new WaveOutEvent { DesiredLatency = 100, NumberOfBuffers = 3 }; output = w; IWaveProvider provider = pcm16 ? signal.ToWaveProvider16() : signal.ToWaveProvider(); w.Init(provider); outputBytesPerSecond = provider.WaveFormat.AverageBytesPerSecond; Interlocked.Exchange(ref audioStopped, 0); w.PlaybackStopped += (sender, args) => { if (output != sender) return; if (args.Exception != null) log.LogError("Rave playback stopped: " + args.Exception); Interlocked.Exchange(ref audioStopped, 1); }; w.Play(); }
    /// <summary>
    /// Clearing output before Dispose makes this device's stop event fail the sender check, so
    /// HasStopped is not set.
    /// </summary>
    private void ReleaseOutput() { WaveOutEvent w = output; output = null; if (w != null) { try{w.Dispose();}catch(Exception ex){log.LogWarning("Rave audio cleanup: "+ex.Message);} } }
    internal void Stop() { signal?.SetTargets(0, 0, 850); ReleaseOutput(); signal = null; }
    /// <summary>
    /// Byte position ÷ bytes per second gives seconds, wrapped to the track length; any exception
    /// falls back to the caller's clock.
    /// </summary>
    internal double PlaybackSeconds(double fallback) { if (output != null && outputBytesPerSecond > 0 && signal != null) { try { return (output.GetPosition() / (double)outputBytesPerSecond) % signal.DurationSeconds; } catch {} } return fallback; }
}
internal sealed class PcmLoop : ISampleProvider {
    /// <summary>
    /// low holds each channel's filter state; cursor indexes the interleaved samples; channel says
    /// which channel the next sample belongs to.
    /// </summary>
    private readonly short[] pcm; private readonly int channels; private readonly float[] low; private readonly float slew; private int cursor; private int channel; private float gain; private float wet; private float coefficient;
    /// <summary>
    /// Written by the game thread and snapshotted once per Read on the audio thread.
    /// </summary>
    private volatile float targetGain, targetWet, targetCoefficient;
    public WaveFormat WaveFormat { get; }
    internal double DurationSeconds => (double)pcm.Length / channels / WaveFormat.SampleRate;
    /// <summary>
    /// The output format is float even though the source is 16-bit. slew = 1 − exp(−1/(fs·0.025))
    /// gives a 25 ms smoothing constant, about 0.0009 per sample at 44100 Hz.
    /// </summary>
    internal PcmLoop(short[] samples, int sampleRate, int channelCount) { if (samples == null || samples.Length == 0 || channelCount < 1 || samples.Length % channelCount != 0) throw new ArgumentException("Invalid PCM samples"); pcm = samples; channels = channelCount; low = new float[channels]; WaveFormat = WaveFormat.CreateIeeeFloatWaveFormat(sampleRate, channels); slew = (float)(1d - Math.Exp(-1d / (sampleRate * 0.025))); this.coefficient = targetCoefficient = RaveSignal.LowPassCoefficient(850, sampleRate); }
    /// <summary>
    /// Accepts only 16-bit PCM with 1 byte to 200 MiB of whole blocks. It loops because Read may
    /// return fewer bytes than asked, then reinterprets the bytes as interleaved shorts.
    /// </summary>
    internal static PcmLoop Load(string path) { using (WaveFileReader r = new WaveFileReader(path)) { WaveFormat f = r.WaveFormat; if (f.Encoding != WaveFormatEncoding.Pcm || f.BitsPerSample != 16) throw new InvalidOperationException("Caramelldansen.wav must be 16-bit PCM WAV."); if (r.Length <= 0 || r.Length > 200L * 1024 * 1024 || r.Length % f.BlockAlign != 0) throw new InvalidOperationException("Unsupported WAV size or alignment."); byte[] b = new byte[r.Length]; for (int o = 0; o < b.Length;) { int n = r.Read(b, o, b.Length - o); if (n <= 0) throw new InvalidOperationException("Unexpected WAV end."); o += n; } short[] s = new short[b.Length / 2]; Buffer.BlockCopy(b, 0, s, 0, b.Length); return new PcmLoop(s, f.SampleRate, f.Channels); } }
    internal void SetTargets(float linearGain, float lowPassMix, float cutoff) { targetGain = RaveSignal.Clamp(linearGain, 0, 1); targetWet = RaveSignal.Clamp(lowPassMix, 0, 1); targetCoefficient = RaveSignal.LowPassCoefficient(cutoff, WaveFormat.SampleRate); }
    /// <summary>
    /// Used before reopening as 16-bit so the new device starts at the track start with gain and
    /// filter state at zero.
    /// </summary>
    internal void Rewind() { cursor = channel = 0; gain = wet = 0; Array.Clear(low, 0, low.Length); }
    /// <summary>
    /// Smoothing advances only on channel 0, so every channel of a frame shares one gain. The
    /// cursor wraps to loop forever, and Read always returns count, so the stream never ends. The
    /// output mixes dry and low-passed signal: wet 0 is dry, 1 fully filtered.
    /// </summary>
    public int Read(float[] buffer, int offset, int count) { float g = targetGain, m = targetWet, c = targetCoefficient; for (int i = 0; i < count; i++) { if (channel == 0) { gain += (g - gain) * slew; wet += (m - wet) * slew; coefficient += (c - coefficient) * slew; } float x = pcm[cursor++] / 32768f; if (cursor == pcm.Length) cursor = 0; low[channel] += coefficient * (x - low[channel]); buffer[offset + i] = (x + (low[channel] - x) * wet) * gain; if (++channel == channels) channel = 0; } return count; }
}
internal sealed class GameVolume {
    /// <summary>
    /// nextPoll throttles reflection reads; warned keeps the warning to a single log.
    /// </summary>
    private readonly ManualLogSource log; private FieldInfo masterField, musicField; private bool warned; private float nextPoll;
    internal float Master { get; private set; } = 100;
    internal float Music { get; private set; } = 100;
    internal GameVolume(ManualLogSource log) => this.log = log;
    /// <summary>
    /// Runs at most every 0.5 s and finds the fields lazily. A control that fails to read keeps its
    /// last value (initially 100).
    /// </summary>
    internal void Poll(float now) { if (now < nextPoll) return; nextPoll = now + .5f; try { if (masterField == null || musicField == null) FindFields(); bool okMaster=TryRead(masterField,out var m),okMusic=TryRead(musicField,out var s);if(okMaster)Master=m;if(okMusic)Music=s;if(!okMaster||!okMusic){if(!warned){warned=true;log.LogWarning("Rave game volume unavailable for one or more controls; using last known value (initially 100). Mod volume remains independent and effective.");}} } catch (Exception ex) { if (!warned) { warned = true; log.LogWarning("Rave game volume: " + ex.Message); } } }
    /// <summary>
    /// Scans the game assembly's types for static fields with these names; a
    /// ReflectionTypeLoadException still yields the loadable types, and nulls are skipped. If
    /// either field is missing, the next search waits 10 s in total.
    /// </summary>
    private void FindFields() { Type[] types; try { types = typeof(CharacterBody).Assembly.GetTypes(); } catch (ReflectionTypeLoadException ex) { types = ex.Types; } foreach (Type t in types) { if (t == null) continue; masterField ??= t.GetField("cvVolumeMaster", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic); musicField ??= t.GetField("cvVolumeMsx", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic) ?? t.GetField("cvVolumeMusic", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic); if (masterField != null && musicField != null) break; } if (masterField == null || musicField == null) nextPoll = nextPoll + 9.5f; }
    /// <summary>
    /// Reads the static field's object, calls its parameterless GetString, and parses it with
    /// invariant culture. Non-finite values fail; finite ones are clamped to 0–100.
    /// </summary>
    private static bool TryRead(FieldInfo field, out float value) { value=100;object cv=field?.GetValue(null);if(cv==null)return false;MethodInfo method=cv.GetType().GetMethod("GetString",Type.EmptyTypes);if(method==null)return false;string s=method.Invoke(cv,null)as string;if(!float.TryParse(s,NumberStyles.Float,CultureInfo.InvariantCulture,out float x)||float.IsNaN(x)||float.IsInfinity(x))return false;value=RaveSignal.Clamp(x,0,100);return true; }
}
/// <summary>
/// With no local body the player counts as inside. The radius is floored at 1 and defaults to 60
/// without a zone; squared distances are compared (60 → 3600).
/// </summary>
internal static class TeleporterZone { internal static bool IsInside(TeleporterInteraction tp) { CharacterBody body = LocalUserManager.GetFirstLocalUser()?.cachedBody; if (body == null) return true; HoldoutZoneController zone = tp.GetComponent<HoldoutZoneController>(); float radius = zone != null ? Mathf.Max(1, zone.currentRadius) : 60; return (body.corePosition - tp.transform.position).sqrMagnitude <= radius * radius; } }
internal sealed class ScreenOverlay : IDisposable {
    /// <summary>
    /// visualFailed stops retries after an exception until ResetFailure at the next charge start.
    /// </summary>
    private readonly ModSettings settings; private readonly ManualLogSource log; private GameObject overlay; private Image tint; private bool visualFailed;
    internal ScreenOverlay(ModSettings settings, ManualLogSource log) { this.settings = settings; this.log = log; }
    internal void ResetFailure()=>visualFailed=false;
    public void Dispose() { if (overlay != null) UnityEngine.Object.Destroy(overlay); overlay = null; tint = null; }
    /// <summary>
    /// Rebuilds the overlay if either part is missing. DontDestroyOnLoad keeps it across scene
    /// loads, sorting order 2000 draws it above other canvases, and raycastTarget off lets clicks
    /// pass through.
    /// </summary>
    private void EnsureOverlay() { if (overlay != null && tint != null) return; if (overlay != null) UnityEngine.Object.Destroy(overlay); overlay = new GameObject("RiskOfRave.ScreenTint", typeof(RectTransform), typeof(Canvas)); UnityEngine.Object.DontDestroyOnLoad(overlay); Canvas c = overlay.GetComponent<Canvas>(); c.renderMode = RenderMode.ScreenSpaceOverlay; c.sortingOrder = 2000; GameObject r = new GameObject("Rainbow", typeof(RectTransform), typeof(Image)); r.transform.SetParent(overlay.transform, false); RectTransform rect = r.GetComponent<RectTransform>(); rect.anchorMin = Vector2.zero; rect.anchorMax = Vector2.one; rect.offsetMin = Vector2.zero; rect.offsetMax = Vector2.zero; rect.localScale = Vector3.one; tint = r.GetComponent<Image>(); tint.raycastTarget = false; tint.color = new Color(1,1,1,0); log.LogInfo("Rave screen tint created (full-screen canvas)."); }
    /// <summary>
    /// Hidden when the tint is off, opacity is 0, or the fade is silent. Alpha is opacity ×
    /// strength, for example 0.2 × 0.5 = 0.1. An exception disables it and logs once.
    /// </summary>
    internal void Render(float strength, double playbackSeconds) { if (!settings.rainbow.Value || settings.opacity.Value <= 0 || strength <= 0) { if (overlay != null) overlay.SetActive(false); return; } if (visualFailed) return; try { EnsureOverlay(); overlay.SetActive(true); Color color = Color.HSVToRGB(RaveSignal.Hue(playbackSeconds, settings.bpm.Value, settings.beatsPerCycle.Value, settings.offset.Value), .85f, .95f); color.a = settings.opacity.Value * strength; tint.color = color; } catch (Exception ex) { visualFailed = true; if (overlay != null) overlay.SetActive(false); log.LogError("Rave screen tint failed: "+ex); } }
}

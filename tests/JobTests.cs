// One test a job, driving the plug-in as the example host does.
using NAudio.Wave;
using RoR2;
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
/// <summary>
/// Each test builds its own World and disposes of it when the test ends, so no state should carry
/// from one test to the next.
/// </summary>
public sealed class JobTests {
    /// <summary>
    /// A 0.1 s fade-in lets the level settle early, so later peak windows can be checked against
    /// the full level.
    /// </summary>
    private const string Fast = "[Audio]\nFadeInSeconds = 0.1\n";
    [Fact]
    public void LoadWritesEverySettingAndReadsAnEditAtTheNextStart() {
        using World w = new World();
        Assert.Contains("Rave 1.0.4 initialized; WAV exists=True", w.Log);
        string text = File.ReadAllText(World.Cfg);
        // The stub writes each bound setting as "key = value", so this counts the 14 settings in
        // the file.
        Assert.Equal(14, Regex.Matches(text, @"(?m)^\w+ = ").Count);
        // The first plug-in is destroyed before a second one starts on the edited file; the logged
        // mod=100% shows that the 500 read back was clamped.
        Object.Destroy(w.Plugin); w.Start(Regex.Replace(text, "(?m)^VolumePercent = .*$", "VolumePercent = 500"));
        w.Tp.isCharging = true; w.Frames(0);
        Assert.Contains("Rave gain: mod=100%", w.Log);
    }
    [Fact]
    public void ChargePlaysTheWavFadingIn() {
        using World w = new World();
        w.Tp.isCharging = true; w.Frames(1.2); Object.Destroy(w.Plugin);
        Assert.Contains("Rave audio started; 32 bit IEEFloat", w.Log);
        // Peak bands follow the fade-in: near silence in the first 20 ms, part level around 0.3 s,
        // and the full level of about 0.05 by one second.
        Assert.InRange(World.Peak(w.Output, 0, 0.02), 0, 0.003);
        Assert.InRange(World.Peak(w.Output, 0.25, 0.35), 0.003, 0.047);
        Assert.InRange(World.Peak(w.Output, 0.9, 1.1), 0.047, 0.053);
    }
    [Fact]
    public void ChargeEndFadesOutAndClosesTheDevice() {
        using World w = new World(Fast + "FadeOutSeconds = 0.5\n");
        // Charging stops at 0.5 s, so 0.3–0.45 s is still full level, 0.75–0.85 s falls mid-fade,
        // and after 1.2 s only near silence is allowed.
        w.Tp.isCharging = true; w.Frames(0.5); w.Tp.isCharging = false; w.Frames(1.2);
        Assert.Contains("Rave fade-out completed.", w.Log);
        Assert.InRange(World.Peak(w.Output, 0.3, 0.45), 0.047, 0.053);
        Assert.InRange(World.Peak(w.Output, 0.75, 0.85), 0.003, 0.047);
        Assert.InRange(World.Peak(w.Output, 1.2, 9), 0, 0.0005);
    }
    [Fact]
    public void OutsideTheZoneTheLevelDropsAndIsMuffled() {
        using World w = new World(Fast);
        w.Tp.isCharging = true; w.Frames(0.5);
        w.Player.transform.position = new Vector3(100, 0, 0); w.Frames(1.2);
        w.Set("Audio", "MuffleOutside", false); w.Frames(0.8); Object.Destroy(w.Plugin);
        Assert.InRange(World.Peak(w.Output, 0.3, 0.45), 0.047, 0.053);
        // Outside the zone and muffled, the peak falls to about 0.0025; with muffling off, it
        // rises to about 0.0125, a quarter of the inside 0.05.
        Assert.InRange(World.Peak(w.Output, 1.3, 1.6), 0.0015, 0.0035);
        Assert.InRange(World.Peak(w.Output, 2.2, 2.4), 0.0115, 0.0135);
    }
    [Fact]
    public void GameVolumesScaleTheGainAndAnUnreadableOneWarnsOnce() {
        using World w = new World(Fast + "FollowGameMusicVolume = true\n");
        VolumeSettings.cvVolumeMaster.SetString("50"); VolumeSettings.cvVolumeMsx.SetString("abc");
        w.Tp.isCharging = true; w.Frames(1.2); Object.Destroy(w.Plugin);
        // Music "abc" cannot be read and counts as 100%, so master 50% halves the gain and the
        // peak falls from 0.05 to about 0.025; the warning must appear only once, although the
        // volume is read every frame.
        Assert.Contains("master=50%, music=100%, effective=5%", w.Log);
        Assert.Single(Regex.Matches(w.Log, "game volume unavailable"));
        Assert.InRange(World.Peak(w.Output, 0.8, 1.1), 0.0235, 0.0265);
    }
    [Fact]
    public void TintShowsTheBeatHueAtOpacityTimesStrengthUnlessOff() {
        using World w = new World("[Visuals]\nBPM = 60\nBeatsPerCycle = 16\nBeatOffsetSeconds = 3\n");
        w.Tp.isCharging = true; w.Frames(0.3);
        // At 0.3 s the tint is still fading toward its 0.2 opacity, so only a partial alpha is
        // allowed.
        Assert.InRange(w.Tint.color.a, 0.01f, 0.19f);
        w.Frames(0.6);
        // With a 3 s beat offset, the hue is still 0 at 0.9 s, so the expected colour is HSV(0,
        // 0.85, 0.95) at the full 0.2 alpha.
        Color expected = Color.HSVToRGB(0, .85f, .95f), shown = w.Tint.color;
        Assert.Equal(new[] { expected.r, expected.g, expected.b, 0.2f }, new[] { shown.r, shown.g, shown.b, shown.a });
        // Opacity 0 or RainbowScreen off must remove the tint image, and restoring the opacity
        // must bring it back.
        w.Set("Visuals", "ScreenOpacity", 0f); w.Frames(0);
        Assert.Null(w.Tint);
        w.Set("Visuals", "ScreenOpacity", 0.2f); w.Frames(0);
        Assert.NotNull(w.Tint);
        w.Set("Visuals", "RainbowScreen", false); w.Frames(0);
        Assert.Null(w.Tint);
    }
    [Theory]
    [InlineData("[General]\nEnabled = false\n", 16, null)]
    [InlineData(null, 0, "Rave audio start failed: System.IO.FileNotFoundException")]
    [InlineData(null, 8, "Caramelldansen.wav must be 16-bit PCM WAV.")]
    public void DisabledOrBadWavPlaysNothingAndLogsOnce(string config, int bits, string error) {
        using World w = new World(config, bits);
        w.Tp.isCharging = true; w.Frames(0.3);
        Assert.DoesNotContain("Rave audio started", w.Log);
        Assert.False(File.Exists(w.Output));
        if (error == null) Assert.DoesNotContain("charging: True", w.Log);
        else Assert.Single(Regex.Matches(w.Log, Regex.Escape(error)));
    }
    [Fact]
    public void RefusedFloatOutputFallsBackToPcm16() {
        using World w = new World(Fast);
        // This makes the stub device refuse float output, so the plug-in must reopen the device
        // with 16-bit PCM at the same level.
        Environment.SetEnvironmentVariable("WAVEOUT_NO_FLOAT", "1");
        w.Tp.isCharging = true; w.Frames(0.5); Object.Destroy(w.Plugin);
        Assert.Contains("Float output unavailable; retrying PCM16", w.Log);
        using (WaveFileReader r = new WaveFileReader(w.Output)) Assert.Equal(16, r.WaveFormat.BitsPerSample);
        Assert.InRange(World.Peak(w.Output, 0.3, 0.45), 0.047, 0.053);
    }
    [Fact]
    public void UnloadClosesAudioAndTintAndTheNextChargeFadesInFromZero() {
        using World w = new World();
        w.Tp.isCharging = true; w.Frames(0.4);
        string first = w.Output; w.NewOutput();
        // Only OnDisable is sent, so the plug-in object stays and the frames that follow start a
        // new session with a new output file.
        w.Plugin.SendMessage("OnDisable");
        Assert.Null(w.Tint);
        Assert.InRange(World.Peak(first, 0.2, 0.4), 0.003, 0.05);
        w.Frames(0.3); Object.Destroy(w.Plugin);
        // The device reads about 0.1 s ahead before the first target is set, so the fade shows after it.
        Assert.InRange(World.Peak(w.Output, 0.2, 0.25), 0.001, 0.03);
        Assert.InRange(World.Peak(w.Output, 0.35, 0.4), 0.01, 0.05);
    }
}

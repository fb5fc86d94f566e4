// The rules the jobs rest on: signal math, the session's outside mix, the PCM loop and the zone.
using NAudio.Wave;
using RoR2;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
public sealed class RuleTests {
    [Fact]
    public void StepMovesTowardTheTargetWithoutOvershoot() {
        // Step moves by dt ÷ duration of the full range: 0.1 ÷ 0.5 = 0.2. The result stops at the
        // target, a negative dt leaves the value unchanged, and a duration of 0 jumps straight to
        // the target.
        Assert.Equal(0.2f, RaveSignal.Step(0, 1, 0.5f, 0.1f), 5);
        Assert.Equal(0.8f, RaveSignal.Step(1, 0, 0.5f, 0.1f), 5);
        Assert.Equal(1f, RaveSignal.Step(0.95f, 1, 0.5f, 0.1f));
        Assert.Equal(0.5f, RaveSignal.Step(0.5f, 1, 0.5f, -1));
        Assert.Equal(1f, RaveSignal.Step(0.2f, 1, 0, 0.1f));
    }
    [Fact]
    public void SmoothGainAndCutoffClampTheirInputs() {
        // 0.15625 matches the smoothstep 3t² − 2t³ at t = 0.25, which is 0.1875 − 0.03125.
        Assert.Equal(0.15625f, RaveSignal.Smooth(0.25f));
        Assert.Equal(0f, RaveSignal.Smooth(float.NaN));
        Assert.Equal(0f, RaveSignal.Gain(float.NaN));
        // 10% × 50% = 0.05, so the 250% must be capped at 100%; left uncapped, it would give
        // 0.125.
        Assert.Equal(0.05f, RaveSignal.CombinedGain(10, 50, 250), 5);
        // The value agrees with the one-pole coefficient 1 − exp(−2π·850/44100) ≈ 0.114. The
        // cutoff is clamped to 20 Hz at the low end and to 19845 Hz (0.45 × 44100) at the high
        // end.
        Assert.Equal(0.114, RaveSignal.LowPassCoefficient(850, 44100), 3);
        Assert.Equal(RaveSignal.LowPassCoefficient(20, 44100), RaveSignal.LowPassCoefficient(5, 44100));
        Assert.Equal(RaveSignal.LowPassCoefficient(19845, 44100), RaveSignal.LowPassCoefficient(1e6f, 44100));
    }
    [Fact]
    public void HueFollowsTheBeatsAfterTheOffsetWithAtLeastFourBeats() {
        // (2.4 − 0.4) s × 165/60 = 5.5 beats, and 5.5 ÷ 4 = 1.375, which wraps to 0.375; before
        // the offset the hue is 0, and 1 beat per cycle acts as 4.
        Assert.Equal(0.375f, RaveSignal.Hue(2.4, 165, 4, 0.4f), 4);
        Assert.Equal(0f, RaveSignal.Hue(0.2, 165, 4, 0.4f));
        Assert.Equal(RaveSignal.Hue(2.4, 165, 4, 0.4f), RaveSignal.Hue(2.4, 165, 1, 0.4f));
    }
    [Fact]
    public void SessionHoldsOutsideMixWhileFadingOutAndSnapsItOnceSilent() {
        RaveSession s = new RaveSession();
        s.Advance(true, false, 0.1f, 1, 0.45f);
        // While the envelope falls from 1 to 0.5, the outside mix holds at 1; it drops to 0 only
        // once the envelope reaches 0.
        Assert.Equal((1f, 1f), (s.Envelope, s.OutsideMix));
        s.Advance(false, true, 0.1f, 1, 0.5f);
        Assert.Equal((0.5f, 1f), (s.Envelope, s.OutsideMix));
        s.Advance(false, true, 0.1f, 1, 0.5f);
        Assert.Equal((0f, 0f), (s.Envelope, s.OutsideMix));
    }
    [Fact]
    public void PcmLoopLoopsWithOneGainPerFrameAndMixesTheLowPass() {
        // At 1 Hz the gain settles in one frame and the filter passes everything.
        PcmLoop loop = new PcmLoop(new short[] { 16384, -8192, 4096 }, 1, 1); loop.SetTargets(0.5f, 0, 850);
        float[] b = new float[7];
        Assert.Equal(7, loop.Read(b, 0, 7));
        // Samples are divided by 32768 and scaled by gain 0.5, so 16384 gives 0.25. After three
        // samples, the read wraps back to the start.
        Assert.Equal(new[] { .25f, -.125f, .0625f, .25f, -.125f, .0625f, .25f }, b);
        loop = new PcmLoop(Enumerable.Repeat((short)16384, 200).ToArray(), 44100, 2); loop.SetTargets(1, 0, 850);
        loop.Read(b = new float[200], 0, 200);
        // Constant input shows the gain ramping up (b[2] > b[0]), while both channels of a frame
        // get the same value.
        Assert.True(b[2] > b[0] && Enumerable.Range(0, 100).All(i => b[2 * i] == b[2 * i + 1]));
        short[] nyquist = Enumerable.Range(0, 100).Select(i => (short)(i % 2 == 0 ? 16384 : -16384)).ToArray();
        // A full-scale alternating signal sits at the Nyquist rate: dry, it stays at 0.5, while
        // the 850 Hz one-pole settles at 0.5 × 0.114/(2 − 0.114) ≈ 0.030.
        foreach ((float wet, float low, float high) in new[] { (0f, 0.49f, 0.5f), (1f, 0.028f, 0.032f) }) {
            loop = new PcmLoop(nyquist, 44100, 1); loop.SetTargets(1, wet, 850);
            loop.Read(b = new float[44100], 0, b.Length);
            Assert.InRange(b.Skip(44000).Max(Math.Abs), low, high);
        }
    }
    [Theory]
    [InlineData(8, 100, "must be 16-bit PCM WAV")]
    [InlineData(16, 0, "Unsupported WAV size or alignment")]
    public void LoadRejectsOtherFormatsAndEmptyFiles(int bits, int frames, string message) {
        string path = Path.GetTempFileName();
        // The byte count is frames × 2 channels × bits/8, so 100 frames of 8 bits are 200 bytes.
        using (WaveFileWriter w = new WaveFileWriter(path, new WaveFormat(44100, bits, 2))) w.Write(new byte[frames * bits / 4], 0, frames * bits / 4);
        Assert.Contains(message, Assert.Throws<InvalidOperationException>(() => PcmLoop.Load(path)).Message);
        File.Delete(path);
    }
    [Fact]
    public void ZoneCountsNoBodyAsInsideAndFloorsTheRadius() {
        TeleporterInteraction tp = new GameObject("Teleporter").AddComponent<TeleporterInteraction>();
        CharacterBody body = new GameObject("Player").AddComponent<CharacterBody>();
        try {
            body.transform.position = new Vector3(1000, 0, 0);
            // With no local user there is no body, and that counts as inside even at 1000 units.
            Assert.True(TeleporterZone.IsInside(tp));
            LocalUserManager.localUsers.Add(new LocalUser { cachedBody = body });
            Assert.False(TeleporterZone.IsInside(tp));
            // With no zone controller, 59 units counts as inside. A radius of 0 then puts 59
            // outside, but 0.9 still counts as inside, so the radius has a floor.
            body.transform.position = new Vector3(59, 0, 0);
            Assert.True(TeleporterZone.IsInside(tp));
            tp.gameObject.AddComponent<HoldoutZoneController>().currentRadius = 0;
            Assert.False(TeleporterZone.IsInside(tp));
            body.transform.position = new Vector3(0.9f, 0, 0);
            Assert.True(TeleporterZone.IsInside(tp));
        } finally { UnityEngine.Object.Destroy(tp.gameObject); UnityEngine.Object.Destroy(body.gameObject); LocalUserManager.localUsers.Clear(); }
    }
}

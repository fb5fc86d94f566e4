// Example host: does the loader's and the game's part for the plug-in, on the stand-ins in stubs/.
// Commands, one a line on standard input: charge, stop, out, in, master N, music N, wait S, quit.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using RoR2;
using UnityEngine;
using UnityEngine.UI;

GameObject plugin = new GameObject("BepInEx_Manager");
plugin.AddComponent<RiskOfRaveRevival>();
GameObject run = new GameObject("Run"), teleporter = new GameObject("Teleporter"), player = new GameObject("Player");
run.AddComponent<Run>();
TeleporterInteraction tp = teleporter.AddComponent<TeleporterInteraction>();
teleporter.AddComponent<HoldoutZoneController>().currentRadius = 60;
LocalUserManager.localUsers.Add(new LocalUser { cachedBody = player.AddComponent<CharacterBody>() });
player.transform.position = new Vector3(10, 0, 0);

BlockingCollection<string> commands = new BlockingCollection<string>();
// Console.ReadLine blocks, so a background thread feeds the queue and the frame loop never waits
// on input; when input ends it queues "quit" so the loop still stops.
new Thread(() => { string line; while ((line = Console.ReadLine()) != null) commands.Add(line); commands.Add("quit"); }) { IsBackground = true }.Start();
Stopwatch clock = Stopwatch.StartNew();
// waitUntil starts at 0, so commands are taken at once; the first status line comes after one
// second.
double waitUntil = 0, nextStatus = 1;
bool running = true;
while (running) {
    double now = clock.Elapsed.TotalSeconds;
    // At most one command is taken each frame, and during a "wait" the commands stay queued.
    if (now >= waitUntil && commands.TryTake(out string command)) running = Execute(command.Split(' ', StringSplitOptions.RemoveEmptyEntries), now);
    // The delta must be computed before unscaledTime is overwritten: with a previous time of 1.000
    // and now 1.016, the delta is 0.016.
    Time.unscaledDeltaTime = (float)now - Time.unscaledTime; Time.unscaledTime = (float)now;
    // The stub engine calls Update on each component of the plug-in's object, once per pass of the
    // loop.
    plugin.SendMessage("Update");
    // Adding one second, rather than setting now + 1, keeps the status lines on whole seconds;
    // after a stall of several seconds they catch up, one line a frame.
    if (now >= nextStatus) { nextStatus += 1; Console.WriteLine(Status(now)); }
    Thread.Sleep(16);
}
// The stub destroys at once, so the plug-in's OnDisable and OnDestroy run before the program ends.
UnityEngine.Object.Destroy(plugin);

bool Execute(string[] words, double now) {
    // An argument is kept only when there are exactly two words, and a blank line gives a null
    // verb, which prints nothing.
    string verb = words.FirstOrDefault(), argument = words.Length == 2 ? words[1] : null;
    // A null argument fails to parse, so "master" without a number falls through to the help line.
    bool number = double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out double value);
    if (verb == "quit" && argument == null) return false;
    if (verb == "charge" && argument == null) tp.isCharging = true;
    else if (verb == "stop" && argument == null) tp.isCharging = false;
    else if (verb == "out" && argument == null) player.transform.position = new Vector3(100, 0, 0);
    else if (verb == "in" && argument == null) player.transform.position = new Vector3(10, 0, 0);
    else if (verb == "master" && number) VolumeSettings.cvVolumeMaster.SetString(argument);
    else if (verb == "music" && number) VolumeSettings.cvVolumeMsx.SetString(argument);
    else if (verb == "wait" && number) waitUntil = now + value;
    else if (verb != null) Console.WriteLine("Commands: charge, stop, out, in, master N, music N, wait S, quit");
    return true;
}

string Status(double now) {
    // The first Image among the active objects is taken as the tint, so while the plug-in shows
    // none, the status reads "no tint".
    Image tint = UnityEngine.Object.FindObjectsOfType<Image>().FirstOrDefault();
    string shown = tint == null ? "no tint" : string.Format(CultureInfo.InvariantCulture, "tint RGB({0:F2}, {1:F2}, {2:F2}) alpha {3:F3}", tint.color.r, tint.color.g, tint.color.b, tint.color.a);
    // The squared distance is compared with 60 squared to avoid a square root; the 60 repeats the
    // radius set at the start, so change both together.
    bool inside = (player.transform.position - teleporter.transform.position).sqrMagnitude <= 60 * 60;
    return string.Format(CultureInfo.InvariantCulture, "[{0,5:F1} s] charging {1}, player {2}, {3}", now, tp.isCharging ? "on" : "off", inside ? "inside" : "outside", shown);
}

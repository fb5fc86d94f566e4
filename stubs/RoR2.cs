// Stand-in for the game (RoR2): the run, the teleporter and its charging zone, the local player's
// body, and the game's volume settings. The host sets the state that the game would.
using System.Collections.Generic;
using UnityEngine;
namespace RoR2 {
    public sealed class Run : MonoBehaviour {
        public static Run instance { get; private set; }
        private void Awake() => instance = this;
        private void OnDestroy() { if (instance == this) instance = null; }
    }
    public sealed class TeleporterInteraction : MonoBehaviour {
        public static TeleporterInteraction instance { get; private set; }
        public bool isCharging { get; set; }
        private void Awake() => instance = this;
        private void OnDestroy() { if (instance == this) instance = null; }
    }
    public sealed class HoldoutZoneController : MonoBehaviour { public float currentRadius { get; set; } }
    public sealed class CharacterBody : MonoBehaviour { public Vector3 corePosition => transform.position; }
    public sealed class LocalUser { public CharacterBody cachedBody { get; set; } }
    public static class LocalUserManager {
        public static readonly List<LocalUser> localUsers = new List<LocalUser>();
        public static LocalUser GetFirstLocalUser() => localUsers.Count > 0 ? localUsers[0] : null;
    }
    /// <summary>
    /// A volume control, 0 to 100, held as text.
    /// </summary>
    public sealed class VolumeSetting {
        private string value = "100";
        public string GetString() => value;
        public void SetString(string newValue) => value = newValue;
    }
    public static class VolumeSettings { public static VolumeSetting cvVolumeMaster = new VolumeSetting(), cvVolumeMsx = new VolumeSetting(); }
}

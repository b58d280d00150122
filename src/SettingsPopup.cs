/*
 * Backs the settings screen: sound and music switches, notifications, ad consent, a debug
 * time-skip switch, language, and a progress reset. Start sets the ads switch from "consent_gdpr"
 * before any listener is attached, and sets the music, effects and notifications switches only
 * after. Each listener writes its choice straight to PlayerPrefs, the audio manager or the main
 * loop.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;

public class SettingsPopup : MonoBehaviour {

    public Switch EffectsToggle;
    public Switch MusicToggle;
    public Switch NotificationsToggle;
    public Switch AdsToggle;
    public Switch TimeSkip;
    public Dropdown LanguageDropdown;
    public GameObject DebugTools;

    void Awake() {
        // The debug tools are optional and start hidden.
        if (DebugTools != null) {
            DebugTools.SetActive(false);
        }
    }

    void Start() {
        int consent = PlayerPrefs.GetInt("consent_gdpr", 0);
        AdsToggle.isOn = consent == 1;

        EffectsToggle.onValueChanged.AddListener(EffectsVolumeToggle);
        MusicToggle.onValueChanged.AddListener(MusicVolumeToggle);
        NotificationsToggle.onValueChanged.AddListener(NotificationsActiveToggle);
        AdsToggle.onValueChanged.AddListener(AdsActiveToggle);
        TimeSkip.onValueChanged.AddListener(TimeSkipToggle);

        // Each switch shows whether its volume is non-zero.
        MusicToggle.isOn = AudioManager.Instance.musicVolume != 0;
        EffectsToggle.isOn = AudioManager.Instance.fxVolume != 0;

        // LocalPushWrapper checks the same "allowPush" key before it schedules a notice.
        NotificationsToggle.isOn = PlayerPrefs.GetInt("allowPush", 1) == 1;
    }

    public void EffectsVolumeToggle(bool on) {
        if (on) {
            AudioManager.Instance.ChangeEffectVolume(1);
        }
        else if (!on) {
            AudioManager.Instance.ChangeEffectVolume(0);
        }
    }

    public void MusicVolumeToggle(bool on) {
        if (on) {
            // Turning music on restores 0.25 rather than the 1 that effects get.
            AudioManager.Instance.ChangeMusicVolume(0.25f);
        }
        else if (!on) {
            AudioManager.Instance.ChangeMusicVolume(0);
        }
    }

    public void NotificationsActiveToggle(bool on) {
        PlayerPrefs.SetInt("allowPush", on ? 1 : 0);
        // Turning notifications off also cancels every scheduled notice; turning them on schedules
        // nothing.
        if (!on) {
            LocalPushWrapper.ClearAll();
        }
    }

    public void AdsActiveToggle(bool on) {
        Debug.Log("Ads Active: " + on);
        PlayerPrefs.SetInt("consent_gdpr", on ? 1 : 0);
    }

    public void TimeSkipToggle(bool on) {
        MainLoop.Instance.isDebug = on;
    }

    public void SetLanguage(int index) {
        // Only logs the 1-based number.
        Debug.Log("Language set to: Language " + (index + 1));
    }

    public void ResetProgress() {
        // Deletes the ending and score entries for characters 0 to 4, then the state file, resets
        // each CharacterProfile in the scene, and finally builds a fresh state in memory.
        for (int i = 0; i < 5; i++) {
            SafeDelete("CompletedEndings_" + i + ".txt?tag=endingsArray");
            SafeDelete("character_ " + i + "_totalScore.txt?tag=floatArray");
        }

        SafeDelete("state.txt");

        var profiles = FindObjectsOfType<CharacterProfile>();
        for (int i = 0; i < profiles.Length; i++) {
            profiles[i].ToggleCompletedEnding(false);
            profiles[i].GetComponent<ConversationScore>().ResetScore();
        }

        EventTracker.Instance.LogGeneric("ResetProgress");

        // This rebuilds Encounters in memory only; the deleted file is written again by
        // State.Save.
        State.CreateNewState();
    }

    /// <summary>
    /// Delete runs only when the key exists.
    /// </summary>
    private void SafeDelete(string id) {
        if (ES2.Exists(id)) ES2.Delete(id);
    }
}

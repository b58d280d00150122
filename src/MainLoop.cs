/*
 * Keeps one scene object alive across scene loads, loading saved state on startup and saving it
 * whenever the app pauses or quits. Awake destroys any later copy, so Instance refers to the first
 * one to wake. Tutorial requests open the popup after a one-second coroutine delay.
 */
using System.Collections;
using UnityEngine;

public class MainLoop : MonoBehaviour {

    public Conversation[] Conversations;
    public SurveyPopup SurveyPopup;
    [SerializeField] AnimationElement TutorialPopup;

    private static MainLoop instance = null;

    public ProfilePopup profile;

    [HideInInspector] public bool isDebug;

    public static MainLoop Instance {
        get {
            return instance;
        }
    }

    [SerializeField]
    void Awake() {
        // if another instance already exists, keep that one
        if (instance != null && instance != this) {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(this.gameObject);

        Input.multiTouchEnabled = false;

        isDebug = false;

        Application.targetFrameRate = 30;

        // A notice received while the game was closed clears its type.
        LocalPushWrapperAndroid.CheckForNotifications();
        // Every Start that reads State.Encounters runs after this.
        State.Load();
    }

    void OnApplicationPause(bool paused) {
        // Resuming does nothing, so state held in memory is kept as is.
        if (paused) {
            State.Save();
        }
    }

    void OnApplicationQuit() {
        State.Save();
    }

    public void OpenTutorialPopup() {
        StartCoroutine(OpenTutorialPopupCoroutine());
    }

    IEnumerator OpenTutorialPopupCoroutine() {
        // Destroying this object before the second passes stops the coroutine, and the popup never
        // opens.
        yield return new WaitForSeconds(1f);
        AnimationManager.Instance.OpenElement(TutorialPopup);
    }

    public void ResetProgress() {
        Debug.Log("ResetProgress");
    }
}

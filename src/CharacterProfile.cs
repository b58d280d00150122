/*
 * Drives one character's profile card. At Start it fills the name and age/location text, then
 * hooks up the button. It can fade the card in or out, and it shows how many of four endings this
 * character has completed. Completion is stored with ES2 as four flags, under a key built from the
 * sibling Conversation's Id, and is reloaded on every count. A notification icon is refreshed
 * about once a second from the Conversation's pending-message check.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SevenTeensProto;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharacterProfile : MonoBehaviour
{
    [Header("Connections")]
    public Text NameField;
    public Text AgeSexLocationField;
    [SerializeField] Text CompletedEndings;
    public Button ProfileButton;
    public CanvasGroup UIGroup;
    public GameObject Notification;

    [Header("Character Info")]
    public string Name;
    public string Sex;
    public string Age;
    public string Location;

    public string Work;
    public string Education;
    public TextMeshProUGUI Bio;

    [Header("Other Stuff")]
    public float CharacterOffset;
    public RectTransform CharacterRoot;

    Conversation conversation;
    /// <summary>
    /// One slot per ending index; 1 means completed. LoadCompletedEndings replaces the whole array.
    /// </summary>
    private int[] endingsArray = new int[4];

    void Start()
    {
        // Set info
        this.NameField.text = Name;
        this.AgeSexLocationField.text = string.Format("{0}, {1}", Age, Location);

        ProfileButton.onClick.AddListener(() => OnProfileButtonClick());

        UpdateCompletedEndings();

        SetupNotificationIcon();
    }

    public bool HasPendingMessages()
    {
        // The Conversation lives on the same object and is fetched on first use.
        if (!conversation)
            conversation = GetComponent<Conversation>();

        return conversation.HasPendingItems();
    }

    private void SetupNotificationIcon()
    {
        Notification.gameObject.SetActive(HasPendingMessages());
    }
    private float timer = 0;
    void Update()
    {
        timer += Time.deltaTime;

        // Reset to 0 rather than subtracting, so the icon is rechecked roughly every second and a
        // little longer.
        if (timer > 1f)
        {
            SetupNotificationIcon();
            timer = 0;
        }
    }

    private void UpdateCompletedEndings()
    {
        if (!conversation)
            conversation = GetComponent<Conversation>();

        LoadCompletedEndings();
        // Counts nonzero flags, e.g. {1,0,1,0} gives "2/4". With no endings, the text and panel
        // are left as they were.
        var completedEndings = endingsArray.Where(e => e > 0).ToList();

        if (GetTotalCompletedEndings() > 0)
        {
            CompletedEndings.text = completedEndings.Count.ToString() + "/4";
            ToggleCompletedEnding(true);
        }
    }

    public void ProfileClick()
    {
        // Hides the parent of the endings text, which is the same object ToggleCompletedEnding
        // switches.
        this.CompletedEndings.gameObject.transform.parent.gameObject.SetActive(false);
        MainView.Instance.ToggleProfile();

    }

    private void OnProfileButtonClick()
    {
        if (MainView.Instance.profileIsActive && !MainView.Instance.chatIsActive)
        {
            MainView.Instance.OpenChatView(true);
            GetComponent<Conversation>().StartFeedCoroutine();
        }
        else
        {
            ProfileClick();
        }
    }

    public void ToggleProfileUI(bool activate){
        StartCoroutine(ToggleProfileCoroutine(activate));
    }

    /// <summary>
    /// Fades over 0.25 s, then sets the final alpha exactly because t / time can pass 1 on the last
    /// frame. Fading in refreshes the endings count first; fading out hides the endings panel only
    /// after the fade.
    /// </summary>
    public IEnumerator ToggleProfileCoroutine(bool activate)
    {
        float t = 0;
        float time = 0.25f;
        if (activate)
        {
            UpdateCompletedEndings();
            while (t < time)
            {
                t += Time.deltaTime;
                UIGroup.alpha = Mathf.Lerp(0, 1, t / time);
                yield return null;
            }
            UIGroup.alpha = 1;
        }
        else
        {
            while (t < time)
            {
                t += Time.deltaTime;
                UIGroup.alpha = Mathf.Lerp(1, 0, t / time);
                yield return null;
            }

            ToggleCompletedEnding(false);
            UIGroup.alpha = 0;
        }
    }

    public void ToggleCompletedEnding(bool state)
    {
        this.CompletedEndings.gameObject.transform.parent.gameObject.SetActive(state);
    }

    public bool HasEnding()
    {
        if (GetTotalCompletedEndings() > 0)
            return true;
        return false;
    }

    /// <summary>
    /// endingIndex must be 0–3. The whole array is saved, using whatever the last load left in it.
    /// </summary>
    public void SaveCompletedEndings(int endingIndex)
    {
        endingsArray[endingIndex] = 1;
        ES2.Save(endingsArray, "CompletedEndings_" + conversation.Id + ".txt?tag=endingsArray");
    }

    private void LoadCompletedEndings()
    {
        // With no saved file, all four flags start at 0.
        if (ES2.Exists("CompletedEndings_" + conversation.Id + ".txt?tag=endingsArray"))
            endingsArray = ES2.LoadArray<int>("CompletedEndings_" + conversation.Id + ".txt?tag=endingsArray");
        else
            endingsArray = new int[4];
    }

    public int GetTotalCompletedEndings()
    {
        LoadCompletedEndings();
        return endingsArray.Where(e => e > 0).ToList().Count;
    }
}

/*
 * Holds the chat screen's parts, given from outside before Awake, and the screen state; Awake
 * makes it the static Instance the rest of the game uses. Start opens the tutorial on a first run
 * and the survey when Survey.ShouldShow agrees. The other methods show or hide the answer buttons,
 * copy bubble templates into the chat, open the ending view, flip every conversation's profile,
 * and switch between chat and list through AnimationManager.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SevenTeensProto
{
    /// <summary>
    /// The chat screen and the screen state: which panel shows, the chat's bubbles, waiting text and
    /// answer buttons, and the ending view.
    /// </summary>
    public class MainView : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; the last MainView to wake is the one every other script reaches.
        /// </summary>
        public static MainView Instance;

        public AnimationElement CharacterList;
        public AnimationElement ChatView;
        public EndingView EndingView;
        public Transform ChatContent;
        public ChatBubble FriendBubble;
        public ChatBubble AnswerBubble;
        public ChatBubble PendingBubble;
        public Text WaitingText;
        public GameObject[] AnswerButtons;

        public bool profileIsActive;
        public bool chatIsActive;
        /// <summary>The conversation whose chat is open, set as its feed starts.</summary>
        public Conversation OpenConversation;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            // No saved state yet means this is the first start.
            if (!ES2.Exists("state.txt"))
                MainLoop.Instance.OpenTutorialPopup();

            // The install date is saved only once, before it is read, because Load throws when
            // nothing is saved under the id.
            if (!ES2.Exists("installDate"))
                ES2.Save(DateTime.Now, "installDate");
            if (Survey.ShouldShow(ES2.Load<DateTime>("installDate")))
                MainLoop.Instance.SurveyPopup.Open();
        }

        public void ToggleAnswerButtons(bool show)
        {
            foreach (var button in AnswerButtons)
                button.SetActive(show);
        }

        public void PrintWaitingText(string text)
        {
            WaitingText.text = text;
        }

        public void CreateBubble(ChatBubbleType type, string text, float time, bool isNewMessage = true)
        {
            // Any type other than FRIEND or ANSWER gets the pending template.
            var template = type == ChatBubbleType.FRIEND ? FriendBubble : type == ChatBubbleType.ANSWER ? AnswerBubble : PendingBubble;
            // The template is inactive, so the copy stays hidden until its text and flags are set
            // and it is activated.
            var bubble = Instantiate(template, ChatContent, false);
            bubble.TextField.text = text;
            bubble.isNew = isNewMessage;
            if (type == ChatBubbleType.PENDING)
                bubble.AutoCloseTime = time;
            bubble.gameObject.SetActive(true);
        }

        public void StartEndingsView(string text, string name, int completedEndings, int endingIndex)
        {
            // Survey.ShouldShow reads this count.
            PlayerPrefs.SetInt("num_endings", PlayerPrefs.GetInt("num_endings", 0) + 1);
            AnimationManager.Instance.OpenElement(EndingView.GetComponent<AnimationElement>());
            // The ending's text reaches the view one frame after the panel opens.
            StartCoroutine(TriggerEndingCoroutine(text, name, completedEndings));
        }

        IEnumerator TriggerEndingCoroutine(string text, string name, int completedEndings)
        {
            // The view's Start runs in the frame after it is shown.
            yield return null;
            EndingView.TriggerEnding(text, name, completedEndings);
        }

        public void ToggleProfile()
        {
            // One flag for all conversations: each call flips it and applies it to every
            // character's profile.
            profileIsActive = !profileIsActive;
            foreach (var conversation in MainLoop.Instance.Conversations)
                conversation.GetComponent<CharacterProfile>().ToggleProfileUI(profileIsActive);
        }

        public void OpenChatView(bool open)
        {
            chatIsActive = open;
            if (open)
            {
                // The previous chat's bubbles are destroyed before the view opens, so each
                // conversation starts from an empty list.
                foreach (Transform bubble in ChatContent)
                    Destroy(bubble.gameObject);
                AnimationManager.Instance.OpenElement(ChatView);
            }
            else
            {
                // Closing needs OpenConversation, which is set once a conversation's feed has
                // started.
                OpenConversation.CloseConversation();
                AnimationManager.Instance.OpenElement(CharacterList);
            }
        }
    }
}

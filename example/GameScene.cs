/*
 * Builds the whole game scene under one root that stays inactive while it is built: a main loop,
 * the audio, and a canvas whose panel manager holds the character list, chat, ending view and the
 * profile, settings, survey, tutorial and greeting panels. Editor's helpers make each object, and
 * the references the scripts need are written into their fields, non-public ones through Set.
 * Activating the root at the end runs every Awake, so every field must be set before then.
 * Character, Labelled and Bubble build the pieces that repeat.
 */
using System.Linq;
using SevenTeensProto;
using SoftMasking;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static Editor;
using Type = AnimationElement.AnimationType;

/// <summary>The game's scene as the editor holds it: built inactive, its fields set, then activated, which runs Awake.</summary>
public static class GameScene
{
    public static GameObject Build()
    {
        var scene = new GameObject("Scene");
        // Children of an inactive root get no Awake, so no script starts on a half-wired object;
        // all of them wake together at the end of Build.
        scene.SetActive(false);
        Application.productName = "ChatStory";

        // Each character object made by Character is parented under this object.
        var mainLoop = Add<MainLoop>("MainLoop", scene.transform);
        var audio = Add<AudioManager>("Audio", scene.transform);
        audio.MusicSpeaker = audio.gameObject.AddComponent<AudioSource>();
        // Set writes the field by reflection, whether or not it is public, the way the inspector
        // would.
        audio.Set("musicClip", AudioClip.Create("music", 441000, 2, 44100, false));
        // Carries an AudioSource and an EnvironmentalSound, with nothing set on either.
        Obj("Rain", audio.transform, typeof(AudioSource), typeof(EnvironmentalSound));

        var canvas = Obj("Canvas", scene.transform);
        var view = canvas.AddComponent<MainView>();
        var panels = Add<AnimationManager>("Panels", canvas.transform);

        // The character list with a card for each character.
        var list = Panel("CharacterList", panels.transform, Type.FADE, false, true);
        // The list is built open and is the manager's active element, so it is the panel shown at
        // start.
        panels.activeElement = list;
        // Popups are overlays and are closed through CloseOverlayElement, not by opening another
        // panel.
        var profilePopup = Panel("ProfilePopup", panels.transform, Type.SCALE, true);
        var settingsPopup = Panel("SettingsPopup", panels.transform, Type.SLIDE, true);
        settingsPopup.Direction = AnimationElement.SlideDirection.BOTTOM;
        // Btn puts the click-sound listener first, so the sound plays before the popup opens.
        Btn("Profile", list.transform, "My profile", () => panels.OpenElement(profilePopup));
        Btn("Settings", list.transform, "Settings", () => panels.OpenElement(settingsPopup));
        // Each Character call also adds that character's card to the list; the array order, Anna
        // then Leo, is the conversations' order.
        mainLoop.Conversations = new[] {
            Character(mainLoop, list, "Anna", "23", "Stockholm", "Barista", "Art school", "New in town, loves coffee."),
            Character(mainLoop, list, "Leo", "25", "Gothenburg", "Nurse", "Nursing school", "Runs every day, rain or shine."),
        };

        // The chat.
        var chat = Panel("Chat", panels.transform, Type.SLIDE, false);
        chat.Direction = AnimationElement.SlideDirection.RIGHT;
        // OpenChatView(false) closes the conversation held in OpenConversation and shows the list
        // again.
        Btn("Back", chat.transform, "< Back", () => view.OpenChatView(false));
        view.ChatContent = Obj("Messages", chat.transform).transform;
        view.WaitingText = Label("Waiting", chat.transform, "");
        // Two answer buttons with empty labels; the AnswerButton added next lets InitButton set
        // their text and their click target later.
        view.AnswerButtons = new[] { "Answer1", "Answer2" }.Select(n => Btn(n, chat.transform, "").gameObject).ToArray();
        foreach (var button in view.AnswerButtons) button.AddComponent<AnswerButton>();
        // Every conversation gets the same array of buttons, so they all share the two answer
        // buttons.
        foreach (var c in mainLoop.Conversations) c.Set("AnswerButtons", view.AnswerButtons);
        var templates = Obj("Templates", chat.transform);
        // The bubble templates stay hidden under this inactive object; CreateBubble copies one
        // into ChatContent and activates the copy.
        templates.SetActive(false);
        view.FriendBubble = Bubble("Them", templates.transform);
        view.AnswerBubble = Bubble("You", templates.transform);
        view.PendingBubble = Bubble("Typing", templates.transform);
        // The pending flag marks the bubble that CreateBubble uses for any type other than FRIEND
        // and ANSWER, the only one given an AutoCloseTime.
        view.PendingBubble.isPendingBubble = true;
        view.PendingBubble.TextTextField = Label("Dots", view.PendingBubble.transform, "");
        view.ChatView = chat;
        view.CharacterList = list;

        // The ending view, its story revealed under a soft mask.
        var ending = Panel("Ending", panels.transform, Type.FADE, false);
        // The EndingView shares its object with the panel, which is how StartEndingsView finds the
        // AnimationElement to open.
        view.EndingView = ending.gameObject.AddComponent<EndingView>();
        view.EndingView.NameField = Label("Name", ending.transform, "");
        view.EndingView.EndingsUnlockedField = Label("Unlocked", ending.transform, "");
        // The story text sits under an object carrying SoftmaskHackFix.
        var mask = Obj("Mask", ending.transform, typeof(SoftmaskHackFix));
        view.EndingView.StoryField = Add<TextMeshProUGUI>("Story", mask.transform);
        // Continue takes the same path as Back: it closes the open conversation and returns to the
        // list.
        view.EndingView.ContinueButton = Btn("Continue", ending.transform, "Continue", () => view.OpenChatView(false)).gameObject;
        view.EndingView.FadeDuration = 4;

        // The player's profile.
        var profile = profilePopup.gameObject.AddComponent<ProfilePopup>();
        // Each name becomes a child InputField and the profile field of that name with
        // "InputField" in front, so "WorkTitle" fills InputFieldWorkTitle.
        foreach (var field in new[] { "Name", "WorkTitle", "LocationTitle", "UniversityTitle", "BioContainer" })
            profile.Set("InputField" + field, Add<InputField>(field, profilePopup.transform));
        var pictures = Add<ScrollSnap>("Picture", profilePopup.transform);
        // Three pictures under the ScrollSnap, each with an Image and a LayoutElement; page 1 is
        // "Dog".
        profile.Set("ProfilePics", new[] { "Cat", "Dog", "Fox" }.Select(n => Obj(n, pictures.transform, typeof(Image), typeof(LayoutElement))).ToArray());
        Btn("SaveProfile", profilePopup.transform, "Save", profile.SaveButtonClick);
        Btn("CloseProfile", profilePopup.transform, "Close", () => panels.CloseOverlayElement(profilePopup));
        // The main loop holds the profile popup's script.
        mainLoop.profile = profile;

        // Settings.
        var settings = settingsPopup.gameObject.AddComponent<SettingsPopup>();
        // Each Switch's isOn flips when the command loop taps it by name.
        settings.EffectsToggle = Add<Switch>("Effects", settingsPopup.transform);
        settings.MusicToggle = Add<Switch>("Music", settingsPopup.transform);
        settings.NotificationsToggle = Add<Switch>("Notifications", settingsPopup.transform);
        settings.AdsToggle = Add<Switch>("Ads", settingsPopup.transform);
        settings.TimeSkip = Add<Switch>("TimeSkip", settingsPopup.transform);
        settings.LanguageDropdown = Add<Dropdown>("Language", settingsPopup.transform);
        // English is option 0 and Svenska option 1; a change of value passes the new index to
        // SetLanguage.
        settings.LanguageDropdown.options.AddRange(new[] { "English", "Svenska" }.Select(l => new Dropdown.OptionData(l)));
        settings.LanguageDropdown.onValueChanged.AddListener(settings.SetLanguage);
        Btn("ResetProgress", settingsPopup.transform, "Reset progress", settings.ResetProgress);
        Btn("CloseSettings", settingsPopup.transform, "Close", () => panels.CloseOverlayElement(settingsPopup));

        // The survey: two toggle questions, a slider question, then a closing child.
        var surveyPanel = Panel("SurveyPopup", panels.transform, Type.SCALE, true);
        // The survey script is kept on the main loop too, where MainView.Start opens it when
        // Survey.ShouldShow says so.
        var survey = mainLoop.SurveyPopup = surveyPanel.gameObject.AddComponent<SurveyPopup>();
        survey.AnimManager = panels;
        survey.Container = Obj("Container", surveyPanel.transform).transform;
        // Two toggle questions, Question0 and Question1, each a ToggleGroup holding its text and
        // the toggles Option1 to Option3.
        for (int q = 0; q < 2; q++)
        {
            var question = Add<ToggleGroup>("Question" + q, survey.Container);
            // Each survey text component's Parent is the question's transform, including the texts
            // that sit on the toggles.
            Labelled<SurveyQuestionText>("Text", question.transform).Parent = question.transform;
            for (int a = 1; a <= 3; a++)
            {
                var toggle = Add<Toggle>("Option" + a, question.transform);
                toggle.group = question;
                Labelled<SurveyQuestionAlternative>("Text", toggle.transform).Parent = question.transform;
            }
        }
        // The slider question also carries a ToggleGroup, like the toggle questions, with its
        // text, prefix, slider and suffix as children.
        var sliderQuestion = Obj("Question2", survey.Container, typeof(ToggleGroup)).AddComponent<SurveyQuestionSlider>();
        Labelled<SurveyQuestionText>("Text", sliderQuestion.transform).Parent = sliderQuestion.transform;
        Labelled<SurveyQuestionPrefix>("Prefix", sliderQuestion.transform).Parent = sliderQuestion.transform;
        sliderQuestion.slider = Add<Slider>("Score", sliderQuestion.transform);
        // The slider runs from the default minimum 0 to 10, and its value text starts at "0".
        sliderQuestion.slider.maxValue = 10;
        sliderQuestion.sliderValueText = Label("Value", sliderQuestion.transform, "0");
        Labelled<SurveyQuestionSuffix>("Suffix", sliderQuestion.transform).Parent = sliderQuestion.transform;
        // An empty child after the three questions.
        Obj("End", survey.Container);
        // Btn's listener runs OnSubmit after the click sound.
        Btn("Submit", surveyPanel.transform, "Submit", survey.OnSubmit);
        Btn("CloseSurvey", surveyPanel.transform, "Close", () => panels.CloseOverlayElement(surveyPanel));

        // The tutorial, its two steps playing in turn, and a greeting that closes by itself.
        var tutorial = Panel("Tutorial", panels.transform, Type.FADE, true);
        // Two closed step panels scale in as the tutorial's child elements.
        tutorial.ChildElements = new[] { "Step1", "Step2" }.Select(s => Panel(s, tutorial.transform, Type.SCALE, false)).ToArray();
        Label("Text", tutorial.ChildElements[0].transform, "Tap a card to see a profile.");
        Label("Text", tutorial.ChildElements[1].transform, "Tap it again to chat.");
        Btn("CloseTutorial", tutorial.transform, "Got it", () => panels.CloseOverlayElement(tutorial));
        // MainView.Start opens this tutorial when no saved state exists.
        mainLoop.Set("TutorialPopup", tutorial);
        // The greeting is built open and closes itself once its StayTime of 1 has passed.
        var greeting = Panel("Greeting", panels.transform, Type.FADE, true, true);
        greeting.AutoClose = true;
        greeting.StayTime = 1;
        Label("Text", greeting.transform, "Welcome!");

        // This runs Awake on every component built above.
        scene.SetActive(true);
        return scene;
    }

    /// <summary>
    /// The object is made with Conversation alone, and its CharacterProfile is taken from the same
    /// object, so both are found on it.
    /// </summary>
    static Conversation Character(MainLoop mainLoop, AnimationElement list, string name, string age, string location, string work, string education, string bio)
    {
        var character = Obj(name, mainLoop.transform, typeof(Conversation)).GetComponent<CharacterProfile>();
        character.Name = name;
        character.Age = age;
        character.Location = location;
        character.Work = work;
        character.Education = education;
        // The card is the button named after the character on the list; the cast below needs its
        // transform to be a RectTransform.
        character.ProfileButton = Add<Button>(name, list.transform);
        var card = character.ProfileButton.transform;
        character.CharacterRoot = (RectTransform)card;
        character.NameField = Label("Name", card, "");
        character.AgeSexLocationField = Label("Info", card, "");
        // CompletedEndings is set by reflection to a "Count" label under an "Endings" child of the
        // card.
        character.Set("CompletedEndings", Label("Count", Obj("Endings", card).transform, ""));
        character.Notification = Label("Badge", card, "New messages").gameObject;
        character.UIGroup = Obj("Profile", card, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        // The details under this group start at alpha 0, so Program.Show leaves them out until the
        // alpha is raised.
        character.UIGroup.alpha = 0;
        Label("Work", character.UIGroup.transform, work);
        Label("Education", character.UIGroup.transform, education);
        character.Bio = Add<TextMeshProUGUI>("Bio", character.UIGroup.transform);
        character.Bio.text = bio;
        // The caller wants the Conversation, found on the same object as the profile.
        return character.GetComponent<Conversation>();
    }

    static T Labelled<T>(string name, Transform parent) where T : Component
    {
        // The returned component shares its object with a Text.
        return Obj(name, parent, typeof(Text), typeof(T)).GetComponent<T>();
    }

    static ChatBubble Bubble(string name, Transform parent)
    {
        // The bubble's frame is its own transform, and its text is a child of the same name.
        var bubble = Add<ChatBubble>(name, parent);
        bubble.Frame = bubble.transform;
        bubble.Curve = AnimationCurve.Linear(0, 0, 1, 1);
        bubble.TextField = Add<TextMeshProUGUI>(name, bubble.transform);
        return bubble;
    }
}

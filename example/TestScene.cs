/*
 * Builds a small scene for testing one conversation: a main loop with both characters'
 * conversations, a ConversationTestScene on the first, hidden text templates for questions,
 * answers, wait times and answer buttons, a hidden ending panel, and a Start button that calls
 * Initialize. As with the game scene, the root stays inactive until every field is set, and
 * activating it runs Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using static Editor;

/// <summary>The conversation test scene as the editor holds it: one character's encounter with plain templates and a start button.</summary>
public static class TestScene
{
    public static GameObject Build()
    {
        var scene = new GameObject("Scene");
        scene.SetActive(false);
        Application.productName = "ChatStoryTestScene";

        var mainLoop = Add<MainLoop>("MainLoop", scene.transform);
        // The story files hold two characters, so the parser needs both conversations.
        mainLoop.Conversations = new[] { Character("Anna", mainLoop), Character("Leo", mainLoop) };
        // The test script sits on Anna's object.
        var test = mainLoop.Conversations[0].gameObject.AddComponent<ConversationTestScene>();

        var canvas = Obj("Canvas", scene.transform);
        var feedGroup = Obj("FeedGroup", Obj("Feed", canvas.transform).transform);
        var answerGroup = Obj("Answers", canvas.transform);
        var endingPanel = Obj("EndingPanel", canvas.transform);
        // The ending panel starts hidden.
        endingPanel.SetActive(false);
        // Set returns its target, so each call writes one more field of the test script.
        test.Set("Question", Template("Question", feedGroup.transform))
            .Set("Answer", Template("Answer", feedGroup.transform))
            .Set("WaitTime", Template("WaitTime", feedGroup.transform))
            .Set("FeedGroup", feedGroup)
            .Set("AnswerButton", Template("AnswerButton", answerGroup.transform, typeof(Button)))
            .Set("AnswerButtonGroup", answerGroup)
            .Set("EndingText", Label("EndingText", endingPanel.transform, ""));
        // Nothing starts until Start is tapped, which calls Initialize.
        Btn("Start", canvas.transform, "Start", test.Initialize);

        scene.SetActive(true);
        return scene;
    }

    static Conversation Character(string name, MainLoop mainLoop)
    {
        // All of the profile's UI sits under one inactive "Profile" child, so none of it is ever
        // shown.
        var profile = Obj(name, mainLoop.transform, typeof(Conversation)).GetComponent<CharacterProfile>();
        var hidden = Obj("Profile", profile.transform, typeof(CanvasGroup));
        hidden.SetActive(false);
        // The name and the age, sex and location share one Text.
        profile.NameField = profile.AgeSexLocationField = Label("Text", hidden.transform, "");
        profile.Set("CompletedEndings", Label("Count", Obj("Endings", hidden.transform).transform, ""));
        profile.ProfileButton = Add<Button>("Button", hidden.transform);
        profile.UIGroup = hidden.GetComponent<CanvasGroup>();
        profile.Notification = Label("Badge", hidden.transform, "").gameObject;
        return profile.GetComponent<Conversation>();
    }

    /// <summary>
    /// A template is an inactive object with an empty "Text" label as its child, plus any given
    /// components.
    /// </summary>
    static GameObject Template(string name, Transform parent, params System.Type[] components)
    {
        var template = Obj(name, parent, components);
        Label("Text", template.transform, "");
        template.SetActive(false);
        return template;
    }
}

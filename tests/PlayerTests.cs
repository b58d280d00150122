/*
 * Checks the player-facing systems: the profile form kept across a restart and used in chat
 * greetings, the settings switches and the progress reset, the audio pool and the volume chain,
 * and the rule of one main panel at a time with overlays and queued requests. Whatever must
 * survive a restart goes through PlayerPrefs and save files in the test's own home folder. The
 * pool size is read through reflection.
 */
using System.Collections.Generic;
using System.Linq;
using SevenTeensProto;
using UnityEngine;
using Xunit;

/// <summary>The profile, settings, sound and panels.</summary>
public class PlayerTests : Game
{
    [Fact]
    public void TheProfileIsSavedShownAgainAndItsNameUsedInChats()
    {
        Start(1.5f);
        Do("tap CloseTutorial");
        Engine.Run(1);
        Do("tap Profile");
        // The profile fields start empty on a fresh home folder.
        RunUntilShown("Name: []");
        // Lets the profile panel settle before anything is typed into its fields.
        Engine.Run(0.5f);
        Do("type Name Sam", "type WorkTitle Pilot", "type LocationTitle Oslo", "type UniversityTitle Tech", "type BioContainer Hi there", "choose Picture 2", "tap SaveProfile", "quit");

        Start(1.5f);
        Do("tap Profile");
        RunUntilShown("Name: [Sam]");
        // Picture choice 2 is shown back as Fox, and the saved name Sam later fills the chat
        // greeting.
        Assert.Contains("WorkTitle: [Pilot]\nLocationTitle: [Oslo]\nUniversityTitle: [Tech]\nBioContainer: [Hi there]\nPicture: Fox", Screen);
        Do("tap CloseProfile");
        Engine.Run(1);
        OpenChat("Anna");
        RunUntilShown("Them: Hi Sam! I'm Anna");
    }

    [Fact]
    public void SettingsSwitchesAreSavedAndResetProgressStartsOver()
    {
        var log = new List<string>();
        // Collects log lines so that settings effects with no visible state can be checked by
        // their messages.
        Application.logMessageReceived += (text, trace, type) => log.Add(text);
        Start(1.5f);
        // Gives the second character points and a completed ending, so the reset has something to
        // clear.
        MainLoop.Instance.Conversations[1].conversationScore.ReportScore(new float[] { 2, 0, 0, 0 });
        MainLoop.Instance.Conversations[1].GetComponent<CharacterProfile>().SaveCompletedEndings(0);
        // Keeps the old encounter list so the test can prove that the reset replaced it instead of
        // editing it.
        var oldState = State.Encounters;
        Do("tap CloseTutorial");
        Engine.Run(1);
        Do("tap Settings");
        RunUntilShown("[TimeSkip: off]");
        Engine.Run(0.5f);
        // Each switch is tapped once; language choice 1 logs "Language 2".
        Do("tap Effects", "tap Music", "tap Notifications", "tap Ads", "tap TimeSkip", "choose Language 1", "tap ResetProgress");

        Assert.Equal(0, AudioManager.Instance.fxVolume);
        Assert.Equal(0, AudioManager.Instance.MusicSpeaker.volume);
        Assert.True(MainLoop.Instance.isDebug);
        Assert.Contains("Language set to: Language 2", log);
        Assert.Contains("EventTracker: ResetProgress", log);
        Assert.Contains("EtceteraAndroid.cancelAllNotifications", log);
        // With notifications switched off, a new schedule request writes no id into the device
        // notices.
        LocalPushWrapper.ScheduleNotice(NoticeType.NOTICE_WAIT, System.DateTime.Now.AddHours(1), "x");
        Assert.DoesNotContain("\"id\"", DeviceNotices);
        Assert.NotSame(oldState, State.Encounters);
        Assert.Equal(new float[4], MainLoop.Instance.Conversations[1].conversationScore.GetScore());
        Assert.False(MainLoop.Instance.Conversations[1].GetComponent<CharacterProfile>().HasEnding());

        Do("quit");
        Start(0.5f);
        Do("tap Settings");
        // After a restart, the switches read back as saved: effects, music and notifications off,
        // ads on.
        RunUntilShown("[Effects: off]\n[Music: off]\n[Notifications: off]\n[Ads: on]");
        Do("tap Music");
        // Tapping Music again brings the music volume back to 0.25, the same starting volume the
        // sound test sees.
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("MusicVolume"));
    }

    /// <summary>
    /// Counts the speakers waiting in the private pool; a speaker in use is out of the list until
    /// its clip ends.
    /// </summary>
    static int PooledSpeakers { get { return ((List<Speaker>)typeof(AudioManager).GetField("speakers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(AudioManager.Instance)).Count; } }

    [Fact]
    public void SoundPlaysOnPooledSpeakersAndFollowsTheVolumes()
    {
        Start();
        var music = AudioManager.Instance.MusicSpeaker;
        Assert.True(music.isPlaying && music.loop);
        Assert.Equal(0.25f, music.volume);
        Assert.Equal(30, PooledSpeakers);

        Do("tap Settings");
        // A tap plays the click on a single pooled source with its pitch between 0.5 and 1.5,
        // which drops the pool from 30 to 29 until the clip ends.
        var playing = Object.FindObjectsOfType<AudioSource>().Single(s => s.isPlaying && s != music);
        Assert.Equal("click", playing.clip.name);
        Assert.InRange(playing.pitch, 0.5f, 1.5f);
        Assert.Equal(29, PooledSpeakers);
        RunUntil(() => PooledSpeakers == 30, 1);
        Assert.False(playing.isPlaying);

        var rain = Get<AudioSource>("Rain");
        // The effect volume sets Rain to 0.5.
        AudioManager.Instance.ChangeEffectVolume(0.5f);
        Assert.Equal(0.5f, rain.volume);
        // Each KeypadMinus lowers the master volume by 0.1, so two presses give 0.8 and every
        // source scales by it: Rain 0.5 × 0.8 = 0.4, music 0.25 × 0.8 = 0.2.
        Do("key KeypadMinus", "key KeypadMinus");
        Assert.Equal(0.8f, AudioManager.Instance.masterVolume, 3);
        Assert.Equal(0.4f, rain.volume, 3);
        Assert.Equal(0.2f, music.volume, 3);
        // Three presses of KeypadPlus would reach 1.1, but the master volume stops at 1.
        Do("key KeypadPlus", "key KeypadPlus", "key KeypadPlus");
        Assert.Equal(1f, AudioManager.Instance.masterVolume);
    }

    [Fact]
    public void PanelsOpenOneMainPanelAtATimeWithOverlaysOnTopAndQueues()
    {
        Start(0.5f);
        var panels = AnimationManager.Instance;
        var tutorial = Get<AnimationElement>("Tutorial");
        var step1 = Get<AnimationElement>("Step1");
        // The steps are the tutorial's, not main panels that the manager switches off.
        Assert.False(tutorial.gameObject.activeSelf);
        Assert.True(step1.gameObject.activeSelf);
        // Each step plays after the one before it, and the tutorial settles after its steps.
        RunUntil(() => tutorial.ChildElements[1].isAnimating, 3);
        Assert.True(step1.IsActive && step1.transform.localScale == Vector3.one);
        Assert.False(tutorial.IsActive);
        Assert.False(Get<AnimationElement>("Greeting").gameObject.activeSelf);

        var list = MainView.Instance.CharacterList;
        var chat = MainView.Instance.ChatView;
        var settings = Get<AnimationElement>("SettingsPopup");
        var ending = MainView.Instance.EndingView.GetComponent<AnimationElement>();
        RunUntil(() => tutorial.IsActive);
        // Settings opens as an overlay over the list, which stays active underneath.
        panels.OpenElement(settings);
        RunUntil(() => settings.isAnimating);
        // A close tapped while the popup slides in is dropped.
        panels.CloseOverlayElement(settings);
        RunUntil(() => settings.transform.localPosition == Vector3.zero);
        Engine.Run(0.1f);
        Assert.True(settings.IsActive && settings.gameObject.activeSelf && list.IsActive);

        // Opening the chat first animates the list out, and the chat waits until that is done.
        panels.OpenElement(chat);
        RunUntil(() => list.isAnimating);
        Assert.False(chat.isAnimating);
        // Both requests are made during the switch; once the chat is up, the list, the tutorial
        // and the settings overlay are all closed.
        panels.OpenElement(settings);
        panels.OpenElement(ending, true);
        RunUntil(() => chat.IsActive);
        Assert.False(list.IsActive || list.gameObject.activeSelf || tutorial.IsActive || settings.IsActive);
        Assert.Equal(Vector3.zero, chat.transform.localPosition);
        // The queued main panel waits for the chat to settle, then closes it.
        RunUntil(() => ending.IsActive);
        Assert.False(chat.gameObject.activeSelf);
        Assert.Same(ending, panels.activeElement);

        // A shown panel with no out animation, or a hidden one, still closes.
        ending.OutAnimation = AnimationElement.AnimationType.NONE;
        panels.OpenElement(chat);
        RunUntil(() => chat.IsActive);
        Assert.False(ending.IsActive || ending.gameObject.activeSelf);
        // The chat object is switched off by hand before the list is opened, and the chat is still
        // marked inactive afterwards.
        chat.gameObject.SetActive(false);
        panels.OpenElement(list);
        RunUntil(() => list.IsActive);
        Assert.False(chat.IsActive);
    }
}

/*
 * Keeps one audio manager alive across scene loads. The first instance claims the static slot, and
 * later copies destroy themselves. Sound effects play on a pool of Speaker objects: PlayClip takes
 * an idle speaker out of the list, and the speaker hands itself back through ReturnSpeaker once
 * its clip ends. Music loops on one AudioSource. Volume changes push master times music or master
 * times effect level to the music source and to every registered EnvironmentalSound. The three
 * levels are stored in PlayerPrefs, and Awake reads them back.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public AudioSource MusicSpeaker;
    private Speaker tmpSpeaker;
    private GameObject speakerPrefab;
    /// <summary>
    /// Set by the first Awake, so Instance returns null until some AudioManager has woken.
    /// </summary>
    private static AudioManager _instance;

    #region Properties 
    [SerializeField] private AudioClip musicClip;
    /// <summary>
    /// LoadVolumes in Awake overwrites these three fields with saved values or its own fallbacks,
    /// so values set here or in the inspector are replaced.
    /// </summary>
    public float musicVolume = 0.25f;
    public float fxVolume = 1f;
    public float masterVolume = 1f;

    /// <summary>
    /// Idle speakers only: PlayClip removes one while it plays and ReturnSpeaker adds it back.
    /// </summary>
    private List<Speaker> speakers = new List<Speaker>();
    private List<EnvironmentalSound> enviroSpeaker = new List<EnvironmentalSound>();

    public static AudioManager Instance
    {
        get { return _instance; }
    }
    #endregion

    #region Mono
    void Awake()
    {
        // Destroy takes effect only at the end of the frame, so the return keeps the duplicate
        // from taking over _instance or reloading volumes.
        if(_instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        _instance = this;
        DontDestroyOnLoad(this);
        LoadVolumes();
    }

    void Start()
    {
        // Runs after Awake, so the pool of 30 exists before music starts; MusicSpeaker must be
        // assigned.
        PoolSpeakers();
        PlayMusic(musicClip);
    }
    #endregion

    #region Public
    /// <summary>
    /// Tops up the pool when fewer than two speakers are idle. With one idle, the list grows to 31
    /// and the clip plays on the old speaker at index 0, at master times fx volume, e.g. 0.5 × 0.8
    /// = 0.4.
    /// </summary>
    public void PlayClip(AudioClip clip)
    {
        // Make sure that we always have at least two speakers ready
        if (speakers.Count < 2)
            PoolSpeakers();

        if(speakers.Count > 0)
        {
            tmpSpeaker = speakers[0]; // Retrieve speaker from list
            speakers.Remove(tmpSpeaker); // Remove from pool

            tmpSpeaker.Play2DClip(clip, this.masterVolume * this.fxVolume); // Play clip on speaker
        }
    }

    /// <summary>
    /// pitchIN is the random pitch spread handed to the speaker, so 0.5 gives a pitch between 0.5
    /// and 1.5.
    /// </summary>
    public void PlayClip(AudioClip clip, float pitchIN)
    {
        // Make sure that we always have at least two speakers ready
        if (speakers.Count < 2)
            PoolSpeakers();

        if (speakers.Count > 0)
        {
            tmpSpeaker = speakers[0]; // Retrieve speaker from list
            speakers.Remove(tmpSpeaker); // Remove from pool

            tmpSpeaker.Play2DClip(clip, this.masterVolume * this.fxVolume, pitchIN); // Play clip on speaker
        }
    }

    public void PlayMusic(AudioClip clip)
    {
        this.MusicSpeaker.clip = clip;
        this.MusicSpeaker.Play();
        this.MusicSpeaker.volume = this.masterVolume * this.musicVolume;
        this.MusicSpeaker.loop = true;
    }

    /// <summary>
    /// The Contains check keeps a speaker from being listed twice and then handed two clips at
    /// once.
    /// </summary>
    public void ReturnSpeaker(Speaker s)
    {
        if(!speakers.Contains(s))
        {
            speakers.Add(s);
        }
    }

    void PoolSpeakers()
    {
        // Every call builds a template object parented here, clones it and then destroys it.
        this.speakerPrefab = new GameObject();
        this.speakerPrefab.name = "speaker";
        this.speakerPrefab.AddComponent<Speaker>();
        var source = this.speakerPrefab.AddComponent<AudioSource>();
        // 0 makes the template fully non-positional; the play methods later set their own blend.
        source.spatialBlend = 0;

        this.speakerPrefab.transform.parent = this.gameObject.transform;

        // Create 30 speakers
        for (int i = 0; i < 30; i++)
        {
            // Speaker.Awake on each clone finds the copied AudioSource. On the template, Speaker
            // was added before AudioSource, so the template's own Speaker is not used.
            this.tmpSpeaker = Instantiate(this.speakerPrefab, Vector3.zero, Quaternion.identity).GetComponent<Speaker>();

            // Init gives each clone its manager before any play, which ReturnToManager relies on.
            this.tmpSpeaker.gameObject.transform.parent = this.transform;

            // Initialize script manager
            this.tmpSpeaker.Init(this);

            // Add speaker to list
            this.speakers.Add(this.tmpSpeaker);
        }

        Destroy(this.speakerPrefab);
    }

    /// <summary>
    /// Register a speaker to be able to receive updates for global volume changes
    /// </summary>
    /// <param name="enIN">Speaker to register</param>
    public void RegisterEnvironmentalSpeaker(EnvironmentalSound enIN)
    {
        // Registering is idempotent, and the current volume is applied at once so a new source
        // matches the present levels.
        if(!this.enviroSpeaker.Contains(enIN))
        {
            this.enviroSpeaker.Add(enIN);
        }
        enIN.SetVolume(this.masterVolume * this.fxVolume);
    }

    /// <summary>
    /// Unregister speaker, will no longer receive updates for global volume changes
    /// </summary>
    /// <param name="enIN">Speaker to unregister</param>
    public void UnRegisterEnvironmentalSpeaker(EnvironmentalSound enIN)
    {
        if(this.enviroSpeaker.Contains(enIN))
        {
            this.enviroSpeaker.Remove(enIN);
        }
    }
    #endregion

    #region Volume Functions
    /// <summary>
    /// No clamping here, unlike the debug keys; every change also writes all three levels to
    /// PlayerPrefs.
    /// </summary>
    public void ChangeMasterVolume(float f)
    {
        this.masterVolume = f;
        this.UpdateSpeakerVolume();
        this.SaveVolumes();
    }
    public void ChangeMusicVolume(float f)
    {
        this.musicVolume = f;
        this.UpdateSpeakerVolume();
        this.SaveVolumes();
    }
    public void ChangeEffectVolume(float f)
    {
        this.fxVolume = f;
        this.UpdateSpeakerVolume();
        this.SaveVolumes();
    }
    void UpdateSpeakerVolume()
    {
        for (int i = 0; i < this.enviroSpeaker.Count; i++)
        {
            // Skips entries that compare equal to null, such as destroyed objects.
            if(this.enviroSpeaker[i] != null)
            {
                this.enviroSpeaker[i].SetVolume(this.masterVolume * this.fxVolume);
            }
        }
        this.MusicSpeaker.volume = this.masterVolume * this.musicVolume;
    }
    #endregion

    #region Temp DEBUG
    void Update()
    {
        // The keypad steps master by 0.1 and clamps it to 0–1, e.g. 0.95 + 0.1 = 1.05 → 1. These
        // changes are not saved.
        if(Input.GetKeyDown(KeyCode.KeypadPlus))
        {
            masterVolume += 0.1f;
            masterVolume = Mathf.Clamp(masterVolume, 0, 1f);
            UpdateSpeakerVolume();
        }
        if (Input.GetKeyDown(KeyCode.KeypadMinus))
        {
            masterVolume -= 0.1f;
            masterVolume = Mathf.Clamp(masterVolume, 0, 1f);
            UpdateSpeakerVolume();
        }
    }
    #endregion


    /// <summary>
    /// Keys must match those read in LoadVolumes; Save writes them to disk right away.
    /// </summary>
    void SaveVolumes()
    {
        PlayerPrefs.SetFloat("MasterVolume", this.masterVolume);
        PlayerPrefs.SetFloat("MusicVolume", this.musicVolume);
        PlayerPrefs.SetFloat("FXVolume", this.fxVolume);
        PlayerPrefs.Save();
    }

    void LoadVolumes()
    {
        this.masterVolume = PlayerPrefs.GetFloat("MasterVolume", 1f);
        this.musicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.25f);
        this.fxVolume = PlayerPrefs.GetFloat("FXVolume", 1f);
    }
}

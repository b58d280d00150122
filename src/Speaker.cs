/*
 * One pooled sound player. Each play method sets up its AudioSource, plays the clip and schedules
 * a return to the manager after the clip length plus 0.1 s. Init must run before the first return,
 * because ReturnToManager calls the stored manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Speaker : MonoBehaviour
{
    #region Properties
    private AudioManager myManager;
    private AudioSource mySource;
    #endregion

    #region Mono
    void Awake()
    {
        this.mySource = GetComponent<AudioSource>();
    }
    #endregion

    #region Public
    public void Play3DClip(AudioClip clipIN, float vol)
    {
        // Set necessary data and play clip
        this.mySource.clip = clipIN;
        this.mySource.volume = vol;
        this.mySource.pitch = 1f;
        // The 3D variants are mostly positional at 0.96 blend; the 2D ones use 0.1.
        this.mySource.spatialBlend = 0.96f;
        this.mySource.Play();

        // Return to manager when finished using
        float duration = clipIN.length + 0.1f;
        StartCoroutine(this.ReturnSpeaker(duration));
    }

    public void Play3DClip(AudioClip clipIN, float vol, float pitchIN)
    {
        // Set necessary data and play clip
        this.mySource.clip = clipIN;
        this.mySource.volume = vol;
        // Random.Range on floats includes both ends, so pitchIN 0.5 gives a pitch from 0.5 to 1.5.
        this.mySource.pitch = 1f + (UnityEngine.Random.Range(-pitchIN, pitchIN));
        this.mySource.spatialBlend = 0.96f;
        this.mySource.Play();

        // Return to manager when finished using
        float duration = clipIN.length + 0.1f;
        StartCoroutine(this.ReturnSpeaker(duration));
    }

    public void Play2DClip(AudioClip clipIN, float vol)
    {
        // Set necessary data and play clip
        this.mySource.clip = clipIN;
        this.mySource.volume = vol;
        this.mySource.pitch = 1f;
        this.mySource.spatialBlend = 0.1f;
        this.mySource.Play();

        // Return to manager when finished using
        float duration = clipIN.length + 0.1f;
        StartCoroutine(this.ReturnSpeaker(duration));
    }

    public void Play2DClip(AudioClip clipIN, float vol, float pitchIN)
    {
        // Set necessary data and play clip
        this.mySource.clip = clipIN;
        this.mySource.volume = vol;
        this.mySource.pitch = 1f + (UnityEngine.Random.Range(-pitchIN, pitchIN));
        this.mySource.spatialBlend = 0.1f;
        this.mySource.Play();

        // Return to manager when finished using
        float duration = clipIN.length + 0.1f;
        StartCoroutine(this.ReturnSpeaker(duration));
    }

    IEnumerator ReturnSpeaker(float duration)
    {
        yield return new WaitForSeconds(duration);

        ReturnToManager();
    }

    /// <summary>
    /// Stops the source and recentres the speaker before it becomes idle again.
    /// </summary>
    void ReturnToManager()
    {
        this.mySource.Stop();
        this.transform.position = Vector3.zero;

        myManager.ReturnSpeaker(this);
    }
    #endregion

    #region Setup 
    public void Init(AudioManager manIN)
    {
        this.myManager = manIN;
    }
    #endregion

}

/*
 * Ties an AudioSource's volume to the manager's master and effect levels, registering while
 * enabled; AudioManager.Instance must already exist.
 */
using UnityEngine;

public class EnvironmentalSound : MonoBehaviour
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

    private void OnEnable()
    {
        AudioManager.Instance.RegisterEnvironmentalSpeaker(this);
    }

    private void OnDisable()
    {
        AudioManager.Instance.UnRegisterEnvironmentalSpeaker(this);
    }
    #endregion

    #region Public
    public void SetVolume(float f)
    {
        this.mySource.volume = f;
    }
    #endregion
}

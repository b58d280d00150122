/*
 * Plays its button clip through the shared audio manager with a 0.5 pitch spread, skipping when
 * either is missing.
 */
using UnityEngine;

public class ButtonClick : MonoBehaviour
{

    #region Properties
    [SerializeField] private AudioClip buttonSound;
    #endregion

    #region Public
    public void PlayButtonSound()
    {
        if(AudioManager.Instance != null && buttonSound != null)
        {
            AudioManager.Instance.PlayClip(buttonSound, 0.5f);
        }
    }
    #endregion
}

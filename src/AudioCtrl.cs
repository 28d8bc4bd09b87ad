using UnityEngine;

public class AudioCtrl : MonoBehaviour
{
    public static AudioCtrl Instance { get; private set; }

    private const string KeyEnableEffect = "AudioCtrl_KeyEnableEffect";

    public AudioClip shoot;

    public AudioClip merge;

    private AudioSource audioSource;

    void Awake() {
        Instance = this;
        audioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Plays through this object's AudioSource while effects are on. Every caller passes -1 as
    /// channel, the one source there is.
    /// </summary>
    public void PlayEffect(AudioClip clip, int channel) {
        if (!IsEnableEffect()) {
            return;
        }
        audioSource.PlayOneShot(clip);
    }

    /// <summary>
    /// On until switched off.
    /// </summary>
    public bool IsEnableEffect() {
        return PlayerPrefs.GetInt(KeyEnableEffect, 1) == 1;
    }

    public void SetEnableEffect(bool enable) {
        PlayerPrefs.SetInt(KeyEnableEffect, enable ? 1 : 0);
    }
}

/*
 * Keeps the pause menu's two sound icons matched to the effect-sound setting, resyncing on every
 * enable and after each toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuPauseCtrl : MonoBehaviour
{
    public Image soundOnImg, soundOffImg;
   
    private void OnEnable()
    {
        UpdateSoundDisplay();
    }

    public void OnTouchBtnSound()
    {
        AudioCtrl.Instance.SetEnableEffect(!AudioCtrl.Instance.IsEnableEffect());
        UpdateSoundDisplay();
    }

    private void UpdateSoundDisplay()
    {
        soundOnImg.enabled = AudioCtrl.Instance.IsEnableEffect();
        soundOffImg.enabled = !AudioCtrl.Instance.IsEnableEffect();
    }
}

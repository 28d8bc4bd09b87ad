/*
 * Fills the game-over screen with the score and stored record, then reveals it behind a cover
 * fade. The DOTween sequence fades the cover in over 0.5 s and waits another 0.4 s when
 * isDelayForAds is set. It then offers the rate dialog or an interstitial ad, shows the content
 * and fades the cover out. Escape restarts the game unless the rate dialog is open.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MenuGameOverCtrl : MonoBehaviour
{
    public Text scoreTxt, recordTxt;
    public Image soundOnImg, soundOffImg;
    public Image cover;
    public GameObject container;
    public MenuRateCtrl rateDialog;


    private void Update()
    {
        // The rate dialog check stops Escape from restarting while the player is still answering
        // it.
        if (Input.GetKeyDown(KeyCode.Escape) && !rateDialog.gameObject.activeSelf)
        {
            BattleCtrl.Instance.OnClickRestart();
        }
    }
    public void Show(int scoreVal, bool isDelayForAds)
    {
        container.SetActive(false);
        cover.gameObject.SetActive(true);
        DOTween.Sequence().Append(cover.DOFade(1, 0.5f)).AppendInterval(isDelayForAds ? 0.4f : 0).AppendCallback(() =>
           {
               // The rate prompt takes priority, so no interstitial shows on the same run. Play
               // counts 10 and 20 qualify, and so does 0 because 0 % 10 == 0.
               if (Setting.GetPlayCount() % Setting.PlayCountToRate == 0 && !SocialUtil.IsRated() && !SocialUtil.IsNeverRate())
               {
                   rateDialog.Show();
               }
               else if (Setting.IsEnoughPlayToShowAds() &&!Purchaser.Instance.IsBoughtRemoveAds() && AdCtrl.Instance.IsInterstitialLoaded())
               {
                   AdCtrl.Instance.ShowInterstitial();
               }
               container.SetActive(true);
           }).Append(cover.DOFade(0, 0.5f)).AppendCallback(() =>
            {
                cover.gameObject.SetActive(false);
            });

        // The texts are filled at once, while the cover is still fading in and hiding them.
        scoreTxt.text = "" + scoreVal;
        recordTxt.text = "" + Setting.GetRecord();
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

    public void OnTouchBtnRate()
    {
        SocialUtil.Rate();
    }
}

/*
 * Rate prompt with rate, later and never choices, where both "later" and "never" close it and may
 * then show an interstitial ad.
 */
using UnityEngine;

public class MenuRateCtrl : MonoBehaviour
{
    public GameObject neverRateBtn;
    public void Show()
    {
        // The counter increases before the check, so the never button appears on the 3rd, 6th and
        // 9th showing.
        SocialUtil.IncreaseRateDialogDisplayNum();
        neverRateBtn.SetActive(SocialUtil.ShouldDisplayNeverRateBtn());
        gameObject.SetActive(true);
    }

    void Close()
    {
        gameObject.SetActive(false);
    }

    void ShowAds()
    {
        if (Setting.IsEnoughPlayToShowAds() && !Purchaser.Instance.IsBoughtRemoveAds() && AdCtrl.Instance.IsInterstitialLoaded())
        {
            AdCtrl.Instance.ShowInterstitial();
        }
    }
    public void OnClickRate()
    {
        Close();
        SocialUtil.Rate();
    }

    public void OnClickLater()
    {
        Close();
        ShowAds();
    }

    public void OnClickNever()
    {
        SocialUtil.NeverRate();
        Close();
        ShowAds();
    }
}

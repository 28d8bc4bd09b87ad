/*
 * Runs the timed "continue?" offer shown when a round is lost, letting the player watch a rewarded
 * video to revive. OnEnable registers for the reward event, resets the timer and starts a staged
 * reveal that fades in the background, then the revive button, then the close button. The reveal
 * starts two coroutines: one steps a whole-second counter and one drains the timer image. Both
 * freeze while waitingPanel is active, so a running video stops the countdown. The menu closes
 * through ContinueGame (from the reward event or the yes button) or through EndGame (timeout or
 * close button), and either path deactivates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuContinueCtrl : MonoBehaviour
{
    /// <summary>
    /// Both revive variants; OnEnable shows only the one picked as reviveBtn.
    /// </summary>
    public GameObject withAdsBtn, freeAdsBtn;
    public GameObject waitingPanel;
    public Image filledTimerImage;
    public GameObject noAdsToShow;
    public GameObject bg, closeBtn;
    /// <summary>
    /// Countdown length in seconds, shared by the integer counter and the fill image.
    /// </summary>
    private const int TimeCount = 10;
    private int counterValue;
    private GameObject reviveBtn;
    private void OnEnable()
    {
        // Paired with the removal in OnDisable; hiding the menu in ContinueGame or EndGame
        // triggers OnDisable and unsubscribes it.
        EventCtrl.Instance.AddListener("VideoAdsRewarded", OnEvent_VideoRewarded);
        // With the flag false, withAdsBtn is shown and becomes reviveBtn while freeAdsBtn stays
        // hidden.
        var useRewardAds = false;
        freeAdsBtn.SetActive(useRewardAds);
        withAdsBtn.SetActive(!useRewardAds);
        reviveBtn = useRewardAds ? freeAdsBtn : withAdsBtn;
        waitingPanel.SetActive(false);
        noAdsToShow.SetActive(false);

        filledTimerImage.fillAmount = 1;

        SetCounter(TimeCount);
        StartCoroutine(CoroutineAnimateShow());

    }

    private void OnDisable()
    {
        EventCtrl.Instance.RemoveListener("VideoAdsRewarded", OnEvent_VideoRewarded);
    }

    /// <summary>
    /// The waits stack: the background appears after 0.5 s, the revive button and timers at 1.1 s,
    /// and the close button at 1.9 s.
    /// </summary>
    IEnumerator CoroutineAnimateShow()
    {
        bg.SetActive(false);
        reviveBtn.SetActive(false);
        closeBtn.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        bg.SetActive(true);
        // Opacity is set to zero before each FadeUI call so the element does not flash fully
        // visible before its fade.
        ActionUtil.SetUIOpacity(bg, 0);
        ActionUtil.FadeUI(this, bg, 0.2f, 1, 0);
        yield return new WaitForSeconds(0.6f);
        filledTimerImage.transform.parent.gameObject.SetActive(true);
        reviveBtn.SetActive(true);
        ActionUtil.SetUIOpacity(reviveBtn, 0);
        ActionUtil.FadeUI(this, reviveBtn, 0.2f, 1, 0);
        StartCoroutine(CoroutineCounting());
        StartCoroutine(CoroutineFillTimerImage());
        yield return new WaitForSeconds(0.8f);
        closeBtn.SetActive(true);
        ActionUtil.SetUIOpacity(closeBtn, 0);
        ActionUtil.FadeUI(this, closeBtn, 0.2f, 1, 0);
    }

    private IEnumerator CoroutineCounting()
    {
        // Trace from 10: it decrements at once, then once per second, reaches 0 about 9 s in, and
        // calls EndGame on the next check about 10 s after starting. Deactivating the menu stops
        // this coroutine in Unity, so a revive prevents the later EndGame.
        while (counterValue > 0)
        {
            if (!waitingPanel.activeSelf)
            {
                SetCounter(counterValue - 1);
            }
            yield return new WaitForSeconds(1);
        }
        EndGame();
    }

    private IEnumerator CoroutineFillTimerImage()
    {
        float tCounter = TimeCount;
        while (tCounter > 0)
        {
            if (!waitingPanel.activeSelf)
            {
                tCounter -= Time.deltaTime;
                // Unpaused time over the full duration; after 2.5 s the fill is 7.5/10 = 0.75. Max
                // clamps the last frame's overshoot below zero.
                filledTimerImage.fillAmount = Mathf.Max(tCounter / TimeCount, 0);
            }
            yield return null;
        }
    }

    private void SetCounter(int value)
    {
        counterValue = value;
    }

    public void OnEvent_VideoRewarded(object sender, object data)
    {
        ContinueGame();
    }

    private void ContinueGame()
    {
        gameObject.SetActive(false);
        BattleCtrl.Instance.Continue();
    }

    public void EndGame()
    {
        gameObject.SetActive(false);
        BattleCtrl.Instance.GameOver();
    }

    public void OnTouchBtn_WatchAds()
    {
        // When a video starts, the waiting panel pauses both timers, and the revive button and
        // timer are hidden until the reward event arrives.
        if (AdCtrl.Instance.IsRewardedVideoAvaiable())
        {
            AdCtrl.Instance.ShowRewardVideo();
            waitingPanel.SetActive(true);
            reviveBtn.SetActive(false);
            filledTimerImage.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            // With no video available, the notice pops in by scaling from zero to full size over
            // 0.2 s, and the countdown keeps running.
            noAdsToShow.SetActive(true);
            noAdsToShow.transform.localScale = Vector3.zero;
            ActionUtil.ScaleUI(this, noAdsToShow, Vector3.one, 0.2f);
        }
    }

    public void OnTouchBtn_Close()
    {
        EndGame();
    }

    public void OnTouchBtn_YesContinue()
    {
        ContinueGame();
    }
}

/*
 * Congratulations popup shown by the battle controller when a merge reaches a new doubled tile.
 * Show fills in the number, hides the speed-up text and fades the panel in from half opacity.
 * Closing it, by the OK button or by an interstitial-closed event it listens for only while
 * enabled, hides it and returns the battle to waiting-to-start.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MenuCongratsCtrl : MonoBehaviour {
    public Text congratsTxt;

    public Text speedUpTxt;

    public GameObject popup;

    public GameObject loading;

    private CanvasGroup canvasGroup;

    void Awake() {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    void OnEnable() {
        EventCtrl.Instance.AddListener("InterstitialAdClosed", OnEvent_InterstitialAdClosed);
    }

    void OnDisable() {
        EventCtrl.Instance.RemoveListener("InterstitialAdClosed", OnEvent_InterstitialAdClosed);
    }

    public void OnEvent_InterstitialAdClosed(object sender, object data) {
        Close();
    }

    public void Show(int num, bool isSpeedUp) {
        popup.SetActive(true);
        loading.SetActive(false);
        gameObject.SetActive(true);

        congratsTxt.text = "Congratulations!\nYou have achieved " + num + ".";
        speedUpTxt.gameObject.SetActive(false);

        canvasGroup.alpha = 0.5f;
        canvasGroup.DOFade(1, 1);
    }

    void Close() {
        gameObject.SetActive(false);
        BattleCtrl.Instance.ToWaittingStartMode();
    }

    public void OnClickOK() {
        Close();
    }
}

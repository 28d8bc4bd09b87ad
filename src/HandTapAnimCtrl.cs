/*
 * Loops a tap hint over three sprites: each loop shows the tapped hand and circle, fades the
 * circle toward 0.2 over half a second, swaps to the open hand 0.2 s in while the circle fades
 * out, then idles half a second. The sequence is built once and kept for reuse; Show restarts it
 * and Stop pauses it and fades every sprite out.
 */
using DG.Tweening;
using UnityEngine;

public class HandTapAnimCtrl : MonoBehaviour
{
    public SpriteRenderer hand;
    public SpriteRenderer handTap;
    public SpriteRenderer circle;

    private Sequence sequence;

    void Awake() {
        var stepAnimDuration = 0.5f;
        sequence = DOTween.Sequence();
        sequence.SetAutoKill(false);
        sequence.SetLoops(-1);
        sequence.AppendCallback(() => {
            handTap.DOFade(1, 0);
            hand.DOFade(0, 0);
            circle.DOFade(1, 0);
        });
        sequence.Append(circle.DOFade(0.2f, stepAnimDuration)).Join(DOTween.Sequence().AppendInterval(stepAnimDuration - 0.3f).AppendCallback(() => {
            handTap.DOFade(0, 0);
            hand.DOFade(1, 0);
            circle.DOFade(0, 0.3f);
        }));

        sequence.AppendInterval(stepAnimDuration);
    }

    public void Show() {
        handTap.DOFade(0, 0);
        circle.DOFade(0, 0);
        hand.DOFade(1, 0);

        sequence.Restart();
    }

    public void Stop() {
        sequence.Pause();
        handTap.DOFade(0, 0.4f);
        circle.DOFade(0, 0.4f);
        hand.DOFade(0, 0.4f);
    }
}

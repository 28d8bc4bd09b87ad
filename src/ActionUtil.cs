/*
 * Provides static tween and UI helpers that run as coroutines on a MonoBehaviour passed in by the
 * caller, so each animation lives only while that behaviour keeps running coroutines. Most tweens
 * read their start value when the coroutine begins. Each frame they add Time.deltaTime to an
 * elapsed counter and lerp toward the target by elapsed/duration. Lerp clamps that ratio, so with
 * a positive duration the final frame lands exactly on the target. The recursive helpers walk a
 * GameObject and all its descendants and act on every Graphic they find. Calls share no state, so
 * two tweens started on the same property overwrite each other frame by frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class ActionUtil
{
    /// <summary>
    /// 透明度渐变速度
    /// </summary>
    public static void FadeInOutSprite(MonoBehaviour ctrl, GameObject obj, float duration, float delayIn = 0, float delayOut = 0, bool forever = false)
    {
        // obj must carry a SpriteRenderer. The pulse runs on ctrl, so stopping ctrl's coroutines
        // stops it midway.
        ctrl.StartCoroutine(CoroutineFadeInOut(obj, duration, delayIn, delayOut, forever));
    }

    private static IEnumerator CoroutineFadeInOut(GameObject obj, float duration, float delayIn, float delayOut, bool forever)
    {
        var render = obj.GetComponent<SpriteRenderer>();
        // Color is a struct copy. Only its alpha changes, and the copy is written back each frame,
        // so the renderer keeps its RGB.
        var color = render.color;

        // The first pass fades alpha from 0 up to 0.8 and then waits delayIn. The swaps below make
        // the next pass fade from 0.8 back to 0 and wait delayOut, and the passes keep alternating
        // while forever is true.
        var a1 = 0.0f;
        var a2 = 0.8f;
        float delay1 = delayIn;
        float delay2 = delayOut;

        while (true)
        {
            var t = 0.0f;
            while (t < duration)
            {
                t += Time.deltaTime;
                // Example: with duration 0.5 and frames of 0.1 s, alpha goes 0.16, 0.32, 0.48,
                // 0.64 and reaches 0.8 on the fifth frame.
                color.a = Mathf.Lerp(a1, a2, (t/ duration));
                render.color = color;
                yield return null;
            }

            yield return new WaitForSeconds(delay1);
            MathUtil.Swap(ref delay1, ref delay2);
            MathUtil.Swap(ref a1, ref a2);
            // Without forever, only the fade-in and its delayIn wait happen, and the sprite is
            // left at alpha 0.8.
            if (!forever)
                break;
        }
    }

    public static void SafeReleaseChildInPool(GameObject parent)
    {
        // Children are collected before any release, so if releasing reparents or removes a child,
        // the index walk over parent's children is not disturbed.
        var childrenPoolObj = new List<GameObject>();
        for (int j = 0; j < parent.transform.childCount; j++)
        {
            // Only direct children that carry PoolEntityCtrl are released. Deeper descendants and
            // other children stay in place.
            if (parent.transform.GetChild(j).GetComponent<PoolEntityCtrl>() != null)
                childrenPoolObj.Add(parent.transform.GetChild(j).gameObject);
        }

        for (int j = 0; j < childrenPoolObj.Count; j++)
        {
            PoolCtrl.Instance.ReleaseObject(childrenPoolObj[j]);
        }
    }

    public static void RunAction(MonoBehaviour ctrl, float delayTime, UnityEngine.Events.UnityAction action)
    {
        // The action runs once, after delayTime seconds of scaled time, on ctrl's coroutine. It
        // never runs if ctrl stops its coroutines before then.
        ctrl.StartCoroutine(StartRunAction(delayTime, action));
    }

    private static IEnumerator StartRunAction(float delayTime, UnityEngine.Events.UnityAction action)
    {
        yield return new WaitForSeconds(delayTime);
        action.Invoke();
    }

    /// <summary>
    /// 判断是否点中了游戏UI
    /// </summary>
    public static bool IsPointerOverUIObject()
    {
        // A new pointer event at the current mouse position is raycast against every raycaster of
        // the current EventSystem. A hit on any object counts as being over UI.
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    /// <summary>
    /// UI淡出
    /// </summary>
    public static void FadeOutUI(MonoBehaviour ctrl, GameObject obj, float duration, float delay = 0, bool activeAfterFade = true)
    {
        // The fade always starts at once and goes toward alpha 0. When activeAfterFade is false,
        // obj is deactivated duration + delay seconds later.
        FadeUI(ctrl, obj, duration, 0, 0);
        if (activeAfterFade == false)
        {
            RunAction(ctrl, duration + delay, () =>
            {
                obj.SetActive(false);
            });
        }
    }

    /// <summary>
    /// UI渐变
    /// </summary>
    public static void FadeUI(MonoBehaviour ctrl, GameObject obj, float duration, float toAlpha, float delay = 0)
    {
        // A positive delay defers the whole subtree walk. Children added during the wait are
        // therefore included, and start alphas are read only when the fade begins.
        if (delay > 0)
        {
            ActionUtil.RunAction(ctrl, delay, () =>
            {
                FadeRecursive(ctrl, obj, duration, toAlpha);
            });
        }
        else
        {
            FadeRecursive(ctrl, obj, duration, toAlpha);
        }
    }

    private static void FadeRecursive(MonoBehaviour ctrl, GameObject obj, float duration, float toAlpha)
    {
        // Each Graphic in the subtree gets its own coroutine, so every element fades from its own
        // current alpha to the shared target. Objects without a Graphic are only traversed.
        if (obj.GetComponent<Graphic>())
        {
            ctrl.StartCoroutine(StartFadeOnly(obj, duration, toAlpha));
        }

        for (int i = 0; i < obj.transform.childCount; i++)
        {
            FadeRecursive(ctrl, obj.transform.GetChild(i).gameObject, duration, toAlpha);
        }
    }

    private static IEnumerator StartFadeOnly(GameObject obj, float duration, float toAlpha)
    {
        Graphic comp = obj.GetComponent<Graphic>();
        var color = comp.color;
        var fromAlpha = color.a;
        comp.color = new Color(color.r, color.g, color.b, fromAlpha);

        var t = 0.0f;
        while (t <= duration)
        {
            t += Time.deltaTime;
            // Example: fromAlpha 1, toAlpha 0, duration 0.4 and frames of 0.1 s give alpha 0.75,
            // 0.5, 0.25, then 0.
            color.a = Mathf.Lerp(fromAlpha, toAlpha, (t / duration));
            comp.color = color;
            yield return null;
        }
    }

    /// <summary>
    /// UI水平移动
    /// </summary>
    public static void MoveXUI(MonoBehaviour ctrl, GameObject obj, float toX, float duration)
    {
        // Only x changes. The current anchored y is kept as the target y.
        Vector2 pos = obj.GetComponent<RectTransform>().anchoredPosition;
        pos.x = toX;
        MoveUI(ctrl, obj, pos, duration);
    }

    /// <summary>
    /// UI移动
    /// </summary>
    public static void MoveUI(MonoBehaviour ctrl, GameObject obj, Vector2 toPos, float duration)
    {
        ctrl.StartCoroutine(StartMoveUI(ctrl,obj, duration, toPos));
    }

    private static IEnumerator StartMoveUI(MonoBehaviour ctrl, GameObject obj, float duration, Vector2 toPos)
    {
        var t = 0.0f;
        // The move works in anchoredPosition, so the target is relative to the anchors rather than
        // screen or world space.
        Vector2 fromPos = obj.GetComponent<RectTransform>().anchoredPosition;
        while (t <= duration)
        {
            t += Time.deltaTime;
            obj.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(fromPos, toPos, (t / duration));
            yield return null;
        }
    }

    /// <summary>
    /// 设置UI组件的透明度
    /// </summary>
    public static void SetUIOpacity(GameObject obj, float opacity)
    {
        // Only alpha is overwritten on each Graphic and RGB is kept, whereas SetUIColor replaces
        // all four channels.
        if (obj.GetComponent<Graphic>())
        {
            var color = obj.GetComponent<Graphic>().color;
            obj.GetComponent<Graphic>().color = new Color(color.r, color.g, color.b, opacity);
        }

        for (int i = 0; i < obj.transform.childCount; i++)
        {
            SetUIOpacity(obj.transform.GetChild(i).gameObject, opacity);
        }
    }

    public static void SetUIColor(GameObject obj, Color color)
    {
        if (obj.GetComponent<Graphic>())
        {
            obj.GetComponent<Graphic>().color = color;
        }

        for (int i = 0; i < obj.transform.childCount; i++)
        {
            SetUIColor(obj.transform.GetChild(i).gameObject, color);
        }
    }

    /// <summary>
    /// 避免点击的误判
    /// </summary>
    public static void FixDragThreshold()
    {
        // The drag threshold is scaled by screen density relative to 160 dpi, so 10 px at 320 dpi
        // becomes 20 px. Max never lowers the value, so on low-density screens, or when Screen.dpi
        // reports 0, the threshold stays as it is.
        int dragThreshold = UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold;
        UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold = UnityEngine.Mathf.Max(dragThreshold,
            (int) (dragThreshold*Screen.dpi/160f));
    }

    private static IEnumerator CoroutineMoveGameObject(GameObject obj, Vector3 toPos, float duration, float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        // The start position is read after the delay, so the move begins from wherever obj is at
        // that moment. Position is in world space.
        var fromPos = obj.transform.position;
        var t = 0.0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            obj.transform.position = Vector3.Lerp(fromPos, toPos, t/duration);
            yield return null;
        }
    }

    public static void MoveGameObject(MonoBehaviour ctrl, GameObject obj, Vector3 toPos, float duration, float delay = 0f)
    {
        ctrl.StartCoroutine(CoroutineMoveGameObject(obj, toPos, duration, delay));
    }

    public static void Scale(MonoBehaviour ctrl, GameObject obj, Vector3 toScale, float duration, UnityEngine.Events.UnityAction postAction = null)
    {
        ctrl.StartCoroutine(CoroutineScale(obj, toScale, duration, postAction));
    }

    private static IEnumerator CoroutineScale(GameObject obj, Vector3 toScale, float duration,
        UnityEngine.Events.UnityAction postAction)
    {
        var fromScale = obj.transform.localScale;
        var t = 0.0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            obj.transform.localScale = Vector3.Lerp(fromScale, toScale, t / duration);
            yield return null;
        }

        // postAction runs on the frame after the scale reaches toScale, and not at all if the
        // coroutine is stopped first.
        if (postAction != null)
            postAction();
    }

    public static void FadeSpriteRender(MonoBehaviour ctrl, SpriteRenderer spriteRender, float toAlpha,
        float duration, UnityEngine.Events.UnityAction postAction = null)
    {
        ctrl.StartCoroutine(CoroutineFadeSpriteRender(spriteRender, toAlpha, duration, postAction));
    }

    private static IEnumerator CoroutineFadeSpriteRender(SpriteRenderer spriteRender, float toAlpha,
        float duration, UnityEngine.Events.UnityAction postAction)
    {
        var t = 0.0f;

        var color = spriteRender.color;
        // Only alpha is lerped. The renderer's RGB is kept from the color read here.
        var fromAlpha = color.a;
        while (t < duration)
        {
            t += Time.deltaTime;
            color.a = Mathf.Lerp(fromAlpha, toAlpha, (t / duration));
            spriteRender.color = color;
            yield return null;
        }

        if (postAction != null)
            postAction();
    }

    public static void ScaleGameObject(MonoBehaviour ctrl, GameObject obj, List<Vector3> scales, List<float> durations)
    {
        ctrl.StartCoroutine(CoroutineScaleGameObject(obj, scales, durations));
    }

    /// <summary>
    /// Steps run in sequence, each from wherever the previous step ended; durations must hold at
    /// least as many entries as scales.
    /// </summary>
    private static IEnumerator CoroutineScaleGameObject(GameObject obj, List<Vector3> scales, List<float> durations)
    {
        for (int i = 0; i < scales.Count; ++i)
        {
            // Example: scales [1.2, 1] with durations [0.2, 0.1] grow obj to 1.2 over 0.2 s, then
            // shrink it to 1 over 0.1 s.
            var duration = durations[i];
            var t = 0.0f;

            var fromScale = obj.transform.localScale;
            var toScale = scales[i];
            while (t < duration)
            {
                t += Time.deltaTime;
                obj.transform.localScale = Vector3.Lerp(fromScale, toScale, t / duration);
                yield return null;
            }
        }
    }

    public static void ScaleUI(MonoBehaviour ctrl, GameObject obj, Vector3 toScale, float duration, int count = 1)
    {
        ctrl.StartCoroutine(StartScaleUI(obj, toScale, duration, count));
    }

    private static IEnumerator StartScaleUI(GameObject obj, Vector3 toScale, float duration, int count)
    {
        // fromScale is captured once and swapped with toScale after each pass, so the passes
        // alternate direction. With count 2 the object grows to toScale and returns to its
        // starting scale; with count 3 it ends at toScale.
        var fromScale = obj.transform.localScale;

        for (int i = 0; i < count; ++i)
        {
            var elapsed = 0.0f;

            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                obj.transform.localScale = Vector3.Lerp(fromScale, toScale, elapsed / duration);
                yield return null;
            }

            MathUtil.Swap(ref fromScale, ref toScale);
        }
    }
}

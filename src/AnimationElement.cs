/*
 * Animates a UI panel in and out by fading its CanvasGroup alpha, sliding it from just past one
 * edge, or scaling it from zero, and flips its open state when a run ends. Start records the
 * resting position and calls Setup, which derives the four offscreen points and, for a closed
 * panel, sets the pose its in-tween starts from. RunAnimationCoroutine picks the in or out tween
 * from IsActive, AnimationCoroutine orders that tween against the ChildElements' runs, and
 * ToggleElement flips IsActive, clears isAnimating and calls Setup again. The tweens set
 * isAnimating and only ToggleElement clears it, so the flag blocks overlapping runs.
 */
using System.Collections;

using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class AnimationElement : MonoBehaviour {
    public enum AnimationType {
        FADE, SLIDE, SCALE, NONE
    }
    public enum SlideDirection {
        LEFT, RIGHT, TOP, BOTTOM
    }

    public AnimationType InAnimation = AnimationType.NONE;
    public AnimationType OutAnimation = AnimationType.NONE;
    public SlideDirection Direction = SlideDirection.LEFT;
    /// <summary>
    /// Offscreen start or end points, one rect width or height away, recomputed by every Setup
    /// call.
    /// </summary>
    Vector2 fromLeft;
    Vector2 fromRight;
    Vector2 fromTop;
    Vector2 fromBottom;
    /// <summary>
    /// Resting anchored position, taken once in Start; every slide begins or ends here.
    /// </summary>
    Vector2 ogPos;
    public float Duration = .15f;
    /// <summary>
    /// Seconds an AutoClose panel waits in AnimationCoroutine before each tween, whether opening or
    /// closing.
    /// </summary>
    public float StayTime = 2f;
    /// <summary>
    /// Maps the 0..1 time fraction to a lerp factor; values outside 0..1 overshoot wherever the
    /// lerp is unclamped.
    /// </summary>
    public AnimationCurve Curve;
    public bool IsActive = false; //closed or opened

    //OVERLAY
    public bool IsOverlay = false;
    /// <summary>
    /// Makes Start launch a run, and adds the StayTime wait before every tween.
    /// </summary>
    public bool AutoClose = false;

    [HideInInspector]
    public bool isAnimating = false;

    public bool isChild;
    public AnimationElement[] ChildElements;

    CanvasGroup cg;
    RectTransform rect;
    Vector2 from;
    /// <summary>
    /// Slide endpoints, written by SlideCoroutine from Direction and IsActive.
    /// </summary>
    Vector2 to;

    void Awake() {
        cg = GetComponent<CanvasGroup>();
        rect = GetComponent<RectTransform>();
    }

    void Start() {
        ogPos = rect.anchoredPosition;
        // Forces a layout pass so the rect width and height read by Setup are current.
        Canvas.ForceUpdateCanvases();
        Setup();
        if (AutoClose) {
            StartCoroutine(RunAnimationCoroutine());
        }
    }

    public void Setup() {
        if (rect == null) {
            cg = GetComponent<CanvasGroup>();
            rect = GetComponent<RectTransform>();
        }
        // For a 400 by 300 rect resting at (10, 20), fromLeft is (-400, 20) and fromTop is (10,
        // 300); the other axis keeps its resting value.
        fromLeft = new Vector2(-rect.rect.width, ogPos.y);
        fromRight = new Vector2(rect.rect.width, ogPos.y);
        fromTop = new Vector2(ogPos.x, rect.rect.height);
        fromBottom = new Vector2(ogPos.x, -rect.rect.height);

        if (ChildElements.Length > 0) {
            for (int i = 0; i < ChildElements.Length; i++) {
                // AnimationManager marks them too, in its Awake, so they are never main panels.
                ChildElements[i].isChild = true;
            }
        }

        // An open panel keeps its current pose; only the offscreen points are refreshed.
        if (IsActive) {
            return;
        }
        switch (InAnimation) {
            case AnimationType.FADE:
                cg.alpha = 0;
                transform.localPosition = ogPos;
                transform.localScale = Vector3.one;
                break;

            case AnimationType.SLIDE:
                cg.alpha = 1;
                transform.localScale = Vector3.one;
                switch (Direction) {
                    case SlideDirection.LEFT:
                        transform.localPosition = fromLeft;
                        break;
                    case SlideDirection.RIGHT:
                        transform.localPosition = fromRight;
                        break;
                    case SlideDirection.TOP:
                        transform.localPosition = fromTop;
                        break;
                    case SlideDirection.BOTTOM:
                        transform.localPosition = fromBottom;
                        break;
                }
                break;

            case AnimationType.SCALE:
                transform.localScale = Vector3.zero;
                transform.localPosition = ogPos;
                cg.alpha = 1;
                break;

            case AnimationType.NONE:
                // NONE leaves the pose untouched, so the panel just appears and disappears through
                // ToggleElement.
                return;
        }
    }

    /// <summary>
    /// Starts a run and returns it, so a caller can wait for the panel to settle.
    /// </summary>
    public Coroutine RunAnimation() {
        // A hidden panel can't run a coroutine, so a shown one is closed at once.
        if (IsActive && !gameObject.activeInHierarchy) {
            ToggleElement();
            return null;
        }
        return StartCoroutine(RunAnimationCoroutine());
    }

    public IEnumerator RunAnimationCoroutine() {
        // A request made while a tween runs is dropped, so the first run alone toggles.
        if (isAnimating) {
            yield break;
        }
        // Defers the choice of in or out branch by one frame.
        yield return null;

        if (!IsActive) { //IN
            switch (InAnimation) {
                case AnimationType.FADE:
                    yield return StartCoroutine(AnimationCoroutine(FadeCoroutine(0f, 1f)));
                    break;
                case AnimationType.SLIDE:
                    yield return StartCoroutine(AnimationCoroutine(SlideCoroutine()));
                    break;
                case AnimationType.SCALE:
                    yield return StartCoroutine(AnimationCoroutine(ScaleCoroutine(Vector3.zero, Vector3.one)));
                    break;
                case AnimationType.NONE:
                    // With no tween, the panel opens at once and its ChildElements are never run.
                    ToggleElement();
                    yield break;
            }
        } else { //OUT
            // StartCoroutine can't run on an inactive object, so the close is skipped and IsActive
            // stays true.
            if (!gameObject.activeInHierarchy) {
                yield break;
            }
            switch (OutAnimation) {
                case AnimationType.FADE:
                    yield return StartCoroutine(AnimationCoroutine(FadeCoroutine(1f, 0f)));
                    break;
                case AnimationType.SLIDE:
                    yield return StartCoroutine(AnimationCoroutine(SlideCoroutine()));
                    break;
                case AnimationType.SCALE:
                    yield return StartCoroutine(AnimationCoroutine(ScaleCoroutine(Vector3.one, Vector3.zero)));
                    break;
                case AnimationType.NONE:
                    ToggleElement();
                    yield break;
            }
        }
    }

    IEnumerator AnimationCoroutine(IEnumerator c) {
        if (AutoClose) {
            yield return new WaitForSeconds(StayTime);
        }
        yield return null;
        // Closing runs the children out before the panel's own tween, and opening brings them in
        // after it, so children move only while the parent is fully shown.
        if (IsActive) {
            yield return AnimateChildElementsCoroutine();
            yield return c;
        } else {
            yield return c;
            yield return AnimateChildElementsCoroutine();
        }
        // Reached only after the tween and all children finish; a closing panel is deactivated
        // here.
        ToggleElement();
    }

    IEnumerator AnimateChildElementsCoroutine() {
        for (int i = 0; i < ChildElements.Length; i++) {
            // A closed child was deactivated by its own ToggleElement and can't start coroutines
            // until it is enabled again.
            ChildElements[i].gameObject.SetActive(true);
            // Runs each child's whole run nested, so children animate one after another, not
            // together.
            yield return ChildElements[i].RunAnimationCoroutine();
            ChildElements[i].Setup();
        }

        yield break;
    }

    IEnumerator FadeCoroutine(float from, float to) {
        float t = 0f;

        if (isAnimating) { //STOP INFINITE ANIM
            yield break;
        }
        isAnimating = true;
        while (t < Duration) {
            t += Time.deltaTime;
            // With Duration 0.15 and 0.1-second frames: t=0.1 gives 0.667, then t=0.2 gives
            // 0.2/0.2 = 1, so the last step lands on the curve's end.
            float percent = Mathf.Clamp01(t / Mathf.Max(Duration, t));
            float curvePercent = Curve.Evaluate(percent);
            cg.alpha = Mathf.LerpUnclamped(from, to, curvePercent);
            yield return null;
        }
        // Snaps to the end value; with Duration at zero or less the loop is skipped and only this
        // applies.
        cg.alpha = to;
        yield break;
    }

    IEnumerator SlideCoroutine() {
        // Closing slides from rest back out through the same edge the panel came in from.
        switch (Direction) {
            case SlideDirection.LEFT:
                if (!IsActive) {
                    from = fromLeft;
                    to = ogPos;
                }
                else {
                    from = ogPos;
                    to = fromLeft;
                }
                break;
            case SlideDirection.RIGHT:
                if (!IsActive) {
                    from = fromRight;
                    to = ogPos;
                }
                else {
                    from = ogPos;
                    to = fromRight;
                }
                break;
            case SlideDirection.TOP:
                if (!IsActive) {
                    from = fromTop;
                    to = ogPos;
                }
                else {
                    from = ogPos;
                    to = fromTop;
                }
                break;
            case SlideDirection.BOTTOM:
                if (!IsActive) {
                    from = fromBottom;
                    to = ogPos;
                }
                else {
                    from = ogPos;
                    to = fromBottom;
                }
                break;
        }

        float time = 0f;
        // The from and to fields above are still overwritten even when this guard exits.
        if (isAnimating) { //STOP INFINITE ANIM
            yield break;
        }
        isAnimating = true;
        while (time < Duration) {
            time += Time.deltaTime;
            // With Duration 0.15, a time of 0.075 gives 0.5; later frames clamp at 1.
            float percent = Mathf.Clamp01(time / Duration);
            float curvePercent = Curve.Evaluate(percent);
            transform.localPosition = Vector2.LerpUnclamped(from, to, curvePercent);
            yield return null;
        }
        transform.localPosition = to;
        yield break;
    }

    IEnumerator ScaleCoroutine(Vector3 from, Vector3 to) {
        float time = 0f;
        if (isAnimating) { //STOP INFINITE ANIM
            yield break;
        }
        isAnimating = true;
        while (time < Duration) {
            time += Time.deltaTime;
            float percent = Mathf.Clamp01(time / Duration);
            float curvePercent = Curve.Evaluate(percent);
            // Opening allows the curve to overshoot full size, while closing clamps the factor so
            // scale stays between one and zero.
            if (!IsActive) {
                transform.localScale = Vector3.LerpUnclamped(from, to, curvePercent);
            }
            else {
                transform.localScale = Vector3.Lerp(from, to, curvePercent);
            }
            yield return null;
        }
        transform.localScale = to;
    }

    /// <summary>
    /// Called at the end of every run, or directly for NONE and for a hidden open panel.
    /// </summary>
    void ToggleElement() {
        if (IsActive) {
            IsActive = false;
            cg.blocksRaycasts = false;
            gameObject.SetActive(false);
        } else {
            IsActive = true;
            cg.blocksRaycasts = true;
        }
        // Clearing the flag here, not in the tweens, keeps the panel blocked until its whole run,
        // children included, has ended.
        isAnimating = false;
        // Puts a panel that has just closed back in its pre-in pose, for example alpha 0 for FADE.
        Setup();
    }
}

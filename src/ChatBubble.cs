/*
 * Scales a chat bubble's frame in when the bubble is new. A pending bubble also types "..." over
 * and over in its Text field for AutoCloseTime seconds, then shrinks and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ChatBubble : MonoBehaviour
{
    public bool isPendingBubble = false;
    public AnimationCurve Curve;
    public TextMeshProUGUI TextField;
    public UnityEngine.UI.Text TextTextField;
    public Transform Frame;
    string typeWriterText = "...";
    bool isTyping;
    public bool isNew = true;
    public float AutoCloseTime = 3f;
    void Start()
    {
        if (isNew)
        {
            // Animate Box
            StartCoroutine(BubbleAnimationCoroutine(Vector3.zero, Vector3.one));
            if (isPendingBubble && TextTextField != null)
            {
                TextTextField.text = string.Empty;
                StartCoroutine(PendingBubble());
            }
        }
    }
    /// <summary>
    /// Shrinking to zero runs a plain 0.1 s lerp; t then already equals or passes time, so the
    /// curve loop is skipped. Growing follows Curve over 0.25 s, and LerpUnclamped lets the curve
    /// overshoot.
    /// </summary>
    IEnumerator BubbleAnimationCoroutine(Vector3 from, Vector3 to)
    {
        float t = 0;
        float time = 0.25f;
        if (to == Vector3.zero)
        {
            time = 0.1f;
            while (t < time)
            {
                t += Time.deltaTime;
                Frame.localScale = Vector3.LerpUnclamped(from, to, t / time);
                yield return null;
            }
        }

        while (t < time)
        {
            t += Time.deltaTime;
            float percent = Mathf.Clamp01(t / time);
            float curvePercent = Curve.Evaluate(percent);
            Frame.localScale = Vector3.LerpUnclamped(from, to, curvePercent);
            yield return null;
        }
    }



    IEnumerator PendingBubble()
    {
        StartCoroutine(TypeWriter());

        // Counts down, restarting TypeWriter each time the previous pass has finished.
        float t = AutoCloseTime;

        while (t >= 0f)
        {
            t -= Time.deltaTime;
            if (!isTyping)
                StartCoroutine(TypeWriter());

            yield return null;
        }
        // Hide and Destroy
        yield return BubbleAnimationCoroutine(Vector3.one, Vector3.zero);

        Destroy(gameObject);
    }

    /// <summary>
    /// Each pass clears the text, then adds one character every 0.25 s; three characters take about
    /// 1 s.
    /// </summary>
    IEnumerator TypeWriter()
    {
        isTyping = true;

        TextTextField.text = string.Empty;

        yield return new WaitForSeconds(0.25f);
        foreach (char c in typeWriterText)
        {
            TextTextField.text += c;
            yield return new WaitForSeconds(0.25f);
        }

        isTyping = false;
    }


}

/*
 * Shows an ending screen in three steps: a fade-in, then the story text revealed top-down by
 * growing a soft mask, then a continue button. Start saves the mask's laid-out size and position
 * and collapses it, and TriggerEnding then runs Fade and TextFade in that order. Update shortens
 * TimeBetweenCharacters while F is held, and TextFade and TypeWriterCoroutine read that value.
 */
using SoftMasking;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EndingView : MonoBehaviour
{
    public Text NameField;
    public Text EndingsUnlockedField;
    public TextMeshProUGUI StoryField;
    public GameObject ContinueButton;

    private CanvasGroup canvasGroup;
    private RectTransform mask;

    public float TimeBetweenCharacters = 0.05f;
    public float FadeDuration = 8;

    private string txt;
    private float ogTime;
    private bool isSkipping;
    private Vector2 ogMaskSize;
    private float ogMaskPos;

    private float from;
    private float to;

    void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        mask = GetComponentInChildren<SoftMask>().GetComponent<RectTransform>();
        ogTime = TimeBetweenCharacters;
        txt = StoryField.text;
        ContinueButton.SetActive(false);
        canvasGroup.blocksRaycasts = false;

        // Forces layout first, so sizeDelta and anchoredPosition hold their final values before
        // they are saved and the mask is shrunk to zero height.
        Canvas.ForceUpdateCanvases();
        ogMaskSize = mask.sizeDelta;
        ogMaskPos = mask.anchoredPosition.y;
        mask.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 0);
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.F))
        {
            // Divides only on the first frame of a press, so holding F gives a factor of 4 rather
            // than shrinking the value every frame.
            if (!isSkipping)
                TimeBetweenCharacters /= 4f;
            isSkipping = true;
        }
        else
        {
            isSkipping = false;
            TimeBetweenCharacters = ogTime;
        }
    }

    public void TriggerEnding(string text, string name, int completedEndings)
    {
        StartCoroutine(EndingAnimationInCoroutine(text, name, completedEndings));
    }

    private IEnumerator EndingAnimationInCoroutine(string text, string name, int completedEndings)
    {
        NameField.text = name;
        // For example, 2 gives "2 of 4 endings unlocked".
        EndingsUnlockedField.text = completedEndings + " of 4 endings unlocked";
        StoryField.text = text;
        yield return Fade(true);
        yield return TextFade();
        yield return new WaitForSeconds(1);
        ContinueButton.SetActive(true);
    }

    /// <summary>
    /// Lerps the group's alpha over one second. Raycast blocking is switched when a fade starts: on
    /// before showing, off before hiding.
    /// </summary>
    public IEnumerator Fade(bool activate)
    {
        float t = 0;
        float time = 1f;
        if (activate)
        {
            mask.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 0);
            from = 0;
            to = 1;
            canvasGroup.blocksRaycasts = true;
        }
        else
        {
            from = 1;
            to = 0;
            canvasGroup.blocksRaycasts = false;
        }
        while (t < time)
        {
            t += Time.deltaTime;
            canvasGroup.alpha = Mathf.Lerp(from, to, t / time);
            yield return null;
        }
        canvasGroup.alpha = to;
    }

    IEnumerator TextFade()
    {
        float t = 0;
        mask.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, 0);
        while (t < FadeDuration)
        {
            // Holding F shortens TimeBetweenCharacters, and the reveal speeds up by the same factor.
            t += Time.deltaTime * ogTime / TimeBetweenCharacters;
            // Height grows from 0 to the saved height over FadeDuration, so with the default of 8
            // the reveal takes 8 seconds, or 2 seconds with F held.
            mask.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, -ogMaskPos, Mathf.Lerp(0, ogMaskSize.y, t / FadeDuration));
            yield return null;
        }
    }

    IEnumerator TypeWriterCoroutine()
    {
        // Appends the text captured in Start one character at a time, pausing for the current
        // TimeBetweenCharacters after each one.
        foreach (char c in txt)
        {
            StoryField.text += c;
            yield return new WaitForSeconds(TimeBetweenCharacters);
        }
    }
}

using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Shows one non-overlay panel at a time, closing the previous one first; overlays open on top
/// without replacing activeElement.
/// </summary>
public class AnimationManager : MonoBehaviour {

    List<AnimationElement> elements = new List<AnimationElement>();
    AnimationElement[] allElements;
    public AnimationElement activeElement;

    public static AnimationManager Instance;

    Queue<AnimationElement> queue = new Queue<AnimationElement>();

    void Awake() {
        // The true argument includes inactive children so panels that start hidden are still
        // found.
        allElements = GetComponentsInChildren<AnimationElement>(true);
        GetElements();
        // Objects are switched on or off to match each panel's IsActive before any animation is
        // requested.
        ToggleElements();
        Instance = this;
    }

    void GetElements() {
        elements.Clear();
        // Each panel's children are marked here, since the panels' own Setup runs later, in Start.
        for (int i = 0; i < allElements.Length; i++) {
            foreach (AnimationElement child in allElements[i].ChildElements) {
                child.isChild = true;
            }
        }
        for (int i = 0; i < allElements.Length; i++) {
            if (!allElements[i].isChild) {
                elements.Add(allElements[i]);
            }
        }
    }

    void ToggleElements() {
        for (int i = 0; i < elements.Count; i++) {
            elements[i].gameObject.SetActive(elements[i].IsActive);
        }
    }

    public void OpenElement(AnimationElement element) {
        OpenElement(element, false);
    }

    /// <summary>
    /// Opens an element and also closes any other active element.
    /// </summary>
    /// <param name="element">Element to be opened.</param>
    /// <param name="queueIfBusy">If another element is animating, add this element to the queue to be animated after it is finished?</param>
    public void OpenElement(AnimationElement element, bool queueIfBusy) {
        for (int i = 0; i < elements.Count; i++) {
            // Any top-level panel animating makes the whole manager busy; unless queueIfBusy is
            // set, the request is dropped.
            if (elements[i].isAnimating) { //check if any element is animating
                if (queueIfBusy) {
                    queue.Enqueue(element);
                }
                return;
            }
        }
        StartCoroutine(OpenElementCoroutine(element));
    }

    IEnumerator OpenElementCoroutine(AnimationElement element) {
        element.gameObject.SetActive(true);
        if (element == activeElement) {
            yield break;
        }
        if (!element.IsOverlay) {
            for (int i = 0; i < elements.Count; i++) {
                if (elements[i].IsActive && elements[i] != element) {
                    elements[i].RunAnimation();
                    // Each open panel is closed and awaited in turn so two main panels never
                    // animate together.
                    while (elements[i].IsActive) {
                        yield return null;
                    }
                }
            }
        }

        Coroutine run = null;
        if (element != activeElement) {
            run = element.RunAnimation();
        }
        if (!element.IsOverlay) {
            activeElement = element;
        }

        if (queue.Count > 0) {
            Debug.Log("IN QUEUE");
            // The next queued request waits until this panel's run has ended; requeueing with true
            // keeps it waiting again if something else is still busy.
            yield return run;
            AnimationElement next = queue.Dequeue();
            OpenElement(next, true);
        }

        yield break;
    }

    public void CloseOverlayElement(AnimationElement element) {
        element.RunAnimation();
    }
}

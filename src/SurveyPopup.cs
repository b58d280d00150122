/*
 * Shows a survey one question at a time. Each ToggleGroup child of Container is a question, and
 * Survey.CurrentIndex picks which one is shown. Setup hides all questions and shows the child at
 * that index; when that child is not a question, the survey counts as done and the popup hides
 * itself. Submitting reads the visible question's answer, which is either a rounded slider value
 * or the position of the first active toggle. It reports that answer and, once the request yields,
 * runs Setup again.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class SurveyPopup : MonoBehaviour {

    public Transform Container;
    public AnimationManager AnimManager;
    public bool IsDone;

    public SurveyPopup Open() {

        var animElement = this.GetComponent<AnimationElement>();

        // Opens only when this popup is not already the active element.
        if (AnimManager != null && AnimManager.activeElement != animElement)
        {
            AnimManager.OpenElement(animElement, true);
        }

        return this;
    }

    private void Awake()
    {
        // Marked inactive before the animation setup.
        this.GetComponent<AnimationElement>().IsActive = false;
        this.GetComponent<AnimationElement>().Setup();
    }

    void Start () {
		Setup();
    }

    private void Setup() {

        // Disable all questions
        var questions = Container.GetComponentsInChildren<UnityEngine.UI.ToggleGroup>();
        foreach (var question in questions) {
            question.gameObject.SetActive(false);
        }

        // Enable current question
        var index = Survey.CurrentIndex;
        // An index past the last child returns with every question hidden, and IsDone is not set.
        if (Container.childCount <= index) return;
        var questionTransform = Container.GetChild(index);
        if (questionTransform.GetComponent<UnityEngine.UI.ToggleGroup>() != null)
        {
            questionTransform.gameObject.SetActive(true);
        }
        else {
            IsDone = true;
            this.gameObject.SetActive(false);
            this.GetComponent<AnimationElement>().IsActive = false;
        }
    }

    void Update () {

    }

    public void OnSubmit() {
        // GetComponentInChildren skips inactive objects by default, so this finds the single
        // question Setup left visible.
        var question = Container.GetComponentInChildren<UnityEngine.UI.ToggleGroup>();
        if (question != null) {
            var questionIndex = question.transform.GetSiblingIndex();
            // Once reported, the index has moved on; a second tap before the next question shows
            // sends nothing.
            if (questionIndex != Survey.CurrentIndex) return;
            var slider = question.GetComponent<SurveyQuestionSlider>();
            if (slider != null) {
                // For example, a slider value of 3.6 reports 4.
                var answerIndex = Mathf.RoundToInt(slider.slider.value);
                StartCoroutine(this.ReportAnswer(questionIndex, answerIndex));
            }
            else {
                var toggles = question.ActiveToggles().ToList();
                if (toggles.Count == 0) return;
                // The answer is the first active toggle's position among its siblings.
                var answerIndex = toggles.First().transform.GetSiblingIndex();
                StartCoroutine(this.ReportAnswer(questionIndex, answerIndex));
            }
        }
    }

    private IEnumerator ReportAnswer(int questionIndex, int answerIndex) {
        Debug.Log("SURVEY REPORT ANSWER: " + questionIndex + " - " + answerIndex);
        var req = Survey.ReportAnswer(questionIndex, string.Empty, answerIndex);
        // Setup runs again after the request, whatever its result.
        yield return req;
        Setup();
    }
}

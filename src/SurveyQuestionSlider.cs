/*
 * Shows the slider's value, rounded to a whole number, in a label that is refreshed on every
 * slider change.
 */
using UnityEngine;
using UnityEngine.UI;

public class SurveyQuestionSlider : MonoBehaviour {

    public Text sliderValueText;
    public Slider slider;

    void Start () {
        slider.onValueChanged.AddListener(a => { ValueChangeCheck(); });
    }

    public void ValueChangeCheck() {
        this.sliderValueText.text = Mathf.RoundToInt(this.slider.value).ToString();
    }
}

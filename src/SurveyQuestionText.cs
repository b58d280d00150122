/*
 * At Start, sets its text to the question string keyed by Parent's sibling index, for example
 * "survey.question.0.text".
 */
using UnityEngine;
using UnityEngine.UI;

public class SurveyQuestionText : MonoBehaviour {

    public Transform Parent;
    

    void Start () {
        var questionIndex = Parent.GetSiblingIndex();
        var text = this.GetComponent<Text>();
        text.text = TextResource.GetString(string.Format("survey.question.{0}.text", questionIndex));
    }
	
	void Update () {
		
	}
}

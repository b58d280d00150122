/*
 * At Start, sets its text to the prefix string of the question at Parent's sibling index.
 */
using UnityEngine;
using UnityEngine.UI;

public class SurveyQuestionPrefix : MonoBehaviour {

	public Transform Parent;
	

	void Start () {
		var questionIndex = Parent.GetSiblingIndex();
		var text = this.GetComponent<Text>();
		text.text = TextResource.GetString(string.Format("survey.question.{0}.prefix", questionIndex));
	}
	
	void Update () {
		
	}
}

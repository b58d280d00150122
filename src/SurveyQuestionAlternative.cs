/*
 * At Start, sets its text from the string table using Parent's sibling index and its own parent's
 * sibling index; for example, 2 and 1 give "survey.question.2.alternative.1".
 */
using UnityEngine;
using UnityEngine.UI;

public class SurveyQuestionAlternative : MonoBehaviour {

    public Transform Parent;
    

    void Start () {
        var questionIndex = Parent.GetSiblingIndex();
        var text = this.GetComponent<Text>();
        text.text = TextResource.GetString(string.Format("survey.question.{0}.alternative.{1}", questionIndex, this.transform.parent.GetSiblingIndex()));
    }
	
	void Update () {
		
	}
}

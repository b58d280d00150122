using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One of the chat's answer buttons: shows an alternative and reports its index when tapped.
/// </summary>
[RequireComponent(typeof(Button))]
public class AnswerButton : MonoBehaviour
{
    public void InitButton(Conversation conversation, string text, int index)
    {
        GetComponentInChildren<Text>(true).text = text;
        var button = GetComponent<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => conversation.OnAnswerButtonClick(index));
    }
}

/*
 * Edits the player's profile: name, work, location, university and bio fields, plus a picture
 * chosen on a snapping scroll view. On Start each field is filled from its storage key when that
 * key exists, and the saved picture is moved to the first sibling. The save button writes every
 * field back and stores the name of the picture on the current page.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ProfilePopup : MonoBehaviour {
	[SerializeField]
	private InputField InputFieldName, InputFieldWorkTitle, InputFieldLocationTitle, InputFieldUniversityTitle, InputFieldBioContainer;
	
	[SerializeField]
	private GameObject[] ProfilePics;

	private UnityEngine.UI.Extensions.ScrollSnap scrollSnap;
	
	private void OnEnable(){
	}
	private void Start(){
		scrollSnap = GetComponentInChildren<UnityEngine.UI.Extensions.ScrollSnap>();
		LoadPlayerProfile();
	}
	
	public void SaveButtonClick(){
		ES2.Save(InputFieldName.text, "PlayerName");
		ES2.Save(InputFieldWorkTitle.text, "PlayerWorkTitle");
		ES2.Save(InputFieldLocationTitle.text, "PlayerLocationTitle");
		ES2.Save(InputFieldUniversityTitle.text, "PlayerUniversityTitle");
		ES2.Save(InputFieldBioContainer.text, "PlayerBioContainer");
		
		var children = GetComponentsInChildren<LayoutElement>();
		// The page number indexes the LayoutElements found under this object in hierarchy order,
		// so the pages must be those elements and in that order.
		ES2.Save(children[scrollSnap.CurrentPage()].name, "PlayerProfilePic");
	}
	
	private void LoadPlayerProfile(){
		if (ES2.Exists("PlayerName"))
		{
			InputFieldName.text = ES2.Load<string>("PlayerName");
		}
		if (ES2.Exists("PlayerWorkTitle"))
		{
			InputFieldWorkTitle.text = ES2.Load<string>("PlayerWorkTitle");
		}
		if (ES2.Exists("PlayerLocationTitle"))
		{
			InputFieldLocationTitle.text = ES2.Load<string>("PlayerLocationTitle");
		}
		if (ES2.Exists("PlayerUniversityTitle"))
		{
			InputFieldUniversityTitle.text = ES2.Load<string>("PlayerUniversityTitle");
		}
		if (ES2.Exists("PlayerBioContainer"))
		{
			InputFieldBioContainer.text = ES2.Load<string>("PlayerBioContainer");
		}
		if (ES2.Exists("PlayerProfilePic"))
		{
			string savedName = ES2.Load<string>("PlayerProfilePic");
			foreach (GameObject g in ProfilePics)
			{
				if(g.name == savedName)
				{
					// If several pictures share the saved name, each is moved in turn and the last
					// one ends up first.
					g.transform.SetAsFirstSibling();
				}
			}
		}
	}
	
	/// <summary>
	/// Reads from storage, so it returns the last saved name rather than unsaved field text; it is
	/// empty when nothing has been saved.
	/// </summary>
	public string GetPlayerName() {
		string name = string.Empty;
		if (ES2.Exists("PlayerName")){
			name = ES2.Load<string>("PlayerName");
		}
		return name;
	}
}

// Stand-in for the TextMeshPro text component (TMPro): it holds its text; nothing is drawn.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.EventSystems.UIBehaviour {
        public string text = "";
    }
}

// Stand-in for the UI extension controls (UnityEngine.UI.Extensions): Switch, a toggle, and
// ScrollSnap, whose pages are the children of its object.
namespace UnityEngine.UI.Extensions
{
    public class Switch : ValueControl<bool> {
        public bool isOn { get { return current; } set { SetValue(value); } }
    }

    public class ScrollSnap : EventSystems.UIBehaviour {
        int page;
        public int CurrentPage() { return page; }
        public void ChangePage(int page) { this.page = Mathf.RoundToInt(Mathf.Clamp(page, 0, transform.childCount - 1)); }
    }
}

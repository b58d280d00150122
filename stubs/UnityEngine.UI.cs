// Stand-in for the Unity engine's UI (UnityEngine.UI), events (UnityEngine.Events) and event
// system (UnityEngine.EventSystems): the controls hold their values and raise their events when
// the host taps, types or slides; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase {
        List<UnityAction> persistent = new List<UnityAction>();
        List<UnityAction> listeners = new List<UnityAction>();
        /// <summary>A listener set in the editor, as a scene holds it: RemoveAllListeners keeps it.</summary>
        public void AddPersistentListener(UnityAction call) { persistent.Add(call); }
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (var l in persistent.Concat(listeners).ToList()) l(); }
    }

    public class UnityEvent<T0> : UnityEventBase {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToList()) l(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour {
        protected virtual void Awake() { }
    }
    public class PointerEventData {
        public Vector2 delta;
    }
    public interface IDragHandler {
        void OnDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Text : UIBehaviour { public string text = ""; }
    public class Image : UIBehaviour { public Sprite sprite; public Color color = new Color(1, 1, 1); }
    public class LayoutElement : UIBehaviour { }
    public class InputField : UIBehaviour { public string text = ""; }

    public class Button : UIBehaviour {
        /// <summary>
        /// Nothing reads this flag here; in Unity a button that isn't interactable ignores clicks,
        /// though onClick.Invoke runs its listeners either way.
        /// </summary>
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    /// <summary>A value control: setting the value raises onValueChanged when it changes.</summary>
    public class ValueControl<T> : UIBehaviour {
        protected T current;
        public UnityEvent<T> onValueChanged = new UnityEvent<T>();
        protected void SetValue(T value) {
            if (EqualityComparer<T>.Default.Equals(current, value)) return;
            current = value;
            onValueChanged.Invoke(value);
        }
    }

    public class Toggle : ValueControl<bool> {
        ToggleGroup toggleGroup;
        public ToggleGroup group {
            get { return toggleGroup; }
            set { toggleGroup = value; if (value != null) value.toggles.Add(this); }
        }
        /// <summary>Switching one on in a group switches the others off.</summary>
        public bool isOn {
            get { return current; }
            set {
                if (value && group != null) foreach (var t in group.toggles.Where(t => t != this)) t.isOn = false;
                SetValue(value);
            }
        }
    }

    public class ToggleGroup : UIBehaviour {
        internal List<Toggle> toggles = new List<Toggle>();
        public IEnumerable<Toggle> ActiveToggles() { return toggles.Where(t => t && t.isOn); }
    }

    public class Slider : ValueControl<float> {
        public float minValue = 0, maxValue = 1;
        public float value { get { return current; } set { SetValue(Mathf.Clamp(value, minValue, maxValue)); } }
    }

    public class Dropdown : ValueControl<int> {
        public class OptionData {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        public List<OptionData> options = new List<OptionData>();
        /// <summary>
        /// Any number is kept and reported here, even one outside the options or with no options at
        /// all, while Unity clamps a dropdown's value to the range of its options.
        /// </summary>
        public int value { get { return current; } set { SetValue(value); } }
    }
}

using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// What the editor does for a scene: objects with their components, serialized fields set before
/// Awake, and buttons' click listeners. Art and sound are blank placeholders.
/// </summary>
static class Editor
{
    public static readonly AudioClip Click = AudioClip.Create("click", 8820, 1, 44100, false);

    public static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent);
        foreach (var t in components) g.AddComponent(t);
        return g;
    }

    public static T Add<T>(string name, Transform parent) where T : Component
    {
        return Obj(name, parent, typeof(T)).GetComponent<T>();
    }

    /// <summary>Sets a serialized field, private ones too, as the inspector does.</summary>
    public static T Set<T>(this T target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        return target;
    }

    public static Text Label(string name, Transform parent, string text)
    {
        var label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>A button with its label and its click sound; the click runs the given call.</summary>
    public static Button Btn(string name, Transform parent, string label, UnityAction onClick = null)
    {
        var button = Add<Button>(name, parent);
        Label("Label", button.transform, label);
        var sound = button.gameObject.AddComponent<ButtonClick>().Set("buttonSound", Click);
        button.onClick.AddPersistentListener(sound.PlayButtonSound);
        if (onClick != null) button.onClick.AddPersistentListener(onClick);
        return button;
    }

    public static AnimationElement Panel(string name, Transform parent, AnimationElement.AnimationType animation, bool overlay, bool open = false)
    {
        var panel = Add<AnimationElement>(name, parent);
        panel.InAnimation = panel.OutAnimation = animation;
        panel.IsOverlay = overlay;
        panel.IsActive = open;
        panel.Duration = 0.3f;
        panel.Curve = AnimationCurve.Linear(0, 0, 1, 1);
        return panel;
    }
}

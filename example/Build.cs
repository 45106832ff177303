// The start: small builders for the scene objects that the engine would read from scene files.
using UnityEngine;
using UnityEngine.UI;

public static class Build
{
    public static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // With worldPositionStays false the new object keeps its zero local position, so it sits
        // at its parent's origin until a caller moves it.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    public static GameObject Ui(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        // Only an object named exactly "Canvas" gets a Canvas, and Program.Screen checks for one
        // when it lists UI texts, fields and buttons.
        if (name == "Canvas") go.AddComponent<Canvas>();
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    public static Text Text(string name, GameObject parent, string text = "")
    {
        Text label = Ui(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static Button Button(string name, GameObject parent, string label = null, bool active = true)
    {
        GameObject go = Ui(name, parent, active);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        // The label becomes an active child named "Text" even when the button itself starts
        // inactive.
        if (label != null) Text("Text", go, label);
        return button;
    }

    public static InputField Field(string name, GameObject parent)
    {
        GameObject go = Ui(name, parent);
        return go.AddComponent<InputField>();
    }

}

// The host's scene-building helpers: objects, UI pieces, blank art and sounds, prefabs, and the serialized fields a scene
// file would set. A scene's roots are built inactive and switched on together at the end, so every Awake sees a whole scene.
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Build
{
    static readonly List<GameObject> roots = new List<GameObject>();
    static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
    static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
    static TMP_FontAsset font;

    // A root object of the scene being built; it is switched on by Finish unless active is false.
    public static GameObject Root(string name, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (active) roots.Add(go);
        return go;
    }

    public static GameObject Child(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        if (!active) go.SetActive(false);
        go.transform.SetParent(parent, false);
        return go;
    }

    public static RectTransform Ui(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (!active) go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return (RectTransform)go.transform;
    }

    // Switches on the roots made since the last Finish, in the order they were made.
    public static void Finish()
    {
        var list = roots.ToArray();
        roots.Clear();
        foreach (var go in list) if (go != null) go.SetActive(true);
    }

    // A prefab: an asset of the engine stand-in (kept out of the scene, its lifecycle never run, cloned active).
    public static GameObject Prefab(string name)
    {
        return Engine.MakePrefab(new GameObject(name));
    }

    public static T Register<T>(string path, T asset) where T : UnityEngine.Object
    {
        Engine.RegisterResource(path, asset);
        return asset;
    }

    // Sets a field by name (public or not, on the class or its bases), as a scene file sets serialized fields.
    public static T Set<T>(T target, string field, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType) {
            var f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return target; }
        }
        throw new ArgumentException(target.GetType().Name + " has no field " + field);
    }

    public static Sprite Sprite(string name)
    {
        Sprite s;
        if (!sprites.TryGetValue(name, out s)) sprites[name] = s = new Sprite { name = name };
        return s;
    }

    public static Sprite[] Sprites(string name, int n)
    {
        var a = new Sprite[n];
        for (int i = 0; i < n; i++) a[i] = Sprite(name + i);
        return a;
    }

    public static Texture2D Texture(string name) { return new Texture2D { name = name }; }

    public static AudioClip Clip(string name)
    {
        AudioClip c;
        if (!clips.TryGetValue(name, out c)) clips[name] = c = AudioClip.Blank(name, 0.5f);
        return c;
    }

    public static AudioClip[] Clips(string name, int n)
    {
        var a = new AudioClip[n];
        for (int i = 0; i < n; i++) a[i] = Clip(name + i);
        return a;
    }

    public static TMP_FontAsset Font()
    {
        if (font == null) font = ScriptableObject.CreateInstance<TMP_FontAsset>();
        font.name = "Default SDF";
        return font;
    }

    public static Camera MainCamera(Transform parent = null)
    {
        var go = parent == null ? Root("Main Camera") : Child("Main Camera", parent);
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0, 0, -10);
        var cam = go.AddComponent<Camera>();
        cam.orthographicSize = 4.5f;
        return cam;
    }

    public static Image Image(string name, Transform parent, bool active = true)
    {
        return Ui(name, parent, active).gameObject.AddComponent<Image>();
    }

    // A TextMeshPro text; with translate, its text is a translation key that TranslateText looks up in Start.
    public static TextMeshProUGUI Text(string name, Transform parent, string text, bool translate = false)
    {
        var t = Ui(name, parent).gameObject.AddComponent<TextMeshProUGUI>();
        t.text = text;
        t.font = Font();
        if (translate) t.gameObject.AddComponent<TranslateText>();
        return t;
    }

    // A button with an image and a translated label, whose onClick calls the given method (as wired in the scene).
    public static Button Button(string name, Transform parent, UnityAction onClick, string labelKey = null)
    {
        var rt = Ui(name, parent);
        rt.gameObject.AddComponent<Image>();
        var b = rt.gameObject.AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        if (labelKey != null) Text("Label", rt, labelKey, true);
        return b;
    }

    public static T Sprite2D<T>(string name, Transform parent) where T : tk2dBaseSprite
    {
        return Child(name, parent).AddComponent<T>();
    }
}

// The start's building helpers: objects, UI elements and serialized fields, made as Unity's scene loader makes them.
using System.Collections.Generic;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Host;
using UnityEngine.UI;

public static class Builder
{
    // While true, listeners are persistent: Instantiate points them at the copy, as in a Unity prefab.
    public static bool BuildingPrefab;

    private static RuntimeAnimatorController uiController;

    // Sets serialized fields by name (name, value, name, value...), as Unity's loader does for [SerializeField] fields.
    public static T Set<T>(T target, params object[] fieldsAndValues)
    {
        // Arguments come in pairs: an odd count throws on the last name, and each name must be a
        // string.
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
            Engine.SetField(target, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
        return target;
    }

    public static T Asset<T>(string name, params object[] fieldsAndValues) where T : ScriptableObject
    {
        T so = ScriptableObject.CreateInstance<T>();
        so.name = name;
        return Set(so, fieldsAndValues);
    }

    public static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        if (!active)
            go.SetActive(false);
        return go;
    }

    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Go(name, parent).AddComponent<T>();
    }

    // An inactive holder: prefabs kept under it stay out of the game (no Awake) until Instantiate'd.
    public static Transform Holder(string name)
    {
        return Go(name, null, false).transform;
    }

    // A UI object with a RectTransform of the given size.
    public static GameObject Ui(string name, Transform parent, float width = 160f, float height = 40f, bool active = true)
    {
        // Created with a RectTransform so the cast below holds.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).sizeDelta = new Vector2(width, height);
        if (!active)
            go.SetActive(false);
        return go;
    }

    public static T Ui<T>(string name, Transform parent, float width = 160f, float height = 40f) where T : Component
    {
        return Ui(name, parent, width, height).AddComponent<T>();
    }

    public static RuntimeAnimatorController UiController
    {
        get
        {
            if (uiController == null)
            {
                // Built once and shared by every Animated object. It starts in open, which leads
                // to idle after 0.25; closing leads to closed after 0.25.
                uiController = new RuntimeAnimatorController("open");
                uiController.AddState("open", 0.25f, "idle").AddState("idle").AddState("closing", 0.25f, "closed").AddState("closed");
                // The close and activate trigger names here must match the trigger names callers
                // set on these animators.
                uiController.AddTransition(null, "close", "closing").AddTransition(null, "activate", "open");
            }
            return uiController;
        }
    }

    // An Animator playing the UI controller, and a CanvasGroup.
    public static GameObject Animated(GameObject go)
    {
        Animator animator = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
        animator.runtimeAnimatorController = UiController;
        if (go.GetComponent<CanvasGroup>() == null)
            go.AddComponent<CanvasGroup>();
        return go;
    }

    // A text; with a key, an NGTextReplacer shows the key's text from the language sheet.
    public static Text Text(Transform parent, string name, string key = null, string text = null)
    {
        Text t = Ui<Text>(name, parent);
        // An empty string rather than null when no text is given.
        t.text = text ?? "";
        if (key != null)
            Loc(t, key);
        return t;
    }

    public static NGTextReplacer Loc(Text text, params string[] keys)
    {
        NGTextReplacer replacer = text.gameObject.AddComponent<NGTextReplacer>();
        List<NGTextReplacer.Entry> entries = new List<NGTextReplacer.Entry>();
        foreach (string key in keys)
            entries.Add(new NGTextReplacer.Entry { rawText = "{" + key + "}", fileName = "locsheet.csv" });
        replacer.EntryList = entries;
        return replacer;
    }

    public static void On(UnityEvent e, UnityAction call)
    {
        // Listeners added with AddListener are not serialized, so an Instantiate'd copy would lose
        // them; persistent ones are kept and retargeted.
        if (BuildingPrefab)
            UnityEventTools.AddPersistentListener(e, call);
        else
            e.AddListener(call);
    }

    // A button named for what it does, with a label, pressing calls the given methods.
    public static Button Button(Transform parent, string name, string key, params UnityAction[] calls)
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        if (key != null)
            Text(go.transform, "Label", key);
        foreach (UnityAction call in calls)
            On(button.onClick, call);
        return button;
    }

    public static Toggle Toggle(Transform parent, string name, string key, UnityAction<bool> call, string text = null)
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<Image>();
        Toggle toggle = go.AddComponent<Toggle>();
        if (key != null || text != null)
            Text(go.transform, "Label", key, text);
        if (call != null)
            toggle.onValueChanged.AddListener(call);
        return toggle;
    }

    public static Slider Slider(Transform parent, string name, UnityAction<float> call, bool wholeNumbers = true)
    {
        Slider slider = Ui<Slider>(name, parent, 300f, 30f);
        // Range 0 to 10, in whole steps unless wholeNumbers is false.
        slider.minValue = 0f;
        slider.maxValue = 10f;
        slider.wholeNumbers = wholeNumbers;
        slider.onValueChanged.AddListener(call);
        return slider;
    }

    public static Image Image(Transform parent, string name, float width = 100f, float height = 100f)
    {
        return Ui<Image>(name, parent, width, height);
    }

    // A radial progress ring: a filled image.
    public static RadialProgress Radial(Transform parent, string name)
    {
        GameObject go = Ui(name, parent, 100f, 100f);
        Image fill = Image(go.transform, "Fill");
        // Filled type makes the image's fillAmount draw the ring.
        fill.type = UnityEngine.UI.Image.Type.Filled;
        RadialProgress radial = go.AddComponent<RadialProgress>();
        // The field name must match RadialProgress's serialized field exactly.
        Set(radial, "fillImage", fill);
        return radial;
    }

    // A container whose child animators are activated one after another.
    public static Transform Container(Transform parent, string name)
    {
        GameObject go = Ui(name, parent, 1600f, 600f);
        go.AddComponent<MS.UIDelayedActivator>();
        return go.transform;
    }

    public static ScrollRect Scroll(Transform parent, Transform content)
    {
        ScrollRect scroll = Ui<ScrollRect>("Scroll", parent, 1600f, 600f);
        // The content must have a RectTransform, as objects made with Ui do.
        scroll.content = (RectTransform)content;
        return scroll;
    }

    public static Sprite Sprite(string name)
    {
        // Resources.Load gives null for a missing sprite; Sprites then holds nulls in those slots.
        return Resources.Load<Sprite>(name);
    }

    public static Sprite[] Sprites(string prefix, int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
            sprites[i] = Sprite(prefix + i);
        return sprites;
    }
}

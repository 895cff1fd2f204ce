/*
 * Colours the Text on this object from the current UI theme's font colour list, at fontColorIndex.
 * It applies the colour once at Start and again on each theme change event, and it unsubscribes
 * when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class FontReplacer : MonoBehaviour
{
    [SerializeField]
    private int fontColorIndex;

    private Text textComponent;

    private void Start()
    {
        textComponent = GetComponent<Text>();

        OnUIThemeChanged();

        SingletonBehaviour<ThemeManager>.Instance.UIThemeChanged += OnUIThemeChanged;
    }

    private void OnDestroy()
    {
        SingletonBehaviour<ThemeManager>.Instance.UIThemeChanged -= OnUIThemeChanged;
    }

    private void OnUIThemeChanged()
    {
        // With no Text component on the object, theme changes are ignored.
        if (textComponent == null)
        {
            return;
        }

        textComponent.color = SingletonBehaviour<ThemeManager>.Instance.CurrentUITheme.FontColors[fontColorIndex];
    }
}

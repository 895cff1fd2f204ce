/*
 * Base for screens. Show pushes the screen onto ScreenManager, selects startSelection, and calls
 * OnShown once opening ends. Hide pops it and calls OnHidden once closing ends, but only when the
 * screen was shown and not already closing. Back hides the screen and reopens backScreen with its
 * saved selection.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIScreen : AnimatedUIElement
{
    public enum Type
    {
        Fullscreen,
        Popup,
        HUD
    }

    [SerializeField]
    private Type screenType;
    [SerializeField]
    protected Selectable startSelection;
    [SerializeField]
    private UIScreen backScreen;

    public Type ScreenType { get { return screenType; } }

    public GameObject LastSelection { get; private set; }

    public override void Show()
    {
        ScreenManager.PushScreen(this);

        base.Show();

        if (startSelection != null && EventSystem.current != null)
            EventSystem.current.SetSelectedGameObject(startSelection.gameObject);

        StartCoroutine(WaitForShown());
    }

    public override void Hide()
    {
        // Read before base.Hide changes the state, so a repeated Hide, or Hide on a hidden screen,
        // skips OnHidden.
        bool wasShown = IsVisible && !IsClosing;

        ScreenManager.PopScreen(this);

        base.Hide();

        if (!wasShown)
            return;

        if (!IsVisible)
            OnHidden();
        else
            ScreenManager.Instance.StartCoroutine(WaitForHidden());
    }

    protected virtual void OnShown()
    {
    }

    protected virtual void OnHidden()
    {
    }

    private IEnumerator WaitForShown()
    {
        while (IsOpening)
            yield return null;

        OnShown();
    }

    private IEnumerator WaitForHidden()
    {
        // If the screen reopens while closing, the loop ends with the screen still visible and
        // OnHidden is skipped.
        while (IsVisible && IsClosing)
            yield return null;

        if (!IsVisible)
            OnHidden();
    }

    public void SaveLastSelection()
    {
        if (EventSystem.current != null)
            LastSelection = EventSystem.current.currentSelectedGameObject;
    }

    public void RestoreLastSelection()
    {
        if (LastSelection != null && EventSystem.current != null)
            EventSystem.current.SetSelectedGameObject(LastSelection);
    }

    public virtual void SetInteractable(bool value)
    {
        CanvasGroup.interactable = value;
    }

    public virtual void Back()
    {
        Hide();

        if (backScreen != null && !backScreen.IsVisible)
        {
            backScreen.Show();
            backScreen.RestoreLastSelection();
        }
    }
}

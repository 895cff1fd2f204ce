/*
 * Singleton that registers the serialized screens by name when it wakes, shows the screen at the
 * start-up index and kills the rest. Screens can then be found, shown, hidden or toggled by name
 * or by type. It also keeps an ordered list of active non-HUD screens: PushScreen appends,
 * PopScreen removes, and the last entry is CurrentScreen. The static members reach state through
 * the singleton instance, so they need Awake to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ScreenManager : SingletonBehaviour<ScreenManager>
{
    [SerializeField]
    private int startUpScreenIndex;

    [SerializeField]
    private UIScreen[] screens;

    private List<UIScreen> activeScreens;

    public override void Awake()
    {
        base.Awake();

        // The list is created before Initialize shows the start-up screen, so PushScreen and
        // CurrentScreen have a list to work on.
        activeScreens = new List<UIScreen>();
        Initialize(screens);
    }

    /// <summary>
    /// The counter also advances on null slots, so startUpScreenIndex is a position in the
    /// serialized array: with [A, null, B] and index 2, B is shown and A is killed. An index
    /// outside the array shows nothing and kills every screen, and two screens with the same name
    /// make Dictionary.Add throw.
    /// </summary>
    private void Initialize(UIScreen[] screenList)
    {
        ScreenDictionary = new Dictionary<string, UIScreen>();

        int i = 0;

        foreach (UIScreen screen in screenList)
        {
            if (screen != null)
            {
                ScreenDictionary.Add(screen.name, screen);

                if (startUpScreenIndex == i)
                {
					screen.Show ();
                }
                else
                {
                    screen.Kill();
                }
            }

            i++;
        }
    }

    public Dictionary<string, UIScreen> ScreenDictionary
    {
        get; private set;
    }

    [Obsolete("Unless you really need to, use GetScreen<T> instead.")]
    public UIScreen GetScreen(string name)
    {
        // An unknown name throws KeyNotFoundException from the indexer.
        return ScreenDictionary[name];
    }

    /// <summary>
    /// Returns the first serialized screen whose type is T or derives from it, in array order, and
    /// null if none matches, in which case HideScreen&lt;T&gt;, ShowScreen&lt;T&gt; and
    /// ToggleScreen&lt;T&gt; throw on the result.
    /// </summary>
    public static T GetScreen<T>() where T : UIScreen
    {
        return (T)SingletonBehaviour<ScreenManager>.Instance.screens.FirstOrDefault(s => s is T);
    }

    [Obsolete("Unless you really need to, use HideScreen<T> instead.")]
    private void HideScreen(string name)
    {
        GetScreen(name).Hide();
    }

    public static void HideScreen<T>() where T : UIScreen
    {
        GetScreen<T>().Hide();
    }

    /// <summary>
    /// Acts on every serialized screen, active or not, and leaves the active list as it is.
    /// </summary>
    internal static void HideAll()
    {
        foreach (UIScreen screen in SingletonBehaviour<ScreenManager>.Instance.screens)
        {
            screen.Hide();
        }
    }

    internal static void KillAll()
    {
        foreach (UIScreen screen in SingletonBehaviour<ScreenManager>.Instance.screens)
        {
            screen.Kill();
        }
    }

    /// <summary>
    /// Removes the screen only if it is in the list and not a HUD screen, so popping a screen that
    /// was never pushed does nothing.
    /// </summary>
    public static void PopScreen(UIScreen screen)
    {
        if (SingletonBehaviour<ScreenManager>.Instance.activeScreens.Count > 0 && SingletonBehaviour<ScreenManager>.Instance.activeScreens.Contains(screen) && screen.ScreenType != UIScreen.Type.HUD)
        {
            SingletonBehaviour<ScreenManager>.Instance.activeScreens.Remove(screen);
        }
    }

    public UIScreen CurrentScreen
    {
        get
        {
            if (activeScreens.Count > 0)
            {             
                // The most recently pushed screen counts as the current one; an empty list gives
                // null.
                return activeScreens.Last();
            }

            return null;
        }
    }
            
    [Obsolete("Unless you really need to, use ShowScreen<T> instead.")]
    public void ShowScreen(string name)
    {
        GetScreen(name).Show();
    }

    public static void ShowScreen<T>() where T : UIScreen
    {
        GetScreen<T>().Show();
    }

    public static void ToggleScreen<T>() where T : UIScreen
    {
        UIScreen screen = GetScreen<T>();

        if (screen.IsVisible)
        {
            screen.Hide();
        }
        else
        {
            screen.Show();
        }
    }

    /// <summary>
    /// Prevents duplicates and leaves out HUD screens, so the list only ever holds each non-HUD
    /// screen once and appending makes it CurrentScreen.
    /// </summary>
    public static void PushScreen(UIScreen screen)
    {
        if (SingletonBehaviour<ScreenManager>.Instance.activeScreens.Contains(screen))
        {
            return;
        }

        if (screen.ScreenType != UIScreen.Type.HUD)
        {
            SingletonBehaviour<ScreenManager>.Instance.activeScreens.Add(screen);
        }
    }

    public static void MakeScreenInteractable(UIScreen screen, bool value)
    {
    }

    /// <summary>
    /// Walks only the active list, so HUD screens and screens that were never pushed keep their
    /// interactable state.
    /// </summary>
    public static void SetOtherScreensInteractable(UIScreen exception, bool value)
    {
        foreach (UIScreen screen in SingletonBehaviour<ScreenManager>.Instance.activeScreens)
        {
            if (screen == exception)
            {
                continue;
            }

            screen.SetInteractable(value);
        }
    }
}

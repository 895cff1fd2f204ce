/*
 * Sends Unity Analytics custom events for tutorial, stack, purchase, menu, mode and theme actions.
 * Each Log method builds an event name and a parameter dictionary, with enum values sent by name,
 * and hands them to Send.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnalyticsManager : SingletonBehaviour<AnalyticsManager>
{
    public enum Tutorial { TutorialBegin, TutorialComplete }
    public enum IAPButtonItem { CategorySelectionScreen, StackSelectionScreen }
    public enum IAPWindowItem { UnlockAll, RemoveAds, Exit }
    public enum MainMenu { Continue, QuickPlay, SelectStack, Daily, Themes, Trophies, Options, Leaderboards }
    public enum GameMode { Continue, QuickPlay, StackSelection, Daily }
    /// <summary>
    /// This nested ThemeType is separate from the global ThemeType enum, which names its background
    /// value BG.
    /// </summary>
    public enum ThemeType { Tile, UI, Background, Music }

    public void LogEvent(Tutorial tutorialEvent)
    {
        // Any value other than TutorialBegin logs tutorial_complete; no parameters are sent.
        Send(tutorialEvent == Tutorial.TutorialBegin ? "tutorial_begin" : "tutorial_complete", null);
    }

    public void LogStackStarted(int stackIndex)
    {
        Send("stack_started", new Dictionary<string, object> { { "stack", stackIndex } });
    }

    public void LogStackCompleted(int stackIndex, int totalSolved, int uniqueSolved)
    {
        Send("stack_completed", new Dictionary<string, object> { { "stack", stackIndex }, { "total_solved", totalSolved }, { "unique_solved", uniqueSolved } });
    }

    public void LogStackSelected(int stackIndex)
    {
        Send("stack_selected", new Dictionary<string, object> { { "stack", stackIndex } });
    }

    public void LogIAPButton(IAPButtonItem item)
    {
        Send("iap_button", new Dictionary<string, object> { { "screen", item.ToString() } });
    }

    public void LogIAPWindow(IAPWindowItem item)
    {
        Send("iap_window", new Dictionary<string, object> { { "item", item.ToString() } });
    }

    public void LogMainMenu(MainMenu item)
    {
        Send("main_menu", new Dictionary<string, object> { { "item", item.ToString() } });
    }

    public void LogGameMode(GameMode mode)
    {
        Send("game_mode", new Dictionary<string, object> { { "mode", mode.ToString() } });
    }

    public void LogThemeType(ThemeType themeType)
    {
        Send("theme_type", new Dictionary<string, object> { { "type", themeType.ToString() } });
    }

    private void Send(string eventName, Dictionary<string, object> data)
    {
        // Checked on every call: nothing is sent without a SaveManager or while the saved game has
        // analytics turned off, so a change to the setting takes effect at once.
        if (SaveManager.Instance != null && SaveManager.Instance.SavedGame.AnalyticsEnabled)
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, data);
    }
}

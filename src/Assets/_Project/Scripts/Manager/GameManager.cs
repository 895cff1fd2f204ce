/*
 * Drives the game's lifecycle as a persistent singleton. It tracks a GameState that moves from
 * MENU to INGAME, then to PAUSE or VICTORY, and back to MENU. It starts stacks, routes each one
 * through an ad first, and shows or hides screens through ScreenManager. Every launch goes through
 * StartStack, which records the stack and hands OnAdPlayed to the ad manager; that callback then
 * calls StartGame to bring up the HUD and the board. Pause and Resume switch Time.timeScale
 * between 0 and 1, while BackToMainMenu and application quit capture any interrupted stack before
 * writing save data. returnScreen holds the screen to reopen after play or the demo popup.
 */
using System;
using System.Collections;
using System.Linq;

using Support.Sound;

using Support.UI;

using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

/// <summary>
/// Handles the majority of the game's logic and states
/// </summary>
public class GameManager : PersistentSingleton<GameManager>
{
    /// <summary>
    /// Set to INGAME by StartGame and Resume, to PAUSE by Pause, to VICTORY after the victory delay
    /// and to MENU by BackToMainMenu; Pause, Resume, StartGame and the save-on-exit checks all
    /// branch on it.
    /// </summary>
    public enum GameState { MENU, INGAME, PAUSE, VICTORY }
    public GameState CurrentGameState;

    [HideInInspector]
    public bool FirstGameSinceStart = true;

    /// <summary>
    /// Id of the stack being played; NextStack searches for the next unlocked index above it and
    /// Restart relaunches it.
    /// </summary>
    public int CurrentStack;
    public CameraScript CameraScript;

    [SerializeField]
    private GameSettings gameSettings;
    [SerializeField]
    private SocialSettings socialSettings;

    [HideInInspector]
    public bool FromSave;
    [HideInInspector]
    public bool IsTutorial;
    [HideInInspector]
    public bool IsDaily;

    public SocialSettings SocialSettings { get { return socialSettings; } }

    //Settings
    public bool DemoVersion
    {
        get
        {
            if (gameSettings == null)
                return false;

            return gameSettings.IsDemo;
        }
    }
    /// <summary>
    /// Honoured only in debug builds, so a release build returns false whatever the settings hold;
    /// IAPManager uses it to report a successful store initialisation as not initialised.
    /// </summary>
    public bool SimulateNoConnection
    {
        get
        {
            if (!Debug.isDebugBuild)
                return false;

            if (gameSettings == null)
                return false;

            return gameSettings.SimulateNoConnection;
        }
    }
    public bool PointerSnap
    {
        get
        {
            return SaveManager.Instance.SavedGame.Settings.SnapPointerToSelection;
        }
    }
    public bool FirstRun
    {
        get
        {
            return SaveManager.Instance.SavedGame.FirstRun;
        }
        set
        {
            SaveManager.Instance.SavedGame.FirstRun = value;
        }
    }

    /// <summary>
    /// True when the sound or loading scene was already loaded at Start; in that case the sound
    /// scene is not loaded again and Start shows no screen.
    /// </summary>
    bool loadedFromLoadinScene;

    /// <summary>
    /// Screen to reopen after play or the demo popup; StartGame captures it only when leaving the
    /// menu, and ShowDemoInformation captures it too.
    /// </summary>
    UIScreen returnScreen;

    AsyncOperation asyncSceneLoader;

    public override void Awake()
    {
        base.Awake();
        Application.targetFrameRate = 60;
        // Lowers the render resolution to 75% of the current screen size in fullscreen, e.g.
        // 1920×1080 becomes 1440×810; the int cast drops any fraction.
        Screen.SetResolution((int)(Screen.width * 0.75f), (int)(Screen.height * 0.75f), true);
    }

    void Start()
    {
        loadedFromLoadinScene = SceneManager.GetSceneByBuildIndex((int)Scene.SOUND).isLoaded || SceneManager.GetSceneByBuildIndex((int)Scene.LOAD).isLoaded;

        if (!loadedFromLoadinScene)
            SceneManager.LoadScene((int)Scene.SOUND, LoadSceneMode.Additive);

        // Must run before ShowUI, which sends tutorial players to the language screen.
        RefreshTutorialState();

        // if we are not initialising the game from the loading scene, display a UI panel
        if (!loadedFromLoadinScene)
            ShowUI();
    }

    public void ShowUI()
    {
        if (!IsTutorial)
            ScreenManager.ShowScreen<MenuScreen>();
        else
            ScreenManager.ShowScreen<LanguageScreen>();
    }

    /// <summary>
    /// Starts first stack for new players
    /// </summary>
    public void StartTutorial()
    {
        if (IsTutorial)
        {
            StartStack(704, false);
            AnalyticsManager.Instance.LogEvent(AnalyticsManager.Tutorial.TutorialBegin);
        }
    }

    /// <summary>
    /// Checks if the current player is a first time player
    /// </summary>
    public void RefreshTutorialState()
    {
        // A player counts as new until TotalSolvedStacks rises above zero; this is re-evaluated at
        // Start and on returning to the menu, so tutorial mode ends there once a stack is solved.
        IsTutorial = SaveManager.Instance.PlayerStats[PlayerStatType.TotalSolvedStacks] <= 0;
    }

    /// <summary>
    /// Starts the given stack, showing an ad first when one is due
    /// </summary>
    /// <param name="stackId">Indicate which stack will be launched</param>
    public void StartStack(int stackId, bool fromSave = false)
    {
        // GetDailyStack recomputes today's id, so IsDaily holds whenever the chosen id equals it,
        // whether or not the stack was opened through StartDaily.
        IsDaily = (stackId == RankedManager.Instance.GetDailyStack());
        CurrentStack = stackId;
        this.FromSave = fromSave;
        // Music stays off until OnAdPlayed runs, and the game itself starts only from that
        // callback, not here.
        AudioPlayer.Instance.EnableMusic(false);
        UnityAdsManager.Instance.ShowAutomaticAdWhenReady(OnAdPlayed);

        AudioPlayer.PlaySound(ResourceManager.Instance.SFXSettings.UIStackSelected);

        if(!IsTutorial)
            AnalyticsManager.Instance.LogStackStarted(stackId);
    }

    void OnAdPlayed(ShowResult result, AdType adType, PlacementState placementResult)
    {
        AudioPlayer.Instance.EnableMusic(true);
        ScreenManager.GetScreen<ProcessingScreen>().Kill();

        // A finished or skipped ad kills the menu screens instantly; any other result hides them
        // with their transition.
        StartGame(result == ShowResult.Finished || result == ShowResult.Skipped);
    }

    public void BackToMainMenu()
    {
        if (EffectManager.Instance != null)
            EffectManager.Instance.VictoryFx.Stop();

        AchievementManager.Instance.ClearCompletedQueue();

        ProgressionManager.Instance.UpdateDisplayExpValue();
        ProgressionManager.Instance.ClearRewards();

        RefreshTutorialState();

        // Only an interrupted game (INGAME or PAUSE) gets its stack state captured, and this must
        // happen before SaveData so that state is written.
        if (CurrentGameState != GameState.VICTORY && CurrentGameState != GameState.MENU)
            SaveManager.Instance.CreateStackData();

        SaveManager.Instance.SaveData();
        // Resume acts only in PAUSE, so it has to run before the state becomes MENU in order to
        // restore Time.timeScale to 1.
        Resume();

        CurrentGameState = GameState.MENU;

        CreateBackgroundSnapshot(true);

        Stack.Instance.Clear();
        ScreenManager.HideScreen<PauseScreen>();
        ScreenManager.HideScreen<HUDScreen>();

        if (returnScreen)
            returnScreen.Show();
        else
            ScreenManager.ShowScreen<MenuScreen>();
    }

    void StartGame(bool noUIAnim = false)
    {
        EffectManager.Instance.VictoryFx.Stop();

        if (!IsTutorial)
        {
            // Taken only when leaving the menu, so Restart or NextStack from inside a game keep
            // the original return screen.
            if (CurrentGameState == GameState.MENU)
                returnScreen = ScreenManager.Instance.CurrentScreen;

            if (noUIAnim)
                ScreenManager.KillAll();
            else
                ScreenManager.HideAll();

            // Tutorial runs skip hiding the screens and are not counted in RawGameStartedCount.
            SaveManager.Instance.SavedGame.RawGameStartedCount++;
        }

        ScreenManager.ShowScreen<HUDScreen>();
        ScreenManager.ShowScreen<InGamePopupScreen>();

        BoardManager.Instance.StartGame();

        CurrentGameState = GameState.INGAME;
    }

    public void NextStack()
    {
        FromSave = false;
        var stacks = PersistentSingleton<ResourceManager>.Instance.GetStacksByCategory();
        var unlockedStacks = stacks.Where(s => s.Stats.Unlocked);
        unlockedStacks = unlockedStacks.OrderBy(s => s.Index);

        // Example: with unlocked indices 1, 3 and 7 and CurrentStack 3, this picks 7; with
        // CurrentStack 7 no index is higher, so the lowest, 1, is used below.
        var nextStack = unlockedStacks.FirstOrDefault(s => s.Index > CurrentStack);

        //if this is the last stack, reset to the first
        if(nextStack == null)
        {
            // Expects at least one unlocked stack, since First throws on an empty sequence.
            StartStack(unlockedStacks.First().Index);
            return;
        }

        StartStack(nextStack.Index);
    }

    public void QuickPlay()
    {
        var allStacks = PersistentSingleton<ResourceManager>.Instance.GetStacksByCategory();
        // Unfinished unlocked stacks are preferred; the fallback draws from every stack returned
        // by GetStacksByCategory, whatever its Unlocked flag.
        var stacks = allStacks.Where(s => !s.Stats.Finished);
        stacks = stacks.Where(s => s.Stats.Unlocked);

        int nextStack = 0;
        //If we have not finished all unlocked stacks, return random one
        if(stacks.Count() > 0)     
            nextStack = stacks.GetRandomElement().Index;

        //If all stacks are complete, return a random stack
        else
            nextStack = allStacks.GetRandomElement().Index;

        StartStack(nextStack);
    }

    /// <summary>
    /// Launches the current stack with the saved hints
    /// </summary>
    public void RestoreGame()
    {
        StartStack(SaveManager.Instance.SavedStack.StackID, true);
    }

    /// <summary>
    /// Resumes after pause
    /// </summary>
    public void Resume()
    {
        // Does nothing unless the game is paused and the pause screen is not mid-transition.
        if (CurrentGameState == GameState.PAUSE && !ScreenManager.GetScreen<PauseScreen>().IsTransitioning)
        {
            Stack.Instance.RefreshStates();
            CurrentGameState = GameState.INGAME;

            Time.timeScale = 1.0f;

            ScreenManager.HideScreen<PauseScreen>();
            ScreenManager.HideScreen<SettingsScreen>();
            ScreenManager.GetScreen<HUDScreen>().Refresh();
        }
    }

    /// <summary>
    /// Restarts current stack
    /// </summary>
    public void Restart()
    {
        // Resume first restores the time scale and the INGAME state, so StartGame keeps the
        // existing returnScreen.
        Resume();
        StartStack(CurrentStack, false);
    }

    /// <summary>
    /// Pauses the game
    /// </summary>
    public void Pause()
    {
        if (CurrentGameState == GameState.PAUSE)
        {
            Resume();
        }
        else if (CurrentGameState == GameState.INGAME && !IsTutorial && Stack.Instance.IsReady && !ScreenManager.GetScreen<PauseScreen>().IsTransitioning)
        {
            // The background snapshot is rendered before the state changes and the pause screen is
            // shown.
            CreateBackgroundSnapshot(true);

            CurrentGameState = GameState.PAUSE;
            // A zero time scale also stalls scaled waits such as the victory delay until Resume
            // sets it back to 1.
            Time.timeScale = 0;

            ScreenManager.ShowScreen<PauseScreen>();
        }
    }

    /// <summary>
    /// Called when the stack is solved
    /// </summary>
    public void Victory()
    {
        bool tutorial = IsTutorial;

        SaveManager.Instance.ClearSavedStack();

        StartCoroutine(VictoryCoroutine());

        if (tutorial)
            AnalyticsManager.Instance.LogEvent(AnalyticsManager.Tutorial.TutorialComplete);
        else
            AnalyticsManager.Instance.LogStackCompleted(CurrentStack, SaveManager.Instance.PlayerStats[PlayerStatType.TotalSolvedStacks],
                SaveManager.Instance.PlayerStats[PlayerStatType.SolvedUniqueStacks]);
    }

    IEnumerator VictoryCoroutine()
    {
        // Scaled wait of 0.5 seconds before switching to VICTORY and showing the congratulations
        // screen.
        yield return new WaitForSeconds(0.5f);

        CurrentGameState = GameState.VICTORY;
        ScreenManager.HideScreen<HUDScreen>();
        ScreenManager.ShowScreen<CongratulationsScreen>();

        AudioPlayer.PlaySound(PersistentSingleton<ResourceManager>.Instance.SFXSettings.StackSolved);
        AudioPlayer.PlaySound(PersistentSingleton<ResourceManager>.Instance.SFXSettings.Fireworks);
    }

    public void CreateBackgroundSnapshot(bool imidiate = true)
    {
        CameraScript.RenderBackgroundSnapshot(imidiate);
    }

    public void ChangeLanguage(Language language)
    {
        SaveManager.Instance.SavedGame.Settings.Language = language;
        SheetManager.CurrentLanguage = language;
    }

    /// <summary>
    /// Shows the demo popup, should only be called from within the demo version
    /// </summary>
    public void ShowDemoInformation(GameObject lastSelection)
    {
        // Remembered so that RestorePreviousScreen can reopen it.
        returnScreen = ScreenManager.Instance.CurrentScreen;

        ScreenManager.HideAll();

        var demoScreen = ScreenManager.GetScreen<DemoScreen>();

        demoScreen.SetPreviousSelection(lastSelection);
        demoScreen.Show();
    }

    public void ShowAppRater()
    {
        SocialUtils.OpenAppRater();
    }

    public void RestorePreviousScreen()
    {
        // One-shot: the field is cleared after showing, so a later BackToMainMenu falls back to
        // MenuScreen unless StartGame captures a new screen.
        if (returnScreen != null)
            returnScreen.Show();

        returnScreen = null;
    }

    void HandleExitCall()
    {
        Debug.Log("Quitting");

        // Same save rule as BackToMainMenu: an interrupted game is captured before the data is
        // written.
        if (CurrentGameState != GameState.VICTORY && CurrentGameState != GameState.MENU)
            SaveManager.Instance.CreateStackData();

        SaveManager.Instance.SaveData();
    }

    public void OnApplicationQuit()
    {
        HandleExitCall();
    }
}

/*
 * Main menu. Show sets the continue button, the demo info and the daily-solved marker, and
 * OnEnable refreshes the experience, level and progress readouts. Most navigation buttons save the
 * current selection, open the target screen, hide the menu and log the choice to analytics. In the
 * demo build, Ranked and Achievements go to the demo information screen instead, and Continue and
 * Quick Play do so when the save reports the demo as locked. The remaining buttons quit, open the
 * leaderboard, submit fixed test values or toggle post-processing.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuScreen : UIScreen
{
    [SerializeField]
    private ContinueButton continueButton;

    [SerializeField]
    private Text ExperienceValueText;
    [SerializeField]
    private Text LevelValueText;
    [SerializeField]
    private RadialProgress LevelValueSlider;

    [SerializeField]
    private NGTextReplacer demoGamesLeftText;
    [SerializeField]
    private GameObject demoInfoObject;

    [SerializeField]
    private GameObject rankedSolvedObject;

    public override void Show()
    {
        base.Show();

        // Whether a game can be continued is read again on every Show, since the save can change
        // between visits.
        if (continueButton != null)
        {
            continueButton.SetContinueState(SaveManager.Instance.CanContinueLastGame);
        }

        if (demoInfoObject)
        {
            demoInfoObject.SetActive(PersistentSingleton<GameManager>.Instance.DemoVersion);
        }

        if (PersistentSingleton<GameManager>.Instance.DemoVersion)
        {
            if(demoGamesLeftText)
                demoGamesLeftText.SetInsertValues(SaveManager.Instance.DemoGamesLeft.ToString());
        }

        if (rankedSolvedObject)
            rankedSolvedObject.SetActive(RankedManager.Instance.DailySolved);
    }

    private void OnEnable()
    {
        // The counters update when the object is enabled, not on Show, so they reflect stats as of
        // activation.
        UpdateExpCounters();
    }

    private void UpdateExpCounters()
    {
        if (ExperienceValueText)
        {
            ExperienceValueText.text = SaveManager.Instance.PlayerStats.GetValue(PlayerStatType.Experience).ToString();
        }

        if (LevelValueText)
        {
            LevelValueText.text = ProgressionManager.Instance.CurrentLevel.ToString();
        }

        if (LevelValueSlider)
        {
            LevelValueSlider.Value = ProgressionManager.Instance.NextLevelProgress;
        }
    }

    #region Button functions

    public void OnButton_Play()
    {
        SaveLastSelection();
        ScreenManager.ShowScreen<CategoryScreen>();
        Hide();

        AnalyticsManager.Instance.LogMainMenu(AnalyticsManager.MainMenu.SelectStack);
    }

    public void OnButton_Continue()
    {
        // The demo lock is checked first. Otherwise the saved game is restored if possible, and
        // quick play is the fallback.
        if (SaveManager.Instance.DemoLocked)
        {
            ShowDemoScreen();
        }
        else if (SaveManager.Instance.CanContinueLastGame)
        {
            PersistentSingleton<GameManager>.Instance.RestoreGame();

            AnalyticsManager.Instance.LogGameMode(AnalyticsManager.GameMode.Continue);
            AnalyticsManager.Instance.LogMainMenu(AnalyticsManager.MainMenu.Continue);
        }
        else
        {
            PersistentSingleton<GameManager>.Instance.QuickPlay();
            AnalyticsManager.Instance.LogGameMode(AnalyticsManager.GameMode.QuickPlay);
            AnalyticsManager.Instance.LogMainMenu(AnalyticsManager.MainMenu.QuickPlay);
        }
    }

    public void OnButton_QuickPlay()
    {
        if (SaveManager.Instance.DemoLocked)
        {
            ShowDemoScreen();
        }
        else
        {
            SaveLastSelection();
            // Unlike Continue, this path logs no analytics.
            PersistentSingleton<GameManager>.Instance.QuickPlay();
        }
    }

    public void OnButton_Customize()
    {
        Debug.Log("SaveLastSelection");
        SaveLastSelection();
        Debug.Log("ShowScreen");
        ScreenManager.ShowScreen<ThemeSelectorScreen>();
        Debug.Log("Hide");
        Hide();
        Debug.Log("AnalyticsManager");
        AnalyticsManager.Instance.LogMainMenu(AnalyticsManager.MainMenu.Themes);
    }

    public void OnButton_Ranked()
    {
        // This checks DemoVersion, not DemoLocked, so Ranked is closed in every demo build however
        // many games are left.
        if (PersistentSingleton<GameManager>.Instance.DemoVersion)
        {
            ShowDemoScreen();
        }
        else
        {
            SaveLastSelection();
            ScreenManager.ShowScreen<RankedScreen>();
            Hide();

            AnalyticsManager.Instance.LogMainMenu(AnalyticsManager.MainMenu.Daily);
        }
    }

    public void ShowDemoScreen()
    {
        SaveLastSelection();
        // The selection just saved is passed to GameManager along with the request.
        PersistentSingleton<GameManager>.Instance.ShowDemoInformation(LastSelection);
    }

    public void OnButton_Achievements()
    {
        if (PersistentSingleton<GameManager>.Instance.DemoVersion)
        {
            ShowDemoScreen();
        }
        else
        {
            SaveLastSelection();
            ScreenManager.ShowScreen<AchievementsScreen>();
            Hide();

            AnalyticsManager.Instance.LogMainMenu(AnalyticsManager.MainMenu.Trophies);
        }
    }

    public void OnButton_Settings()
    {
        SaveLastSelection();
        ScreenManager.ShowScreen<SettingsScreen>();
        Hide();

        AnalyticsManager.Instance.LogMainMenu(AnalyticsManager.MainMenu.Options);
    }

    public void OnButton_Exit()
    {
        Application.Quit();
    }

    public void OnButton_Social()
    {
        Social.ShowLeaderboardUI();
        AnalyticsManager.Instance.LogMainMenu(AnalyticsManager.MainMenu.Leaderboards);
    }

    public void OnButton_IAP()
    {
        SaveLastSelection();
        // The menu is not hidden here; the catalogue opens over it and blocks interaction with it
        // while shown.
        ScreenManager.ShowScreen<IAPCatalogueScreen>();
    }

    public void OnButton_UploadScore(int mode)
    {
        // mode picks which fixed test value is submitted. Any value other than 0, 1 or 2 submits
        // 15 for score, experience and time.
        switch (mode)
        {
            case 0:
                RankedManager.Instance.SubmitTestScore(666);
                break;
            case 1:
                RankedManager.Instance.SubmitTestExp(6);
                break;
            case 2:
                RankedManager.Instance.SubmitTestTime(213);
                break;
            default:
                RankedManager.Instance.SubmitTestScore(15);
                RankedManager.Instance.SubmitTestExp(15);
                RankedManager.Instance.SubmitTestTime(15);
                break;
        }
    }

    public void SetPostProcess(bool value)
    {
        // Passes the flag to the camera's post-processing switch.
        CameraScript.Instance.EnablePostProcessing(value);
    }

    #endregion
}

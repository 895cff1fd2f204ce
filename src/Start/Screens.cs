// The UI screens of the main scene: each screen with the texts, buttons, toggles and sliders its fields and buttons need.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Kind = UIScreen.Type;

public static class Screens
{
    private static Transform canvas;
    private static List<UIScreen> screens;

    // A screen, inactive until ScreenManager or a script shows it.
    private static T Screen<T>(string name, Kind kind = Kind.Fullscreen, UIScreen back = null) where T : UIScreen
    {
        GameObject go = B.Animated(B.Ui(name, canvas, 1920f, 1080f, false));
        T screen = go.AddComponent<T>();
        B.Set(screen, "screenType", kind, "backScreen", back);
        screens.Add(screen);
        return screen;
    }

    // A text and a label before it.
    private static Text Value(Transform parent, string name, string labelKey)
    {
        B.Text(parent, name + "Label", labelKey);
        return B.Text(parent, name);
    }

    private static MultistateToggle Multistate(Transform parent, string name, string labelKey, params string[] stateKeys)
    {
        Button button = B.Button(parent, name, labelKey);
        MultistateToggle toggle = button.gameObject.AddComponent<MultistateToggle>();
        var states = new List<GameObject>();
        foreach (string key in stateKeys)
            states.Add(B.Text(button.transform, key.Substring(5), key).gameObject);
        B.Set(toggle, "states", states);
        toggle.SetState(0);
        return toggle;
    }

    private static Button Back(UIScreen screen)
    {
        return B.Button(screen.transform, "Back", "labelBack", screen.Back);
    }

    public static UIScreen[] Build(Transform canvasRoot, Transform holder, CameraScript cameraScript, RankedManager ranked)
    {
        canvas = canvasRoot;
        screens = new List<UIScreen>();
        Transform t;

        MenuScreen menu = Screen<MenuScreen>("MenuScreen");
        t = menu.transform;
        B.Text(t, "Title", "labelTitle");
        Button cont = B.Button(t, "Continue", null, menu.OnButton_Continue);
        B.Set(cont.gameObject.AddComponent<ContinueButton>(), "continueState", B.Ui("ContinueState", cont.transform),
            "otherState", B.Ui("QuickPlayState", cont.transform), "textReplacer", B.Loc(B.Text(cont.transform, "Label"), "menuPlay", "menuContinue"));
        B.Button(t, "Stacks", "labelStacks", menu.OnButton_Play);
        B.Button(t, "QuickPlay", "labelQuickPlay", menu.OnButton_QuickPlay);
        B.Button(t, "Daily", "labelDaily", menu.OnButton_Ranked);
        B.Button(t, "Themes", "labelThemes", menu.OnButton_Customize);
        B.Button(t, "Achievements", "labelAchievements", menu.OnButton_Achievements);
        B.Button(t, "Settings", "labelSettings", menu.OnButton_Settings);
        B.Button(t, "Leaderboards", "labelLeaderboards", menu.OnButton_Social);
        B.Button(t, "Store", "labelStore", menu.OnButton_IAP);
        B.Button(t, "Exit", "labelExit", menu.OnButton_Exit);
        GameObject demo = B.Ui("Demo", t);
        GameObject dailySolved = B.Ui("DailySolved", t);
        B.Text(dailySolved.transform, "DailySolvedLabel", "labelDailySolved");
        B.Set(menu, "ExperienceValueText", Value(t, "Experience", "labelExperience"), "LevelValueText", Value(t, "Level", "labelLevel"),
            "LevelValueSlider", B.Radial(t, "LevelProgress"), "demoInfoObject", demo, "rankedSolvedObject", dailySolved,
            "demoGamesLeftText", B.Loc(B.Text(demo.transform, "DemoGamesLeft"), "menuDemoGamesLeft"), "continueButton", cont.GetComponent<ContinueButton>(),
            "startSelection", cont);
        Rank(t);

        LanguageScreen language = Screen<LanguageScreen>("LanguageScreen");
        t = language.transform;
        B.Text(t, "Title", "labelChooseLanguage");
        string[] languages = { "English", "French", "German", "Spanish", "Italian", "Polish" };
        string[] native = { "English", "Français", "Deutsch", "Español", "Italiano", "Polski" };
        language.languageToggles = new List<Toggle>();
        for (int i = 0; i < languages.Length; i++)
        {
            int index = i;
            language.languageToggles.Add(B.Toggle(t, languages[i], null, on => language.ChangeLanguage(index), native[i]));
        }

        TutorialScreen tutorial = Screen<TutorialScreen>("TutorialScreen", Kind.HUD);
        B.Text(tutorial.transform, "Title", "labelTutorial");
        B.Text(tutorial.transform, "Help", "labelTutorialHelp");

        HUDScreen hud = Screen<HUDScreen>("HUDScreen", Kind.HUD);
        t = hud.transform;
        hud.tilesText = Value(t, "Tiles", "labelTiles");
        hud.pairsText = Value(t, "Moves", "labelMoves");
        hud.timerText = Value(t, "Timer", "labelTime");
        hud.hintBarMobile = B.Text(t, "HelpBar", "labelHelpBar").gameObject;
        hud.hintBarSwitch = B.Text(t, "HelpBarPad", "labelHelpBarPad").gameObject;
        hud.gameControlsObject = B.Ui("GameControls", t);
        Transform controls = hud.gameControlsObject.transform;
        B.Button(controls, "Pause", "labelPause", hud.OnButton_Pause);
        B.Button(controls, "Hint", "labelHint", hud.OnButton_Hint);
        B.Button(controls, "Undo", "labelUndo", hud.OnButton_Undo);
        B.Button(controls, "Shuffle", "labelShuffle", hud.OnButton_Shuffle);
        hud.cameraControlsObject = B.Ui("CameraControls", t);
        controls = hud.cameraControlsObject.transform;
        B.Button(controls, "ZoomIn", "labelZoomIn", cameraScript.ZoomIn);
        B.Button(controls, "ZoomOut", "labelZoomOut", cameraScript.ZoomOut);
        B.Button(controls, "Recenter", "labelRecenter", cameraScript.Recenter);
        B.Toggle(t, "CameraMode", "labelCameraMode", on => cameraScript.NavigationOnlyMode = on);
        GameObject firstRun = B.Animated(B.Ui("FirstRun", t, 1920f, 1080f));
        hud.firstRunOverlay = firstRun.AddComponent<AnimatedUIElement>();
        B.Text(firstRun.transform, "Help", "labelFirstRun");
        B.Button(firstRun.transform, "GotIt", "labelGotIt", hud.CloseFirstRun);
        GameObject noMoves = B.Ui("NoMoreMoves", t, 800f, 300f);
        noMoves.AddComponent<CanvasGroup>();
        B.Animated(B.Text(noMoves.transform, "NoMoreMovesLabel", "labelNoMoreMoves").gameObject);
        B.Animated(B.Button(noMoves.transform, "ShuffleNow", "labelShuffle", hud.OnButton_Shuffle).gameObject);
        B.Set(hud, "noMoreMovesObject", noMoves.AddComponent<MS.UIDelayedActivator>());

        InGamePopupScreen popups = Screen<InGamePopupScreen>("InGamePopupScreen", Kind.HUD);
        popups.popupPrefab = Prefabs.Popup(holder);
        B.Set(popups, "undoString", "{locsheet:popupUndo}", "cannotUndoString", "{locsheet:popupCannotUndo}", "shuffleString", "{locsheet:popupShuffle}",
            "hintString", "{locsheet:popupHint}", "penaltyString", "{locsheet:popupPenalty}", "timeUnit", "{locsheet:popupTimeUnit}");

        PauseScreen pause = Screen<PauseScreen>("PauseScreen");
        t = pause.transform;
        B.Text(t, "Title", "labelPaused");
        B.Set(pause, "stackIndexText", Value(t, "Stack", "labelStack"), "timesPlayedText", Value(t, "TimesPlayed", "labelTimesPlayed"),
            "bestTimeText", Value(t, "BestTime", "labelBestTime"), "solvedText", Value(t, "TimesSolved", "labelTimesSolved"),
            "startSelection", B.Button(t, "Resume", "labelResume", pause.OnButton_Resume));
        B.Button(t, "Restart", "labelRestart", pause.OnButton_Restart);
        B.Button(t, "Options", "labelSettings", pause.OnButton_Options);
        B.Button(t, "MainMenu", "labelMainMenu", pause.OnButton_MainMenu);
        B.Set(pause, "buttonAddFavourite", B.Button(t, "AddFavourite", "labelAddFavourite", pause.OnButton_Favourite).gameObject,
            "buttonRemoveFavourite", B.Button(t, "RemoveFavourite", "labelRemoveFavourite", pause.OnButton_Favourite).gameObject);

        SettingsScreen settings = Screen<SettingsScreen>("SettingsScreen");
        t = settings.transform;
        B.Text(t, "Title", "labelSettings");
        B.Text(t, "SFXVolumeLabel", "labelSFXVolume");
        Slider sfx = B.Slider(t, "SFXVolume", v => settings.ApplySettings());
        B.Text(t, "MusicVolumeLabel", "labelMusicVolume");
        Slider bgm = B.Slider(t, "MusicVolume", v => settings.ApplySettings());
        B.Text(t, "SensitivityLabel", "labelSensitivity");
        Slider sensitivity = B.Slider(t, "Sensitivity", v => settings.ApplySettings(), false);
        MultistateToggle highlight = Multistate(t, "Highlight", "labelHighlight", "labelOff", "labelOn");
        MultistateToggle snap = Multistate(t, "PointerSnap", "labelPointerSnap", "labelOff", "labelOn");
        MultistateToggle help = Multistate(t, "HelpBar", "labelHelp", "labelOff", "labelOn");
        foreach (MultistateToggle toggle in new[] { highlight, snap, help })
        {
            MultistateToggle m = toggle;
            toggle.GetComponent<Button>().onClick.AddListener(() => settings.Toggle(m));
        }
        ToggleGroup group = B.Ui<ToggleGroup>("Languages", t);
        Toggle[] languageToggles = new Toggle[languages.Length];
        for (int i = 0; i < languages.Length; i++)
        {
            int index = i;
            languageToggles[i] = B.Toggle(t, languages[i], null, on => { if (on) settings.ChangeLanguage(index); }, native[i]);
            languageToggles[i].group = group;
        }
        B.Set(settings, "sfxSlider", sfx, "bgmSlider", bgm, "sensitivity", sensitivity, "toggleHighlight", highlight,
            "toggleSnapPointerToSelection", snap, "toggleShowHelp", help, "languageToggles", languageToggles,
            "startSelection", B.Button(t, "Ok", "labelOk", settings.OnButton_Ok));
        B.Button(t, "Terms", "labelTerms", settings.OnButton_TOS);
        B.Button(t, "RestorePurchases", "labelRestorePurchases", settings.OnButton_RestorePurchases);

        CategoryScreen category = Screen<CategoryScreen>("CategoryScreen", Kind.Fullscreen, menu);
        t = category.transform;
        B.Text(t, "Title", "labelCategories");
        Transform categories = B.Container(t, "Categories");
        int[] previews = new int[ResourceManager.CATEGORY_COUNT];
        CategorySettings categorySettings = GameData.Categories();
        for (int i = 0; i < previews.Length; i++)
            previews[i] = categorySettings.CategoryStartIndexes[i];
        B.Set(category, "categorySelectorTemplate", Prefabs.Category(holder), "categorySelectorsContainer", categories,
            "scrollRect", B.Scroll(t, categories), "scrollBar", B.Ui<Scrollbar>("ScrollBar", t), "previewIndexes", previews,
            "purchaseButton", B.Button(t, "UnlockAll", "labelUnlockAll", category.OnButton_UnlockAll).gameObject, "startSelection", Back(category));

        StackSelectionScreen stacks = Screen<StackSelectionScreen>("StackSelectionScreen", Kind.Fullscreen, category);
        t = stacks.transform;
        Transform stackList = B.Container(t, "Stacks");
        var sorters = new List<MultistateToggle>();
        foreach (string sorter in new[] { "SortIndex", "SortTiles", "SortPlays" })
        {
            MultistateToggle m = Multistate(t, sorter, "label" + sorter, "labelOff", "labelAscending", "labelDescending");
            B.On(m.GetComponent<Button>().onClick, m.NextState);
            m.GetComponent<Button>().onClick.AddListener(() => { stacks.ResetSorters(m); stacks.Refresh(); });
            sorters.Add(m);
        }
        var filters = new List<Toggle>();
        foreach (string filter in new[] { "Uncompleted", "Completed", "Favourites", "Ranked", "Unlocked" })
            filters.Add(B.Toggle(t, filter, "label" + filter, on => stacks.Refresh()));
        Button unlockCategory = B.Button(t, "UnlockCategory", null, stacks.OnButton_UnlockCategory);
        B.Set(stacks, "stackSelectorTemplate", Prefabs.Stack(holder), "stackSelectorsContainer", stackList, "placeHolderTemplate", Prefabs.Placeholder(holder),
            "sortIndex", sorters[0], "sortBlocks", sorters[1], "sortPlays", sorters[2], "filterUncompletedToggle", filters[0],
            "filterCompletedToggle", filters[1], "filterFavourites", filters[2], "filterRankedToggle", filters[3], "filterUnlockedToggle", filters[4],
            "scrollRect", B.Scroll(t, stackList), "scrollBar", B.Ui<Scrollbar>("ScrollBar", t), "noResultsObject", B.Text(t, "NoResults", "labelNoResults").gameObject,
            "unlockCategoryButton", unlockCategory.gameObject, "iapTextReplacer", B.Loc(B.Text(unlockCategory.transform, "Label"), "stackUnlockCategory"));
        B.Button(t, "Random", "labelRandom", stacks.OnButton_Random);
        Back(stacks);

        RankedScreen daily = Screen<RankedScreen>("RankedScreen", Kind.Fullscreen, menu);
        t = daily.transform;
        B.Text(t, "Title", "labelDaily");
        GameObject solved = B.Ui("Solved", t);
        B.Text(solved.transform, "SolvedLabel", "labelDailySolved");
        B.Set(daily, "stackPreview", B.Ui("Preview", t, 400f, 300f).AddComponent<StackPreviewImage>(), "completedObject", solved,
            "hoursLeftText", Value(t, "HoursLeft", "labelHoursLeft"), "minutesLeftText", Value(t, "MinutesLeft", "labelMinutesLeft"),
            "totalCompletedText", Value(t, "TotalCompleted", "labelTotalCompleted"), "currentStreakText", Value(t, "CurrentStreak", "labelCurrentStreak"),
            "bestStreakText", Value(t, "BestStreak", "labelBestStreak"), "startSelection", B.Button(t, "Play", "labelPlay", daily.OnButton_Play));
        B.Button(t, "Leaderboards", "labelLeaderboards", ranked.ShowLeaderboardUI);
        Rank(t);
        Back(daily);

        ThemeSelectorScreen themeTypes = Screen<ThemeSelectorScreen>("ThemeSelectorScreen", Kind.Fullscreen, menu);
        t = themeTypes.transform;
        B.Text(t, "Title", "labelThemes");
        string[] kinds = { "TileThemes", "InterfaceThemes", "BackgroundThemes", "MusicThemes" };
        for (int i = 0; i < kinds.Length; i++)
        {
            int index = i;
            Button button = B.Button(t, kinds[i], "label" + kinds[i], () => themeTypes.OnButton_ShowThemes(index));
            if (i == 0)
                B.Set(themeTypes, "startSelection", button);
        }
        Back(themeTypes);

        ThemesScreen themes = Screen<ThemesScreen>("ThemesScreen", Kind.Fullscreen, themeTypes);
        t = themes.transform;
        Transform themeList = B.Container(t, "Themes");
        ToggleGroup kindGroup = B.Ui<ToggleGroup>("Kinds", t);
        Toggle[] kindToggles = new Toggle[kinds.Length];
        for (int i = 0; i < kinds.Length; i++)
        {
            int index = i;
            kindToggles[i] = B.Toggle(t, kinds[i].Replace("Themes", ""), "label" + kinds[i], on => { if (on) themes.SetType(index); });
            kindToggles[i].group = kindGroup;
        }
        B.Set(themes, "themeSelectorTemplate", Prefabs.Theme(holder), "themeSelectorsContainer", themeList, "toggles", kindToggles,
            "scrollRect", B.Scroll(t, themeList));
        B.Button(t, "Random", "labelRandom", themes.OnButton_Random);
        Back(themes);

        AchievementsScreen achievements = Screen<AchievementsScreen>("AchievementsScreen", Kind.Fullscreen, menu);
        t = achievements.transform;
        B.Text(t, "Title", "labelAchievements");
        B.Set(achievements, "achievementSelectorTemplate", Prefabs.Achievement(holder), "selectorContainer", B.Container(t, "Achievements"),
            "startSelection", Back(achievements));

        IAPCatalogueScreen store = Screen<IAPCatalogueScreen>("IAPCatalogueScreen", Kind.Popup, menu);
        t = store.transform;
        B.Text(t, "Title", "labelStore");
        Button unlockAll = B.Button(t, "UnlockAll", "labelUnlockAll", store.OnButton_UnlockAll);
        Button removeAds = B.Button(t, "RemoveAds", "labelRemoveAds", store.OnButton_RemoveAds);
        B.Set(store, "removeAdsButton", removeAds.gameObject, "priceTextUnlockAll", B.Text(unlockAll.transform, "Price"),
            "priceTextRemoveAds", B.Text(removeAds.transform, "Price"), "startSelection", unlockAll);
        Back(store);

        DialogPopupScreen dialog = Screen<DialogPopupScreen>("DialogPopupScreen", Kind.Popup);
        t = dialog.transform;
        B.Set(dialog, "headerText", B.Text(t, "Header"), "contentText", B.Text(t, "Content"),
            "buttonConfirm", B.Button(t, "Confirm", "labelOk", dialog.OnButton_Confirm), "buttonCancel", B.Button(t, "Cancel", "labelCancel", dialog.OnButton_Cancel),
            "buttonPlayNow", B.Button(t, "PlayNow", "labelPlayNow", dialog.OnButton_PlayNow), "buttonBack", B.Button(t, "BackToList", "labelBack", dialog.OnButton_Back),
            "errorHeaderString", "{locsheet:dialogHeaderError}", "successHeaderString", "{locsheet:dialogHeaderSuccess}",
            "exitHeaderString", "{locsheet:dialogHeaderExit}", "connectionErrorString", "{locsheet:dialogConnectionError}",
            "iapErrorString", "{locsheet:dialogIAPError}", "iapSuccessString", "{locsheet:dialogIAPSuccess}", "adErrorString", "{locsheet:dialogAdError}",
            "unlockSuccessString", "{locsheet:dialogUnlockSuccess}", "exitString", "{locsheet:dialogExit}");

        AppRaterScreen rater = Screen<AppRaterScreen>("AppRaterScreen", Kind.Popup);
        t = rater.transform;
        B.Text(t, "Question", "labelRateQuestion");
        B.Set(rater, "startSelection", B.Button(t, "Rate", "labelRate", rater.RateApp));
        B.Button(t, "Later", "labelLater", rater.OnButton_Later);
        B.Button(t, "Never", "labelNever", rater.OnButton_Never);

        ContentUnlockedScreen unlocked = Screen<ContentUnlockedScreen>("ContentUnlockedScreen", Kind.Popup);
        t = unlocked.transform;
        B.Text(t, "Message", "labelContentUnlocked");
        B.Set(unlocked, "startSelection", B.Button(t, "Play", "labelPlay", unlocked.OnButtonPlay));
        B.Button(t, "Close", "labelClose", unlocked.Hide);

        DemoScreen demoScreen = Screen<DemoScreen>("DemoScreen", Kind.Popup);
        t = demoScreen.transform;
        B.Text(t, "Message", "labelDemo");
        B.Set(demoScreen, "playCount", Value(t, "GamesLeft", "labelGamesLeft"), "startSelection", B.Button(t, "Back", "labelBack", demoScreen.OnButton_Back));
        B.Button(t, "Buy", "labelBuy", demoScreen.OnButton_Buy);

        LevelUpScreen levelUp = Screen<LevelUpScreen>("LevelUpScreen", Kind.Popup);
        t = levelUp.transform;
        GameObject levelContent = B.Ui("LevelUp", t), achievementContent = B.Ui("Achievement", t);
        B.Set(levelUp, "startLevelText", B.Text(levelContent.transform, "FromLevel"), "endLevelText", B.Text(levelContent.transform, "ToLevel"),
            "achievementNameText", B.Text(t, "Message"), "achievementIcon", B.Image(achievementContent.transform, "Icon"),
            "levelUpContent", levelContent, "achievementContent", achievementContent, "categoryContent", B.Ui("Category", t), "dailyContent", B.Ui("Daily", t),
            "levelUpInfoString", "{locsheet:levelUpInfo}", "achievementInfoString", "{locsheet:levelUpAchievement}",
            "categoryInfoString", "{locsheet:levelUpCategory}", "dailyInfoString", "{locsheet:levelUpDaily}",
            "startSelection", B.Button(t, "Dismiss", "labelOk", levelUp.Hide));

        VictoryScreen victory = Screen<VictoryScreen>("VictoryScreen");
        t = victory.transform;
        B.Text(t, "Title", "labelSolved");
        Transform rewards = B.Ui("Rewards", t).transform;
        GameObject board = B.Ui("Leaderboard", t);
        LeaderboardsUI leaderboard = board.AddComponent<LeaderboardsUI>();
        GameObject scores = B.Ui("Scores", board.transform), loading = B.Text(board.transform, "Loading", "labelLoading").gameObject;
        B.Set(leaderboard, "scoreElementTemplate", Prefabs.Score(scores.transform), "scrollArea", scores, "loadingArea", loading);
        B.Button(board.transform, "AllLeaderboards", "labelLeaderboards", leaderboard.OnButton_OpenNativeUI);
        B.Set(victory, "timeText", Value(t, "Time", "labelTime"), "bestTimeText", Value(t, "BestTime", "labelBestTime"),
            "experienceText", Value(t, "Experience", "labelExperience"), "levelText", Value(t, "Level", "labelLevel"),
            "levelProgress", B.Radial(t, "LevelProgress"), "rewardTextTemplate", B.Text(rewards, "Reward"), "leaderboards", leaderboard,
            "buttonAddFavourite", B.Button(t, "AddFavourite", "labelAddFavourite", victory.OnButton_Favourite).gameObject,
            "buttonRemoveFavourite", B.Button(t, "RemoveFavourite", "labelRemoveFavourite", victory.OnButton_Favourite).gameObject,
            "startSelection", B.Button(t, "NextStack", "labelNextStack", victory.OnButton_NextStack));
        B.Button(t, "Replay", "labelReplay", victory.OnButton_Replay);
        B.Button(t, "MainMenu", "labelMainMenu", victory.OnButton_MainMenu);

        WatchAdToUnlockScreen watchAd = Screen<WatchAdToUnlockScreen>("WatchAdToUnlockScreen", Kind.Popup);
        t = watchAd.transform;
        B.Text(t, "Message", "labelWatchAdMessage");
        B.Set(watchAd, "stackNumberText", Value(t, "Stack", "labelStack"), "categoryNameText", B.Text(t, "Category"),
            "unlockCategoryButton", B.Button(t, "UnlockCategory", "labelUnlockCategory", watchAd.OnButton_UnlockCategory).gameObject,
            "startSelection", B.Button(t, "WatchAd", "labelWatchAd", watchAd.OnButton_WatchAd));
        B.Button(t, "Close", "labelClose", watchAd.OnButton_Close);

        CongratulationsScreen congratulations = Screen<CongratulationsScreen>("CongratulationsScreen", Kind.Popup);
        B.Text(congratulations.transform, "Message", "labelCongratulations");

        TermsPopupScreen terms = Screen<TermsPopupScreen>("TermsPopupScreen", Kind.Popup);
        t = terms.transform;
        B.Text(t, "Message", "labelTermsMessage");
        B.Button(t, "TermsOfService", "labelTermsOfService", terms.OnButton_TOS);
        B.Button(t, "Privacy", "labelPrivacy", terms.OnButton_Privacy);
        B.Button(t, "EULA", "labelEULA", terms.OnButton_EULA);
        B.Set(terms, "startSelection", B.Button(t, "Accept", "labelAccept", terms.OnButton_Accept));
        B.Button(t, "Decline", "labelDecline", terms.OnButton_Decline);

        B.Text(Screen<ProcessingScreen>("ProcessingScreen", Kind.HUD).transform, "Message", "labelProcessing");
        B.Text(Screen<LoadingScreen>("LoadingScreen", Kind.HUD).transform, "Message", "labelLoading");

        return screens.ToArray();
    }

    // The player's rank on the experience leaderboard.
    private static void Rank(Transform parent)
    {
        GameObject rank = B.Ui("PlayerRank", parent);
        B.Text(rank.transform, "RankLabel", "labelRank");
        B.Set(rank.AddComponent<PlayerRankElement>(), "rankValueText", B.Text(rank.transform, "RankValue"));
    }
}

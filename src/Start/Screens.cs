// The UI screens of the main scene: each screen with the texts, buttons, toggles and sliders its fields and buttons need.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Kind = UIScreen.Type;

/// <summary>
/// Build is the only entry point. It sets the shared canvas and screens list that Screen&lt;T&gt;
/// relies on, makes every screen in a fixed order and returns them. Each call starts a fresh list.
/// </summary>
public static class Screens
{
    /// <summary>
    /// The canvas every screen is parented to; Build sets it first.
    /// </summary>
    private static Transform canvas;
    /// <summary>
    /// Collects screens in creation order. Build returns it as the array ScreenManager receives, so
    /// MenuScreen is index 0, LanguageScreen index 1 and so on.
    /// </summary>
    private static List<UIScreen> screens;

    // A screen, inactive until ScreenManager or a script shows it.
    private static T Screen<T>(string name, Kind kind = Kind.Fullscreen, UIScreen back = null) where T : UIScreen
    {
        // Each screen is canvas-sized, animated with the shared UI controller and created
        // inactive.
        GameObject go = Builder.Animated(Builder.Ui(name, canvas, 1920f, 1080f, false));
        T screen = go.AddComponent<T>();
        // Sets the screen's kind and the screen that Back returns to. Most screens pass no back
        // screen, which leaves it null.
        Builder.Set(screen, "screenType", kind, "backScreen", back);
        screens.Add(screen);
        return screen;
    }

    // A text and a label before it.
    private static Text Value(Transform parent, string name, string labelKey)
    {
        // For example, Value(t, "Tiles", "labelTiles") makes a localized TilesLabel text and
        // returns an empty Tiles text for the screen to fill.
        Builder.Text(parent, name + "Label", labelKey);
        return Builder.Text(parent, name);
    }

    private static MultistateToggle Multistate(Transform parent, string name, string labelKey, params string[] stateKeys)
    {
        // The button's own label shows labelKey. The state texts are further children of the same
        // button.
        Button button = Builder.Button(parent, name, labelKey);
        MultistateToggle toggle = button.gameObject.AddComponent<MultistateToggle>();
        var states = new List<GameObject>();
        foreach (string key in stateKeys)
            states.Add(Builder.Text(button.transform, key.Substring(5), key).gameObject);
        Builder.Set(toggle, "states", states);
        // Starts on the first state, which is Off in every call here.
        toggle.SetState(0);
        return toggle;
    }

    private static Button Back(UIScreen screen)
    {
        // The back button calls the screen's own Back. It is returned so callers can make it the
        // start selection.
        return Builder.Button(screen.transform, "Back", "labelBack", screen.Back);
    }

    public static UIScreen[] Build(Transform canvasRoot, Transform holder, CameraScript cameraScript, RankedManager ranked)
    {
        canvas = canvasRoot;
        screens = new List<UIScreen>();
        Transform t;

        // The menu holds a Continue button, the navigation buttons and the player's experience and
        // level.
        MenuScreen menu = Screen<MenuScreen>("MenuScreen");
        t = menu.transform;
        Builder.Text(t, "Title", "labelTitle");
        // No label key here, because the ContinueButton below adds its own Label: one replacer
        // holding the two keys menuPlay and menuContinue.
        Button cont = Builder.Button(t, "Continue", null, menu.OnButton_Continue);
        Builder.Set(cont.gameObject.AddComponent<ContinueButton>(), "continueState", Builder.Ui("ContinueState", cont.transform),
            "otherState", Builder.Ui("QuickPlayState", cont.transform), "textReplacer", Builder.Loc(Builder.Text(cont.transform, "Label"), "menuPlay", "menuContinue"));
        Builder.Button(t, "Stacks", "labelStacks", menu.OnButton_Play);
        Builder.Button(t, "QuickPlay", "labelQuickPlay", menu.OnButton_QuickPlay);
        Builder.Button(t, "Daily", "labelDaily", menu.OnButton_Ranked);
        Builder.Button(t, "Themes", "labelThemes", menu.OnButton_Customize);
        Builder.Button(t, "Achievements", "labelAchievements", menu.OnButton_Achievements);
        Builder.Button(t, "Settings", "labelSettings", menu.OnButton_Settings);
        Builder.Button(t, "Leaderboards", "labelLeaderboards", menu.OnButton_Social);
        Builder.Button(t, "Store", "labelStore", menu.OnButton_IAP);
        Builder.Button(t, "Exit", "labelExit", menu.OnButton_Exit);
        GameObject demo = Builder.Ui("Demo", t);
        GameObject dailySolved = Builder.Ui("DailySolved", t);
        Builder.Text(dailySolved.transform, "DailySolvedLabel", "labelDailySolved");
        // continueButton is read back from the button's object, where the ContinueButton was added
        // above.
        Builder.Set(menu, "ExperienceValueText", Value(t, "Experience", "labelExperience"), "LevelValueText", Value(t, "Level", "labelLevel"),
            "LevelValueSlider", Builder.Radial(t, "LevelProgress"), "demoInfoObject", demo, "rankedSolvedObject", dailySolved,
            "demoGamesLeftText", Builder.Loc(Builder.Text(demo.transform, "DemoGamesLeft"), "menuDemoGamesLeft"), "continueButton", cont.GetComponent<ContinueButton>(),
            "startSelection", cont);
        // The menu shows the player's rank. RankedScreen gets its own copy through the same
        // helper.
        Rank(t);

        LanguageScreen language = Screen<LanguageScreen>("LanguageScreen");
        t = language.transform;
        Builder.Text(t, "Title", "labelChooseLanguage");
        // The settings screen's language toggles are built from these same two arrays in the same
        // order, so index i means the same language on both screens.
        string[] languages = { "English", "French", "German", "Spanish", "Italian", "Polish" };
        string[] native = { "English", "Français", "Deutsch", "Español", "Italiano", "Polski" };
        language.languageToggles = new List<Toggle>();
        for (int i = 0; i < languages.Length; i++)
        {
            // A per-iteration copy. A lambda that captured i itself would see its final value, 6,
            // on every toggle.
            int index = i;
            // These toggles belong to no group and call ChangeLanguage on every value change,
            // whether switched on or off.
            language.languageToggles.Add(Builder.Toggle(t, languages[i], null, on => language.ChangeLanguage(index), native[i]));
        }

        // The tutorial, like the HUD, is a HUD screen rather than a full screen.
        TutorialScreen tutorial = Screen<TutorialScreen>("TutorialScreen", Kind.HUD);
        Builder.Text(tutorial.transform, "Title", "labelTutorial");
        Builder.Text(tutorial.transform, "Help", "labelTutorialHelp");

        HUDScreen hud = Screen<HUDScreen>("HUDScreen", Kind.HUD);
        t = hud.transform;
        // HUD fields are public and assigned directly; serialized-only fields elsewhere go through
        // Builder.Set.
        hud.tilesText = Value(t, "Tiles", "labelTiles");
        hud.pairsText = Value(t, "Moves", "labelMoves");
        hud.timerText = Value(t, "Timer", "labelTime");
        // The HUD gets two help bars, held as the separate objects hintBarMobile and
        // hintBarSwitch.
        hud.hintBarMobile = Builder.Text(t, "HelpBar", "labelHelpBar").gameObject;
        hud.hintBarSwitch = Builder.Text(t, "HelpBarPad", "labelHelpBarPad").gameObject;
        hud.gameControlsObject = Builder.Ui("GameControls", t);
        Transform controls = hud.gameControlsObject.transform;
        // The game control buttons share one parent, which the HUD holds as gameControlsObject.
        Builder.Button(controls, "Pause", "labelPause", hud.OnButton_Pause);
        Builder.Button(controls, "Hint", "labelHint", hud.OnButton_Hint);
        Builder.Button(controls, "Undo", "labelUndo", hud.OnButton_Undo);
        Builder.Button(controls, "Shuffle", "labelShuffle", hud.OnButton_Shuffle);
        hud.cameraControlsObject = Builder.Ui("CameraControls", t);
        controls = hud.cameraControlsObject.transform;
        // The camera buttons call the CameraScript built in MainScene directly.
        Builder.Button(controls, "ZoomIn", "labelZoomIn", cameraScript.ZoomIn);
        Builder.Button(controls, "ZoomOut", "labelZoomOut", cameraScript.ZoomOut);
        Builder.Button(controls, "Recenter", "labelRecenter", cameraScript.Recenter);
        // The toggle's new value becomes NavigationOnlyMode, on or off.
        Builder.Toggle(t, "CameraMode", "labelCameraMode", on => cameraScript.NavigationOnlyMode = on);
        // A full-screen overlay with its own Animator. The GotIt button closes it through
        // CloseFirstRun.
        GameObject firstRun = Builder.Animated(Builder.Ui("FirstRun", t, 1920f, 1080f));
        hud.firstRunOverlay = firstRun.AddComponent<AnimatedUIElement>();
        Builder.Text(firstRun.transform, "Help", "labelFirstRun");
        Builder.Button(firstRun.transform, "GotIt", "labelGotIt", hud.CloseFirstRun);
        // The no-moves panel gets a CanvasGroup but no Animator. Its label and its ShuffleNow
        // button are the animated children.
        GameObject noMoves = Builder.Ui("NoMoreMoves", t, 800f, 300f);
        noMoves.AddComponent<CanvasGroup>();
        Builder.Animated(Builder.Text(noMoves.transform, "NoMoreMovesLabel", "labelNoMoreMoves").gameObject);
        Builder.Animated(Builder.Button(noMoves.transform, "ShuffleNow", "labelShuffle", hud.OnButton_Shuffle).gameObject);
        // The activator on the panel triggers those two children one after another. It would skip
        // an Animator on the panel itself.
        Builder.Set(hud, "noMoreMovesObject", noMoves.AddComponent<MS.UIDelayedActivator>());

        InGamePopupScreen popups = Screen<InGamePopupScreen>("InGamePopupScreen", Kind.HUD);
        // The popup template lives under the inactive holder.
        popups.popupPrefab = Prefabs.Popup(holder);
        Builder.Set(popups, "undoString", "{locsheet:popupUndo}", "cannotUndoString", "{locsheet:popupCannotUndo}", "shuffleString", "{locsheet:popupShuffle}",
            "hintString", "{locsheet:popupHint}", "penaltyString", "{locsheet:popupPenalty}", "timeUnit", "{locsheet:popupTimeUnit}");

        PauseScreen pause = Screen<PauseScreen>("PauseScreen");
        t = pause.transform;
        Builder.Text(t, "Title", "labelPaused");
        // Resume is the pause screen's start selection.
        Builder.Set(pause, "stackIndexText", Value(t, "Stack", "labelStack"), "timesPlayedText", Value(t, "TimesPlayed", "labelTimesPlayed"),
            "bestTimeText", Value(t, "BestTime", "labelBestTime"), "solvedText", Value(t, "TimesSolved", "labelTimesSolved"),
            "startSelection", Builder.Button(t, "Resume", "labelResume", pause.OnButton_Resume));
        Builder.Button(t, "Restart", "labelRestart", pause.OnButton_Restart);
        Builder.Button(t, "Options", "labelSettings", pause.OnButton_Options);
        Builder.Button(t, "MainMenu", "labelMainMenu", pause.OnButton_MainMenu);
        // Both favourite buttons call the same OnButton_Favourite handler.
        Builder.Set(pause, "buttonAddFavourite", Builder.Button(t, "AddFavourite", "labelAddFavourite", pause.OnButton_Favourite).gameObject,
            "buttonRemoveFavourite", Builder.Button(t, "RemoveFavourite", "labelRemoveFavourite", pause.OnButton_Favourite).gameObject);

        SettingsScreen settings = Screen<SettingsScreen>("SettingsScreen");
        t = settings.transform;
        Builder.Text(t, "Title", "labelSettings");
        Builder.Text(t, "SFXVolumeLabel", "labelSFXVolume");
        // Every slider change calls ApplySettings with no argument, whatever the value. The two
        // volume sliders step in whole numbers from 0 to 10.
        Slider sfx = Builder.Slider(t, "SFXVolume", v => settings.ApplySettings());
        Builder.Text(t, "MusicVolumeLabel", "labelMusicVolume");
        Slider bgm = Builder.Slider(t, "MusicVolume", v => settings.ApplySettings());
        Builder.Text(t, "SensitivityLabel", "labelSensitivity");
        // Sensitivity passes false, so it moves through fractional values from 0 to 10.
        Slider sensitivity = Builder.Slider(t, "Sensitivity", v => settings.ApplySettings(), false);
        MultistateToggle highlight = Multistate(t, "Highlight", "labelHighlight", "labelOff", "labelOn");
        MultistateToggle snap = Multistate(t, "PointerSnap", "labelPointerSnap", "labelOff", "labelOn");
        MultistateToggle help = Multistate(t, "HelpBar", "labelHelp", "labelOff", "labelOn");
        // Each lambda captures its own foreach variable, so each button passes its own toggle to
        // settings.Toggle.
        foreach (MultistateToggle toggle in new[] { highlight, snap, help })
            toggle.GetComponent<Button>().onClick.AddListener(() => settings.Toggle(toggle));
        // The group makes the language toggles exclusive. Switching one on switches the other off,
        // which fires that toggle's callback with false. The if (on) check ignores that call, so
        // ChangeLanguage runs once per change.
        ToggleGroup group = Builder.Ui<ToggleGroup>("Languages", t);
        Toggle[] languageToggles = new Toggle[languages.Length];
        for (int i = 0; i < languages.Length; i++)
        {
            int index = i;
            languageToggles[i] = Builder.Toggle(t, languages[i], null, on => { if (on) settings.ChangeLanguage(index); }, native[i]);
            languageToggles[i].group = group;
        }
        // The OK button is created inside this call and becomes the start selection.
        Builder.Set(settings, "sfxSlider", sfx, "bgmSlider", bgm, "sensitivity", sensitivity, "toggleHighlight", highlight,
            "toggleSnapPointerToSelection", snap, "toggleShowHelp", help, "languageToggles", languageToggles,
            "startSelection", Builder.Button(t, "Ok", "labelOk", settings.OnButton_Ok));
        Builder.Button(t, "Terms", "labelTerms", settings.OnButton_TOS);
        Builder.Button(t, "RestorePurchases", "labelRestorePurchases", settings.OnButton_RestorePurchases);

        CategoryScreen category = Screen<CategoryScreen>("CategoryScreen", Kind.Fullscreen, menu);
        t = category.transform;
        Builder.Text(t, "Title", "labelCategories");
        // A container with a UIDelayedActivator, so the animated category templates placed in it
        // can be triggered in turn.
        Transform categories = Builder.Container(t, "Categories");
        // One preview per category, set to that category's first stack index: 0 and 11 for the
        // first two.
        int[] previews = new int[ResourceManager.CATEGORY_COUNT];
        // A separate CategorySettings from ResourceManager's, built by the same code with the same
        // numbers.
        CategorySettings categorySettings = GameData.Categories();
        for (int i = 0; i < previews.Length; i++)
            previews[i] = categorySettings.CategoryStartIndexes[i];
        // Prefabs.Category sets and resets BuildingPrefab itself, so the flag is off again after
        // this line.
        Builder.Set(category, "categorySelectorTemplate", Prefabs.Category(holder), "categorySelectorsContainer", categories,
            "scrollRect", Builder.Scroll(t, categories), "scrollBar", Builder.Ui<Scrollbar>("ScrollBar", t), "previewIndexes", previews,
            "purchaseButton", Builder.Button(t, "UnlockAll", "labelUnlockAll", category.OnButton_UnlockAll).gameObject, "startSelection", Back(category));

        // Stack selection backs to the category screen, which in turn backs to the menu.
        StackSelectionScreen stacks = Screen<StackSelectionScreen>("StackSelectionScreen", Kind.Fullscreen, category);
        t = stacks.transform;
        Transform stackList = Builder.Container(t, "Stacks");
        var sorters = new List<MultistateToggle>();
        foreach (string sorter in new[] { "SortIndex", "SortTiles", "SortPlays" })
        {
            // Each sorter has three states, Off, Ascending and Descending. The sorters are named
            // SortIndex, SortTiles and SortPlays.
            MultistateToggle m = Multistate(t, sorter, "label" + sorter, "labelOff", "labelAscending", "labelDescending");
            // BuildingPrefab is off here, so Builder.On adds a runtime listener. It is added first
            // so that the state advances before the reset and refresh below run.
            Builder.On(m.GetComponent<Button>().onClick, m.NextState);
            // Next, ResetSorters receives the clicked sorter, and then the list refreshes.
            m.GetComponent<Button>().onClick.AddListener(() => { stacks.ResetSorters(m); stacks.Refresh(); });
            sorters.Add(m);
        }
        var filters = new List<Toggle>();
        // Any filter change refreshes the list, whether the filter is turned on or off.
        foreach (string filter in new[] { "Uncompleted", "Completed", "Favourites", "Ranked", "Unlocked" })
            filters.Add(Builder.Toggle(t, filter, "label" + filter, on => stacks.Refresh()));
        // No label key here: the Label is built in the Set below with its own replacer, which is
        // passed as iapTextReplacer.
        Button unlockCategory = Builder.Button(t, "UnlockCategory", null, stacks.OnButton_UnlockCategory);
        // Sorters map by order: SortIndex to sortIndex, SortTiles to sortBlocks and SortPlays to
        // sortPlays. The filters map in the order of the names above.
        Builder.Set(stacks, "stackSelectorTemplate", Prefabs.Stack(holder), "stackSelectorsContainer", stackList, "placeHolderTemplate", Prefabs.Placeholder(holder),
            "sortIndex", sorters[0], "sortBlocks", sorters[1], "sortPlays", sorters[2], "filterUncompletedToggle", filters[0],
            "filterCompletedToggle", filters[1], "filterFavourites", filters[2], "filterRankedToggle", filters[3], "filterUnlockedToggle", filters[4],
            "scrollRect", Builder.Scroll(t, stackList), "scrollBar", Builder.Ui<Scrollbar>("ScrollBar", t), "noResultsObject", Builder.Text(t, "NoResults", "labelNoResults").gameObject,
            "unlockCategoryButton", unlockCategory.gameObject, "iapTextReplacer", Builder.Loc(Builder.Text(unlockCategory.transform, "Label"), "stackUnlockCategory"));
        Builder.Button(t, "Random", "labelRandom", stacks.OnButton_Random);
        Back(stacks);

        // The daily screen holds a stack preview, the time left and the streak counts.
        RankedScreen daily = Screen<RankedScreen>("RankedScreen", Kind.Fullscreen, menu);
        t = daily.transform;
        Builder.Text(t, "Title", "labelDaily");
        GameObject solved = Builder.Ui("Solved", t);
        Builder.Text(solved.transform, "SolvedLabel", "labelDailySolved");
        Builder.Set(daily, "stackPreview", Builder.Ui("Preview", t, 400f, 300f).AddComponent<StackPreviewImage>(), "completedObject", solved,
            "hoursLeftText", Value(t, "HoursLeft", "labelHoursLeft"), "minutesLeftText", Value(t, "MinutesLeft", "labelMinutesLeft"),
            "totalCompletedText", Value(t, "TotalCompleted", "labelTotalCompleted"), "currentStreakText", Value(t, "CurrentStreak", "labelCurrentStreak"),
            "bestStreakText", Value(t, "BestStreak", "labelBestStreak"), "startSelection", Builder.Button(t, "Play", "labelPlay", daily.OnButton_Play));
        // Leaderboards calls ShowLeaderboardUI on the RankedManager passed into Build.
        Builder.Button(t, "Leaderboards", "labelLeaderboards", ranked.ShowLeaderboardUI);
        Rank(t);
        Back(daily);

        ThemeSelectorScreen themeTypes = Screen<ThemeSelectorScreen>("ThemeSelectorScreen", Kind.Fullscreen, menu);
        t = themeTypes.transform;
        Builder.Text(t, "Title", "labelThemes");
        // Four theme kinds. Index i goes to OnButton_ShowThemes here and to SetType on the themes
        // screen, so both lists must keep this order.
        string[] kinds = { "TileThemes", "InterfaceThemes", "BackgroundThemes", "MusicThemes" };
        for (int i = 0; i < kinds.Length; i++)
        {
            // Copied per iteration so each button keeps its own index, from 0 to 3.
            int index = i;
            Button button = Builder.Button(t, kinds[i], "label" + kinds[i], () => themeTypes.OnButton_ShowThemes(index));
            // Only the first kind button, TileThemes, becomes the start selection.
            if (i == 0)
                Builder.Set(themeTypes, "startSelection", button);
        }
        Back(themeTypes);

        ThemesScreen themes = Screen<ThemesScreen>("ThemesScreen", Kind.Fullscreen, themeTypes);
        t = themes.transform;
        Transform themeList = Builder.Container(t, "Themes");
        ToggleGroup kindGroup = Builder.Ui<ToggleGroup>("Kinds", t);
        Toggle[] kindToggles = new Toggle[kinds.Length];
        for (int i = 0; i < kinds.Length; i++)
        {
            int index = i;
            // Toggle names drop "Themes", so TileThemes becomes Tile, while the label key keeps
            // the full name. Only the toggle switched on calls SetType.
            kindToggles[i] = Builder.Toggle(t, kinds[i].Replace("Themes", ""), "label" + kinds[i], on => { if (on) themes.SetType(index); });
            kindToggles[i].group = kindGroup;
        }
        // Prefabs.Theme wires its click listener as persistent, so each copy calls its own
        // selector.
        Builder.Set(themes, "themeSelectorTemplate", Prefabs.Theme(holder), "themeSelectorsContainer", themeList, "toggles", kindToggles,
            "scrollRect", Builder.Scroll(t, themeList));
        Builder.Button(t, "Random", "labelRandom", themes.OnButton_Random);
        Back(themes);

        AchievementsScreen achievements = Screen<AchievementsScreen>("AchievementsScreen", Kind.Fullscreen, menu);
        t = achievements.transform;
        Builder.Text(t, "Title", "labelAchievements");
        // The Back button built inside this call is the start selection.
        Builder.Set(achievements, "achievementSelectorTemplate", Prefabs.Achievement(holder), "selectorContainer", Builder.Container(t, "Achievements"),
            "startSelection", Back(achievements));

        // The store is a popup, but it still backs to the menu.
        IAPCatalogueScreen store = Screen<IAPCatalogueScreen>("IAPCatalogueScreen", Kind.Popup, menu);
        t = store.transform;
        Builder.Text(t, "Title", "labelStore");
        Button unlockAll = Builder.Button(t, "UnlockAll", "labelUnlockAll", store.OnButton_UnlockAll);
        Button removeAds = Builder.Button(t, "RemoveAds", "labelRemoveAds", store.OnButton_RemoveAds);
        // Each price text is a child of its own purchase button.
        Builder.Set(store, "removeAdsButton", removeAds.gameObject, "priceTextUnlockAll", Builder.Text(unlockAll.transform, "Price"),
            "priceTextRemoveAds", Builder.Text(removeAds.transform, "Price"), "startSelection", unlockAll);
        Back(store);

        DialogPopupScreen dialog = Screen<DialogPopupScreen>("DialogPopupScreen", Kind.Popup);
        t = dialog.transform;
        // The dialog screen gets its four buttons and all its header and message keys in one call.
        Builder.Set(dialog, "headerText", Builder.Text(t, "Header"), "contentText", Builder.Text(t, "Content"),
            "buttonConfirm", Builder.Button(t, "Confirm", "labelOk", dialog.OnButton_Confirm), "buttonCancel", Builder.Button(t, "Cancel", "labelCancel", dialog.OnButton_Cancel),
            "buttonPlayNow", Builder.Button(t, "PlayNow", "labelPlayNow", dialog.OnButton_PlayNow), "buttonBack", Builder.Button(t, "BackToList", "labelBack", dialog.OnButton_Back),
            "errorHeaderString", "{locsheet:dialogHeaderError}", "successHeaderString", "{locsheet:dialogHeaderSuccess}",
            "exitHeaderString", "{locsheet:dialogHeaderExit}", "connectionErrorString", "{locsheet:dialogConnectionError}",
            "iapErrorString", "{locsheet:dialogIAPError}", "iapSuccessString", "{locsheet:dialogIAPSuccess}", "adErrorString", "{locsheet:dialogAdError}",
            "unlockSuccessString", "{locsheet:dialogUnlockSuccess}", "exitString", "{locsheet:dialogExit}");

        AppRaterScreen rater = Screen<AppRaterScreen>("AppRaterScreen", Kind.Popup);
        t = rater.transform;
        Builder.Text(t, "Question", "labelRateQuestion");
        // Rate calls RateApp directly and is the start selection.
        Builder.Set(rater, "startSelection", Builder.Button(t, "Rate", "labelRate", rater.RateApp));
        Builder.Button(t, "Later", "labelLater", rater.OnButton_Later);
        Builder.Button(t, "Never", "labelNever", rater.OnButton_Never);

        ContentUnlockedScreen unlocked = Screen<ContentUnlockedScreen>("ContentUnlockedScreen", Kind.Popup);
        t = unlocked.transform;
        Builder.Text(t, "Message", "labelContentUnlocked");
        Builder.Set(unlocked, "startSelection", Builder.Button(t, "Play", "labelPlay", unlocked.OnButtonPlay));
        // Close calls Hide.
        Builder.Button(t, "Close", "labelClose", unlocked.Hide);

        DemoScreen demoScreen = Screen<DemoScreen>("DemoScreen", Kind.Popup);
        t = demoScreen.transform;
        Builder.Text(t, "Message", "labelDemo");
        // The games-left value uses the Value helper, so it has its own GamesLeftLabel.
        Builder.Set(demoScreen, "playCount", Value(t, "GamesLeft", "labelGamesLeft"), "startSelection", Builder.Button(t, "Back", "labelBack", demoScreen.OnButton_Back));
        Builder.Button(t, "Buy", "labelBuy", demoScreen.OnButton_Buy);

        LevelUpScreen levelUp = Screen<LevelUpScreen>("LevelUpScreen", Kind.Popup);
        t = levelUp.transform;
        // Level-up and achievement content each get a parent object. The category and daily
        // contents are empty objects.
        GameObject levelContent = Builder.Ui("LevelUp", t), achievementContent = Builder.Ui("Achievement", t);
        // The achievement name text sits on the screen root, outside both content objects.
        Builder.Set(levelUp, "startLevelText", Builder.Text(levelContent.transform, "FromLevel"), "endLevelText", Builder.Text(levelContent.transform, "ToLevel"),
            "achievementNameText", Builder.Text(t, "Message"), "achievementIcon", Builder.Image(achievementContent.transform, "Icon"),
            "levelUpContent", levelContent, "achievementContent", achievementContent, "categoryContent", Builder.Ui("Category", t), "dailyContent", Builder.Ui("Daily", t),
            "levelUpInfoString", "{locsheet:levelUpInfo}", "achievementInfoString", "{locsheet:levelUpAchievement}",
            "categoryInfoString", "{locsheet:levelUpCategory}", "dailyInfoString", "{locsheet:levelUpDaily}",
            "startSelection", Builder.Button(t, "Dismiss", "labelOk", levelUp.Hide));

        VictoryScreen victory = Screen<VictoryScreen>("VictoryScreen");
        t = victory.transform;
        Builder.Text(t, "Title", "labelSolved");
        // The Reward text under Rewards is passed as rewardTextTemplate.
        Transform rewards = Builder.Ui("Rewards", t).transform;
        GameObject board = Builder.Ui("Leaderboard", t);
        LeaderboardsUI leaderboard = board.AddComponent<LeaderboardsUI>();
        // The leaderboard has a Scores list and a Loading text, passed as scrollArea and
        // loadingArea.
        GameObject scores = Builder.Ui("Scores", board.transform), loading = Builder.Text(board.transform, "Loading", "labelLoading").gameObject;
        // The score template is built inside Scores itself, not under the holder.
        Builder.Set(leaderboard, "scoreElementTemplate", Prefabs.Score(scores.transform), "scrollArea", scores, "loadingArea", loading);
        Builder.Button(board.transform, "AllLeaderboards", "labelLeaderboards", leaderboard.OnButton_OpenNativeUI);
        // NextStack is built inside this call and becomes the start selection.
        Builder.Set(victory, "timeText", Value(t, "Time", "labelTime"), "bestTimeText", Value(t, "BestTime", "labelBestTime"),
            "experienceText", Value(t, "Experience", "labelExperience"), "levelText", Value(t, "Level", "labelLevel"),
            "levelProgress", Builder.Radial(t, "LevelProgress"), "rewardTextTemplate", Builder.Text(rewards, "Reward"), "leaderboards", leaderboard,
            "buttonAddFavourite", Builder.Button(t, "AddFavourite", "labelAddFavourite", victory.OnButton_Favourite).gameObject,
            "buttonRemoveFavourite", Builder.Button(t, "RemoveFavourite", "labelRemoveFavourite", victory.OnButton_Favourite).gameObject,
            "startSelection", Builder.Button(t, "NextStack", "labelNextStack", victory.OnButton_NextStack));
        Builder.Button(t, "Replay", "labelReplay", victory.OnButton_Replay);
        Builder.Button(t, "MainMenu", "labelMainMenu", victory.OnButton_MainMenu);

        WatchAdToUnlockScreen watchAd = Screen<WatchAdToUnlockScreen>("WatchAdToUnlockScreen", Kind.Popup);
        t = watchAd.transform;
        Builder.Text(t, "Message", "labelWatchAdMessage");
        // The stack number comes with its own label, while the category name is a plain text.
        Builder.Set(watchAd, "stackNumberText", Value(t, "Stack", "labelStack"), "categoryNameText", Builder.Text(t, "Category"),
            "unlockCategoryButton", Builder.Button(t, "UnlockCategory", "labelUnlockCategory", watchAd.OnButton_UnlockCategory).gameObject,
            "startSelection", Builder.Button(t, "WatchAd", "labelWatchAd", watchAd.OnButton_WatchAd));
        Builder.Button(t, "Close", "labelClose", watchAd.OnButton_Close);

        CongratulationsScreen congratulations = Screen<CongratulationsScreen>("CongratulationsScreen", Kind.Popup);
        Builder.Text(congratulations.transform, "Message", "labelCongratulations");

        TermsPopupScreen terms = Screen<TermsPopupScreen>("TermsPopupScreen", Kind.Popup);
        t = terms.transform;
        Builder.Text(t, "Message", "labelTermsMessage");
        Builder.Button(t, "TermsOfService", "labelTermsOfService", terms.OnButton_TOS);
        Builder.Button(t, "Privacy", "labelPrivacy", terms.OnButton_Privacy);
        Builder.Button(t, "EULA", "labelEULA", terms.OnButton_EULA);
        // Accept is built inside this call and is the start selection; Decline is built after it.
        Builder.Set(terms, "startSelection", Builder.Button(t, "Accept", "labelAccept", terms.OnButton_Accept));
        Builder.Button(t, "Decline", "labelDecline", terms.OnButton_Decline);

        // Processing and Loading are the last screens. Both are HUD screens with one message text
        // each.
        Builder.Text(Screen<ProcessingScreen>("ProcessingScreen", Kind.HUD).transform, "Message", "labelProcessing");
        Builder.Text(Screen<LoadingScreen>("LoadingScreen", Kind.HUD).transform, "Message", "labelLoading");

        // The array keeps creation order.
        return screens.ToArray();
    }

    // The player's rank on the experience leaderboard.
    private static void Rank(Transform parent)
    {
        // Each call builds a separate PlayerRank with its own label and value text.
        GameObject rank = Builder.Ui("PlayerRank", parent);
        Builder.Text(rank.transform, "RankLabel", "labelRank");
        Builder.Set(rank.AddComponent<PlayerRankElement>(), "rankValueText", Builder.Text(rank.transform, "RankValue"));
    }
}

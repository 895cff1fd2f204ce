/*
 * Drives the whole game as a player would, through Fixture: it boots the program in a save folder
 * and sends the text host's commands, such as click, key, hold, mouse, slide, scroll, drag, wait,
 * frames and screen. Each test checks three things: the printed screen text, what the game prints
 * to the console, and the state of the singletons (SaveManager, Stack, BoardManager, GameManager,
 * RankedManager and others). Some tests change settings or stats directly, or set the host's
 * purchase and ad results, to reach a case quickly. The rest of the test then goes through the
 * player's own path.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Host;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>One test for each thing a player does in the game, through the start and the host's commands as a player runs them.</summary>
public class PlayThroughTests
{
    /// <summary>
    /// Both read Instance on every use, so they follow the new singletons after a Restart.
    /// </summary>
    static SaveManager Save { get { return SaveManager.Instance; } }
    static PlayerStatsData Stats { get { return SaveManager.Instance.PlayerStats; } }

    [Fact]
    public void Start_SplashThenLanguageForANewPlayer_MenuForAReturningOne()
    {
        // wait:false leaves the splash on screen so it can be seen before the two-second wait.
        Fixture.Boot(wait: false);
        Assert.Contains("[Splash]", Fixture.Screen());
        string screen = Fixture.Run("wait 2", "screen");
        Assert.DoesNotContain("[Splash]", screen);
        Assert.Contains("[LanguageScreen]", screen);
        Assert.DoesNotContain("[MenuScreen]", screen);

        // One solved stack is enough to make a returning player, so after the restart the menu
        // opens in place of the language screen.
        Stats.SetValue(PlayerStatType.TotalSolvedStacks, 1);
        Fixture.Restart();
        screen = Fixture.Screen();
        Assert.Contains("[MenuScreen]", screen);
        Assert.DoesNotContain("[LanguageScreen]", screen);
    }

    [Fact]
    public void Tutorial_DealsStack704AndEndsOnTheMenu()
    {
        Fixture.Boot();
        // A new player who picks a language goes into the tutorial, and the board line of the
        // screen shows stack 704.
        string screen = Fixture.Run("click LanguageScreen/English", "wait 1", "screen");
        Assert.Contains("[TutorialScreen]", screen);
        Assert.Contains("[Board] stack 704", screen);
        Assert.True(GameManager.Instance.IsTutorial);
        Fixture.WaitReady();
        Assert.InRange(Stack.Instance.Tiles.Count, 2, 76);

        Fixture.Solve();
        // Solving the tutorial shows the congratulations screen first. After more waiting it
        // returns to the menu and IsTutorial is cleared.
        Assert.Contains("[CongratulationsScreen]", Fixture.Run("wait 1", "screen"));
        screen = Fixture.Run("wait 4", "screen");
        Assert.Contains("[MenuScreen]", screen);
        Assert.DoesNotContain("[TutorialScreen]", screen);
        Assert.False(GameManager.Instance.IsTutorial);
    }

    [Fact]
    public void Play_FreePairsGoBlockedTilesStay_KeyboardPointerSelects()
    {
        Fixture.BootReturning();
        Fixture.Play();
        var stack = Stack.Instance;
        int count = stack.Tiles.Count;
        // Picks a tile blocked only at its sides, with nothing left on top of it, so a click
        // reaches it but must not select it.
        var blocked = stack.Tiles.First(t => !t.isSelectable && t.data.topNeighbours.All(n => n.isRemoved));
        Fixture.Click(blocked);
        // Fixture.Click sends a mouse click at the tile's centre, turned into a screen pixel.
        Assert.Null(stack.SelectedTile);

        var pair = Fixture.FreePair();
        Fixture.Click(pair[0]);
        Assert.Equal(pair[0], stack.SelectedTile);
        Fixture.Click(pair[1]);
        Assert.Equal(count - 2, stack.Tiles.Count);
        Assert.All(pair, t => Assert.True(t.data.isRemoved));

        // Holding the arrow moves the keyboard pointer across the board, and Space selects the
        // tile under it, which must be a free tile.
        Fixture.Run("hold RightArrow 10", "key Space");
        Assert.NotNull(stack.SelectedTile);
        Assert.True(stack.SelectedTile.isSelectable && stack.SelectedTile.isSelected);
        string screen = Fixture.Screen();
        // The HUD shows the tile count after the removed pair and the same move count as
        // PossibleMovesCount.
        Assert.Contains("Tiles: \"" + (count - 2) + "\"", screen);
        Assert.Contains("Moves: \"" + stack.PossibleMovesCount + "\"", screen);
        Assert.Contains("Timer: \"0:0", screen);
    }

    [Fact]
    public void Hint_MarksAFreePairAddsFiveSecondsAndSaysSo()
    {
        Fixture.BootReturning();
        Fixture.Play();
        // The timer is read before the hint. The 0.2 s margin allows for the frames the command
        // runs, so the jump must be the 5 s penalty.
        float timer = BoardManager.Instance.Timer;
        string screen = Fixture.Run("key H", "screen");
        var hinted = Stack.Instance.HintedTiles;
        Assert.Equal(2, hinted.Count);
        Assert.True(hinted[0].isSelectable && hinted[1].isSelectable && hinted[0].IsPairWith(hinted[1]));
        Assert.InRange(BoardManager.Instance.Timer - timer, 5f, 5.2f);
        Assert.Contains("Header: \"Hint\"", screen);
        Assert.Contains("Penalty: +5 s", screen);
        // HintedTiles holds two free tiles that pair. The screen marks them as hinted and the
        // popup shows the header and the penalty.
        Assert.Contains(" hinted ", screen);
    }

    [Fact]
    public void Undo_NothingToUndoThenTheLastPairReturns()
    {
        Fixture.BootReturning();
        Fixture.Play();
        // With no pair removed yet, undo only shows a message. After a pair has gone, undo brings
        // it back, adds 10 s and sets UsedUndo.
        Assert.Contains("Nothing to undo", Fixture.Run("key U", "screen"));
        var pair = Fixture.RemovePair();
        float timer = BoardManager.Instance.Timer;
        string screen = Fixture.Run("click GameControls/Undo", "screen");
        Assert.All(pair, t => Assert.True(Stack.Instance.Tiles.Contains(t) && !t.data.isRemoved));
        Assert.InRange(BoardManager.Instance.Timer - timer, 10f, 10.2f);
        Assert.Contains("Penalty: +10 s", screen);
        Assert.True(BoardManager.Instance.UsedUndo);
    }

    [Fact]
    public void Shuffle_NewIdsStillSolvableThirtySeconds()
    {
        Fixture.BootReturning();
        Fixture.Play();
        Fixture.RemovePair();
        var stack = Stack.Instance;
        // The ids are kept in board order, so NotEqual detects that tiles got different ids and
        // not only that the set of ids changed.
        var ids = stack.Tiles.Select(t => t.ID).ToList();
        float timer = BoardManager.Instance.Timer;
        string screen = Fixture.Run("key R", "screen");
        // The 30 s penalty is already on the timer when the key is pressed, before the new deal
        // finishes.
        Assert.InRange(BoardManager.Instance.Timer - timer, 30f, 30.2f);
        Assert.Contains("Penalty: +30 s", screen);
        Fixture.WaitReady();
        Assert.NotEqual(ids, stack.Tiles.Select(t => t.ID).ToList());
        Assert.Equal(ids.Count, stack.Tiles.Count);
        Assert.NotNull(Fixture.Plan(stack.Tiles));
        // On a fresh save the shuffle stat goes from 0 to 1.
        Assert.Equal(1, Stats[PlayerStatType.ReshuffleCount]);
    }

    [Fact]
    public void NoMoreMoves_PanelOffersShuffle()
    {
        Fixture.BootReturning();
        // Every other stack is marked solved, so quick play starts the largest open stack, which
        // gives many tiles to work with.
        Fixture.OnlyUnfinished(Fixture.LargestOpenStack());
        Fixture.Play();
        var stack = Stack.Instance;
        // Picks the pair to click last, then finds the tiles that will be free once it is gone.
        var last = Fixture.FreePair();
        var after = Fixture.FreeAfter(last);
        // 35 ids, one from each kind that Plan uses (33 single ids, one from the 34 group, one
        // from the 38 group), so no two of them pair.
        var ids = Enumerable.Range(1, 33).Concat(new[] { 34, 38 }).ToList();
        // Only 35 kinds exist, so at most 35 free tiles can be given ids that do not pair.
        Assert.True(after.Count <= ids.Count, after.Count + " free tiles");
        for (int i = 0; i < after.Count; i++)
            after[i].ID = ids[i];
        // The last pair gets id 0, which is outside the list above, so it still pairs and can be
        // clicked away.
        last[0].ID = last[1].ID = 0;
        Fixture.Click(last[0]);
        Fixture.Click(last[1]);
        string screen = Fixture.Run("wait 1", "screen");
        Assert.Equal(0, stack.PossibleMovesCount);
        Assert.Contains("[button] ShuffleNow \"", screen);
        // The panel's shuffle button must be pressable. After pressing it, moves exist again and
        // the button is no longer pressable.
        Assert.Matches("ShuffleNow .*\\[can press\\]", screen);

        Fixture.Run("click NoMoreMoves/ShuffleNow");
        Fixture.WaitReady();
        Assert.True(stack.PossibleMovesCount > 0);
        Assert.DoesNotMatch("ShuffleNow .*\\[can press\\]", Fixture.Run("wait 1", "screen"));
    }

    [Fact]
    public void Win_ResultsStatsAndNextStack()
    {
        Fixture.BootReturning();
        Fixture.Play();
        // The stack is kept for the stats checks and for the next-stack step.
        int stack = GameManager.Instance.CurrentStack;
        Fixture.Solve();
        Assert.Contains("[CongratulationsScreen]", Fixture.Run("wait 1", "screen"));
        Fixture.Win();
        string screen = Fixture.Screen();
        Assert.Contains("[VictoryScreen]", screen);
        Assert.Contains("Time: \"" + BoardManager.Instance.CompletionTimeString + "\"", screen);
        Assert.Contains("Experience: \"" + Stats[PlayerStatType.Experience] + "\"", screen);
        // The results show the time, the experience total and the +5 XP for solving.
        Assert.Contains("Stack solved: +5 XP", screen);
        Assert.Equal(1, Fixture.Stats(stack).TimesFinished);
        Assert.Equal(BoardManager.Instance.CompletionTime, Fixture.Stats(stack).BestTime);
        // The total is 2 because BootReturning had already set one solved stack.
        Assert.Equal(2, Stats[PlayerStatType.TotalSolvedStacks]);
        // A finished game leaves nothing to continue.
        Assert.False(Save.CanContinueLastGame);

        Fixture.Run("click VictoryScreen/NextStack");
        Fixture.WaitReady();
        // Next stack moves one on and goes back to 0 after stack 10: stack 3 leads to 4, and stack
        // 10 leads to 0.
        Assert.Equal(stack == 10 ? 0 : stack + 1, GameManager.Instance.CurrentStack);
        Assert.Equal(GameManager.GameState.INGAME, GameManager.Instance.CurrentGameState);
    }

    [Fact]
    public void Pause_StackFactsFavouriteAndResume()
    {
        Fixture.BootReturning();
        Fixture.Play();
        int stack = GameManager.Instance.CurrentStack;
        string screen = Fixture.Run("key Escape", "wait 0.5", "screen");
        Assert.Contains("[PauseScreen]", screen);
        // The pause screen shows stacks counted from one, so stack 0 reads "1". An unsolved stack
        // shows "-:--" and 0 solves.
        Assert.Contains("Stack: \"" + (stack + 1) + "\"", screen);
        Assert.Contains("BestTime: \"-:--\"", screen);
        Assert.Contains("TimesSolved: \"0\"", screen);
        // Pausing stops game time through timeScale 0, and resuming sets it back to 1.
        Assert.Equal(0f, Time.timeScale);

        screen = Fixture.Run("click PauseScreen/AddFavourite", "screen");
        Assert.True(Fixture.Stats(stack).Favourite);
        // After adding, the favourite button shows the remove action in place of the add action.
        Assert.Contains("[button] RemoveFavourite", screen);
        Assert.DoesNotContain("[button] AddFavourite", screen);

        Fixture.Run("click PauseScreen/Resume", "wait 0.5");
        Assert.Equal(GameManager.GameState.INGAME, GameManager.Instance.CurrentGameState);
        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain("[PauseScreen]", Fixture.Screen());

        // Paused again while the background still fades out: it fades back in whole.
        Fixture.Run("key Escape", "wait 0.5", "click PauseScreen/Resume", "wait 0.4", "key Escape", "wait 1");
        // The second Escape comes 0.4 s into the resume. The state is PAUSE, and the background's
        // canvas group, read through a private field, ends at full alpha.
        Assert.Equal(GameManager.GameState.PAUSE, GameManager.Instance.CurrentGameState);
        Assert.Equal(1f, Fixture.Field<CanvasGroup>(CameraScript.Instance.BackgroundSnapshot, "canvasGroup").alpha);
    }

    [Fact]
    public void Continue_SameBoardTimerAndToolsAfterARestart()
    {
        Fixture.BootReturning();
        Fixture.Play();
        Fixture.RemovePair();
        // A hint is used before leaving, so UsedHint must still be set after the restart.
        Fixture.Run("key H");
        // Text record of the board: each tile's position, id and freedom, plus the removed tiles
        // in order. It must match exactly after continuing.
        string board = Fixture.BoardText();
        Fixture.Run("key Escape", "wait 0.5", "click PauseScreen/MainMenu", "wait 1");
        // The saved time is read after going back to the menu. Once the game continues, the timer
        // may run up to 2 s past it.
        float timer = Save.SavedStack.Time;
        Assert.Contains("[MenuScreen]", Fixture.Screen());

        Fixture.Restart();
        Assert.Contains("[button] Continue \"Continue\"", Fixture.Screen());
        Fixture.Play("click MenuScreen/Continue");
        Assert.Equal(board, Fixture.BoardText());
        Assert.InRange(BoardManager.Instance.Timer, timer, timer + 2f);
        Assert.True(BoardManager.Instance.UsedHint);
        // Undo was not used, so the restored flag stays false.
        Assert.False(BoardManager.Instance.UsedUndo);

        // The saved game loaded (L) while a shuffle still deals: the board takes tiles again.
        Fixture.Run("key S", "key R", "frames 3", "key L");
        // R starts a shuffle, and three frames later L loads the saved game while the shuffle is
        // still dealing. Once ready, the board must match the record again.
        Fixture.WaitReady();
        Assert.Equal(board, Fixture.BoardText());
    }

    [Fact]
    public void QuickPlay_StartsAnUnfinishedUnlockedStack()
    {
        Fixture.BootReturning();
        // Stack 4 is marked solved. Quick play must start a stack that is unlocked and not
        // finished.
        Fixture.SetStats(4, s => { s.TimesFinished = 1; return s; });
        string screen = Fixture.Run("click MenuScreen/QuickPlay", "wait 3", "screen");
        int stack = GameManager.Instance.CurrentStack;
        Assert.True(Fixture.Stats(stack).Unlocked && !Fixture.Stats(stack).Finished);
        Assert.Equal(GameManager.GameState.INGAME, GameManager.Instance.CurrentGameState);
        Assert.Contains("[HUDScreen]", screen);
        // The board line names the stack id followed by a comma, so "stack 1" cannot match "stack
        // 10".
        Assert.Contains("[Board] stack " + stack + ",", screen);
    }

    [Fact]
    public void CategoriesAndStacks_PickOneLockedOneOpensTheAdScreen()
    {
        Fixture.BootReturning();
        // With stack 3 solved, the screen shows 1 solved out of 1201 in all and out of 11 in the
        // first category.
        Fixture.SetStats(3, s => { s.TimesFinished = 1; return s; });
        string screen = Fixture.Run("click MenuScreen/Stacks", "wait 1", "screen");
        Assert.Contains("[CategoryScreen]", screen);
        Assert.Contains("Solved: \"1/1201\"", screen);
        Assert.Contains("Solved: \"1/11\"", screen);
        // Looks up category names for indexes -1 through 18 and expects exactly 15 of them to be
        // listed.
        Assert.Equal(15, Enumerable.Range(0, 20).Count(i => screen.Contains("Category(Clone) \"" + ResourceManager.Instance.GetCategoryName(i - 1) + "\"")));

        Category(0);
        screen = Fixture.Run("wait 1", "screen");
        Assert.Contains("[StackSelectionScreen]", screen);
        // Labels count from one, so stacks 0 to 10 of the first category show as #1 to #11, all
        // pressable. No #12 is pressable here.
        Assert.Contains("\"#4\" [can press]", screen);
        Assert.Contains("\"#11\" [can press]", screen);
        Assert.DoesNotContain("\"#12\" [can press]", screen);

        // A preview scrolled out of view and back in shows again.
        var element = ScreenManager.GetScreen<StackSelectionScreen>().GetComponentsInChildren<StackPreviewElement>().First(e => e.StackId == 4);
        Assert.True(element.preview.isActiveAndEnabled);
        // Moving the element far off screen turns its preview off within two frames, and moving it
        // back turns it on within a second.
        element.transform.position += new Vector3(1000f, 0f, 0f);
        Fixture.Run("frames 2");
        Assert.False(element.preview.isActiveAndEnabled);
        element.transform.position -= new Vector3(1000f, 0f, 0f);
        Fixture.Run("wait 1");
        Assert.True(element.preview.isActiveAndEnabled);

        // The Completed filter leaves only the solved stack 3, shown as #4. The second click turns
        // the filter off again.
        screen = Fixture.Run("click StackSelectionScreen/Completed", "wait 1", "screen");
        Assert.Contains("\"#4\" [can press]", screen);
        Assert.DoesNotContain("\"#5\" [can press]", screen);

        Fixture.Run("click StackSelectionScreen/Completed", "click StackSelectionScreen/Back", "wait 1");
        Category(1);
        // Stack 11 in category 1 shows as #12 and is locked, so choosing it opens the ad screen
        // with the option to unlock the category.
        Pick(11);
        screen = Fixture.Run("wait 1", "screen");
        Assert.Contains("[WatchAdToUnlockScreen]", screen);
        Assert.Contains("Stack: \"#12\"", screen);
        Assert.Contains("[button] UnlockCategory", screen);

        Fixture.Run("click WatchAdToUnlockScreen/Close", "wait 1", "click StackSelectionScreen/Back", "wait 1");
        Category(0);
        // An open stack of the first category starts straight away.
        Pick(2);
        Fixture.WaitReady();
        Assert.Equal(2, GameManager.Instance.CurrentStack);
    }

    static void Category(int index)
    {
        // Finds the selector by its private index. ClickOn renames it for a moment so the host's
        // click hits that one among the same-named items.
        Fixture.ClickOn(ScreenManager.GetScreen<CategoryScreen>().GetComponentsInChildren<CategorySelector>().First(c => Fixture.Field<int>(c, "index") == index));
        Fixture.Run("wait 1");
    }

    static void Pick(int stack)
    {
        // The element must also be active in the hierarchy, so a hidden element with the same
        // stack id is not the one clicked.
        Fixture.ClickOn(ScreenManager.GetScreen<StackSelectionScreen>().GetComponentsInChildren<StackPreviewElement>()
            .First(s => s.StackId == stack && s.gameObject.activeInHierarchy));
    }

    [Fact]
    public void Daily_TodaysStackSolvedCountsTheDay()
    {
        Fixture.BootReturning();
        string screen = Fixture.Run("click MenuScreen/Daily", "wait 1", "screen");
        Assert.Contains("[RankedScreen]", screen);
        Assert.Contains("CurrentStreak: \"0\"", screen);
        Assert.Contains("TotalCompleted: \"0\"", screen);
        // On a fresh save the streak and total are 0, and the hours left are shown as digits.
        Assert.Matches("HoursLeft: \"\\d+\"", screen);

        Fixture.Play("click RankedScreen/Play");
        // Play on the ranked screen starts the day's stack as a daily.
        Assert.Equal(RankedManager.Instance.GetDailyStack(), GameManager.Instance.CurrentStack);
        Assert.True(GameManager.Instance.IsDaily);
        Fixture.Win();
        Assert.True(RankedManager.Instance.DailySolved);
        // Winning the first daily sets the completed count, the streak and the best streak to 1.
        Assert.Equal(1, Stats[PlayerStatType.DailyChallengesCompleted]);
        Assert.Equal(1, Stats[PlayerStatType.DailyChallengesInARow]);
        Assert.Equal(1, Stats[PlayerStatType.DailyChallengesBestStreak]);
    }

    [Fact]
    public void Themes_ChosenOrRandomAppliesAndIsKept()
    {
        Fixture.BootReturning();
        string screen = Fixture.Run("click MenuScreen/Themes", "wait 1", "click ThemeSelectorScreen/TileThemes", "wait 1", "screen");
        Assert.Contains("[ThemesScreen]", screen);
        var selectors = ScreenManager.GetScreen<ThemesScreen>().GetComponentsInChildren<ThemeSelector>();
        // There is one selector for each tile theme.
        Assert.Equal(ThemeManager.Instance.TileThemes.Length, selectors.Length);

        Fixture.ClickOn(selectors.First(s => Fixture.Field<int>(s, "index") == 2));
        Assert.Equal(2, ThemeManager.Instance.TileThemeIndex);
        Assert.Equal(2, Save.SavedGame.Settings.TileTheme);
        // Choosing index 2 applies the tiles_jade texture and saves the index in the settings.
        Assert.Equal("tiles_jade", ThemeManager.Instance.CurrentTileTheme.TextureName);

        Fixture.Run("click ThemesScreen/Random");
        // Random must pick a theme other than the current one and save it too.
        Assert.NotEqual(2, ThemeManager.Instance.TileThemeIndex);
        Assert.Equal(ThemeManager.Instance.TileThemeIndex, Save.SavedGame.Settings.TileTheme);
    }

    [Fact]
    public void Settings_VolumesTogglesLanguageTermsAndRestore()
    {
        Fixture.BootReturning();
        Fixture.Run("click MenuScreen/Settings", "wait 1", "slide SettingsScreen/SFXVolume 3", "slide SettingsScreen/Sensitivity 8",
            "click SettingsScreen/Highlight", "click SettingsScreen/PointerSnap");
        var settings = Save.SavedGame.Settings;
        // Slider steps map to tenths: 3 gives 0.3 and 8 gives 0.8. One click each leaves Highlight
        // off and SnapPointerToSelection on.
        Assert.Equal(0.3f, settings.SFXVolume, 3);
        Assert.Equal(0.8f, settings.Sensitivity, 3);
        Assert.False(settings.Highlight);
        Assert.True(settings.SnapPointerToSelection);

        Fixture.Run("click SettingsScreen/German", "click SettingsScreen/RestorePurchases", "wait 0.5");
        Assert.Equal(Language.German, Save.SavedGame.Settings.Language);
        // The language is switched first, so the failed restore message appears in German.
        Assert.Contains("Der Kauf konnte nicht abgeschlossen werden.", Fixture.Screen());

        Fixture.Run("click DialogPopupScreen/Confirm", "wait 0.5", "click SettingsScreen/Terms", "wait 0.5", "click TermsPopupScreen/Accept", "wait 0.5");
        // Accepting the terms turns analytics on, and Ok returns to the menu.
        Assert.True(Save.SavedGame.AnalyticsEnabled);
        Assert.Contains("[MenuScreen]", Fixture.Run("click SettingsScreen/Ok", "wait 1", "screen"));
    }

    [Fact]
    public void Achievements_ListedWithProgress_CompletedInPlayRewarded()
    {
        Fixture.BootReturning();
        string screen = Fixture.Run("click MenuScreen/Achievements", "wait 1", "screen");
        Assert.Contains("[AchievementsScreen]", screen);
        Assert.Contains("Description: \"Solve 1 stacks\"", screen);
        Assert.Contains("Progress: \"1/10\"", screen);
        Assert.Contains("Progress: \"0/10\"", screen);
        // Each target value of each achievement gets its own selector, so an achievement with
        // three targets is listed three times.
        Assert.Equal(AchievementManager.Instance.Achievements.Sum(a => a.TargetValues.Length),
            ScreenManager.GetScreen<AchievementsScreen>().GetComponentsInChildren<AchievementSelector>().Length);

        var played = AchievementManager.Instance.Achievements.First(a => a.StatType == PlayerStatType.TotalTimesPlayed);
        // The stat is set one short of the first target, so the new game counted at its first move
        // reaches it.
        Stats.SetValue(PlayerStatType.TotalTimesPlayed, played.TargetValues[0] - 1);
        int exp = Stats[PlayerStatType.Experience];
        Fixture.Run("click AchievementsScreen/Back", "wait 1");
        Fixture.Play();
        Fixture.RemovePair();
        Assert.Equal(0, played.Achieved);
        var queue = AchievementManager.Instance.CompletedQueue;
        Assert.Contains(played, queue);
        // The completed achievement waits in CompletedQueue with Achieved still 0, but its
        // experience is already added: one achievement reward for each queued entry.
        Assert.Equal(exp + queue.Count * ProgressionManager.Instance.GetRewardValue(RewardType.Achievement), Stats[PlayerStatType.Experience]);
    }

    [Fact]
    public void Experience_RewardsForTheWinShownOnTheMenu()
    {
        Fixture.BootReturning();
        // The sum is taken before and after the win, and the difference is the number of
        // achievement steps reached during it.
        int completed = AchievementManager.Instance.Achievements.Sum(a => a.Achieved + 1);
        int start = Stats[PlayerStatType.Experience];
        Fixture.Play();
        Fixture.Win();
        var pm = ProgressionManager.Instance;
        int achievements = AchievementManager.Instance.Achievements.Sum(a => a.Achieved + 1) - completed;
        // The expected total is the start plus the solve, first-solve and no-hints rewards, plus
        // one achievement reward per step, plus the challenge reward only when the game was a
        // daily.
        int expected = start + pm.GetRewardValue(RewardType.SolveStack) + pm.GetRewardValue(RewardType.FirstSolve)
            + pm.GetRewardValue(RewardType.NoHintsUsed) + achievements * pm.GetRewardValue(RewardType.Achievement)
            + (GameManager.Instance.IsDaily ? pm.GetRewardValue(RewardType.Challenge) : 0);
        Assert.Equal(expected, Stats[PlayerStatType.Experience]);

        string screen = Fixture.Run("click VictoryScreen/MainMenu", "wait 1", "screen");
        Assert.Contains("[MenuScreen]", screen);
        Assert.Contains("Experience: \"" + expected + "\"", screen);
        // The level uses integer division: 250 experience at 100 per level gives level 3.
        Assert.Contains("Level: \"" + (expected / pm.ExpPerlevel + 1) + "\"", screen);
    }

    [Fact]
    public void Purchases_UnpaidUnlocksNothing_ApprovedUnlocksWhatWasBought()
    {
        Fixture.BootReturning();
        string screen = Fixture.Run("click MenuScreen/Stacks", "wait 1", "click CategoryScreen/UnlockAll", "wait 1", "screen");
        Assert.Contains("[IAPCatalogueScreen]", screen);
        // Splitting on the price text gives one more part than there are matches, so exactly two
        // items cost 1.99 USD.
        Assert.Equal(2, screen.Split("Price: \"1.99 USD\"").Length - 1);

        screen = Fixture.Run("click IAPCatalogueScreen/UnlockAll", "wait 1", "screen");
        // By default purchases are not approved: the failure message shows and nothing is
        // unlocked. Stack 11 is a locked stack to check.
        Assert.Contains("Content: \"The purchase could not be completed.\"", screen);
        Assert.False(Save.SavedGame.UnlockedAll);
        Assert.False(Fixture.Stats(11).Unlocked);

        // The approved purchase is the ad removal, so ads go off while UnlockAll and stack 11 stay
        // as they were.
        UnityPurchasing.ApproveNextPurchase = true;
        screen = Fixture.Run("click DialogPopupScreen/Confirm", "wait 1", "click CategoryScreen/UnlockAll", "wait 1",
            "click IAPCatalogueScreen/RemoveAds", "wait 1", "screen");
        Assert.Contains("Content: \"Thank you for your purchase!\"", screen);
        Assert.True(Save.SavedGame.AdsDisabled);
        Assert.False(Save.SavedGame.UnlockedAll);
        Assert.False(Fixture.Stats(11).Unlocked);
    }

    [Fact]
    public void Ads_AutomaticAfterTheSetGames_RewardedUnlocks_RemovedStops()
    {
        Fixture.BootReturning();
        int first = GameManager.Instance.SocialSettings.StacksStartedBeforeFirstAd;
        // The started count is set at the threshold, so quick play tries an ad. LastAdGameCount
        // records the count before the game, and starting the game raises the count by one.
        Save.SavedGame.RawGameStartedCount = first;
        string printed = Fixture.Run("click MenuScreen/QuickPlay", "wait 1");
        Assert.Contains("Trying to show an ad", printed);
        Assert.Equal(first, Save.SavedGame.LastAdGameCount);
        Fixture.WaitReady();
        Assert.Equal(first + 1, Save.SavedGame.RawGameStartedCount);

        var unlock = ScreenManager.GetScreen<WatchAdToUnlockScreen>();
        // With the default ad result, watching the ad unlocks stack 30 and shows the unlocked
        // screen.
        unlock.SetStackToUnlock(30);
        unlock.Show();
        string screen = Fixture.Run("wait 0.5", "click WatchAdToUnlockScreen/WatchAd", "wait 1", "screen");
        Assert.True(Fixture.Stats(30).Unlocked);
        Assert.Contains("[ContentUnlockedScreen]", screen);

        // A skipped ad unlocks nothing and shows the failure message.
        Advertisement.NextResult = ShowResult.Skipped;
        unlock.SetStackToUnlock(31);
        unlock.Show();
        screen = Fixture.Run("wait 0.5", "click WatchAdToUnlockScreen/WatchAd", "wait 1", "screen");
        Assert.False(Fixture.Stats(31).Unlocked);
        Assert.Contains("The video could not be shown.", screen);

        Fixture.Run("click DialogPopupScreen/Confirm", "wait 0.5");
        // When no ad is available the same message shows without the processing screen.
        // Availability is set back to Ready afterwards.
        Advertisement.Placement = PlacementState.NotAvailable;
        unlock.Show();
        screen = Fixture.Run("wait 0.5", "click WatchAdToUnlockScreen/WatchAd", "wait 1", "screen");
        Assert.False(Fixture.Stats(31).Unlocked);
        Assert.Contains("The video could not be shown.", screen);
        Assert.DoesNotContain("[ProcessingScreen]", screen);
        Advertisement.Placement = PlacementState.Ready;

        // After RemoveAds, even ten games past the threshold, quick play shows no ad and
        // LastAdGameCount stays as it was.
        Save.RemoveAds();
        Save.SavedGame.RawGameStartedCount = first + 10;
        int lastAd = Save.SavedGame.LastAdGameCount;
        printed = Fixture.Run("click DialogPopupScreen/Confirm", "wait 0.5", "key Escape", "wait 0.5", "click PauseScreen/MainMenu", "wait 1",
            "click MenuScreen/QuickPlay", "wait 1");
        Assert.DoesNotContain("Trying to show an ad", printed);
        Assert.Equal(lastAd, Save.SavedGame.LastAdGameCount);
        Assert.Equal(GameManager.GameState.INGAME, GameManager.Instance.CurrentGameState);
    }

    [Fact]
    public void Leaderboards_ScoresAfterAWinRankAndBoards()
    {
        Fixture.BootReturning();
        // Only stack 0 is left unfinished, so quick play starts it and the stack 0 board gets a
        // score.
        Fixture.OnlyUnfinished(0);
        Fixture.Play();
        Assert.Equal(0, GameManager.Instance.CurrentStack);
        Fixture.Win();
        string screen = Fixture.Screen();
        Assert.Contains("[VictoryScreen]", screen);
        Assert.Contains("Player: \"Player\"", screen);

        string printed = Fixture.Run("click Leaderboard/AllLeaderboards");
        Assert.Contains("lb_exp", printed);
        Assert.Contains("lb_daily_solved", printed);
        Assert.Contains("lb_stack_0", printed);
        // The posted score is the best time in milliseconds, truncated: 12.3456 s gives 12345.
        Assert.Contains(((long)(Fixture.Stats(0).BestTime * 1000)).ToString(), printed);

        screen = Fixture.Run("click VictoryScreen/MainMenu", "wait 1", "screen");
        // After the win the menu shows rank 1.
        Assert.Contains("RankValue: \"1\"", screen);
    }

    [Fact]
    public void AppRater_AfterTheSetGames_LaterThenRate()
    {
        Fixture.BootReturning();
        int first = GameManager.Instance.SocialSettings.StacksStartedBeforeFirstRater;
        // The stat is set one short of the rater threshold, so the game played here reaches it and
        // the rater follows the win.
        Stats.SetValue(PlayerStatType.TotalTimesPlayed, first - 1);
        Fixture.Play();
        Fixture.Win();
        Assert.Contains("[AppRaterScreen]", Fixture.Screen());
        Fixture.Run("click AppRaterScreen/Later", "wait 1");
        // Later records the game count but does not stop future requests.
        Assert.Equal(first, Save.SavedGame.LastRaterGameCount);
        Assert.False(Save.SavedGame.DontAskForRater);

        GameManager.Instance.ShowAppRater();
        string printed = Fixture.Run("wait 0.5", "click AppRaterScreen/Rate", "wait 1");
        // Rate opens the store address built from the app identifier, which the host prints. After
        // that the rater is never asked again.
        Assert.Contains("market://details?id=" + Application.identifier, printed);
        Assert.True(Save.SavedGame.DontAskForRater);
        Assert.DoesNotContain("[AppRaterScreen]", Fixture.Screen());
    }

    [Fact]
    public void Demo_FiveGamesThenTheDemoScreenBlocks()
    {
        Fixture.BootReturning();
        // IsDemo is switched on the game's own settings object. The count of games left is read on
        // the menu after a trip through Settings.
        Fixture.Field<GameSettings>(GameManager.Instance, "gameSettings").IsDemo = true;
        string screen = Fixture.Run("click MenuScreen/Settings", "wait 1", "click SettingsScreen/Ok", "wait 1", "screen");
        Assert.Contains("DemoGamesLeft: \"Demo: 5 games left\"", screen);

        // Four games are already played, so this game is the fifth. The rater is turned off so its
        // screen does not follow the win.
        Stats.SetValue(PlayerStatType.TotalTimesPlayed, 4);
        Save.SavedGame.DontAskForRater = true;
        Fixture.Play();
        Fixture.Win();
        // With no games left, Replay and Next stack open the demo screen, and the state stays
        // VICTORY.
        foreach (string button in new[] { "Replay", "NextStack" })
        {
            screen = Fixture.Run("click VictoryScreen/" + button, "wait 1", "screen");
            Assert.Contains("[DemoScreen]", screen);
            Assert.Equal(GameManager.GameState.VICTORY, GameManager.Instance.CurrentGameState);
            Fixture.Run("click DemoScreen/Back", "wait 1");
        }
        screen = Fixture.Run("click VictoryScreen/MainMenu", "wait 2", "click MenuScreen/QuickPlay", "wait 1", "screen");
        Assert.Contains("[DemoScreen]", screen);
        Assert.Contains("GamesLeft: \"0\"", screen);
        Assert.NotEqual(GameManager.GameState.INGAME, GameManager.Instance.CurrentGameState);

        // The daily, the achievements and choosing a theme are also blocked, and the tile theme
        // stays at 0.
        foreach (string button in new[] { "Daily", "Achievements" })
        {
            screen = Fixture.Run("click DemoScreen/Back", "wait 1", "click MenuScreen/" + button, "wait 1", "screen");
            Assert.Contains("[DemoScreen]", screen);
            Assert.DoesNotContain("[RankedScreen]", screen);
            Assert.DoesNotContain("[AchievementsScreen]", screen);
        }
        Fixture.Run("click DemoScreen/Back", "wait 1", "click MenuScreen/Themes", "wait 1", "click ThemeSelectorScreen/TileThemes", "wait 1");
        Fixture.ClickOn(ScreenManager.GetScreen<ThemesScreen>().GetComponentsInChildren<ThemeSelector>().First(s => Fixture.Field<int>(s, "index") == 1));
        Assert.Contains("[DemoScreen]", Fixture.Run("wait 1", "screen"));
        Assert.Equal(0, ThemeManager.Instance.TileThemeIndex);
    }

    [Fact]
    public void Camera_ZoomWithinLimitsPanAndRecenter()
    {
        Fixture.BootReturning();
        Fixture.OnlyUnfinished(Fixture.LargestOpenStack());
        Fixture.Play();
        var camera = CameraScript.Instance.MainCamera;
        var background = CameraScript.Instance.BackgroundCamera;
        float start = camera.orthographicSize, backgroundStart = background.orthographicSize;
        // Scrolling zooms in to a smaller orthographic size. The background camera shrinks too but
        // stays at 0.1 or more.
        Fixture.Run("scroll 3", "frames 2");
        Assert.True(camera.orthographicSize < start);
        Assert.InRange(background.orthographicSize, 0.1f, backgroundStart - 0.001f);
        Fixture.Run("scroll 200", "frames 2");
        // A large scroll stops at CAMERA_SIZE_MIN.
        Assert.Equal(CameraScript.CAMERA_SIZE_MIN, camera.orthographicSize, 3);

        Fixture.Run("click HUDScreen/CameraMode", "click CameraControls/ZoomOut", "frames 2");
        Assert.True(camera.orthographicSize > CameraScript.CAMERA_SIZE_MIN);
        Vector3 before = camera.transform.position;
        // In camera mode a drag pans the camera.
        Fixture.Run("drag 300 300 700 500", "frames 2");
        Assert.NotEqual(before, camera.transform.position);

        Fixture.Run("click CameraControls/Recenter", "wait 2");
        Assert.InRange(camera.orthographicSize, CameraScript.CAMERA_SIZE_MIN, CameraScript.CAMERA_SIZE_MAX);
        // After recentring the size is within the limits, and every tile's pixel lies on the
        // screen.
        Assert.All(Stack.Instance.Tiles, t =>
        {
            var p = Fixture.Pixel(t);
            Assert.True(p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height, "tile off screen at " + p);
        });
    }

    [Fact]
    public void Save_SettingsStatsStackStatsUnlocksAndAchievementsSurviveAQuit()
    {
        Fixture.BootReturning();
        // The music slider at 4 saves 0.4.
        Fixture.Run("click MenuScreen/Settings", "wait 1", "slide SettingsScreen/MusicVolume 4", "click SettingsScreen/Ok", "wait 1");
        Fixture.Play();
        int stack = GameManager.Instance.CurrentStack;
        Fixture.RemovePair();
        Fixture.Run("key Escape", "wait 0.5", "click PauseScreen/AddFavourite", "click PauseScreen/MainMenu", "wait 1");
        // Only stack 300 is unlocked, so 301 must stay locked after the restart.
        Save.UnlockStack(300);
        var solver = AchievementManager.Instance.Achievements.First(a => a.StatType == PlayerStatType.TotalSolvedStacks);
        Assert.Equal(0, solver.Achieved);

        Fixture.Restart();
        Assert.Equal(0.4f, Save.SavedGame.Settings.BGMVolume, 3);
        // One pair removed and one game played, counted at its first move, are both still there
        // after the restart.
        Assert.Equal(1, Stats[PlayerStatType.PairsRemoved]);
        Assert.Equal(1, Stats[PlayerStatType.TotalTimesPlayed]);
        Assert.Equal(1, Fixture.Stats(stack).TimesPlayed);
        Assert.True(Fixture.Stats(stack).Favourite);
        Assert.True(Fixture.Stats(300).Unlocked);
        Assert.False(Fixture.Stats(301).Unlocked);
        // No solve happened in this test, so the achievement for solved stacks is still not
        // reached after the restart.
        Assert.Equal(0, AchievementManager.Instance.Achievements.First(a => a.StatType == PlayerStatType.TotalSolvedStacks).Achieved);
    }

    [Fact]
    public void Quit_WritesTheGameInProgressAndTheSave()
    {
        Fixture.BootReturning();
        Fixture.Play();
        int stack = GameManager.Instance.CurrentStack;
        Fixture.RemovePair();
        Fixture.Run("quit");
        // The quit command only sets QuitRequested. Boot resets the engine, which clears the flag
        // again.
        Assert.True(Engine.QuitRequested);
        Fixture.Boot(Fixture.Folder);
        Assert.True(Save.CanContinueLastGame);
        Assert.Equal(stack, Save.SavedStack.StackID);
        // Two removed tiles are the one pair taken before quitting.
        Assert.Equal(2, Save.SavedStack.RemovedTiles.Count);
        Assert.Equal(1, Stats[PlayerStatType.PairsRemoved]);

        Assert.False(Engine.QuitRequested);
        // The menu's Exit button asks the program to quit.
        Fixture.Run("click MenuScreen/Exit");
        Assert.True(Engine.QuitRequested);
    }
}

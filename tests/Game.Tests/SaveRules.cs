/*
 * These xUnit tests use the Fixture helper and the game's singleton managers to check what
 * persists. A game in progress must come back tile for tile through save and load. Category
 * unlocks, ranked flags, settings and player stats must survive a restart, and changing one
 * setting must leave the others alone. A save stamped with a different version must be dropped on
 * boot.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Saving: the game in progress, unlocks and settings across a restart, the save version.</summary>
public class SaveRules
{
    [Fact]
    public void Save_GameRestoredTileForTile()
    {
        Fixture.Deal(-1);
        Fixture.TakePair();
        Fixture.TakePair();
        string before = Fixture.BoardText();
        // Two pairs were taken, so four removed tiles confirms both removals landed before the
        // board is snapshotted.
        Assert.Equal(4, Stack.Instance.RemovedTiles.Count);

        // The game state is written, read back and rebuilt in this order, and the board is
        // compared only after the fixture reports ready.
        SaveManager.Instance.CreateStackData();
        SaveManager.Instance.LoadStackData();
        GameManager.Instance.RestoreGame();
        Fixture.WaitReady();

        Assert.Equal(before, Fixture.BoardText());
    }

    [Fact]
    public void Save_UnlockedCategoryAndRankedFlagsSurviveARestart()
    {
        Fixture.BootReturning();
        SaveManager.Instance.UnlockCategory(2);
        Fixture.Restart();

        var rm = ResourceManager.Instance;
        int start = rm.GetCategoryStartIndex(2);
        // Every index in category 2's range must be unlocked, while the first stack of category 3
        // stays locked, so the unlock does not spill past the category's end.
        Assert.All(Enumerable.Range(start, rm.GetCategorySize(2)), i => Assert.True(Fixture.Stats(i).Unlocked));
        Assert.False(Fixture.Stats(rm.GetCategoryStartIndex(3)).Unlocked);
        Assert.True(SaveManager.Instance.IsCategoryUnlocked(2));
        Assert.False(SaveManager.Instance.IsCategoryUnlocked(3));
        var ranked = RankedManager.Instance.SocialSettings.RankedStacks;
        Assert.NotEmpty(ranked);
        Assert.All(ranked, r => Assert.True(Fixture.Stats(r.StackIndex).Ranked));
        // Takes the lowest stack index missing from the ranked list and checks it is not flagged,
        // so Ranked is not simply set on every stack.
        Assert.False(Fixture.Stats(Enumerable.Range(0, ResourceManager.STACK_COUNT).First(i => ranked.All(r => r.StackIndex != i))).Ranked);
    }

    [Fact]
    public void Save_SettingsAndStatsAppliedAtTheNextStart()
    {
        Fixture.BootReturning();
        ThemeManager.Instance.ChangeTileTheme(1);
        GameManager.Instance.ChangeLanguage(Language.German);
        var yesterday = System.DateTime.Today.AddDays(-1);
        SaveManager.Instance.PlayerStats.LastDailyTime = yesterday;
        SaveManager.Instance.PlayerStats.SetValue(PlayerStatType.DailyChallengesInARow, 4);
        Fixture.Restart();

        Assert.Equal(1, ThemeManager.Instance.TileThemeIndex);
        Assert.Equal(Language.German, SheetManager.CurrentLanguage);
        Assert.Equal(yesterday, SaveManager.Instance.PlayerStats.LastDailyTime);
        Assert.Equal(4, SaveManager.Instance.PlayerStats[PlayerStatType.DailyChallengesInARow]);
    }

    [Fact]
    public void Save_SensitivityKeptWhenAnotherSettingChanges()
    {
        Fixture.BootReturning();
        float sensitivity = SaveManager.Instance.SavedGame.Settings.Sensitivity;
        // The script opens settings, moves the music slider by 4 steps (asserted as 0.4) and
        // confirms; sensitivity is compared to four decimal places.
        Fixture.Run("click MenuScreen/Settings", "wait 1", "slide SettingsScreen/MusicVolume 4", "click SettingsScreen/Ok", "wait 1");
        Assert.Equal(0.4f, SaveManager.Instance.SavedGame.Settings.BGMVolume, 4);
        Assert.Equal(sensitivity, SaveManager.Instance.SavedGame.Settings.Sensitivity, 4);
    }

    [Fact]
    public void Save_OfAnotherVersionIsDiscarded()
    {
        Fixture.BootReturning();
        SaveManager.Instance.PlayerStats.SetValue(PlayerStatType.Experience, 40);
        SaveManager.Instance.SaveData();
        // Stamping the saved version one below the current one makes the next boot from the same
        // folder see a mismatch; zeroed experience and solved count plus the tutorial flag show a
        // fresh player.
        PlayerPrefs.SetInt("SaveVersion", SaveGameData.Version - 1);
        PlayerPrefs.Save();
        Fixture.Boot(Fixture.Folder);

        Assert.Equal(0, SaveManager.Instance.PlayerStats[PlayerStatType.Experience]);
        Assert.Equal(0, SaveManager.Instance.PlayerStats[PlayerStatType.TotalSolvedStacks]);
        Assert.True(GameManager.Instance.IsTutorial);
    }
}

// The game's settings assets (ScriptableObjects), made as the Unity project's .asset files held them.
using System.Collections.Generic;
using UnityEngine;

public static class GameData
{
    /// <summary>
    /// Each tile theme name serves as the asset name, the display name and the texture name. It is
    /// also the prefix of that theme's five preview sprites, name_0 to name_4.
    /// </summary>
    public static readonly string[] TileThemes = { "tiles_classic", "tiles_modern", "tiles_jade" };
    public static readonly string[] UIThemes = { "ui_light", "ui_dark" };
    /// <summary>
    /// Order matters here: Themes gives parallax only to index 1 and a gradient only to index 2.
    /// </summary>
    public static readonly string[] Backgrounds = { "bg_garden", "bg_mountains", "bg_night" };

    /// <summary>
    /// Cached by SFX so that every caller shares one SFXSettings.
    /// </summary>
    private static SFXSettings sfx;

    /// <summary>
    /// Builds one sound asset whose clip is loaded from Resources at Audio/&lt;name&gt;. A missing
    /// clip leaves the field null. Every sound gets the same 0.05 pitch randomization.
    /// </summary>
    public static SFXData SoundEffect(string name, float volume = 1f)
    {
        return Builder.Asset<SFXData>(name, "audioClip", Resources.Load<AudioClip>("Audio/" + name), "volume", volume, "randomizedPitch", 0.05f);
    }

    public static SFXSettings SFX
    {
        get
        {
            // Built on the first read only. Later reads return the same instance, so AudioPlayer
            // and ResourceManager get the same sound data.
            if (sfx == null)
            {
                sfx = Builder.Asset<SFXSettings>("SFXSettings");
                // Reflection fills each public field of SFXSettings with a sound named after that
                // field, so a field UIButtonPressed loads Audio/UIButtonPressed. This only works
                // if every public field accepts an SFXData.
                foreach (var f in typeof(SFXSettings).GetFields())
                    f.SetValue(sfx, SoundEffect(f.Name));
            }
            return sfx;
        }
    }

    /// <summary>
    /// Unlike SFX, each call makes fresh assets. All tile themes share one geometry: 128 pixels per
    /// unit, the same front area, the same neighbour offset and the same layer offset.
    /// </summary>
    public static ThemeSettings Themes()
    {
        var tiles = new List<TileTheme>();
        foreach (string name in TileThemes)
            tiles.Add(Builder.Asset<TileTheme>(name, "displayName", name, "textureName", name, "pixelsPerUnit", 128f,
                "previewSprites", Builder.Sprites(name + "_", 5), "frontArea", new Rect(-4f, 4f, 116f, 148f),
                "neighbourOffset", new Vector2(120f, 152f), "layerOffset", new Vector2(-10f, 10f)));
        var ui = new List<UITheme>();
        foreach (string name in UIThemes)
            ui.Add(Builder.Asset<UITheme>(name, "displayName", name, "textureName", name, "previewSprite", Builder.Sprite(name),
                "fontColors", new[] { Color.white, Color.black, Color.gray }, "iconColors", new[] { Color.white, Color.black }));
        var bgs = new List<BackgroundTheme>();
        for (int i = 0; i < Backgrounds.Length; i++)
            bgs.Add(Builder.Asset<BackgroundTheme>(Backgrounds[i], "displayName", Backgrounds[i], "previewSprite", Builder.Sprite(Backgrounds[i]),
                "parallax", i == 1, "gradientEnabled", i == 2, "startColor", new Color(0.1f, 0.1f, 0.3f), "endColor", Color.black, "direction", 1f));
        // Three music themes, music_0 to music_2, each with its own sound at volume 0.8.
        var music = new List<MusicTheme>();
        for (int i = 0; i < 3; i++)
            music.Add(Builder.Asset<MusicTheme>("music_" + i, "displayName", "music_" + i, "previewSprite", Builder.Sprite("music_" + i),
                "sfxData", SoundEffect("music_" + i, 0.8f)));
        return Builder.Asset<ThemeSettings>("ThemeSettings", "TileThemes", tiles.ToArray(), "UIThemes", ui.ToArray(),
            "BGThemes", bgs.ToArray(), "MusicThemes", music.ToArray());
    }

    /// <summary>
    /// The effect prefabs are made under the given holder. Only the remove and last-removed
    /// particles are themed, so only they get a ParticleTextureReplacer.
    /// </summary>
    public static FxSettings Fx(Transform holder)
    {
        return Builder.Asset<FxSettings>("FxSettings", "TileGlowPrefab", Prefabs.Sprite(holder, "TileGlow"),
            "TileRemoveFxPrefab", Prefabs.Particles(holder, "TileRemoveFx", true), "TileSpawnFxPrefab", Prefabs.Particles(holder, "TileSpawnFx"),
            "TileHintFxPrefab", Prefabs.Particles(holder, "TileHintFx"), "TileTrailFxPrefab", Prefabs.Particles(holder, "TileTrailFx"),
            "TileLastRemovedFxPrefab", Prefabs.Particles(holder, "TileLastRemovedFx", true), "VictoryFxPrefab", Prefabs.Particles(holder, "VictoryFx"));
    }

    public static SocialSettings Social()
    {
        // One product ID for each category but one, numbered from 01: i = 0 gives the suffix 01
        // and i = 9 gives 10.
        string[] categories = new string[ResourceManager.CATEGORY_COUNT - 1];
        for (int i = 0; i < categories.Length; i++)
            categories[i] = "com.example.mahjong.category" + (i + 1).ToString("00");
        var ranked = new List<RankedStackData>();
        // One ranked entry per listed stack index, with the same leaderboard ID on both platforms;
        // stack 12, for example, gets lb_stack_12.
        foreach (int stack in new[] { 0, 5, 12, 50, 150 })
            ranked.Add(Builder.Set(new RankedStackData(), "stackIndex", stack, "androidleaderboardID", "lb_stack_" + stack, "iOSleaderboardID", "lb_stack_" + stack));
        return Builder.Asset<SocialSettings>("SocialSettings", "stacksStartedBetweenRaters", 5, "adPlacementUnlockStack", "rewardedVideo",
            "adPlacementAutomatic", "video", "stacksStartedBetweenAds", 3, "stacksStartedBeforeFirstAd", 3, "stacksStartedBeforeFirstRater", 3,
            "unlockAllProductID", "com.example.mahjong.unlockall", "removeAdsProductID", "com.example.mahjong.removeads",
            "unlockCategoryProductID", categories,
            "androidExpLeaderboardID", "lb_exp", "androidDailySolvedLeaderboardID", "lb_daily_solved", "androidDailyStreakLeaderboardID", "lb_daily_streak",
            "iOSExpLeaderboardID", "lb_exp", "iOSDailySolvedLeaderboardID", "lb_daily_solved", "iOSDailyStreakLeaderboardID", "lb_daily_streak",
            "rankedStacks", ranked);
    }

    public static GameSettings Game()
    {
        return Builder.Asset<GameSettings>("GameSettings", "IsDemo", false, "SimulateNoConnection", false);
    }

    public static ProgressionSettings Progression()
    {
        return Builder.Asset<ProgressionSettings>("ProgressionSettings", "SolveStackString", "{locsheet:summaryXPRewardStack}",
            "FirstSolveString", "{locsheet:summaryXPRewardFirstSolve}", "AchievementString", "{locsheet:summaryXPRewardAchievement}",
            "ChallengeString", "{locsheet:summaryXPRewardChallenge}", "NoHintsUsedString", "{locsheet:summaryXPRewardNoHints}");
    }

    public static AchievementSettings Achievements()
    {
        var list = new List<Achievement>();
        // Local function that appends to list. The achievement ID is ach plus the stat's enum
        // name, and the achievement gets one sprite per target value.
        void Add(PlayerStatType stat, AchievementType type, params int[] targets)
        {
            list.Add(Builder.Asset<Achievement>("ach" + stat, "ID", "ach" + stat, "DisplayName", "{locsheet:achievementName" + stat + "}",
                "Descritpion", "{locsheet:achievementDesc" + stat + "}", "Type", type, "StatType", stat, "TargetValues", targets,
                "Sprites", Builder.Sprites("achievement_" + stat + "_", targets.Length)));
        }
        // This one has four targets, so it gets four sprites, achievement_TotalSolvedStacks_0 to
        // _3. Every other achievement has three.
        Add(PlayerStatType.TotalSolvedStacks, AchievementType.StatGreaterOrEqual, 1, 10, 50, 200);
        Add(PlayerStatType.SolvedUniqueStacks, AchievementType.StatGreaterOrEqual, 5, 25, 100);
        Add(PlayerStatType.TotalTimesPlayed, AchievementType.StatGreaterOrEqual, 10, 50, 250);
        Add(PlayerStatType.PairsRemoved, AchievementType.StatGreaterOrEqual, 100, 1000, 10000);
        Add(PlayerStatType.SolvedWithoutHints, AchievementType.StatGreaterOrEqual, 1, 10, 50);
        Add(PlayerStatType.DailyChallengesCompleted, AchievementType.StatGreaterOrEqual, 1, 7, 30);
        Add(PlayerStatType.Experience, AchievementType.StatGreaterOrEqual, 100, 1000, 5000);
        // Five level texts, with keys achievementLevel0 to achievementLevel4.
        string[] levels = new string[5];
        for (int i = 0; i < levels.Length; i++)
            levels[i] = "{locsheet:achievementLevel" + i + "}";
        return Builder.Asset<AchievementSettings>("AchievementSettings", "LevelTexts", levels, "Achievements", list.ToArray());
    }

    // 14 categories over stacks 0 to 1200: 11, 90, then eleven of 92 and a last one of 88.
    public static CategorySettings Categories()
    {
        // The first two categories are fixed, and the loop derives all the others from them.
        var counts = new List<int> { 11, 90 };
        var starts = new List<int> { 0, 11 };
        for (int i = 2; i < ResourceManager.CATEGORY_COUNT; i++)
        {
            // Each start is the previous start plus the previous count: 11 + 90 = 101 for index 2,
            // then 101 + 92 = 193 for index 3.
            starts.Add(starts[i - 1] + counts[i - 1]);
            // Only the last category takes what is left of STACK_COUNT. As a result the counts sum
            // to STACK_COUNT whenever CATEGORY_COUNT is at least 3.
            counts.Add(i < ResourceManager.CATEGORY_COUNT - 1 ? 92 : ResourceManager.STACK_COUNT - starts[i]);
        }
        // Both lists are index-aligned: entry i holds category i's stack count and its first stack
        // index.
        return Builder.Asset<CategorySettings>("CategorySettings", "CategoryCounts", counts, "CategoryStartIndexes", starts);
    }
}

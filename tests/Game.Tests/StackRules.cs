/*
 * These tests cover how ResourceManager splits stacks into categories, and how the stack selection
 * screen filters and sorts them. They also check which stack quick play and next stack choose.
 * StackScreen boots a returning player and seeds play stats on stacks 0 to 2 before showing the
 * screen. The expected indexes in the filter and sort tests come from those seeded values.
 * Filtered and Sorted reach the screen's private toggles and list by field name. Each one sets a
 * complete toggle or sorter state before asking for results.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using Xunit;

/// <summary>Stacks: categories, the stack screen's filters and sorts, quick play and the next stack.</summary>
public class StackRules
{
    [Fact]
    public void Categories_CoverEveryStackOnceInOrder()
    {
        Fixture.BootReturning();
        var rm = ResourceManager.Instance;
        // Category -1 stands for all stacks: it starts at 0 and spans STACK_COUNT.
        Assert.Equal(ResourceManager.STACK_COUNT, rm.GetCategorySize(-1));
        Assert.Equal(0, rm.GetCategoryStartIndex(-1));
        // next holds where the following category must begin. Each category must be non-empty, and
        // its first and last index must map back to it. GetStacksByCategory must return exactly
        // that contiguous range in order.
        int next = 0;
        for (int c = 0; c < ResourceManager.CATEGORY_COUNT; c++)
        {
            int start = rm.GetCategoryStartIndex(c), size = rm.GetCategorySize(c);
            Assert.Equal(next, start);
            Assert.True(size > 0);
            Assert.Equal(c, rm.GetCategoryIndex(start));
            Assert.Equal(c, rm.GetCategoryIndex(start + size - 1));
            Assert.Equal(Enumerable.Range(start, size), rm.GetStacksByCategory(c).Select(s => s.Index));
            next = start + size;
        }
        Assert.Equal(ResourceManager.STACK_COUNT, next);
        // The index just past the last stack belongs to no category and yields -1.
        Assert.Equal(-1, rm.GetCategoryIndex(ResourceManager.STACK_COUNT));
    }

    [Fact]
    public void Categories_SizeStopsAtTheLastStack()
    {
        Fixture.BootReturning();
        // The category settings are swapped by reflection for counts 600 and 700 starting at 0 and
        // 600. Category 1's configured 700 must be cut to the STACK_COUNT - 600 stacks that
        // remain.
        var settings = ScriptableObject.CreateInstance<CategorySettings>();
        settings.CategoryCounts = new List<int> { 600, 700 };
        settings.CategoryStartIndexes = new List<int> { 0, 600 };
        Engine.SetField(ResourceManager.Instance, "categorySettings", settings);
        Assert.Equal(600, ResourceManager.Instance.GetCategorySize(0));
        Assert.Equal(ResourceManager.STACK_COUNT - 600, ResourceManager.Instance.GetCategorySize(1));
        Assert.Equal(600, ResourceManager.Instance.GetCategoryStartIndex(1));
    }

    static StackSelectionScreen StackScreen()
    {
        Fixture.BootReturning();
        // Seeded stats: stack 0 finished once, favourite, 3 plays; stack 1 finished twice, 5
        // plays; stack 2 favourite, 1 play, never finished.
        Fixture.SetStats(0, s => { s.TimesFinished = 1; s.Favourite = true; s.TimesPlayed = 3; return s; });
        Fixture.SetStats(1, s => { s.TimesFinished = 2; s.TimesPlayed = 5; return s; });
        Fixture.SetStats(2, s => { s.Favourite = true; s.TimesPlayed = 1; return s; });
        ScreenManager.ShowScreen<StackSelectionScreen>();
        Fixture.Run("wait 0.5");
        return ScreenManager.GetScreen<StackSelectionScreen>();
    }

    static List<int> Filtered(StackSelectionScreen screen, int category, params string[] toggles)
    {
        // Every filter toggle is set, on only when named, so no state carries over from an earlier
        // call.
        foreach (var name in new[] { "filterCompletedToggle", "filterUncompletedToggle", "filterFavourites", "filterRankedToggle", "filterUnlockedToggle" })
            Fixture.Field<Toggle>(screen, name).isOn = toggles.Contains(name);
        return screen.FilterStacks(ResourceManager.Instance.GetStacksByCategory(category)).Select(s => s.Index).ToList();
    }

    [Fact]
    public void StackScreen_FiltersCompletedUncompletedAndFavourites()
    {
        var screen = StackScreen();
        int size = ResourceManager.Instance.GetCategorySize(0);
        // With the seeds, completed gives 0 and 1, favourites gives 0 and 2, and both together
        // give just 0, so unlike filters combine as an intersection. Completed plus uncompleted
        // still returns the whole category, so those two combine as a union.
        Assert.Equal(Enumerable.Range(0, size), Filtered(screen, 0));
        Assert.Equal(new[] { 0, 1 }, Filtered(screen, 0, "filterCompletedToggle"));
        Assert.Equal(new[] { 0 }, Filtered(screen, 0, "filterCompletedToggle", "filterFavourites"));
        Assert.Equal(new[] { 0, 2 }, Filtered(screen, 0, "filterFavourites"));
        Assert.Equal(Enumerable.Range(2, size - 2), Filtered(screen, 0, "filterUncompletedToggle"));
        Assert.Equal(size, Filtered(screen, 0, "filterUncompletedToggle", "filterCompletedToggle").Count);
    }

    [Fact]
    public void StackScreen_FiltersRankedAndUnlocked()
    {
        var screen = StackScreen();
        var ranked = RankedManager.Instance.SocialSettings.RankedStacks.Select(r => r.StackIndex).OrderBy(i => i);
        // Ranked over all stacks must equal the ranked indexes in ascending order. The unlocked
        // filter over all stacks must return exactly category 0, the only one unlocked on this
        // boot.
        Assert.Equal(ranked, Filtered(screen, -1, "filterRankedToggle"));
        Assert.Equal(Enumerable.Range(0, ResourceManager.Instance.GetCategorySize(0)), Filtered(screen, -1, "filterUnlockedToggle"));
    }

    static List<int> Sorted(StackSelectionScreen screen, int category, string sorter, int state)
    {
        var toggle = Fixture.Field<MultistateToggle>(screen, sorter);
        // The chosen sorter's state is set and passed to ResetSorters. The category is then set,
        // and Refresh rebuilds the private stacksList that is read back.
        toggle.SetState(state);
        screen.ResetSorters(toggle);
        screen.CategoryIndex = category;
        screen.Refresh();
        return Fixture.Field<List<StackData>>(screen, "stacksList").Select(s => s.Index).ToList();
    }

    [Fact]
    public void StackScreen_SortsByIndexAndPlays()
    {
        var screen = StackScreen();
        int size = ResourceManager.Instance.GetCategorySize(0);
        // State 2 sorts descending and state 1 ascending. By plays (1, 3, 5 for stacks 2, 0, 1),
        // ascending ends with 2, 0, 1 and descending starts with 1, 0, 2.
        Assert.Equal(Enumerable.Range(0, size).Reverse(), Sorted(screen, 0, "sortIndex", 2));
        Assert.Equal(new[] { 2, 0, 1 }, Sorted(screen, 0, "sortPlays", 1).Skip(size - 3));
        Assert.Equal(new[] { 1, 0, 2 }, Sorted(screen, 0, "sortPlays", 2).Take(3));
    }

    [Fact]
    public void StackScreen_SortsByTileCount()
    {
        var screen = StackScreen();
        var rm = ResourceManager.Instance;
        // Picks the category with the most distinct block counts so the sort has values to order.
        // Equal tile counts must fall back to ascending index in both directions, and the
        // differing first elements prove the order flips.
        int category = Enumerable.Range(0, ResourceManager.CATEGORY_COUNT)
            .OrderByDescending(c => rm.GetStacksByCategory(c).Select(s => s.BlockCount).Distinct().Count()).First();
        var up = Sorted(screen, category, "sortBlocks", 1);
        Assert.Equal(up.OrderBy(rm.GetStackTileCount).ThenBy(i => i), up);
        var down = Sorted(screen, category, "sortBlocks", 2);
        Assert.Equal(down.OrderByDescending(rm.GetStackTileCount).ThenBy(i => i), down);
        Assert.NotEqual(rm.GetStackTileCount(up[0]), rm.GetStackTileCount(down[0]));
    }

    [Fact]
    public void QuickPlay_PicksTheUnfinishedUnlockedStack_ThenAnyWhenAllAreDone()
    {
        Fixture.BootReturning();
        int size = ResourceManager.Instance.GetCategorySize(0);
        // Every category-0 stack except 3 is marked finished, so QuickPlay must choose 3.
        for (int i = 0; i < size; i++)
            if (i != 3)
                Fixture.SetStats(i, s => { s.TimesFinished = 1; return s; });
        GameManager.Instance.QuickPlay();
        Assert.Equal(3, GameManager.Instance.CurrentStack);

        Fixture.SetStats(3, s => { s.TimesFinished = 1; return s; });
        var picked = new HashSet<int>();
        // Once all of category 0 is finished, at least one of ten picks must fall beyond it (index
        // >= size).
        for (int i = 0; i < 10; i++)
        {
            GameManager.Instance.QuickPlay();
            picked.Add(GameManager.Instance.CurrentStack);
        }
        Assert.Contains(picked, i => i >= size);
    }

    [Fact]
    public void NextStack_SkipsLockedStacksAndWrapsAround()
    {
        Fixture.BootReturning();
        int last = ResourceManager.Instance.GetCategorySize(0) - 1;
        // Unlocking a stack 40 past category 0's end means NextStack must skip the 39 locked
        // stacks in between. From there no later stack is unlocked, so it wraps to 0.
        SaveManager.Instance.UnlockStack(last + 40);
        GameManager.Instance.CurrentStack = last;
        GameManager.Instance.NextStack();
        Assert.Equal(last + 40, GameManager.Instance.CurrentStack);
        GameManager.Instance.NextStack();
        Assert.Equal(0, GameManager.Instance.CurrentStack);
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The one shared fixture: boots the program in a fresh folder, types commands, finds tiles to click.</summary>
public static class Fixture
{
    /// <summary>
    /// The save folder of the latest boot. Restart boots on it again; a boot without a folder
    /// deletes it first.
    /// </summary>
    public static string Folder { get; private set; }

    /// <summary>Starts the program as a player does, in a fresh save folder unless one is given, and lets the loading end.</summary>
    public static void Boot(string folder = null, bool wait = true)
    {
        Engine.Reset();
        // The game's static language event outlives the destroyed world's text replacers.
        typeof(SheetManager).GetField("LanguageChanged", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // Only a fresh boot deletes the old folder, so a restart on the same folder keeps its
        // save.
        if (folder == null && Folder != null && Directory.Exists(Folder))
            Directory.Delete(Folder, true);
        // Each fresh boot gets its own new temp folder, so one test never reads another's save.
        Folder = folder ?? Directory.CreateTempSubdirectory("mahjong-test-").FullName;
        Engine.SetPersistentDataPath(Folder);
        Program.Boot();
        // Without the wait, the splash is still up when Boot returns.
        if (wait)
            Run("wait 2");
    }

    /// <summary>Quits and starts the program again on the same save.</summary>
    public static void Restart()
    {
        // Quitting first lets the game write its save, which the next boot on the same folder
        // reads.
        Run("quit");
        Boot(Folder);
    }

    /// <summary>A player who has solved a stack before: the main menu opens.</summary>
    public static void BootReturning()
    {
        Boot();
        // Set on the running save; the restart makes the boot read it, so the main menu opens
        // instead of the language screen.
        SaveManager.Instance.PlayerStats.SetValue(PlayerStatType.TotalSolvedStacks, 1);
        Restart();
    }

    /// <summary>Types the commands; returns what they printed, the game's own prints (Debug.Log, OpenURL) included.</summary>
    public static string Run(params string[] commands)
    {
        var console = Console.Out;
        var prints = new StringWriter();
        // The game's prints go to the console, so they are caught here. The finally puts the old
        // writer back even when a command throws.
        Console.SetOut(prints);
        try
        {
            // The prints come after all the command results, not mixed in with each one.
            return string.Concat(commands.Select(TextHost.Execute)) + prints;
        }
        finally
        {
            Console.SetOut(console);
        }
    }

    /// <summary>Presses one of several same-named list items (a category, a stack, a theme) with the host's `click`.</summary>
    public static string ClickOn(Component item)
    {
        string name = item.gameObject.name;
        // The host's click finds its target by name, so a unique name picks this one of several
        // same-named clones. The finally restores the name even if the click throws.
        item.gameObject.name = "ChosenByTest";
        try
        {
            return Run("click ChosenByTest");
        }
        finally
        {
            item.gameObject.name = name;
        }
    }

    /// <summary>Starts a game with a player's command (quick play by default) and waits for the deal.</summary>
    public static void Play(string command = "click MenuScreen/QuickPlay")
    {
        Run(command);
        WaitReady();
        Run("wait 0.5");
        if (ScreenManager.GetScreen<HUDScreen>().firstRunOverlay.gameObject.activeInHierarchy)
            Run("click FirstRun/GotIt", "wait 0.5");
    }

    /// <summary>Solves the board, waits for the results and closes each level-up message they bring.</summary>
    public static void Win()
    {
        Solve();
        Run("wait 4");
        var levelUp = ScreenManager.GetScreen<LevelUpScreen>();
        // The loop ends only after 24 quiet quarter-seconds (6 s). Each dismissal resets the
        // count, so any number of chained level-ups get closed.
        for (int idle = 0; idle < 24; idle++)
        {
            if (levelUp.IsVisible && !levelUp.IsTransitioning)
            {
                Run("click LevelUpScreen/Dismiss");
                idle = 0;
            }
            Run("wait 0.25");
        }
    }

    /// <summary>The board as text: each tile on it (position, id, free) and the removed ones in their order.</summary>
    public static string BoardText()
    {
        var stack = Stack.Instance;
        // Sorted by position so the text stays the same after a reload, whatever order the list
        // had. Removed tiles keep their list order, so a different removal order shows up.
        var onBoard = stack.Tiles.OrderBy(t => t.data.position.x).ThenBy(t => t.data.position.y).ThenBy(t => t.data.position.z)
            .Select(t => t.data.position + ":" + t.ID + (t.isSelectable ? " free" : " blocked"));
        return string.Join("\n", onBoard.Concat(stack.RemovedTiles.Select(t => t.data.position + ":" + t.ID + " removed")));
    }

    /// <summary>The tiles that would be free once <paramref name="taken"/> are off the board.</summary>
    public static List<Tile> FreeAfter(params Tile[] taken)
    {
        var gone = new HashSet<TileData>(taken.Select(t => t.data));
        Func<TileData, bool> on = d => !d.isRemoved && !gone.Contains(d);
        // A tile is free when nothing is on top of it and at least one side is open. Plan uses the
        // same rule.
        return Stack.Instance.Tiles.Where(t => on(t.data) && !t.data.topNeighbours.Any(on)
            && (!t.data.leftNeighbours.Any(on) || !t.data.rightNeighbours.Any(on))).ToList();
    }

    public static string Screen()
    {
        return TextHost.Execute("screen");
    }

    /// <summary>Runs frames until the board has finished dealing and the game is on.</summary>
    public static void WaitReady()
    {
        // This runs at most 200 rounds of 5 frames. After that the assertion fails instead of the
        // test hanging.
        for (int i = 0; i < 200 && !(Stack.Instance.IsReady && GameManager.Instance.CurrentGameState == GameManager.GameState.INGAME); i++)
            Run("frames 5");
        Assert.True(Stack.Instance.IsReady, "the board never became ready");
    }

    /// <summary>Returning player with stack <paramref name="id"/> dealt (-1: the largest open one), for the rule tests.</summary>
    public static List<Tile> Deal(int id)
    {
        BootReturning();
        GameManager.Instance.StartStack(id >= 0 ? id : LargestOpenStack());
        WaitReady();
        return Stack.Instance.Tiles;
    }

    /// <summary>The unlocked stack of the first category with the most tiles.</summary>
    public static int LargestOpenStack()
    {
        var rm = ResourceManager.Instance;
        // Ties go to the lowest index, because OrderByDescending keeps equal items in order. First
        // throws if the category is empty.
        return Enumerable.Range(0, rm.GetCategorySize(0)).OrderByDescending(rm.GetStackTileCount).First();
    }

    public static Tile[] FreePair()
    {
        var free = Stack.Instance.Tiles.Where(t => t.isSelectable).ToList();
        // Skip(i + 1) looks at each unordered pair once. First throws when no free pair exists.
        return free.SelectMany((a, i) => free.Skip(i + 1).Where(b => a.IsPairWith(b)).Select(b => new[] { a, b })).First();
    }

    public static Vector2 Pixel(Tile tile)
    {
        return TextHost.WorldToScreenPixel(tile.center.position);
    }

    public static string Click(Tile tile)
    {
        var p = Pixel(tile);
        // The invariant culture keeps a decimal comma out of the command. "0.##" allows at most
        // two decimals.
        return TextHost.Execute(FormattableString.Invariant($"mouse {p.x:0.##} {p.y:0.##}"));
    }

    public static Tile[] RemovePair()
    {
        var pair = FreePair();
        Click(pair[0]);
        Click(pair[1]);
        return pair;
    }

    /// <summary>Takes a free pair through the board's own selection (for the rule tests).</summary>
    public static Tile[] TakePair()
    {
        var pair = FreePair();
        // This goes past the screen and camera, so the rule tests do not depend on where the tiles
        // are drawn.
        Stack.Instance.SelectTile(pair[0]);
        Stack.Instance.SelectTile(pair[1]);
        return pair;
    }

    /// <summary>Clicks the whole board away, pair after pair, in an order that solves it.</summary>
    public static void Solve()
    {
        WaitReady();
        foreach (var pair in Plan(Stack.Instance.Tiles))
        {
            Click(pair[0]);
            Click(pair[1]);
        }
    }

    /// <summary>A removal order that clears the tiles (a depth-first search over the free pairs), or null.</summary>
    public static List<Tile[]> Plan(IEnumerable<Tile> tiles, int budget = 5000)
    {
        var all = tiles.ToList();
        int n = all.Count;
        var slot = new Dictionary<TileData, int>();
        for (int i = 0; i < n; i++)
            slot[all[i].data] = i;
        // Neighbours that are already removed, or not among the tiles, are dropped, so they never
        // block.
        Func<IEnumerable<TileData>, int[]> index = set => set.Where(d => !d.isRemoved && slot.ContainsKey(d)).Select(d => slot[d]).ToArray();
        var top = all.Select(t => index(t.data.topNeighbours)).ToArray();
        var left = all.Select(t => index(t.data.leftNeighbours)).ToArray();
        var right = all.Select(t => index(t.data.rightNeighbours)).ToArray();
        // IDs 34–37 all count as kind 34, and 38 and above as kind 38; any two tiles of one kind
        // pair. For example, 35 and 36 pair, but 33 and 34 do not.
        var kind = all.Select(t => t.ID >= 38 ? 38 : t.ID >= 34 ? 34 : t.ID).ToArray();
        var above = new HashSet<int>[n];
        Func<int, HashSet<int>> over = null;
        // over(i) holds every tile above i, directly or not, and is stored in above. If 5 lies on
        // 3 and 3 lies on 1, over(1) is {3, 5}.
        over = i => above[i] ?? (above[i] = new HashSet<int>(top[i].Concat(top[i].SelectMany(j => over(j)))));
        // How many tiles lie under each tile: the ones to clear first.
        var weight = Enumerable.Range(0, n).Select(i => Enumerable.Range(0, n).Count(j => over(j).Contains(i))).ToArray();
        // The sign used on weight: 0 ignores it, -1 puts heavy pairs first, 1 puts light ones
        // first.
        int order = 0;
        var gone = new bool[n];
        // Each tried state is a string with one 0 or 1 per tile. A state that failed once is not
        // searched again.
        var seen = new HashSet<string>();
        var plan = new List<int[]>();
        Func<int, bool> free = i => !gone[i] && top[i].All(j => gone[j]) && (left[i].All(j => gone[j]) || right[i].All(j => gone[j]));
        Func<bool> search = null;
        Func<List<int[]>, bool> take = moves =>
        {
            foreach (var m in moves) { plan.Add(m); gone[m[0]] = gone[m[1]] = true; }
            if (search())
                return true;
            // On failure the plan and the removed flags go back exactly as they were, so the
            // caller can try its next move.
            foreach (var m in moves) { plan.RemoveAt(plan.Count - 1); gone[m[0]] = gone[m[1]] = false; }
            return false;
        };
        search = () =>
        {
            if (gone.All(g => g))
                return true;
            // Once more than budget states have been seen, this pass gives up.
            if (!seen.Add(new string(gone.Select(g => g ? '1' : '0').ToArray())) || seen.Count > budget)
                return false;
            var kinds = Enumerable.Range(0, n).Where(free).GroupBy(i => kind[i]).Where(g => g.Count() >= 2)
                .Select(g => new { open = g.ToList(), rest = Enumerable.Range(0, n).Count(i => !gone[i] && kind[i] == g.Key) }).ToList();
            // Every tile left of a kind is free: taking them all is always right.
            var whole = kinds.FirstOrDefault(k => k.open.Count == k.rest);
            if (whole != null)
                return take(Enumerable.Range(0, whole.open.Count / 2).Select(i => new[] { whole.open[2 * i], whole.open[2 * i + 1] }).ToList());
            // A dead end: the last two of a kind lie one under the other.
            var lastTwo = Enumerable.Range(0, n).Where(i => !gone[i]).GroupBy(i => kind[i]).Where(g => g.Count() == 2).Select(g => g.ToArray());
            if (lastTwo.Any(p => over(p[0]).Contains(p[1]) || over(p[1]).Contains(p[0])))
                return false;
            // Best first: two free of four whose other two can still meet, then the rest.
            Func<List<int>, int> rank = open =>
            {
                var others = Enumerable.Range(0, n).Where(i => !gone[i] && kind[i] == kind[open[0]] && !open.Contains(i)).ToArray();
                // Rank 0 is two free tiles whose other two do not lie over each other. Otherwise
                // the rank is how many are free, so narrower choices come first; three free of a
                // kind rank 3.
                return open.Count == 2 && others.Length == 2 && !over(others[0]).Contains(others[1]) && !over(others[1]).Contains(others[0]) ? 0 : open.Count;
            };
            var moves = kinds.SelectMany(k => k.open.SelectMany((a, i) => k.open.Skip(i + 1).Select(b => new { pair = new[] { a, b }, rank = rank(k.open) })))
                .OrderBy(m => m.rank).ThenBy(m => order * (weight[m.pair[0]] + weight[m.pair[1]])).ToList();
            foreach (var m in moves)
                if (take(new List<int[]> { m.pair }))
                    return true;
            return false;
        };
        // In the layout's order, else the heaviest tiles first, else the lightest first.
        foreach (int o in new[] { 0, -1, 1 })
        {
            order = o;
            // Each pass starts with no states seen. Plan and the flags are already empty, because
            // take undid every move.
            seen.Clear();
            if (search())
                return plan.Select(m => new[] { all[m[0]], all[m[1]] }).ToList();
        }
        // The result is null when all three passes fail or run out of budget.
        return null;
    }

    /// <summary>Reads a private field of a game object (the inspector's view of it).</summary>
    public static T Field<T>(object target, string name)
    {
        // Private fields declared on a base class are not returned by the derived type's GetField,
        // so each base type is searched.
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null)
                return (T)field.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, name);
    }

    /// <summary>Marks every stack of the first category but one solved, so that quick play picks that one.</summary>
    public static void OnlyUnfinished(int stack)
    {
        for (int i = 0; i < ResourceManager.Instance.GetCategorySize(0); i++)
            if (i != stack)
                SetStats(i, s => { s.TimesFinished = 1; return s; });
    }

    public static StackStats Stats(int stack)
    {
        return SaveManager.Instance.GetSavedStackStats(stack);
    }

    public static void SetStats(int stack, Func<StackStats, StackStats> change)
    {
        // The saved stats are read, changed, and written back. change must return the value to be
        // stored.
        SaveManager.Instance.UpdateStackStats(stack, change(Stats(stack)));
    }
}

/*
 * Tests the board's rules on a real dealt stack: when a tile is free, which ids pair, that a deal
 * can be cleared, how hints cycle, the order of undo, what shuffle keeps, and how moves are
 * counted. Most tests start from Fixture.Deal, which boots a returning player and deals a stack
 * into the live Stack singleton. Some tests then rewire one tile's neighbour data by hand through
 * Bare, and the others read the board as dealt. Fixture.Plan, a depth-first solver, is the check
 * that a board can still be cleared.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The board: free tiles, pairs, dealing, hints, undo, shuffle, moves left.</summary>
public class BoardRules
{
    /// <summary>
    /// Gives a dealt tile a fresh TileData at the origin with the given id, so it has no neighbours
    /// and the test alone decides what blocks it. The tile object itself stays on the dealt board.
    /// </summary>
    static Tile Bare(Tile tile, int id = 0)
    {
        tile.data = new TileData(Vector3.zero) { id = id };
        return tile;
    }

    [Fact]
    public void FreeTile_ATileAboveBlocksUntilRemoved()
    {
        // Deal(0) deals stack 0, and only its first tile is used once it has been stripped of its
        // neighbours.
        var tile = Bare(Fixture.Deal(0)[0]);
        var above = new TileData(new Vector3(1, 0, 1));
        // A tile stays blocked while any tile in its top list is not removed. Setting isRemoved on
        // that neighbour's data frees it without touching the board.
        tile.data.topNeighbours.Add(above);
        Assert.False(tile.isSelectable);
        above.isRemoved = true;
        Assert.True(tile.isSelectable);
    }

    [Fact]
    public void FreeTile_NeedsTheLeftOrTheRightSideOpen()
    {
        var tile = Bare(Fixture.Deal(0)[0]);
        var left = new TileData(new Vector3(-2, 0, 0));
        var right = new TileData(new Vector3(2, 0, 0));
        tile.data.leftNeighbours.Add(left);
        tile.data.rightNeighbours.Add(right);
        // With both sides taken the tile is blocked, and one open side is enough: left off frees
        // it, and so does right off with left back on.
        Assert.False(tile.isSelectable);
        left.isRemoved = true;
        Assert.True(tile.isSelectable);
        left.isRemoved = false;
        right.isRemoved = true;
        Assert.True(tile.isSelectable);
    }

    [Fact]
    public void FreeTile_DealtNeighboursFollowTheLayout()
    {
        // -1 deals the largest open stack of the first category, which gives many tiles on several
        // layers.
        var tiles = Fixture.Deal(-1);
        var pos = tiles.Select(t => t.data.position).ToList();
        foreach (var t in tiles)
        {
            var p = t.data.position;
            // Works out freedom from positions alone. A tile is covered by any tile on a higher
            // layer within one unit in x and y, and its side neighbours sit exactly two units away
            // in x on the same layer, within one unit in y. For example, a tile at (2,3,0) blocks
            // the left side of one at (4,2,0).
            bool above = pos.Any(q => q.z > p.z && Mathf.Abs(q.x - p.x) <= 1 && Mathf.Abs(q.y - p.y) <= 1);
            bool left = pos.Any(q => q.z == p.z && q.x == p.x - 2 && Mathf.Abs(q.y - p.y) <= 1);
            bool right = pos.Any(q => q.z == p.z && q.x == p.x + 2 && Mathf.Abs(q.y - p.y) <= 1);
            // The neighbour lists built by the deal must agree with this geometric rule for every
            // tile, and the message names the tile that fails.
            Assert.True(t.isSelectable == (!above && (!left || !right)), "tile at " + p);
        }
        // Makes sure the deal has at least one blocked tile, so the check above really covers the
        // blocked case.
        Assert.Contains(tiles, t => !t.isSelectable);
    }

    [Fact]
    public void Pair_SameIdOnly()
    {
        var tiles = Fixture.Deal(0);
        // Both tiles get id 7, so only the id can decide whether they pair.
        var a = Bare(tiles[0], 7);
        var b = Bare(tiles[1], 7);
        Assert.True(a.IsPairWith(b));
        b.data.id = 8;
        Assert.False(a.IsPairWith(b));
        // A null partner never pairs.
        Assert.False(a.IsPairWith(null));
    }

    [Fact]
    public void Pair_AnyTwoSeasons()
    {
        var tiles = Fixture.Deal(0);
        // Ids 34 and 37 pair although they differ. Ids 33 and 38 lie outside that group, so
        // neither pairs with 37. Fixture.Plan groups ids 34 to 37 the same way.
        var a = Bare(tiles[0], 34);
        var b = Bare(tiles[1], 37);
        Assert.True(a.IsPairWith(b));
        a.data.id = 33;
        Assert.False(a.IsPairWith(b));
        a.data.id = 38;
        Assert.False(a.IsPairWith(b));
    }

    [Fact]
    public void Pair_AnyTwoFlowers()
    {
        var tiles = Fixture.Deal(0);
        // Ids 38 and 41 pair as one group, which matches Plan's rule of mapping every id from 38
        // up to one kind.
        Assert.True(Bare(tiles[0], 38).IsPairWith(Bare(tiles[1], 41)));
    }

    [Fact]
    public void Deal_LeavesTheStackSolvable()
    {
        var tiles = Fixture.Deal(-1);
        // The deal puts on the board exactly the tile count that the resources give for the
        // current stack.
        Assert.Equal(ResourceManager.Instance.GetStackTileCount(GameManager.Instance.CurrentStack), tiles.Count);
        var plan = Fixture.Plan(tiles);
        Assert.NotNull(plan);
        // Each move takes two tiles, so clearing the whole board takes half the tile count in
        // moves.
        Assert.Equal(tiles.Count / 2, plan.Count);
    }

    [Fact]
    public void Hint_CyclesThroughEveryPairThenStartsOver()
    {
        Fixture.Deal(-1);
        var stack = Stack.Instance;
        // Pairs is read as groups of tiles that match each other. A group of L tiles adds L−1
        // hints to the cycle, so steps is the number of hints before the cycle starts over. For
        // example, groups of 2 and 3 tiles give 1+2 = 3 steps, so the fourth call must repeat the
        // first hint.
        var groups = stack.Pairs.ToList();
        int steps = groups.Sum(g => g.Length - 1);
        Assert.True(groups.Count > 0);
        var hinted = new List<Tile[]>();
        // Makes steps+1 calls, so the last one lands on the start of the next cycle.
        for (int i = 0; i <= steps; i++)
        {
            stack.ShowHint();
            Assert.Equal(2, stack.HintedTiles.Count);
            hinted.Add(stack.HintedTiles.ToArray());
        }
        foreach (var h in hinted)
            Assert.True(h[0] != h[1] && h[0].isSelectable && h[1].isSelectable && h[0].IsPairWith(h[1]));
        // Each group must be hinted at least once in the cycle.
        foreach (var g in groups)
            Assert.Contains(hinted, h => g.Contains(h[0]));
        // Assert.Equal compares the arrays item by item, so the cycle must return to the same two
        // tiles in the same order.
        Assert.Equal(hinted[0], hinted[steps]);
    }

    [Fact]
    public void Undo_ReturnsTheLastPairFirst()
    {
        Fixture.Deal(0);
        var stack = Stack.Instance;
        var first = Fixture.TakePair();
        var second = Fixture.TakePair();
        // Tile count after two pairs have been taken through the board's own selection.
        int onBoard = stack.Tiles.Count;

        // Undo brings back the most recent pair first: it is back in Tiles, no longer marked
        // removed, and its object is active again.
        stack.Undo();
        Assert.Equal(onBoard + 2, stack.Tiles.Count);
        Assert.All(second, t => Assert.True(stack.Tiles.Contains(t) && !t.data.isRemoved && t.gameObject.activeSelf));
        // The older pair stays removed until the next undo.
        Assert.All(first, t => Assert.True(stack.RemovedTiles.Contains(t) && t.data.isRemoved));

        stack.Undo();
        Assert.All(first, t => Assert.Contains(t, stack.Tiles));
        // After two undos nothing is left to undo, so the third undo leaves the count at
        // onBoard+4.
        Assert.Empty(stack.RemovedTiles);
        stack.Undo();
        Assert.Equal(onBoard + 4, stack.Tiles.Count);
    }

    [Fact]
    public void Shuffle_KeepsRemovedTilesRemovedAndTheIdsOnBoard()
    {
        Fixture.Deal(-1);
        var stack = Stack.Instance;
        var removed = Fixture.TakePair();
        // The ids are sorted, so the check ignores which tile holds which id after the shuffle.
        var ids = stack.Tiles.Select(t => t.ID).OrderBy(i => i).ToList();

        BoardManager.Instance.Shuffle();
        // The shuffle deals again over several frames, and WaitReady runs frames until the board
        // is ready.
        Fixture.WaitReady();

        Assert.Equal(ids, stack.Tiles.Select(t => t.ID).OrderBy(i => i).ToList());
        Assert.Equal(2, stack.RemovedTiles.Count);
        Assert.All(removed, t => Assert.True(t.data.isRemoved && !t.gameObject.activeSelf && stack.RemovedTiles.Contains(t) && !stack.Tiles.Contains(t)));
        // The tiles left after the shuffle must still be possible to clear.
        Assert.NotNull(Fixture.Plan(stack.Tiles));
    }

    [Fact]
    public void Moves_CountedByIdAndFamily_NoneLeftShowsThePanel()
    {
        Fixture.Deal(-1);
        var stack = Stack.Instance;
        var free = stack.Tiles.Where(t => t.isSelectable).ToList();
        // At least six free tiles are needed for the six changes below. At most 34 keeps the ids 0
        // to n−1 below 34, so they stay apart from the grouped ids from 34 up.
        Assert.True(free.Count >= 6 && free.Count <= 34, "free tiles: " + free.Count);
        for (int i = 0; i < free.Count; i++)
            free[i].ID = i;
        // Tiles 0, 1 and 2 now share id 0 and form one group. Tiles 3 and 4 (ids 34 and 36) form
        // another, and tile 5 (id 38) is alone. The expected count of 2 means moves are counted
        // per group, not per pair, so three matching tiles count as one move.
        free[1].ID = free[2].ID = 0;
        free[3].ID = 34;
        free[4].ID = 36;
        free[5].ID = 38;
        // Ids were changed directly, so the counters are only recounted when RefreshCounters is
        // called.
        stack.RefreshCounters();
        Assert.Equal(2, stack.PossibleMovesCount);
        Assert.Equal(2, stack.Pairs.Count);

        // Reads the stat before the board gets stuck, so the test can check the increase.
        int stuck = SaveManager.Instance.PlayerStats[PlayerStatType.NoMoreMovesCount];
        // Every free tile now has its own id below 34, so no free pair is left.
        for (int i = 0; i < free.Count; i++)
            free[i].ID = i;
        stack.RefreshCounters();
        Assert.Equal(0, stack.PossibleMovesCount);
        Assert.Empty(stack.Pairs);
        // When no moves are left, the NoMoreMovesCount stat rises by one and the HUD's
        // no-more-moves panel is shown. The panel is read through a private field.
        Assert.Equal(stuck + 1, SaveManager.Instance.PlayerStats[PlayerStatType.NoMoreMovesCount]);
        Assert.True(Fixture.Field<MS.UIDelayedActivator>(ScreenManager.GetScreen<HUDScreen>(), "noMoreMovesObject").gameObject.activeSelf);
    }
}

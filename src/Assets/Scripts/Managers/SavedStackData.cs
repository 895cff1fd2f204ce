/*
 * Captures an in-progress board for saving. StackToData converts the current Stack's tiles and
 * removed tiles to SerializableTile lists and copies the timer and the assist flags from
 * BoardManager. Clear resets the lists to empty, StackID to -1 and Time to zero, but leaves the
 * Used flags and MoveMade as they were.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SavedStackData
{
    public List<SerializableTile> Tiles;
    public List<SerializableTile> RemovedTiles;
	public float Time;
    public int StackID;
    public bool UsedUndo;
    public bool UsedReshuffle;
    public bool UsedHint;
    public bool MoveMade;

    public SavedStackData()
    {
		Clear();
    }

    public void Clear()
    {
        Tiles = new List<SerializableTile>();
        RemovedTiles = new List<SerializableTile>();
        StackID = -1;
        Time = 0;
    }

    /// <summary>
    /// Both Stack.Instance and BoardManager.Instance must exist. The lists are reused, so the
    /// previous snapshot is replaced, not appended to.
    /// </summary>
    public void StackToData()
    {
        Tiles.Clear();
        foreach (var tile in Stack.Instance.Tiles)
        {
            Tiles.Add(new SerializableTile(tile.data));
        }

        RemovedTiles.Clear();
        foreach (var tile in Stack.Instance.RemovedTiles)
        {
            RemovedTiles.Add(new SerializableTile(tile.data));
        }

        Time = BoardManager.Instance.Timer;
        UsedUndo = BoardManager.Instance.UsedUndo;
        UsedReshuffle = BoardManager.Instance.UsedReshuffle;
        UsedHint = BoardManager.Instance.UsedHint;
        MoveMade = BoardManager.Instance.MoveMade;

        StackID = Stack.Instance.stackId;
    }
}

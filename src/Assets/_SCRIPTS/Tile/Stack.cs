/*
 * Builds the board from stored stack bytes or from a save, creates a Tile for each TileData, and
 * links each TileData to the tiles above, below, left and right of it through tileGrid. For a new
 * board, MakeStackSolvable repeatedly calls CreateStack, which deals face IDs pair by pair to
 * tiles that are selectable at that step, marks each pair processed, and adds neighbours that then
 * report selectable. ShowStackAnimation then reveals the tiles in reverse deal order. After each
 * change, RefreshCounters regroups the selectable tiles into Pairs, which drive hints,
 * auto-removal and the no-more-moves prompt. IsReady blocks selection while the reveal coroutine
 * runs.
 */
using DalraTorCore.SaveLoadSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Assigns and updates tiles in a grid.
/// Generates a list of pairs of tiles that can be removed.
/// Handles the initial animation of tiles while the board is empty.
/// </summary>
public class Stack : SingletonBehaviour<Stack>
{
    /// <summary>
    /// Max amount of tiles that can be placed on the grid/board.
    /// </summary>
    public static readonly Vector2 MaxStackSize = new Vector2(15, 8);

    /// <summary>
    /// GenerateStack overwrites this with the id it loads; Range only limits editing in the
    /// Inspector.
    /// </summary>
    [Range(0, 1000)]
    public int stackId;

    [SerializeField]
    private GameObject tilePrefab;

    /// <summary>
    /// Kept so Clear and Shuffle can stop the reveal coroutine before a new deal starts.
    /// </summary>
    private Coroutine animationRoutine;
    /// <summary>
    /// While true, ShowStackAnimation skips its per-tile waits.
    /// </summary>
    private bool awaitingLoad;
    /// <summary>
    /// Both dictionaries are cleared and rebuilt on every RefreshCounters. tilesByID groups
    /// selectable tiles by exact ID. tilesByFamily groups only SEASON and FLOWER tiles by suit,
    /// because pairs in those families are dealt different IDs.
    /// </summary>
    private Dictionary<int, List<Tile>> tilesByID = new Dictionary<int, List<Tile>>();
    private Dictionary<TileType, List<Tile>> tilesByFamily = new Dictionary<TileType, List<Tile>>();

    /// <summary>
    /// RemovedTiles keeps removal order, with both tiles of a pair appended together, and Undo
    /// takes from its end.
    /// </summary>
    public List<Tile> Tiles { get; private set; }
    public List<Tile> RemovedTiles { get; private set; }

    /// <summary>
    /// Not containing Tile class - only TileData.
    /// </summary>
    public List<TileData> RawTiles { get; private set; }
    /// <summary>
    /// Each entry holds every selectable tile of one matching group that has at least two members,
    /// so an entry can hold more than two tiles.
    /// </summary>
    public List<Tile[]> Pairs { get; private set; }
    /// <summary>
    /// Sum of count / 2 over all groups; for example, three free flower tiles add 1.
    /// </summary>
    public int PossibleMovesCount { get; private set; }

    /// <summary>
    /// Tile counter/
    /// </summary>
    public int TotalPairsCount
    {
        get
        {
            // Integer division, so 143 tiles give 71.
            return Tiles.Count / 2;
        }
    }

    /// <summary>
    /// Flag if the board is ready to remove a pair.
    /// </summary>
    public bool IsReady { get; private set; }

    /// <summary>
    /// Changes status of a selected tile.
    /// </summary>
    public Tile SelectedTile { get; private set; }

    /// <summary>
    /// Helps determining the outer bounds of the tileset all the time, so there is no fixed limit for it.
    /// </summary>
    private Rect dynamicBounds;
    public Rect DynamicBounds
    {
        get
        {
            return this.dynamicBounds;
        }
    }

    /// <summary>
    /// DEPRECATED
    /// </summary>
    private Rect staticBounds;
    public Rect StaticBounds
    {
        get
        {
            return this.staticBounds;
        }
    }

    /// <summary>
    /// Maps each raw grid position to its TileData for neighbour lookups. RemovePair and Undo keep
    /// it in step with the board. Dictionary.Add throws on a repeated key, so two tiles can never
    /// share a position.
    /// </summary>
    private Dictionary<Vector3, TileData> tileGrid;
    private List<Vector3> freeSpaces;

    public override void Awake()
    {
        base.Awake();
        // Starts ready so selection works before any reveal animation has run.
        this.IsReady = true;
    }

    /// <summary>
    /// Removes all the crap.
    /// </summary>
    public void Clear()
    {
        // Stop animation if any.
        if (this.animationRoutine != null)
        {
            // StopCoroutine ends ShowStackAnimation before it can set IsReady back to true, so it
            // is restored here.
            this.StopCoroutine(this.animationRoutine);
            this.IsReady = true;
        }

        // Destroy all tiles.
        foreach (Transform t in this.transform)
        {
            // Destroy takes effect at the end of the frame, so the children stay in place while
            // this loop walks the transform.
            Destroy(t.gameObject);
        }

        // Fresh lists are assigned rather than cleared, so callers holding the old lists keep
        // their contents.
        this.Tiles = new List<Tile>();
        this.RemovedTiles = new List<Tile>();

        // Stops shaking tiles before the list is replaced; on the first call HintedTiles is null
        // and StopAllHints returns at once.
        StopAllHints();
        this.HintedTiles = new List<Tile>();
    }

    /// <summary>
    /// Returns serialized stack data.
    /// </summary>
    public List<TileData> RestoreSavedStack()
    {
        // The grid is rebuilt from scratch before Clear runs.
        tileGrid = new Dictionary<Vector3, TileData>();
        this.freeSpaces = new List<Vector3>();
        this.Clear();

        var savedStackData = SingletonBehaviour<SaveManager>.Instance.SavedStack;
        var stack = new List<TileData>();
        // Live saved tiles are added first. Their positions enter tileGrid so neighbour links can
        // be made.
        foreach (SerializableTile tile in savedStackData.Tiles)
        {
            var newTile = tile.ToTileData();
            stack.Add(newTile);
            this.tileGrid.Add(newTile.position, newTile);
            this.freeSpaces.Add(newTile.position);
        }
        // Removed tiles also enter tileGrid and keep their isRemoved flag. GenerateStack uses that
        // flag to move them into RemovedTiles and take them back out of the grid.
        foreach (SerializableTile tile in savedStackData.RemovedTiles)
        {
            var newTile = tile.ToTileData();
            stack.Add(newTile);
            this.tileGrid.Add(newTile.position, newTile);
            this.freeSpaces.Add(newTile.position);
        }

        return stack;
    }

    /// <summary>
    /// Returns a set of TileData representing each tile in a given stack.
    /// </summary>
    /// <param name="id">Stack id.</param>
    public List<TileData> GetRawStack(int id)
    {
        List<TileData> stack = new List<TileData>();
        tileGrid = new Dictionary<Vector3, TileData>();
        this.freeSpaces = new List<Vector3>();

        Vector3 tilePosition;

        // The stack asset is read as consecutive 3-byte records of x, y and layer.
        byte[] stackBytes = ResourceManager.Instance.GetStackBytes("stack_" + id);
        for (int i = 0; i < stackBytes.Length; i += 3)
        {
            // Records whose layer byte is 5 or more are skipped, so only layers 0 to 4 are built.
            if (stackBytes[i + 2] >= 5)
                continue;
             
            tilePosition.x = stackBytes[i];
            // y is negated so larger row bytes sit lower on the board; the record (6, 2, 1)
            // becomes position (6, -2, 1).
            tilePosition.y = -stackBytes[i + 1];
            tilePosition.z = stackBytes[i + 2];

            TileData tile = new TileData(tilePosition);
            stack.Add(tile);
            this.tileGrid.Add(tilePosition, tile);
            this.freeSpaces.Add(tilePosition);
        }
        return stack;
    }

    /// <summary>
    /// Converts a raw grid position, in half-tile units, to world space. Example with tileSize (2,
    /// 3), layerOffset (0.1, 0.1), raw (4, -2, 1) and the stack at the origin: halving and scaling
    /// gives (4, -3). The layer shift gives (4.1, -2.9). x minus 7.5*2+1 gives -11.9, y plus
    /// 4*3+1.5 gives 10.6, and z becomes -0.5.
    /// </summary>
    private void GetTilePosition(ref Vector3 pos, Vector3 rawTilePos, Vector2 tileSize, Vector2 layerOffset)
    {
        pos = Vector3.Scale(rawTilePos / 2f, tileSize) + this.transform.position;
        pos.x += layerOffset.x * rawTilePos.z;
        pos.y += layerOffset.y * rawTilePos.z;
        // Half of MaxStackSize plus half a tile is subtracted in x and added in y, so a full 15 x
        // 8 board is centred on the transform.
        pos.x -= (MaxStackSize.x / 2) * tileSize.x + (tileSize.x / 2);
        pos.y += (MaxStackSize.y / 2) * tileSize.y + (tileSize.y / 2);
        // Higher layers get a more negative z.
        pos.z = -rawTilePos.z / 2;
    }

    public void RecalculateBounds()
    {
        // Half of NeighbourOffset is used as each tile's half-extent, as GenerateStack does with
        // tileSize.
        var size = SingletonBehaviour<ThemeManager>.Instance.CurrentTileTheme.NeighbourOffset;

        Rect previousBounds = new Rect(this.dynamicBounds);
        // The rect starts with zero size at the first tile and only grows; starting from the
        // origin would stretch it toward (0, 0).
        this.dynamicBounds = new Rect(this.Tiles.Count > 0 ? (Vector2)this.Tiles[0].transform.position : Vector2.zero, Vector2.zero);

        foreach (Tile tile in this.Tiles)
        {
            if (tile.transform.position.x + (size.x / 2) > dynamicBounds.xMax)
                dynamicBounds.xMax = tile.transform.position.x + (size.x / 2);
            if (tile.transform.position.y + (size.y / 2) > dynamicBounds.yMax)
                dynamicBounds.yMax = tile.transform.position.y + (size.y / 2);

            if (tile.transform.position.x - (size.x / 2) < dynamicBounds.xMin)
                dynamicBounds.xMin = tile.transform.position.x - (size.x / 2);
            if (tile.transform.position.y - (size.y / 2) < dynamicBounds.yMin)
                dynamicBounds.yMin = tile.transform.position.y - (size.y / 2);
        }

        // With no tiles left, for example after the last pair is removed, the previous bounds are
        // kept instead of an empty rect.
        if (this.Tiles.Count == 0)
        {
            this.dynamicBounds = new Rect(previousBounds);
        }
    }

    /// <summary>
    /// Instantiates tiles and positions them accordingly to the given set of tile positions (TileData).
    /// </summary>
    public void GenerateStack(int id, bool restoreSaved = false)
    {
        // Random.state is saved and restored at the end so the fixed tutorial seed does not affect
        // later random calls. Seeding with 88 makes the tutorial deal the same every time.
        var stateCopy = UnityEngine.Random.state;
        if(PersistentSingleton<GameManager>.Instance.IsTutorial)
        {
            UnityEngine.Random.InitState(88);
        }

        // Placeholder bounds; the first tile in the loop replaces them.
        this.dynamicBounds = new Rect(0, 0, float.MinValue, float.MinValue);
        this.stackId = id;
        this.Clear();

        if (!restoreSaved)
            this.RawTiles = this.GetRawStack(id);
        else
            this.RawTiles = RestoreSavedStack();


        Vector3 tilePos = Vector3.zero;

        // Raw x steps by 2 per tile, so side neighbours are 2 units away, and y offsets of -1, 0
        // or 1 catch rows shifted by half a tile.
        Vector3[] rightNeighbourOffsets = new[] { new Vector3(2f, -1f, 0f), new Vector3(2f, 1f, 0f), new Vector3(2f, 0f, 0f) };
        Vector3[] leftNeighbourOffsets = new[] { new Vector3(-2f, -1f, 0f), new Vector3(-2f, 1f, 0f), new Vector3(-2f, 0f, 0f) };
        // Offsets of at most one unit in x and y, one layer up, find tiles that overlap this one
        // from above.
        Vector3[] topNeighbourOffsets = new[]
        { 
            new Vector3(0f, 0f, 1f),
            new Vector3(1f, 1f, 1f),
            new Vector3(-1f, -1f, 1f),
            new Vector3(1f, -1f, 1f),
            new Vector3(-1f, 1f, 1f),
            new Vector3(0f, 1f, 1f),
            new Vector3(0f, -1f, 1f),
            new Vector3(0f, 1f, 1f),
            new Vector3(1f, 0f, 1f),
            new Vector3(-1f, 0f, 1f),
        };
        Vector2 tileSize = SingletonBehaviour<ThemeManager>.Instance.CurrentTileTheme.NeighbourOffset;
        Vector2 layerOffset = SingletonBehaviour<ThemeManager>.Instance.CurrentTileTheme.LayerOffset;

        Tile tileClass;
        foreach (TileData tile in this.RawTiles)
        {
            this.GetTilePosition(ref tilePos, tile.position, tileSize, layerOffset);
            tileClass = Instantiate(this.tilePrefab, tilePos, Quaternion.Euler(Vector3.zero), this.transform).GetComponent<Tile>();
            tileClass.data = tile;

            #region Set new bounds

            // Reference comparison with the first raw tile resets the bounds there; the checks
            // that follow grow the rect by half a tile on each side.
            if (tile == this.RawTiles[0])
                dynamicBounds = new Rect(tilePos, Vector2.zero);
            if (tilePos.x + (tileSize.x / 2) > dynamicBounds.xMax)
                dynamicBounds.xMax = tilePos.x + (tileSize.x / 2);
            if (tilePos.y + (tileSize.y / 2) > dynamicBounds.yMax)
                dynamicBounds.yMax = tilePos.y + (tileSize.y / 2);

            if (tilePos.x - (tileSize.x / 2) < dynamicBounds.xMin)
                dynamicBounds.xMin = tilePos.x - (tileSize.x / 2);
            if (tilePos.y - (tileSize.y / 2) < dynamicBounds.yMin)
                dynamicBounds.yMin = tilePos.y - (tileSize.y / 2);

            #endregion

            #region Assign neighbours

            foreach (Vector3 offset in topNeighbourOffsets)
            {
                // Each top offset is also tried up to 9 further layers higher, so tiles stacked
                // several layers up are linked as well. Each match is recorded on both TileData
                // objects.
                for (int z = 0; z < 10; z ++)
                {
                    var pos = offset + tile.position + new Vector3(0, 0, 1f) * z;

                    if (this.tileGrid.ContainsKey(pos))
                    {
                        tile.topNeighbours.Add(this.tileGrid[pos]);
                        this.tileGrid[pos].bottomNeighbours.Add(tile);
                    }
                }
            }

            // A side match is recorded on both tiles: this tile gets a right neighbour and that
            // neighbour gets this tile as a left one.
            foreach (Vector3 offset in rightNeighbourOffsets)
            {
                if (this.tileGrid.ContainsKey(offset + tile.position))
                {
                    tile.rightNeighbours.Add(this.tileGrid[offset + tile.position]);
                    this.tileGrid[offset + tile.position].leftNeighbours.Add(tile);
                }
            }

            foreach (Vector3 offset in leftNeighbourOffsets)
            {
                if (this.tileGrid.ContainsKey(offset + tile.position))
                {
                    tile.leftNeighbours.Add(this.tileGrid[offset + tile.position]);
                    this.tileGrid[offset + tile.position].rightNeighbours.Add(tile);
                }
            }

            #endregion

            tileClass.UpdateState();
            // Links the TileData back to its Tile so CreateStack can reach Tile components through
            // the neighbour lists.
            tile.tile = tileClass;

            if (tile.isRemoved)
            {
                this.RemovedTiles.Add(tileClass);
            }
            else
                this.Tiles.Add(tileClass);

        }

        // Tiles restored as removed are dropped from tileGrid and hidden with Remove(null, false).
        // The false argument is the flag RemovePair sets only for the final pair.
        foreach(var tile in RemovedTiles)
        {
            this.Tiles.Remove(tile);
            this.tileGrid.Remove(tile.data.position);
            tile.Remove(null, false);
        }

        // A restored board keeps its saved IDs, so only counters and states are refreshed; a new
        // board gets its IDs from MakeStackSolvable.
        if (restoreSaved)
        {
            RefreshCounters();
            RefreshStates();
        }
        else
        {
            MakeStackSolvable(false);
        }

        UnityEngine.Random.state = stateCopy;
    }

    /// <summary>
    /// Initiates the stack/board setup, and generates a set of pairs on it.
    /// </summary>
    /// <param name="onlyTilesOnBoard">Puts in a boolean flag if the board is already filled and shuffles the tiles</param>
    private bool CreateStack(bool onlyTilesOnBoard)
    {
        // A shuffle keeps the existing removed tiles; a fresh deal, or a null list, starts with an
        // empty one.
        if (!onlyTilesOnBoard || this.RemovedTiles == null)
            this.RemovedTiles = new List<Tile>();

        int excludedTileCount = 0;

        var regularIds = new List<int>();
        var seasonIds = new List<int>();
        var flowerIds = new List<int>();

        // In shuffle mode the ID pools are the IDs already on the board, so the same set is dealt
        // again. IDs 0-33 are regular, 34-37 are seasons and 38 and up are flowers.
        if (onlyTilesOnBoard)
        {
            foreach (var tile in this.Tiles)
            {
                if (tile.tileAnimation != null)
                    tile.tileAnimation.Stop();

                if (tile.ID >= 0 && tile.ID < 34)
                    regularIds.Add(tile.ID);
                else if (tile.ID >= 34 && tile.ID < 38)
                    seasonIds.Add(tile.ID);
                else if (tile.ID >= 38)
                    flowerIds.Add(tile.ID);
                else
                    Debug.Log("WTF?!");
            }
        }
        else
        {
            // A fresh deal uses copiesPerId copies of each regular ID 0-33 (136 with 4 copies, 68
            // in the tutorial) plus one each of seasons 34-37 and flowers 38-41.
            var copiesPerId = 4;
            if (PersistentSingleton<GameManager>.Instance.IsTutorial)
                copiesPerId = 2;
            for (int i = 0; i < copiesPerId; i++)
            {
                regularIds.AddRange(Enumerable.Range(0, 27));
                regularIds.AddRange(Enumerable.Range(27, 7));
            }
            seasonIds.AddRange(Enumerable.Range(34, 4));
            flowerIds.AddRange(Enumerable.Range(38, 4));
        }


        
        int tileNum = this.Tiles.Count - excludedTileCount;
        int rnd;
        Tile tile1;
        Tile tile2 = null;
        int remainingIdCount;

        // States are refreshed first so isSelectable matches the current layout before candidates
        // are picked.
        for (int i = 0; i < this.Tiles.Count; i++)
            Tiles[i].UpdateState();

        var pairedTiles = new List<Tile>();
        // Clears processed flags left by an earlier attempt so every tile can be dealt again.
        FreeProcessedTiles();
        // Only tiles selectable now start as candidates; more are added as pairs are dealt.
        var availableTiles = new List<Tile>(this.Tiles.Where((s) => s.isSelectable));
        var secondTileCandidates = new List<Tile>(availableTiles);

        // Each pass deals one pair, tileNum / 2 pairs in all.
        for (int i = 0; i < tileNum / 2; i++)
        {
            // With a single candidate left no pair can be formed, so the attempt fails and
            // MakeStackSolvable retries.
            if (availableTiles.Count == 1)
                return false;

            tile1 = availableTiles[UnityEngine.Random.Range(0, availableTiles.Count)];
            secondTileCandidates.Remove(tile1);
            // tile1 has just been taken out of secondTileCandidates, so tile2 is always a
            // different tile.
            tile2 = secondTileCandidates[UnityEngine.Random.Range(0, secondTileCandidates.Count)];
            secondTileCandidates.Remove(tile2);

            remainingIdCount = regularIds.Count + seasonIds.Count + flowerIds.Count;
            // The family is chosen in proportion to the IDs left. With 136 regular, 4 season and 4
            // flower IDs (144), rnd 140-143 picks flowers, 136-139 picks seasons, and anything
            // lower picks regular.
            rnd = UnityEngine.Random.Range(0, remainingIdCount);
            if (flowerIds.Count == 1 || seasonIds.Count == 1 || regularIds.Count == 1)
            {
                Debug.LogError("ID list count is 1");
            }
            if (rnd >= regularIds.Count + seasonIds.Count && flowerIds.Count > 0)
            {
                // Each tile of a flower pair takes its own flower ID, and both are removed from
                // the pool.
                AssignUnusedId(tile1, ref flowerIds);
                AssignUnusedId(tile2, ref flowerIds);
            }
            else if (rnd >= regularIds.Count && seasonIds.Count > 0)
            {
                // 2nd assignment - 4 different [flower/season] tiles in one pair
                AssignUnusedId(tile1, ref seasonIds);
                AssignUnusedId(tile2, ref seasonIds);
            }
            else if (regularIds.Count > 0)
            {
                // A regular pair shares one ID, and a second copy of it is removed from the pool,
                // so each regular pair uses two copies.
                AssignUnusedId(tile1, ref regularIds);
                tile2.ID = tile1.ID;
                regularIds.Remove(tile1.ID);
            }
            else
            {
                Debug.Log("wtf");
            }

            // Both tiles are marked processed before their neighbours' isSelectable is read below.
            tile1.SetProcessed();
            tile2.SetProcessed();

            var neighbours = new List<TileData>();
            neighbours.AddRange(tile1.data.topNeighbours);
            neighbours.AddRange(tile1.data.bottomNeighbours);
            neighbours.AddRange(tile1.data.leftNeighbours);
            neighbours.AddRange(tile1.data.rightNeighbours);

            neighbours.AddRange(tile2.data.topNeighbours);
            neighbours.AddRange(tile2.data.bottomNeighbours);
            neighbours.AddRange(tile2.data.leftNeighbours);
            neighbours.AddRange(tile2.data.rightNeighbours);
            // Neighbours of either tile that now report selectable, and are not already
            // candidates, join both candidate lists for later pairs.
            foreach (var neighbour in neighbours)
            {
                if (neighbour.tile.isSelectable && !secondTileCandidates.Contains(neighbour.tile))
                {
                    availableTiles.Add(neighbour.tile);
                    secondTileCandidates.Add(neighbour.tile);
                }
            }

            // pairedTiles records the deal order; ShowStackAnimation reveals tiles from the end of
            // it.
            pairedTiles.Add(tile1);
            pairedTiles.Add(tile2);
            availableTiles.Remove(tile1);
            availableTiles.Remove(tile2);
        }

        // The reveal only starts after a successful deal, and it clears IsReady until it finishes.
        this.animationRoutine = this.StartCoroutine(this.ShowStackAnimation(pairedTiles));

        return true;
    }

    /// <summary>
    /// Randomly assigns IDs
    /// </summary>
    private void AssignUnusedId(Tile tile, ref List<int> idList)
    {
        // An empty pool logs an error and leaves the tile's ID unchanged.
        if (idList.Count == 0)
        {
            Debug.LogError("List of IDs to assign is empty!");
            return;
        }

        // The chosen ID is removed from the pool, so each entry is dealt once.
        int index = UnityEngine.Random.Range(0, idList.Count);
        tile.ID = idList[index];
        idList.RemoveAt(index);
    }

    /// <summary>
    /// Validates the stack setup for solvable pair sequences.
    /// Calls for an actual stack setup.
    /// </summary>
    private void MakeStackSolvable(bool onlyTilesOnBoard = false)
    {
        // Tries at most 10 deals. After ten failures the board keeps the IDs it had before the
        // call.
        bool solvable = false;
        int iterations = 0;

        // Snapshots the list and IDs by index. After a restore Tiles[i] is oldTiles[i], so
        // oldIds[i] goes back to the same tile.
        var oldTiles = new List<Tile>(this.Tiles);
        var oldIds = this.Tiles.Select(s=>s.ID).ToList();

        while (!solvable && iterations < 10)
        {
            iterations++;
            solvable = CreateStack(onlyTilesOnBoard);
            if (!solvable)
            {
                this.Tiles = new List<Tile>(oldTiles);
                for (int i = 0; i < oldTiles.Count; i++)
                    Tiles[i].ID = oldIds[i];
            }
        }
    }

    private void StoreTileIds()
    {
    }

    /// <summary>
    /// Performs the main animation for the stack after everything is ready.
    /// </summary>
    /// <param name="pairedTiles">Tiles sorted in order so the pair of tile sprites is clearly visible.</param>
    private IEnumerator ShowStackAnimation(List<Tile> pairedTiles)
    {
        // Blocks input during the reveal; the first yield waits one frame.
        this.IsReady = false;
        yield return null;

        yield return new WaitForSeconds(0.1f);
        AudioPlayer.PlaySound(ResourceManager.Instance.SFXSettings.TileSpawned);

        // A reveal waits 0.01 s only when the frame time minus currentTimeDifference is at most
        // 0.01. Otherwise 0.01 is added to the running difference, so slow frames reveal several
        // tiles with no wait between them.
        float maxTimeDifference = 0.01f;
        float currentTimeDifference = 0f;
        for (int i = 0; i < this.Tiles.Count; i++)
        {

            // Takes tiles from the end of the deal order, clears their processed flag, and calls
            // Undo on each.
            var tile = pairedTiles.Last();
            tile.data.isBeingProcessed = false;
            tile.Undo();
            pairedTiles.Remove(tile);
            if (!this.awaitingLoad && Time.deltaTime - currentTimeDifference <= maxTimeDifference)
            {
                currentTimeDifference = Time.deltaTime - currentTimeDifference;
                yield return new WaitForSeconds(maxTimeDifference);
            }
            else currentTimeDifference += maxTimeDifference;

        }

        // Pairs can only be counted once every tile is back, so counting waits until here.
        this.RefreshCounters();
        this.IsReady = true;
    }

    public void FreeProcessedTiles()
    {
        foreach(Tile tile in this.Tiles)
        {
            // Only tiles on the board are reset; removed tiles keep their flag.
            tile.data.isBeingProcessed = false;
        }
    }

    /// <summary>
    /// Shuffles the set of tiles/pairs.
    /// </summary>
    public void Shuffle()
    {
        // Selection, hints and any running reveal are cleared before IDs are redealt.
        this.SelectTile(null);
        StopAllHints();
        if (this.animationRoutine != null)
            this.StopCoroutine(this.animationRoutine);

        // Redeals only the IDs of tiles on the board. RefreshTileset then updates sprites and
        // positions for the new IDs.
        this.MakeStackSolvable(true);
        this.RefreshTileset();
    }

    /// <summary>
    /// Returns one pair of tiles back to the board.
    /// The new layout might not supply enough pairs, so the player might need to perform the move again.
    /// </summary>
    public void Undo()
    {
        // Nothing happens when no tile has been removed.
        if (this.RemovedTiles.Count > 0)
        {
            SelectTile(null);
            StopAllHints();
            for (int i = 0; i < 2; i++)
            {
                // RemovePair appends both tiles of a pair together, so the last two entries are
                // the most recently removed pair.
                var tile = this.RemovedTiles.Last();
                this.Tiles.Add(tile);
                // Adds the position back to tileGrid; Add throws if that position is already in
                // the grid.
                tileGrid.Add(tile.data.position, tile.data);
                tile.Undo();
                this.RemovedTiles.Remove(tile);
            }
            RefreshCounters();
            this.RecalculateBounds();
        }
    }

    /// <summary>
    /// Asks both tiles to kill theirselves and update the state, make sound, and check for victory membership.
    /// </summary>
    public void RemovePair(Tile tile1, Tile tile2)
    {
        AudioPlayer.PlaySound(ResourceManager.Instance.SFXSettings.TileMatched);

        this.StopAllHints();
        this.Tiles.Remove(tile1);
        this.Tiles.Remove(tile2);
        // Dropping both positions keeps tileGrid in step with the board, which Undo relies on when
        // it adds them back.
        tileGrid.Remove(tile1.data.position);
        tileGrid.Remove(tile2.data.position);

        this.RemovedTiles.Add(tile1);
        this.RemovedTiles.Add(tile2);
        tile1.SetSelected(true);
        tile2.SetSelected(true);
        // Both tiles are already out of Tiles, so the second argument is true only for the final
        // pair.
        tile1.Remove(tile2, this.Tiles.Count == 0);
        tile2.Remove(tile1, this.Tiles.Count == 0);

        // Counters are refreshed before the victory check, so an empty board hides the
        // no-more-moves prompt.
        RefreshCounters();

        SingletonBehaviour<SaveManager>.Instance.PlayerStats.IncrementValue(PlayerStatType.PairsRemoved, 1);

        if (this.Tiles.Count == 0)
        {
            this.ProcessVictory();
        }
        RecalculateBounds();

        SelectTile(null);
        SingletonBehaviour<BoardManager>.Instance.SetMoveMade();
    }

    private void ProcessVictory()
    {
        SingletonBehaviour<BoardManager>.Instance.Victory();
    }

    /// <summary>
    /// Goes through all the tiles and stores pair candidates.
    /// </summary>
    public void RefreshCounters()
    {
        tilesByID.Clear();
        tilesByFamily.Clear();
        if (this.Pairs == null)
            this.Pairs = new List<Tile[]>();
        else
            this.Pairs.Clear();

        Tile tile;
        for (int i = 0; i < this.Tiles.Count; i++)
        {
            tile = this.Tiles[i];
            // Only selectable tiles can form pairs, so covered tiles are left out of both
            // groupings.
            if (!tile.isSelectable)
                continue;

            // Families
            if (tile.Suit == TileType.SEASON || tile.Suit == TileType.FLOWER)
            {
                if (this.tilesByFamily.ContainsKey(tile.Suit))
                {
                    tilesByFamily[tile.Suit].Add(tile);
                }
                else
                {
                    tilesByFamily.Add(tile.Suit, new List<Tile>() { tile });
                }
            }

            // By value
            if (this.tilesByID.ContainsKey(tile.ID))
            {
                tilesByID[tile.ID].Add(tile);
            }
            else
            {
                tilesByID.Add(tile.ID, new List<Tile>() { tile });
            }
        }

        int possibleMovesCount = 0;
        // Example: three free flower tiles give one Pairs entry of three tiles and add 1 to
        // possibleMovesCount.
        foreach (var key in tilesByFamily.Keys)
        {
            if (tilesByFamily[key].Count >= 2)
                this.Pairs.Add(tilesByFamily[key].ToArray());
            possibleMovesCount += tilesByFamily[key].Count / 2;
        }

        foreach (var key in tilesByID.Keys)
        {
            if (tilesByID[key].Count >= 2)
                this.Pairs.Add(tilesByID[key].ToArray());
            possibleMovesCount += tilesByID[key].Count / 2;
        }

        // The hint cursor moves back to the first group whenever groups are rebuilt.
        this.hintIndex = 0;
        this.PossibleMovesCount = possibleMovesCount;

        // The prompt appears only when tiles remain but none can be paired.
        if (this.PossibleMovesCount == 0 && this.Tiles.Count != 0)
            SingletonBehaviour<BoardManager>.Instance.ShowNoMoreMoves();
        else SingletonBehaviour<BoardManager>.Instance.HideNoMoreMoves();
    }

    /// <summary>
    /// Disables the shake on currently hinted tiles.
    /// Resets the count for pairs for next use of "Hint" button.
    /// Always manually called.
    /// </summary>
    public void StopAllHints()
    {
        // HintedTiles is null until Clear has run once.
        if (this.HintedTiles == null)
            return;

        foreach (Tile tile in this.HintedTiles)
        {
            tile.DisableHint();
        }
        this.HintedTiles.Clear();
    }

    /// <summary>
    /// Hint candidates
    /// </summary>
    public List<Tile> HintedTiles { get; private set; }

    /// <summary>
    /// Action by "Hint" button.
    /// </summary>
    public void ShowHint()
    {
        if (this.Pairs.Count > 0)
        {
            this.StopAllHints();
            // Within a group the cursor walks consecutive tiles: (0,1), then (1,2). When
            // pairIndex2 passes the group's end, it moves to the next group, wrapping to the
            // first.
            if (this.pairIndex2 > this.Pairs[hintIndex].Length - 1)
            {
                hintIndex = (hintIndex + 1) % this.Pairs.Count;
                pairIndex1 = 0;
                pairIndex2 = 1;
            }

            this.Pairs[hintIndex][pairIndex1].ShowHint();
            this.Pairs[hintIndex][pairIndex2].ShowHint();
            this.HintedTiles.Add(this.Pairs[hintIndex][pairIndex1]);
            this.HintedTiles.Add(this.Pairs[hintIndex][pairIndex2]);

            pairIndex1++;
            pairIndex2 = pairIndex1 + 1;
        }
    }

    /// <summary>
    /// Called by toolbar "auto-remove pair" item.
    /// </summary>
    public void AutoRemovePair()
    {
        // Ignored while the reveal animation runs.
        if (!IsReady) return;

        if (this.Pairs.Count > 0)
        {
            if (this.pairIndex2 > this.Pairs[hintIndex].Length - 1)
            {
                hintIndex = (hintIndex + 1) % this.Pairs.Count;
                pairIndex1 = 0;
                pairIndex2 = 1;
            }

            // RemovePair refreshes counters, which sets hintIndex back to 0, while pairIndex1 and
            // pairIndex2 keep the values advanced below.
            RemovePair(this.Pairs[hintIndex][pairIndex1], this.Pairs[hintIndex][pairIndex2]);

            pairIndex1++;
            pairIndex2 = pairIndex1 + 1;
        }
    }

    /// <summary>
    /// Hint cursor: hintIndex picks a Pairs group, and pairIndex1 and pairIndex2 pick two
    /// consecutive tiles in it. pairIndex2 starts at 1, so the first hint shows tiles 0 and 1.
    /// </summary>
    private int hintIndex;
    private int pairIndex1;
    private int pairIndex2 = 1;

    /// <summary>
    /// Rather messy logic to make sure we are selecting one tile and the other is paired.
    /// 
    /// Selecting the same tile twice selects/unselects it.
    /// </summary>
    public void SelectTile(Tile tile)
    {
        // Clicks during the reveal animation are ignored.
        if (!this.IsReady) return;

        // A null argument only clears the current selection.
        if (tile == null)
        {
            if (this.SelectedTile != null)
            {
                this.SelectedTile.SetSelected(false);
                SingletonBehaviour<BoardManager>.Instance.Select(null);
                this.SelectedTile = null;
            }
            return;
        }

        if (tile.isSelectable)
        {
            // A second, different tile that pairs with the selected one removes both and clears
            // the selection.
            if (this.SelectedTile != null && this.SelectedTile != tile && this.SelectedTile.IsPairWith(tile))
            {
                this.SelectedTile.SetSelected(true);
                SingletonBehaviour<BoardManager>.Instance.Select(this.SelectedTile);
                SingletonBehaviour<Stack>.Instance.RemovePair(tile, this.SelectedTile);
                this.SelectedTile = null;
            }
            else
            {
                // Otherwise the clicked tile, including the already selected one, becomes the
                // selection.
                if (this.SelectedTile != null)
                {
                    this.SelectedTile.SetSelected(false);
                }

                this.SelectedTile = tile;
                this.SelectedTile.SetSelected(true);
                SingletonBehaviour<BoardManager>.Instance.Select(this.SelectedTile);

                AudioPlayer.PlaySound(ResourceManager.Instance.SFXSettings.TileSelected);
            }
        }
    }

    /// <summary>
    /// Refreshes sprites and tile positions.
    /// Called upon game load and theme changes.
    /// </summary>
    public void RefreshTileset()
    {
        Vector3 tilePos = Vector3.zero;
        foreach (Tile tile in this.Tiles)
        {
            tile.RefreshSprites();

            // Positions are recomputed from raw grid data because a theme change can alter
            // NeighbourOffset and LayerOffset.
            GetTilePosition(ref tilePos, tile.data.position, SingletonBehaviour<ThemeManager>.Instance.CurrentTileTheme.NeighbourOffset, SingletonBehaviour<ThemeManager>.Instance.CurrentTileTheme.LayerOffset);
            tile.transform.position = tilePos;
        }
    }

    /// <summary>
    /// Called on game load.
    /// </summary>
    public void RefreshStates()
    {
        foreach (Tile tile in this.Tiles)
        {
            tile.UpdateState();
        }
    }

    /// <summary>
    /// Finds tile closest to the touch point.
    /// Necessary for clicking on transparent, but tall tiles.
    /// </summary>
    /// <param name="worldPosition">Cursor/touch location.</param>
    public Tile GetClosestTile(Vector3 worldPosition)
    {
        Tile closestTile = null;
        float distance;
        float closestDistance = float.MaxValue;

        foreach (Tile tile in this.Tiles)
        {
            // Distance is measured in 2D from each tile's center transform, so z is ignored.
            distance = Vector2.Distance(tile.center.position, worldPosition);
            // With <=, a later tile at equal distance wins. Tiles that are not selectable are
            // skipped, and null is returned if none is selectable.
            if (tile.isSelectable && distance <= closestDistance)
            {
                closestTile = tile;
                closestDistance = distance;
            }
        }

        return closestTile;
    }
}

/*
 * Renders a small picture of a tile stack into a RenderTexture, built either from the saved game
 * or from a layout fetched by id. Both paths first create or resize the caller's texture. They
 * then place one pooled preview tile per position, using the same half-tile, layered coordinates,
 * and hide pool tiles that get no position. Last, they draw once with a camera that stays disabled
 * the rest of the time. The object registers itself as the shared instance, and a second copy
 * destroys its own GameObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StackPreview : MonoBehaviour
{
    private static StackPreview _instance;
    public float Scale = 6.5f;

    public Vector2 layerOffset;
    public Vector2 tileSize;

    public Camera previewCamera;

    public RenderTexture rt;

    public PreviewTile previewTilePrefab;

    /// <summary>
    /// Pool of reusable preview tiles, sized to 144 in Awake. The layout loops walk this pool, so
    /// any positions beyond its length are not drawn.
    /// </summary>
    private PooledList<PreviewTile> previewTiles;
    private int instantiatedTextures = 0;

    private List<PreviewTile> tiles = new List<PreviewTile>();
    public static StackPreview Instance
    {
        get { return _instance; }
    }

    private void RegisterInstance()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
        }
    }

    private void Awake()
    {
        RegisterInstance();
        previewCamera = GetComponentInChildren<Camera>();
        // The camera draws only when Render calls it.
        previewCamera.enabled = false;
        this.previewTiles = new PooledList<PreviewTile>(this.previewTilePrefab, transform);
        this.previewTiles.SetCount(144);
    }

    public void GeneratePreviewFromSave(int width, int height, ref RenderTexture rt)
    {
        InitializeRenderTexture(width, height, ref rt);

        Vector3 position, offsetPoint;
        // Union joins the present and removed tiles and drops entries that compare equal. Removed
        // tiles are therefore drawn too, and marked through SetRemoved.
        var savedTiles = SingletonBehaviour<SaveManager>.Instance.SavedStack.Tiles.Union(SingletonBehaviour<SaveManager>.Instance.SavedStack.RemovedTiles).ToList();


        int count = 0;
        foreach (var tile in previewTiles)
        {
            if (count >= savedTiles.Count)
            {
                tile.SpriteRenderer.enabled = false;
                continue;
            }

            tile.SpriteRenderer.enabled = true;

            position = new Vector3(savedTiles[count].position[0], savedTiles[count].position[1], savedTiles[count].position[2]);
            // Positions step in halves, so a change of 2 in x or y moves one tileSize. Scaling by
            // the Vector2 sets z to 0, and z is overwritten below. For example, position (4, 2, 1)
            // with tileSize (1, 1.5) and layerOffset (0.1, 0.2) gives (2, 1.5), then (2.1, 1.7)
            // after the layer shift.
            offsetPoint = Vector3.Scale(position / 2f, tileSize);

            offsetPoint.x += layerOffset.x * position.z;
            offsetPoint.y += layerOffset.y * position.z;

            // Moves x left and y up by half the maximum stack extent less half a tile, relative to
            // this object's position.
            offsetPoint.x -= (Stack.MaxStackSize.x / 2f) * tileSize.x - tileSize.x / 2f;
            offsetPoint.y += (Stack.MaxStackSize.y / 2f) * tileSize.y - tileSize.y / 2f;
            offsetPoint.z = -position.z / 2f;
            offsetPoint /= Scale;

            offsetPoint += transform.position;

            tile.SetSprite((int)position.z);
            tile.SetRemoved(savedTiles[count].isRemoved);
            tile.transform.position = offsetPoint;
            tile.transform.localScale = previewTilePrefab.transform.localScale / Scale;
            // Uses the same sorting as Tile: 1000 per layer plus twice the truncated x - y. For
            // example, (4, 2, 1) gives 2*2 + 1000 = 1004.
            tile.SetSortingOrder((int)(position.x - position.y) * 2 + (int)(position.z * 1000));

            tiles.Add(tile);
            count++;
        }

        Render(ref rt);

        tiles.Clear();
    }

    private void InitializeRenderTexture(int width, int height, ref RenderTexture rt)
    {
        // Builds a new texture only when none exists or its size differs, releasing the old one
        // first. Because rt is passed by ref, the caller's variable receives the new texture.
        if (rt == null || width != rt.width || height != rt.height)
        {
            if (rt != null)
                rt.Release();
            rt = new RenderTexture(width, height, 24);
            rt.width = width;
            rt.height = height;
            instantiatedTextures++;
        }
        rt.Create();
    }

    private void Render(ref RenderTexture rt)
    {
        previewCamera.targetTexture = rt;
        CameraRender();
        previewCamera.targetTexture = null;
    }

    public void GeneratePreview(int id, int width, int height, ref RenderTexture rt)
    {
        InitializeRenderTexture(width, height, ref rt);
        
        Vector3 position, offsetPoint;

        // The enumerator is advanced once per pool tile and disposed by the using block.
        var tilePositions = PersistentSingleton<ResourceManager>.Instance.RawStackEnumerable(id);

        using (var enumerator = tilePositions.GetEnumerator())
        {
            var depth = 0;

            foreach (var tile in previewTiles)
            {
                if (!enumerator.MoveNext())
                {
                    tile.SpriteRenderer.enabled = false;
                    continue;
                }

                tile.SpriteRenderer.enabled = true;

                position = enumerator.Current;
                offsetPoint = Vector3.Scale(position / 2f, tileSize);

                offsetPoint.x += layerOffset.x * position.z;
                offsetPoint.y += layerOffset.y * position.z;

                offsetPoint.x -= (Stack.MaxStackSize.x / 2f) * tileSize.x - tileSize.x / 2f;
                offsetPoint.y += (Stack.MaxStackSize.y / 2f) * tileSize.y - tileSize.y / 2f;
                offsetPoint.z = -position.z / 2f;
                offsetPoint /= Scale;

                offsetPoint += transform.position;

                tile.SetSprite((int)position.z);
                // Clears any removed state that a pooled tile may still carry from an earlier
                // preview of a save.
                tile.SetRemoved(false);
                tile.transform.position = offsetPoint;
                tile.transform.localScale = previewTilePrefab.transform.localScale / Scale;
                tile.SetSortingOrder((int)(position.x - position.y) * 2 + (int)(position.z * 1000));

                tiles.Add(tile);
                depth++;
            }
        }
        Render(ref rt);

        tiles.Clear();
    }

    private void CameraRender()
    {
        // Clears Canvas's non-public static willRenderCanvases field, so callbacks stored in it
        // cannot run during this manual render. The saved value is put back afterwards.
        var willRenderCanvases = typeof(Canvas).GetField("willRenderCanvases", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        var _willRenderCanvases = willRenderCanvases.GetValue(null);
        willRenderCanvases.SetValue(null, null);
        previewCamera.Render();
        willRenderCanvases.SetValue(null, _willRenderCanvases);
    }
}

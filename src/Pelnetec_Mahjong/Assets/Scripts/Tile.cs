/*
 * Models each mahjong tile in two parts. TileData holds the grid position, the id, the removal
 * flags and four sets of adjacent tiles, while the Tile component draws the tile and handles
 * selection. Selectability is worked out from the neighbour sets on every read. For that reason
 * Remove, SetProcessed and Undo change the flags first and then have each neighbour recolour
 * itself through UpdateState. Sprites and the click area come from the current tile theme.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public class TileData
{
    public Tile tile;
    public Vector3 position;
    /// <summary>
    /// Every TileData in these sets must have its tile field set, because neighbour updates call
    /// through it.
    /// </summary>
    public HashSet<TileData> leftNeighbours;
    public HashSet<TileData> rightNeighbours;
    public HashSet<TileData> topNeighbours;
    public HashSet<TileData> bottomNeighbours;

    public bool isRemoved;
    public bool isBeingProcessed;
    public int id;

    [NonSerialized]
    public int pairId = -1;

    public TileData(Vector3 position)
    {
        this.position = position; 
        leftNeighbours = new HashSet<TileData>();
        rightNeighbours = new HashSet<TileData>();
        topNeighbours = new HashSet<TileData>();
        bottomNeighbours = new HashSet<TileData>();
    }
}

public class Tile : MonoBehaviour
{
    private float selectionScale = 1.05f;

    public TileData data;

    [HideInInspector]
    public SpriteRenderer TileSprite;
    public GameObject TileShadow;
    public Transform center;

    public BoxCollider2D interactionCollider;

    public bool isSelected;

    [HideInInspector]
    public bool isSelectable
    {
        get
        {
            // A tile is free when it is neither removed nor being processed, nothing live lies on
            // top of it, and at least one side has no live neighbour. Live means neither removed
            // nor being processed. With a live left neighbour and an empty right side the tile is
            // selectable; with both sides occupied it is not.
            return !data.isBeingProcessed && 
                (!data.isRemoved &&
                    (data.topNeighbours.Count(s => (!s.isRemoved && !s.isBeingProcessed)) == 0
                    && ((data.leftNeighbours.Count(s =>  (!s.isRemoved && !s.isBeingProcessed)) == 0) || 
                    data.rightNeighbours.Count(s => (!s.isRemoved && !s.isBeingProcessed)) == 0)));
        }
    }

    #region SpriteInfo

    public Color notSelectableColor;

    SpriteRenderer selectedSpriteEffect;
    SpriteRenderer tileShadowSprite;

    int layerOrder;
    public int ID
    {
        get
        {
            if (data == null)
                return 0;

            return data.id;
        }
        set
        {
            data.id = value;

            TileSprite.sprite = SingletonBehaviour<ThemeManager>.Instance.CurrentTileTheme.GetTileSprite(ID);
        }
    }

    public TileType Suit
    {
        get
        {
            // Ids map to suits in ranges: 0-8 character, 9-17 bamboo, 18-26 circle, 27-30 wind,
            // 31-33 dragon, 34-37 season, 38 and up flower. Negative ids fall back to character.
            // For example, id 20 is a circle.
            if (ID >= 38)
                return TileType.FLOWER;
            if (ID >= 34)
                return TileType.SEASON;
            if (ID >= 31)
                return TileType.DRAGON;
            if (ID >= 27)
                return TileType.WIND;
            if (ID >= 18)
                return TileType.CIRCLE;
            if (ID >= 9)
                return TileType.BAMBOO;
            if (ID >= 0)
                return TileType.CHARACTER;
            else return TileType.CHARACTER;
        }
    }
    #endregion

    Vector3 originalPosition;

    bool hasBeenPlaced = false;

    private void Awake()
    {
        TileSprite = GetComponent<SpriteRenderer>();
        tileShadowSprite = TileShadow.GetComponent<SpriteRenderer>();

        ApplyTheme();
    }

    private void Start()
    {
        SetLayerOrder();
        originalPosition = transform.position;
        hasBeenPlaced = true;
        ApplyTheme();
        tileAnimation = GetComponent<TileAnimation>();
    }

    private void OnEnable()
    {
        PlaySpawnEffect();
        interactionCollider.enabled = true;
    }

    private void ApplyTheme()
    {
        TileSprite.sprite = SingletonBehaviour<ThemeManager>.Instance.CurrentTileTheme.GetTileSprite(ID);
        // The collider and the center point both follow the theme's front area, so clicks and hint
        // effects line up with the drawn tile face.
        interactionCollider.size = SingletonBehaviour<ThemeManager>.Instance.CurrentTileTheme.FrontArea.size;
        interactionCollider.offset = SingletonBehaviour<ThemeManager>.Instance.CurrentTileTheme.FrontArea.position;

        center.localPosition = SingletonBehaviour<ThemeManager>.Instance.CurrentTileTheme.FrontArea.position;
    }

    public TileAnimation tileAnimation;

    private void PlaySpawnEffect()
    {
        SingletonBehaviour<EffectManager>.Instance.PlaySpawnFx(transform);
    }

    private void SetLayerOrder()
    {
        // Each layer adds 1000 and the truncated x - y adds twice its value, so upper layers draw
        // over lower ones. The shadow sorts 500 below its tile. The render layer is 8 plus the
        // stack level and must stay within Unity's 0-31 range. Only level-0 tiles show a shadow.
        TileSprite.sortingOrder = (int)(data.position.x - data.position.y) * 2 + (int)(data.position.z * 1000);
        tileShadowSprite.sortingOrder = TileSprite.sortingOrder - 500;
        layerOrder = TileSprite.sortingOrder;
        gameObject.layer = 8 + (int)data.position.z;
        foreach (Transform child in transform)
        {
            child.gameObject.layer = 8 + (int)data.position.z;
        }

        if(data.position.z > 0f)
        {
            tileShadowSprite.enabled = false;
        }
        else
        {
            tileShadowSprite.enabled = true;
        }
    }

    private void ResetPosition()
    {
        if(hasBeenPlaced)
            transform.position = originalPosition;
    }

    ParticleSystem hintParticles;

    public void ShowHint()
    {
        hintParticles = SingletonBehaviour<EffectManager>.Instance.PlayTileHintFx(center);
        if(hintParticles != null)
        {
            // Draws the hint two sorting orders above the tile. PlayTileHintFx may return null, in
            // which case nothing is set.
            hintParticles.GetComponent<Renderer>().sortingOrder = TileSprite.sortingOrder + 2;
        }
    }

    public void DisableHint()
    {
        if(hintParticles != null)
        {
            hintParticles.Stop();
        }
    }

    bool IsFamilyWith(Tile tile)
    {
        // Any two seasons (34-37) match each other, as do any two flowers (38 and up), whatever
        // their exact ids.
        if (tile.data.id >= 34 && this.data.id >= 34 && tile.data.id < 38 && this.data.id < 38)
            return true;
        else if (tile.data.id >= 38 && this.data.id >= 38) return true;

        return false;
    }

    public bool IsPairWith(Tile tile)
    {
        if (tile == null)
        {
            return false;
        }

        if (tile.data.id == this.data.id || IsFamilyWith(tile))
            return true;

        return false;
    }

    public void SetSelected(bool selected)
    {
        // Tiles that cannot be selected ignore the call and keep their current selection state and
        // scale.
        if (!isSelectable)
        {
            return;
        }

        isSelected = selected;

        if(isSelected)
        {
            transform.localScale = Vector3.one * selectionScale;
        }
        else
        {
            transform.localScale = Vector3.one;
        }
    }

    public void Remove(Tile other = null, bool last = false)
    {
        // The collider is turned off and isRemoved is set before the neighbours refresh, so they
        // already treat this tile as gone. The current position is stored so that Undo can bring
        // the tile back here after the animation has moved it.
        interactionCollider.enabled = false;
        originalPosition = transform.position;
        data.isRemoved = true;
        List<TileData> list = new List<TileData>();
        list.AddRange(data.leftNeighbours);
        list.AddRange(data.rightNeighbours);
        list.AddRange(data.topNeighbours);
        list.AddRange(data.bottomNeighbours);

        foreach (var neighbour in list)
        {
            neighbour.tile.UpdateState();
        }

        // The pair animation needs a partner tile and the TileAnimation fetched in Start. Without
        // either, the tile disappears at once.
        if (tileAnimation != null && other != null)
        {
            StartCoroutine(tileAnimation.AnimationCoroutine(other.transform.position, last));
        } else
        {
            gameObject.SetActive(false);
        }
    }

    public void SetProcessed()
    {
        data.isBeingProcessed = true;
        UpdateNeighbourStates();
        gameObject.SetActive(false);
    }

    public void Undo()
    {
        // Stopping the animation first lets a running flight end without deactivating a tile that
        // is about to be shown again.
        if (tileAnimation != null)
        {
            tileAnimation.Stop();
        }

        data.isRemoved = false;
        UpdateNeighbourStates();
        UpdateState();

        gameObject.SetActive(true);
        // Reactivation runs OnEnable, which replays the spawn effect and turns the collider on.
        // Sorting is then recomputed, and the tile moves back to where Remove stored it.
        SetLayerOrder();
        SetSelected(false);
        ResetPosition();
        interactionCollider.enabled = true;
    }

    public void UpdateNeighbourStates()
    {
        List<TileData> list = new List<TileData>();
        list.AddRange(data.leftNeighbours);
        list.AddRange(data.rightNeighbours);
        list.AddRange(data.topNeighbours);
        list.AddRange(data.bottomNeighbours);

        foreach (var neighbour in list)
        {
            neighbour.tile.UpdateState();
        }
    }

    public void UpdateState()
    {
        // The tile is full white when it is selectable, when highlighting is off, or when it is
        // removed; otherwise it gets the dimmed colour. The shadow is opaque only when the tile
        // has no bottom neighbours, whether or not those are removed, and half transparent
        // otherwise.
        if (isSelectable || !SingletonBehaviour<BoardManager>.Instance.SelectableHighlightEnabled || data.isRemoved)
            TileSprite.color = new Color(1, 1, 1, 1);
        else
            TileSprite.color = notSelectableColor;

        Color shadowColor = tileShadowSprite.color;
        if (data.bottomNeighbours.Count == 0)
        {
            shadowColor.a = 1f;
        }
        else
        {
            shadowColor.a = .5f;
        }
        tileShadowSprite.color = shadowColor;
    }

    public void RefreshSprites()
    {
        ApplyTheme();
    }
}

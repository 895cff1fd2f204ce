/*
 * Theme assets as ScriptableObjects: the settings asset lists tile, UI, background and music
 * themes, and each theme holds names, previews and layout values. Pixel values on a tile theme
 * become world units when read, divided by pixelsPerUnit. Tile sprites come from the ThemeManager
 * singleton instead of being stored on the theme.
 */
using UnityEngine;
using SubjectNerd.Utilities;

// A set of tile and UI themes with various images along with color settings and transforms
[CreateAssetMenu(fileName = "newThemeSettings", menuName = "Themes/Settings")]
public class ThemeSettings : ScriptableObject
{
    [Reorderable("TileThemes", true, false)]
    public TileTheme[] TileThemes;
    [Reorderable("UIThemes", true, false)]
    public UITheme[] UIThemes;
    [Reorderable("BGThemes", true, false)]
    public BackgroundTheme[] BGThemes;
    [Reorderable("MusicThemes", true, false)]
    public MusicTheme[] MusicThemes;
}

// Tile texture and settings for a specific theme
[CreateAssetMenu(fileName = "newTileTheme", menuName = "Themes/Tile")]
public class TileTheme : ScriptableObject
{
    [SerializeField]
    private string displayName;
    public string DisplayName => displayName;
    [SerializeField]
    private string textureName;
    public string TextureName => textureName;
    [SerializeField]
    private float pixelsPerUnit = 128.0f;
    public float PixelsPerUnit => pixelsPerUnit;
    [SerializeField]
    private Sprite[] previewSprites;
    public Sprite[] PreviewSprites => previewSprites;

    [SerializeField]
    private Rect frontArea;
    private Rect frontAreaUnits = new Rect();
    public Rect FrontArea
    {
        get 
        {
            // E.g. a front area at (16, 8) sized 96 × 112 pixels at 128 pixels per unit reads as
            // (0.125, 0.0625) sized 0.75 × 0.875; the same Rect field is refilled on each read and
            // returned by value.
            frontAreaUnits.size = frontArea.size / pixelsPerUnit;
            frontAreaUnits.position = frontArea.position / pixelsPerUnit;
            return frontAreaUnits; 
        }
    }
    [SerializeField]
    private Vector2 neighbourOffset;
    /// <summary>
    /// Both offsets are stored in pixels and returned in units on each read.
    /// </summary>
    public Vector2 NeighbourOffset => neighbourOffset / pixelsPerUnit;
    [SerializeField]
    private Vector2 layerOffset;
    public Vector2 LayerOffset => layerOffset / pixelsPerUnit;

    /// <summary>
    /// Taken by fixed index from whatever ThemeManager provides, not from this asset's own fields.
    /// </summary>
    public Sprite TileHoverSprite => GetTileSprite(43);
    public Sprite TileSelectedSprite => GetTileSprite(44);

    public Sprite GetTileSprite(int index)
    {
        return SingletonBehaviour<ThemeManager>.Instance.GetTileSprite(index);
    }
}

// Theme settings for UI elements and corresponding text elements 
[CreateAssetMenu(fileName = "newUITheme", menuName = "Themes/UI")]
public class UITheme : ScriptableObject
{
    [SerializeField]
    private string displayName;
    public string DisplayName => displayName;

    [SerializeField]
    private string textureName;
    public string TextureName => textureName;

    [PreviewSprite]
    [SerializeField]
    private Sprite previewSprite;
    public Sprite PreviewSprite => previewSprite;

    [SerializeField]
    private Color[] fontColors;
    public Color[] FontColors => fontColors;

    [SerializeField]
    private Color[] iconColors;
    public Color[] IconColors => iconColors;

    private Rect frontAreaUnits = new Rect();

    public Sprite GetTileSprite(int index) { return SingletonBehaviour<ThemeManager>.Instance.GetTileSprite(index); }
}

/*
 * One entry in a theme picker for a ThemeType and index. Set hides the object, enables only the
 * preview parts that match the type, and fills them from ThemeManager. It then marks the entry as
 * selected or not and shows the object again. A tile theme preview is drawn over the currently
 * chosen background theme. OnClick shows demo information in the demo version; otherwise it
 * applies the theme and calls ThemesScreen.UpdateSelected.
 */
using UnityEngine;
using UnityEngine.UI;
using MS;

public class ThemeSelector : MonoBehaviour
{
    [SerializeField]
    private Image bgPreviewImage;

    [SerializeField]
    private Image uiPreviewImage;

    [SerializeField]
    private Image musicPreviewImage;

    [SerializeField]
    private GameObject selectionObject;

    [SerializeField]
    private GameObject lockedObject;

    [SerializeField]
    private GameObject bgThemeObject;

    [SerializeField]
    private GameObject uiThemeObject;

    [SerializeField]
    private GameObject tileThemeObject;

    [SerializeField]
    private GameObject musicThemeObject;

    [SerializeField]
    private Text headerText;

    private float delay = 1f;

    private ThemeType themeType;
    private UIDelayedActivator delayedActivator;
    private int index;
    private Selectable selectable;
    private Image[] previewTiles;

    private Material defaultMaterial;

    private void Awake()
    {
        // previewTiles collects every Image under the tile object in hierarchy order, and
        // defaultMaterial keeps the background's original material to restore for themes without a
        // gradient.
        delayedActivator = GetComponent<UIDelayedActivator>();
        selectable = GetComponent<Selectable>();

        previewTiles = tileThemeObject.GetComponentsInChildren<Image>();

        defaultMaterial = bgPreviewImage.material;
    }

    public void Set(ThemeType themeType, int index)
    {
        this.themeType = themeType;

        // The object is inactive during setup and activated at the end, so OnEnable on it and its
        // children runs after the previews are filled.
        gameObject.SetActive(false);

        lockedObject.SetActive(false);

        switch (themeType)
        {
            case ThemeType.Tile:
                SetTilePreview(index);
                // Tile previews are drawn over whichever background theme is active now, not one
                // tied to this entry.
                SetBGPreview(ThemeManager.Instance.BGThemeIndex);
                break;
            case ThemeType.UI:
                SetUIPreview(index);
                break;
            case ThemeType.BG:
                SetBGPreview(index);
                break;
            case ThemeType.Music:
                SetMusicPreview(index);
                break;
            default:
                break;
        }

        // The background preview is shown for both BG and Tile entries, and the header only for
        // music entries.
        bgThemeObject.SetActive(themeType == ThemeType.BG || themeType == ThemeType.Tile);
        uiThemeObject.SetActive(themeType == ThemeType.UI);
        tileThemeObject.SetActive(themeType == ThemeType.Tile);
        musicThemeObject.SetActive(themeType == ThemeType.Music);
        headerText.gameObject.SetActive( themeType == ThemeType.Music);

        this.index = index;

        UpdateSelected();

        gameObject.SetActive(true);
    }

    private void SetMusicPreview(int index)
    {
        musicPreviewImage.sprite = ThemeManager.Instance.MusicThemes[index].PreviewSprite;
        // The header is 1-based, e.g. index 0 shows "#1".
        headerText.text = "#" + (index+1);
    }

    /// <summary>
    /// For gradient themes, a copy of ThemeManager's gradient material is made once per selector,
    /// so SetupGradient only changes this entry's copy; other themes get back the material saved in
    /// Awake.
    /// </summary>
    public void SetBGPreview(int index)
    {
        bgPreviewImage.sprite = ThemeManager.Instance.BGThemes[index].PreviewSprite;

        if (ThemeManager.Instance.BGThemes[index].GradientEnabled)
        {
            if (gradientMaterial == null)
            {
                gradientMaterial = new Material(ThemeManager.Instance.GradientMaterial);
            }

            ThemeManager.Instance.BGThemes[index].SetupGradient(gradientMaterial);

            bgPreviewImage.material = gradientMaterial;
        }
        else
        {
            bgPreviewImage.material = defaultMaterial;
        }
    }

    private Material gradientMaterial;

    /// <summary>
    /// Needs at least five child Images, and at least as many preview sprites in the theme as there
    /// are Images. Tiles 0 to 3 go to the four diagonal neighbours at half the neighbour offset in
    /// pixels: an offset of (1, 0.5) at 100 pixels per unit puts them at (-50, 25), (50, 25), (-50,
    /// -25) and (50, -25), with tile 4 at the centre.
    /// </summary>
    public void SetTilePreview(int index)
    {
        for (int i = 0; i < previewTiles.Length; i++)
        {
            previewTiles[i].sprite = ThemeManager.Instance.TileThemes[index].PreviewSprites[i];
            previewTiles[i].SetNativeSize();
        }
                
        Vector3 offsetHalf = ThemeManager.Instance.TileThemes[index].NeighbourOffset / 2 * ThemeManager.Instance.TileThemes[index].PixelsPerUnit;
        offsetHalf.x = -offsetHalf.x;

        previewTiles[0].transform.localPosition = offsetHalf;

        offsetHalf.x = -offsetHalf.x;

        previewTiles[1].transform.localPosition = offsetHalf;

        offsetHalf.x = -offsetHalf.x;
        offsetHalf.y = -offsetHalf.y;

        previewTiles[2].transform.localPosition = offsetHalf;

        offsetHalf.x = -offsetHalf.x;

        previewTiles[3].transform.localPosition = offsetHalf;

        previewTiles[4].transform.localPosition = Vector3.zero;
    }

    public void SetUIPreview(int index)
    {
        uiPreviewImage.sprite = ThemeManager.Instance.UIThemes[index].PreviewSprite;
    }

    /// <summary>
    /// Shows the selection mark when the current index for this entry's theme type equals the
    /// stored index.
    /// </summary>
    public void UpdateSelected()
    {
        switch (themeType)
        {
            case ThemeType.Tile:
                selectionObject.SetActive(ThemeManager.Instance.TileThemeIndex == index);
                break;
            case ThemeType.UI:
                selectionObject.SetActive(ThemeManager.Instance.UIThemeIndex == index);
                break;
            case ThemeType.BG:
                selectionObject.SetActive(ThemeManager.Instance.BGThemeIndex == index);
                break;
            case ThemeType.Music:
                selectionObject.SetActive(ThemeManager.Instance.MusicThemeIndex == index);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// After the theme changes, the screen's UpdateSelected is called so the shown selection
    /// follows the new choice.
    /// </summary>
    public void OnClick()
    {
        if (GameManager.Instance.DemoVersion)
        {
            GameManager.Instance.ShowDemoInformation(this.gameObject);
            return;
        }

        switch (themeType)
        {
            case ThemeType.Tile:
                SingletonBehaviour<ThemeManager>.Instance.ChangeTileTheme(index);
                break;
            case ThemeType.UI:
                SingletonBehaviour<ThemeManager>.Instance.ChangeUITheme(index);
                break;
            case ThemeType.BG:
                SingletonBehaviour<ThemeManager>.Instance.ChangeBGTheme(index);
                break;
            case ThemeType.Music:
                SingletonBehaviour<ThemeManager>.Instance.ChangeMusicTheme(index);
                break;
            default:
                break;
        }

        ScreenManager.GetScreen<ThemesScreen>().UpdateSelected();
    }

    public void SetSelected()
    {
    }
}

/*
 * Shows one pooled ThemeSelector for each theme of the current type (tile, UI, background or
 * music), using the counts from ThemeManager, and rebuilds the list when the type changes.
 * Show(ThemeType) opens the screen on a given type and syncs the type toggles. OnButton_Random
 * switches the current type to another theme and refreshes each selector's selected state. Hiding
 * saves the data.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThemesScreen : UIScreen {

    [SerializeField]
    private ThemeSelector themeSelectorTemplate;
    [SerializeField]
    private Transform themeSelectorsContainer;
    [SerializeField]
    private Toggle[] toggles;
    [SerializeField]
    private ScrollRect scrollRect;

    MS.UIDelayedActivator delayedActivator;
    PooledList<ThemeSelector> selectorPool;
    ThemeSelector firstSelector;
    /// <summary>
    /// Starts as BG, so the first build from Initialize lists background themes.
    /// </summary>
    ThemeType currentThemeType = ThemeType.BG;

    bool initialized;
    bool ignoreValueChange;

    public ThemesScreen() {
    }


    public override void Awake() {
        base.Awake();
        // Awake and Start both call Initialize; the flag makes the second call a no-op.
        Initialize();
    }

    public void Start() {
        Initialize();
    }

    void OnEnable() {
        delayedActivator.ActivateSubAnimators();
        // Re-enabling the screen selects the first selector if one has been built.
        if(firstSelector != null) {
            firstSelector.SetSelected();
        }
    }

    void Initialize() {
        if(initialized)
            return;

        delayedActivator = themeSelectorsContainer.GetComponent<MS.UIDelayedActivator>();
        initialized = true;
        selectorPool = new PooledList<ThemeSelector>(themeSelectorTemplate, themeSelectorsContainer);
        RefreshSelectors();
    }


    public void Show( ThemeType themeType ) {
        // While this flag is set, SetType(int) returns at once, so during Show only the ThemeType
        // passed here changes the type.
        ignoreValueChange = true;
        Show();
        Initialize();
        SetType(themeType);
        // The toggles are indexed by ThemeType's integer value.
        toggles[(int)themeType].isOn = true;
        ignoreValueChange = false;
    }

    public void SetType( int i ) {
        if( ignoreValueChange ) {
            return;
        }
        SetType( (ThemeType)i );
    }

    public void SetType( ThemeType themeType ) {
        // The same type leaves the selectors as they are; a new type rebuilds them without
        // selecting the first one.
        if( themeType == currentThemeType ) {
            return;
        }
        currentThemeType = themeType;
        RefreshSelectors( false );
    }

    public void RefreshSelectors( bool selectFirst = true ) {
        int count = 0;
        switch( currentThemeType ) {
            case ThemeType.Tile:
                count = ThemeManager.Instance.TileThemes.Length;
                break;
            case ThemeType.UI:
                count = ThemeManager.Instance.UIThemes.Length;
                break;
            case ThemeType.BG:
                count = ThemeManager.Instance.BGThemes.Length;
                break;
            case ThemeType.Music:
                count = ThemeManager.Instance.MusicThemes.Length;
                break;
        }

        selectorPool.SetCount(count);

        int currentIndex = 0;
        // Each pooled selector gets the type and its position; the one at position 0 is kept as
        // firstSelector.
        foreach(ThemeSelector item in selectorPool) {
            item.Set(currentThemeType, currentIndex);
            if(currentIndex == 0) {
                firstSelector = item;
            }
            currentIndex++;
        }
        delayedActivator.ActivateSubAnimators();
        // The scroll returns to the start on every rebuild.
        scrollRect.horizontalNormalizedPosition = 0;
        if(selectFirst) {
            firstSelector.SetSelected();
        }
    }

    public void UpdateSelected() {
        foreach (ThemeSelector selector in selectorPool) {
            selector.UpdateSelected();
        }
    }

    public void OnButton_Random() {
        // Changes only the themes of the type being shown; afterwards every selector updates its
        // selected state.
        switch (currentThemeType) {
            case ThemeType.Tile:
                ThemeManager.Instance.ChangeTileTheme(Utils.RandomRangeExcept(0, ThemeManager.Instance.TileThemes.Length, ThemeManager.Instance.TileThemeIndex));
                break;
            case ThemeType.UI:
                ThemeManager.Instance.ChangeUITheme(Utils.RandomRangeExcept(0, ThemeManager.Instance.UIThemes.Length, ThemeManager.Instance.UIThemeIndex));
                break;
            case ThemeType.BG:
                ThemeManager.Instance.ChangeBGTheme(Utils.RandomRangeExcept(0, ThemeManager.Instance.BGThemes.Length, ThemeManager.Instance.BGThemeIndex));
                break;
            case ThemeType.Music:
                ThemeManager.Instance.ChangeMusicTheme(Utils.RandomRangeExcept(0, ThemeManager.Instance.MusicThemes.Length, ThemeManager.Instance.MusicThemeIndex));
                break;
        }
        UpdateSelected();
    }

    public override void Hide() {
        // Saves before hiding, as SettingsScreen does.
        SingletonBehaviour<SaveManager>.Instance.SaveData();
        base.Hide();
    }
}

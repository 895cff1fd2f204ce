/*
 * Loads the game's asset bundles from streaming assets at Awake. At Start it builds one StackData
 * per stack index, groups them into categories, and loads the current UI theme and the category
 * sprites. Stack layouts are read on demand from the stacks bundle as byte triples and turned into
 * positions. Category ranges come from CategorySettings when it has an entry for the index,
 * otherwise from built-in sizes, and are stored once in StacksByCategory. UI sprites are found by
 * name in a dictionary that is rebuilt for each theme loaded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public class ResourceManager : PersistentSingleton<ResourceManager> {

    #region Public variables

    /// <summary>
    /// Length of CategoryNames and number of non-negative keys in StacksByCategory; key -1 is added
    /// on top of these.
    /// </summary>
    public const int CATEGORY_COUNT = 14;

    /// <summary>
    /// Number of StackData objects created in LoadStackData, with indices 0 to 1200; category
    /// ranges are clamped so they never pass this end.
    /// </summary>
    public const int STACK_COUNT = 1201;

    /// <summary>
    /// Filled by LoadStackCategories with keys -1 to CATEGORY_COUNT - 1, where -1 holds all stacks.
    /// </summary>
    public Dictionary<int, List<StackData>> StacksByCategory;

    #endregion

    #region Inspector variables

    [SerializeField]
    private TextAsset
        defaultStacksData;

    [SerializeField]
    private TextAsset
        stackCategoriesFile;

    [SerializeField]
    private CategorySettings
        categorySettings;

    public SFXSettings
        SFXSettings;

    #endregion

    #region Properties

    public AssetBundle StacksBundle {
        get;
        private set;
    }

    public AssetBundle CategorySpritesBundle {
        get;
        private set;
    }

    public AssetBundle UIThemes {
        get;
        private set;
    }
    
    public AssetBundle TileThemes {
        get;
        private set;
    }

    public AssetBundle BackgroundsBundle {
        get;
        private set;
    }
    
    public string[] StackNames {
        get;
        private set;
    }

    public string[] CategoryNames {
        get;
        private set;
    }

    public Sprite[] CategorySprites {
        get;
        private set;
    }

    public List<StackData> Stacks {
        get;
        private set;
    }

    #endregion

    #region Private variables

    private string loadedUIThemeName = string.Empty;
    private string loadedBackgroundName = string.Empty;

    public string currentUIThemeName = string.Empty;
    public string currentBackgroundName = string.Empty;

    private Sprite[] uiThemeSprites;
    private Dictionary<string, Sprite> uiThemeSpriteDictionary;

    private Texture currentBackground;

    /// <summary>
    /// Localisation reference that GetCategoryName resolves for index -1, the all-stacks entry.
    /// </summary>
    private string allCategoriesString = "{locsheet:categoryName00}";

    #endregion

    #region Initialization

    public override void Awake() {

        base.Awake();

        // When the base singleton has marked this instance destroyed, no bundles are loaded for
        // it.
        if (destroyed)
            return;

        StacksBundle = AssetBundle.LoadFromFile(
            Path.Combine(Application.streamingAssetsPath, "stacks")
        );

        CategorySpritesBundle = AssetBundle.LoadFromFile(
            Path.Combine(Application.streamingAssetsPath, "categorysprites")
        );
        UIThemes = AssetBundle.LoadFromFile(
            Path.Combine(Application.streamingAssetsPath, "uithemes")
        );

        TileThemes = AssetBundle.LoadFromFile(
            Path.Combine(Application.streamingAssetsPath, "tilethemes")
        );

        System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
        watch.Start();
        BackgroundsBundle = AssetBundle.LoadFromFile(
            Path.Combine(Application.streamingAssetsPath, "background")
        );
        watch.Stop();

        // Only the stacks bundle is checked, and a failure is only logged; Awake carries on either
        // way.
        if (StacksBundle == null) {
            Debug.Log("Failed to load AssetBundle!");
        }

    }

    void Start() {
        LoadUITheme(SingletonBehaviour<ThemeManager>.Instance.CurrentUITheme.TextureName);
        // Stacks must be filled before LoadStackCategories, called from inside LoadStackData,
        // takes ranges out of it with GetRange.
        LoadStackData();
        LoadCategorySprites();
    }

    public Texture GetBackground(string name) {
        // Reloads from the bundle only when the name differs from the last one loaded; repeated
        // calls with the same name return the cached texture.
        if (loadedBackgroundName != name) {
            currentBackgroundName = name;
            currentBackground = BackgroundsBundle.LoadAsset<Texture>(currentBackgroundName);
            loadedBackgroundName = currentBackgroundName;
        }

        return currentBackground;
    }

    

    public void LoadUITheme(string name) {
        if (loadedUIThemeName != name) {
            currentUIThemeName = name;
            // Loads every Sprite sub-asset of the named theme and replaces the lookup dictionary,
            // so GetUISprite and GetPreviewTile see only this theme's sprites; two sprites with
            // the same name make Dictionary.Add throw.
            uiThemeSprites = UIThemes.LoadAssetWithSubAssets<Sprite>(currentUIThemeName);
            uiThemeSpriteDictionary = new Dictionary<string, Sprite>();

            foreach (Sprite sprite in uiThemeSprites) {
                uiThemeSpriteDictionary.Add(sprite.name, sprite);
            }
        }
    }

    public Texture2D LoadTileTexture(string name) {
        return TileThemes.LoadAsset<Texture2D>(name);
    }

    public Sprite[] LoadTileSprites(string name) {
        return TileThemes.LoadAssetWithSubAssets<Sprite>(name);
    }

    public Sprite GetUISprite(string name) {
        // Unknown names give null instead of throwing; the dictionary must already have been built
        // by LoadUITheme.
        if (uiThemeSpriteDictionary.ContainsKey(name))
            return uiThemeSpriteDictionary[name];

        return null;
    }

    public Sprite GetPreviewTile(int level) {
        // The key is built from the level, e.g. level 2 looks up "tile_preview_l2".
        if (uiThemeSpriteDictionary.ContainsKey("tile_preview_l" + level))
            return uiThemeSpriteDictionary["tile_preview_l" + level];

        return null;
    }

    private void LoadCategorySprites() {

        CategorySprites = CategorySpritesBundle.LoadAllAssets<Sprite>();
    }

    #endregion

    #region Stack Data Loading

    private void LoadStackData() {

        Stacks = new List<StackData>();

        StackData stack;
        // Stacks get only an index and a name here; their layout bytes are read later through
        // GetStackBytes.
        for (int i = 0; i < STACK_COUNT; i++) {

            stack = new StackData();
            stack.Index = i;
            stack.Name = "stack" + i;
            Stacks.Add(stack);

        }

        LoadStackCategories();


    }

    private void LoadStackCategories() {
        if (stackCategoriesFile == null)
            return;

        string startString = "{locsheet:categoryName";
        string endString = "}";

        // Both collections are created only after the null check above, so without
        // stackCategoriesFile they stay null.
        CategoryNames = new string[CATEGORY_COUNT];
        StacksByCategory = new Dictionary<int, List<StackData>>();

        // Starting at -1 adds the all-stacks list under key -1 besides the per-category keys.
        // Names are written only for i >= 0, e.g. i = 0 gives "{locsheet:categoryName01}" and i =
        // 13 gives "{locsheet:categoryName14}".
        for (int i = -1; i < CategoryNames.Length; i++) {
            if (i >= 0)
                CategoryNames[i] = startString + (i + 1).ToString("00") + endString;

            StacksByCategory.Add(i, GetStackListByCategory(i));
        }
    }

    private void SplitStacks() {
        int stackSize = 48 * 3 * 3;
        byte[] stack;

        for (int i = 0; i < STACK_COUNT; i++) {

            stack = new byte[stackSize];
            System.Array.Copy(defaultStacksData.bytes, i * 48 * 3 * 3, stack, 0, stackSize);
            File.WriteAllBytes("D:\\MockupProjects\\Mahjong17\\trunk\\Mahjong17\\Assets\\Resources\\Stacks\\stack_" + i + ".bytes", stack);

        }
    }

    #region Raw Stacks

    private TileData tempTileData;
    private byte[] tempRawStack;

    public List<TileData> GetRawStack(int id) {

        List<TileData> tileDataList = new List<TileData>();
        byte[] stack = PersistentSingleton<ResourceManager>.Instance.GetStackBytes("stack_" + id);

        // Each entry is three bytes, read as x, y and z.
        for(int i = 0; i < stack.Length; i+=3) {

            // Entries whose third byte is 5 or more are skipped. y is negated, so bytes 4, 2, 1
            // become position (4, -2, 1).
            if (stack[i + 2] < 5) {
                tileDataList.Add(new TileData(new Vector3(stack[i], -stack[i + 1], stack[i + 2])));
            }
        }

        return tileDataList;

    }

    /// <summary>
    /// Lazy form of GetRawStack that yields bare positions without building a list. The bytes sit
    /// in the shared tempRawStack field, which GetStackTileCount also assigns; calling it
    /// mid-enumeration switches the bytes this iterator reads.
    /// </summary>
    public IEnumerable<Vector3> RawStackEnumerable(int id) {
        tempRawStack = GetStackBytes("stack_" + id);
        for (int i = 0; i < tempRawStack.Length; i += 3) {
            if (tempRawStack[i + 2] < 5) {
                Vector3 pos;
                pos.x = tempRawStack[i];
                pos.y = -tempRawStack[i + 1];
                pos.z = tempRawStack[i + 2];
                yield return pos;
            }
        }
    }

    public int GetStackTileCount(int id) {
        tempRawStack = GetStackBytes("stack_" + id);
        int tilecount = 0;

        // Uses the same third-byte filter as GetRawStack, so the count matches the number of tiles
        // that method returns for the same id.
        for (int i = 0; i < tempRawStack.Length; i += 3) {

            if (tempRawStack[i + 2] < 5)
                tilecount++;
        }

        return tilecount;
    }

    public byte[] GetStackBytes(string name) {
        // LoadAsset returns null for a name missing from the bundle, so an unknown name ends in a
        // NullReferenceException here.
        return StacksBundle.LoadAsset<TextAsset>(name).bytes;
    }

    #endregion

    #region Public methods

    public string GetCategoryName(int index) {
        if(index >= CategoryNames.Length) {
            return null;
        }

        if (index == -1)
            return SheetManager.GetTextFromReference(allCategoriesString);

        return SheetManager.GetTextFromReference(CategoryNames[index]);
    }

    public Sprite GetCategorySprite(int index) {
        // Order follows LoadAllAssets on the bundle; indexes at or past the end give null.
        if(index < CategorySprites.Length) {
            return CategorySprites[index];
        }

        return null;
    }

    public int GetCategoryIndex(int stackIndex) {

        // Adds each category's size to a running end, starting at category 0, and returns the
        // first category whose end passes stackIndex. With the built-in sizes, stack 15 gives
        // category 1 (ends 11, then 101). Stacks past the summed sizes give -1. Start indexes are
        // not read, so the categories are taken as contiguous from 0.
        int index = 0;
        for(int i = 0; i < CategoryNames.Length; i++) {

            index += GetCategorySize(i);

            if(stackIndex < index) {
                return i; 
            }
        }

        return -1;

    }

    public int GetCategorySize(int categoryIndex) {

        // Settings are used only when CategoryCounts has an entry for the index; -1 then always
        // gives STACK_COUNT. CategoryStartIndexes is indexed with the same value, so it must be at
        // least as long.
        if (categorySettings != null && categorySettings.CategoryCounts != null && categorySettings.CategoryCounts.Count > categoryIndex) {
            if (categoryIndex < 0)
                return STACK_COUNT;
            int size = categorySettings.CategoryCounts[categoryIndex];
            if (size > STACK_COUNT - categorySettings.CategoryStartIndexes[categoryIndex])
                size = STACK_COUNT - categorySettings.CategoryStartIndexes[categoryIndex];

            return size;
        }

        // Built-in layout: category 0 has 11 stacks, 1 has 90, every later one 100, and -1 covers
        // all.
        int catSize = 100;
        switch(categoryIndex) {
            case -1: // all
                catSize = STACK_COUNT;
                break;
            case 0:
                catSize = 11;
                break;
            case 1:
                catSize = 90;
                break;
            default:
                catSize = 100;
                break;
        }

        // Keeps start + size within STACK_COUNT: category 12 starts at 1101 and keeps 100, while
        // category 13 starts at 1201 and is cut to 0.
        if (catSize > STACK_COUNT - GetCategoryStartIndex(categoryIndex))
            catSize = STACK_COUNT - GetCategoryStartIndex(categoryIndex);

        return catSize;

    }

    public int GetCategoryStartIndex(int categoryIndex) {

        if (categorySettings != null && categorySettings.CategoryStartIndexes != null && categorySettings.CategoryStartIndexes.Count > categoryIndex) {
            if (categoryIndex < 0) return 0;
            return categorySettings.CategoryStartIndexes[categoryIndex];
        }
        
        // Matches the built-in sizes so each range starts where the previous ends: 0 covers 0..10,
        // 1 starts at 11, 2 at (2 - 1) * 100 + 1 = 101.
        switch(categoryIndex) {
            case -1: // all
                return 0;
            case 0:
                return 0;
            case 1:
                return 11;
            default:
                return (categoryIndex - 1) * 100 + 1;
        }
    }

    List<StackData> GetStackListByCategory(int categoryIndex) {
        int startindex = GetCategoryStartIndex(categoryIndex);
        int size = GetCategorySize(categoryIndex);

        // GetRange throws if start + size passes Stacks.Count, which the clamp in GetCategorySize
        // rules out whenever the start is at most STACK_COUNT.
        return Stacks.GetRange(startindex, size);
    }

    public bool IsStacksCategoryComplete(int stackIndex) {
        return IsCategoryCompleted(GetCategoryIndex(stackIndex));
    }

    public bool IsCategoryCompleted(int categoryIndex) {
        List<StackData> categoryStacks = GetStacksByCategory(categoryIndex);
        // An empty category counts as complete, since 0 finished equals 0 stacks.
        int finishedCount = categoryStacks.Count(s => s.Stats.Finished);
        return finishedCount == categoryStacks.Count;
    }

    public List<StackData> GetStacksByCategory(int categoryIndex = -1) {
        // The default -1 returns all stacks; keys outside -1 to CATEGORY_COUNT - 1 throw
        // KeyNotFoundException.
        return StacksByCategory[categoryIndex];
    }

    #endregion
    #endregion
}

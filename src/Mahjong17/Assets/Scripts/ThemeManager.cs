/*
 * Holds the selected tile, UI, background and music theme indices over the lists in ThemeSettings.
 * Awake applies the indices stored in SaveManager's settings, so SaveManager must have loaded its
 * data first. Each Change method wraps the index by the list length, writes it back to those
 * settings and notifies listeners or other managers. Tile textures and sprites are loaded lazily
 * from ResourceManager when first needed after the tile theme's texture name changes. In game,
 * Update refreshes the stack's tileset whenever the tile index differs from the one last applied.
 */
using UnityEngine;
using System.Collections;

public class ThemeManager : SingletonBehaviour<ThemeManager> {


	[SerializeField]
	private ThemeSettings
		ThemeSettings;

    #region UI Theme materials

    public Material
        GradientMaterial;

    #endregion

    #region Tile Sprites

    [HideInInspector]
    public Sprite[]
		TileSprites;

    #endregion

    #region Tile Themes

    // tileset's texture
    public Texture2D
		TileTexture {
		// Every read runs LoadTileTextures first, so a changed tile theme is picked up without an
		// explicit reload.
		get {
			LoadTileTextures();
			return tileTexture;
		}
		private set {
			tileTexture = value;
		}
	}

	public event System.Action 
		TileThemeChanged;

    public TileTheme[]
        TileThemes {
        get {
            return ThemeSettings.TileThemes;
        }
    }

    // Current tileset theme
    public TileTheme
		CurrentTileTheme {
        get {
            // Clamps and stores the index, so an inspector value out of range or a negative modulo
            // result becomes valid: -1 % 3 is -1 and clamps to 0.
            TileThemeIndex = Mathf.Clamp(TileThemeIndex, 0, TileThemes.Length - 1);
            return TileThemes[TileThemeIndex];
        }
    }

	// previous tileset index used to compare with tileset index and only update the tileset if the index changed
	private int
		previousTileThemeIndex;

	private Texture2D
		tileTexture;

	public int
		TileThemeIndex;

	private string
		tileThemeName;

    #endregion

    #region UI themes

    public event System.Action
		UIThemeChanged;

	public UITheme[]
        UIThemes {
        get {
            return ThemeSettings.UIThemes;
        }
    }

    public UITheme
        CurrentUITheme {
        get {
            // Same clamp as the tile theme, applied to the UI theme list.
            UIThemeIndex = Mathf.Clamp(UIThemeIndex, 0, ThemeSettings.UIThemes.Length - 1);
            return ThemeSettings.UIThemes[UIThemeIndex];
        }
    }

    public int
		UIThemeIndex;

    #endregion

    #region Background themes

    public event System.Action
		BGThemeChanged;

	public BackgroundTheme[]
        BGThemes {
        get {
            return ThemeSettings.BGThemes;
        }
    }

    public BackgroundTheme
        CurrentBGTheme {
        get {
            BGThemeIndex = Mathf.Clamp(BGThemeIndex, 0, BGThemes.Length - 1);
            return BGThemes[BGThemeIndex];
        }
    }

    public int
		BGThemeIndex;

    #endregion

    #region Music Themes

    public MusicTheme[]
        MusicThemes {
        get {
            return ThemeSettings.MusicThemes;
        }
    }

    public MusicTheme
        CurrentMusicTheme {
        get {
            MusicThemeIndex = Mathf.Clamp(MusicThemeIndex, 0, MusicThemes.Length - 1);
            return MusicThemes[MusicThemeIndex];
        }
    }

    public int
		MusicThemeIndex;

	#endregion

	public override void Awake() {
		base.Awake();
		ChangeBGTheme(SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.BGTheme);
        ChangeUITheme(SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.UITheme);
        ChangeTileTheme(SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.TileTheme);
        ChangeMusicTheme(SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.MusicTheme);
	}

	void Start() {

    }

	void Update() {
		// Check if tileset theme index value has changed to update the theme visuals
		if (PersistentSingleton<GameManager>.Instance.CurrentGameState == GameManager.GameState.INGAME && TileThemeIndex != previousTileThemeIndex) {
			SingletonBehaviour<Stack>.Instance.RefreshTileset();
			previousTileThemeIndex = TileThemeIndex;
		}

		if (Input.GetKeyDown(KeyCode.PageUp)) {
			NextUITheme();
		}

		if (Input.GetKeyDown(KeyCode.PageDown)) {
			NextTileTheme();
		}
	}

	[ContextMenu("NextUITheme")]
	public void NextUITheme() {
		// The index is incremented before ChangeUITheme wraps it, so with 3 themes index 2 becomes
		// 3 and wraps to 0.
		ChangeUITheme(++UIThemeIndex);
	}

	[ContextMenu("NextBGTheme")]
	public void NextBGTheme() {
		ChangeBGTheme(++BGThemeIndex);
	}

	[ContextMenu("NextTileTheme")]
	public void NextTileTheme() {
		ChangeTileTheme(++TileThemeIndex);
	}

    [ContextMenu("NextMusicTheme")]
    public void NextMusicTheme() {
        ChangeMusicTheme(++MusicThemeIndex);
    }

    #region Change themes
    
    public void ChangeUITheme(int themeIndex) {
		// C# % keeps the sign, so a negative input stays negative until CurrentUITheme clamps it
		// to 0 below.
		UIThemeIndex = themeIndex % ThemeSettings.UIThemes.Length;
        SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.UITheme = UIThemeIndex;
       
        // ResourceManager rebuilds its UI sprite lookup before UIThemeChanged fires, so listeners
        // read the new theme's sprites.
        PersistentSingleton<ResourceManager>.Instance.LoadUITheme(CurrentUITheme.TextureName);

        if (UIThemeChanged != null){
			UIThemeChanged();
		}
	}

	public void ChangeBGTheme(int themeIndex) {

		BGThemeIndex = themeIndex % ThemeSettings.BGThemes.Length;
        SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.BGTheme = BGThemeIndex;
		if(BGThemeChanged != null) {
			BGThemeChanged();
		}

        // Outside of play the background snapshot is recreated right away; in game it is left as
        // it is.
        if (PersistentSingleton<GameManager>.Instance.CurrentGameState != GameManager.GameState.INGAME)
            PersistentSingleton<GameManager>.Instance.CreateBackgroundSnapshot(false);
    }
	
	public void ChangeTileTheme(int themeIndex) {

		TileThemeIndex = themeIndex % ThemeSettings.TileThemes.Length;
        SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.TileTheme = TileThemeIndex;
		// No texture is loaded here; TileTexture or GetTileSprite reload on their next use.
		if(TileThemeChanged != null) {
			TileThemeChanged();
		}
		
	}

	public void ChangeMusicTheme(int themeIndex) {
		
		MusicThemeIndex = themeIndex % MusicThemes.Length;
        SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.MusicTheme = MusicThemeIndex;
		// The new theme's music starts at once, including during Awake.
		AudioPlayer.PlayMusic(CurrentMusicTheme.SFXData);
		
	}

    #endregion

    #region Texture load

    public void LoadTileTextures() {

		// Texture names are compared rather than indices, so two themes sharing a texture skip the
		// reload.
		if (CurrentTileTheme.TextureName != tileThemeName) {
			TileTexture = PersistentSingleton<ResourceManager>.Instance.LoadTileTexture(CurrentTileTheme.TextureName);
			TileSprites = PersistentSingleton<ResourceManager>.Instance.LoadTileSprites(CurrentTileTheme.TextureName);

			tileThemeName = CurrentTileTheme.TextureName;
		}
	}

	public Sprite GetTileSprite(int index) {
		LoadTileTextures();

		// The index must be within the current tile sprites; out-of-range indices throw.
		return TileSprites[index];
	}

    #endregion
}

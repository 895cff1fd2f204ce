// The four scenes of the game (LOAD, MAIN, STACK, SOUND), built in script execution order as the Unity scenes held them.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// LoadScene and MainScene each make their own canvas. MainScene and StackScene each make their own
/// inactive Prefabs holder.
/// </summary>
public static class Scenes
{
    // The loading scene's splash, for the screen printer while it shows.
    public static AnimatedUIElement Splash;

    private static Transform Canvas(string name)
    {
        // Sized 1920 by 1080 and set to camera space. MainScene assigns the UI camera afterwards;
        // the loading canvas gets no camera here.
        GameObject go = Builder.Ui(name, null, 1920f, 1080f);
        go.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        return go.transform;
    }

    private static Camera Camera(string name, float size, int depth)
    {
        Camera camera = Builder.Add<Camera>(name);
        camera.orthographic = true;
        camera.orthographicSize = size;
        camera.depth = depth;
        // Every camera sits at z = -10 and keeps the default orientation.
        camera.transform.position = new Vector3(0f, 0f, -10f);
        return camera;
    }

    // The persistent audio player with the menu and game music and the button sounds.
    public static void Audio()
    {
        AudioPlayer audio = Builder.Add<AudioPlayer>("AudioPlayer");
        var music = new System.Collections.Generic.List<AudioClip>();
        // Three in-game tracks, Audio/ingame_0 to Audio/ingame_2.
        for (int i = 0; i < 3; i++)
            music.Add(Resources.Load<AudioClip>("Audio/ingame_" + i));
        // The button sounds come from the cached GameData.SFX. That is the same instance
        // ResourceManager later gets in MainScene.
        Builder.Set(audio, "mainMenuMusic", Resources.Load<AudioClip>("Audio/menu"), "inGameMusic", music,
            "sfxButtonPress", GameData.SFX.UIButtonPressed, "sfxButtonHover", GameData.SFX.UIButtonOver, "startSfxCount", 2);
    }

    public static void LoadScene()
    {
        // The audio player is the first object the loading scene makes.
        Audio();
        Transform canvas = Canvas("LoadingCanvas");
        GameObject splash = Builder.Animated(Builder.Ui("Splash", canvas, 1920f, 1080f));
        // Kept in the static Splash and also handed to SceneLoader.
        Splash = splash.AddComponent<AnimatedUIElement>();
        Builder.Text(splash.transform, "Title", "labelTitle");
        Builder.Text(splash.transform, "Loading", "labelLoading");
        Builder.Set(Builder.Add<SceneLoader>("SceneLoader"), "splash", Splash);
    }

    public static void MainScene()
    {
        Transform holder = Builder.Holder("Prefabs");
        Transform canvas = Canvas("Canvas");

        // Depth orders the cameras: the background at -1 draws first, the main camera at 0 next,
        // and the UI camera at 1 last, on top.
        Camera main = Camera("Main Camera", 8f, 0);
        main.tag = "MainCamera";
        main.gameObject.AddComponent<Blur>();
        Camera background = Camera("Background Camera", 8f, -1);
        Builder.Set(background.gameObject.AddComponent<BackgroundCamera>(), "MainCamera", main);
        Camera ui = Camera("UI Camera", 5.4f, 1);
        // The main canvas renders through the UI camera.
        canvas.GetComponent<Canvas>().worldCamera = ui;

        GameObject snapshot = Builder.Ui("BackgroundSnapshot", canvas, 1920f, 1080f);
        snapshot.AddComponent<CanvasGroup>();
        BackgroundSnapshot backgroundSnapshot = snapshot.AddComponent<BackgroundSnapshot>();
        Builder.Set(backgroundSnapshot, "previousImage", Builder.Ui<RawImage>("Previous", snapshot.transform, 1920f, 1080f),
            "currentImage", Builder.Ui<RawImage>("Current", snapshot.transform, 1920f, 1080f));

        CameraScript cameraScript = Builder.Add<CameraScript>("CameraScript");
        Builder.Set(cameraScript, "MainCamera", main, "BackgroundCamera", background, "UICamera", ui, "BackgroundSnapshot", backgroundSnapshot);

        // One SocialSettings instance goes to both GameManager and RankedManager.
        SocialSettings social = GameData.Social();
        Builder.Set(Builder.Add<GameManager>("GameManager"), "CameraScript", cameraScript, "gameSettings", GameData.Game(), "socialSettings", social);
        Builder.Set(Builder.Add<AchievementManager>("AchievementManager"), "settings", GameData.Achievements());
        // These categories are a separate asset from the one Screens builds for category previews,
        // though they hold the same numbers.
        Builder.Set(Builder.Add<ResourceManager>("ResourceManager"), "stackCategoriesFile", Resources.Load<TextAsset>("DataFilesList"),
            "categorySettings", GameData.Categories(), "SFXSettings", GameData.SFX);
        Builder.Add<SaveManager>("SaveManager");
        Builder.Set(Builder.Add<ProgressionManager>("ProgressionManager"), "progressionSettings", GameData.Progression());
        RankedManager ranked = Builder.Set(Builder.Add<RankedManager>("RankedManager"), "socialSettings", social);
        Builder.Set(Builder.Add<ThemeManager>("ThemeManager"), "ThemeSettings", GameData.Themes(), "GradientMaterial", new Material((Shader)null) { name = "Gradient" });
        Builder.Add<AnalyticsManager>("AnalyticsManager");
        Builder.Add<IAPManager>("IAPManager");
        Builder.Add<UnityAdsManager>("UnityAdsManager");
        Builder.Set(Builder.Add<EffectManager>("EffectManager"), "fxSettings", GameData.Fx(holder), "uiRoot", canvas);

        StackPreview preview = Builder.Add<StackPreview>("StackPreview");
        // The preview rig sits 1000 units along x, apart from the objects at the origin. Its
        // camera is a child, so it moves with the rig.
        preview.transform.position = new Vector3(1000f, 0f, 0f);
        Camera previewCamera = Builder.Add<Camera>("PreviewCamera", preview.transform);
        previewCamera.orthographic = true;
        // The preview tile template lives under the inactive holder, like the effect prefabs.
        preview.previewTilePrefab = Prefabs.PreviewTile(holder);
        preview.tileSize = new Vector2(0.94f, 1.19f);
        preview.layerOffset = new Vector2(-0.08f, 0.08f);

        Builder.Add<EventSystem>("EventSystem");

        // The screens are built last because they need the cameraScript, the RankedManager and the
        // holder made above. Their array goes to ScreenManager in creation order.
        UIScreen[] screens = Screens.Build(canvas, holder, cameraScript, ranked);
        Builder.Set(Builder.Add<ScreenManager>("ScreenManager"), "startUpScreenIndex", -1, "screens", screens);
    }

    public static void StackScene()
    {
        // The stack scene makes its own inactive holder for the tile, hover and selection
        // templates.
        Transform holder = Builder.Holder("Prefabs");
        Builder.Set(Builder.Add<Stack>("Stack"), "tilePrefab", Prefabs.Tile(holder));
        BoardManager board = Builder.Add<BoardManager>("BoardManager");
        board.TileHoverPrefab = Prefabs.Sprite(holder, "TileHover");
        board.TileSelectionPrefab = Prefabs.Selection(holder);

        TilePointer pointer = Builder.Add<TilePointer>("TilePointer");
        // One selector object is shared: TilePointer gets it as selectorObject and
        // BoardInputManager gets it as targetObject.
        GameObject selector = Builder.Add<SpriteRenderer>("PointerSelector").gameObject;
        Builder.Set(pointer, "selectorObject", selector);
        Builder.Set(Builder.Add<BoardInputManager>("BoardInputManager"), "tilePointer", pointer, "targetObject", selector);

        GameObject background = Builder.Go("Background");
        // The background sits at z = 20, well behind the board.
        background.transform.position = new Vector3(0f, 0f, 20f);
        Transform front = Builder.Go("FrontPoint", background.transform).transform;
        // Two layers under FrontPoint, each with its own named material.
        foreach (string layer in new[] { "NearLayer", "FarLayer" })
            Builder.Add<SkinnedMeshRenderer>(layer, front).material = new Material((Shader)null) { name = layer };
        MeshRenderer flat = Builder.Add<MeshRenderer>("StaticBackground", background.transform);
        flat.material = new Material((Shader)null) { name = "Background" };
        // Paralax receives the front point that holds the layers, plus the flat background
        // renderer.
        Paralax paralax = background.AddComponent<Paralax>();
        paralax.frontPoint = front;
        paralax.staticBackgroundObject = flat;
    }
}

// The four scenes of the game (LOAD, MAIN, STACK, SOUND), built in script execution order as the Unity scenes held them.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
    // The loading scene's splash, for the screen printer while it shows.
    public static AnimatedUIElement Splash;

    private static Transform Canvas(string name)
    {
        GameObject go = B.Ui(name, null, 1920f, 1080f);
        go.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        return go.transform;
    }

    private static Camera Camera(string name, float size, int depth)
    {
        Camera camera = B.Add<Camera>(name);
        camera.orthographic = true;
        camera.orthographicSize = size;
        camera.depth = depth;
        camera.transform.position = new Vector3(0f, 0f, -10f);
        return camera;
    }

    // The persistent audio player with the menu and game music and the button sounds.
    public static void Audio()
    {
        AudioPlayer audio = B.Add<AudioPlayer>("AudioPlayer");
        var music = new System.Collections.Generic.List<AudioClip>();
        for (int i = 0; i < 3; i++)
            music.Add(Resources.Load<AudioClip>("Audio/ingame_" + i));
        B.Set(audio, "mainMenuMusic", Resources.Load<AudioClip>("Audio/menu"), "inGameMusic", music,
            "sfxButtonPress", GameData.SFX.UIButtonPressed, "sfxButtonHover", GameData.SFX.UIButtonOver, "startSfxCount", 2);
    }

    public static void LoadScene()
    {
        Audio();
        Transform canvas = Canvas("LoadingCanvas");
        GameObject splash = B.Animated(B.Ui("Splash", canvas, 1920f, 1080f));
        Splash = splash.AddComponent<AnimatedUIElement>();
        B.Text(splash.transform, "Title", "labelTitle");
        B.Text(splash.transform, "Loading", "labelLoading");
        B.Set(B.Add<SceneLoader>("SceneLoader"), "splash", Splash);
    }

    public static void MainScene()
    {
        Transform holder = B.Holder("Prefabs");
        Transform canvas = Canvas("Canvas");

        Camera main = Camera("Main Camera", 8f, 0);
        main.tag = "MainCamera";
        main.gameObject.AddComponent<Blur>();
        Camera background = Camera("Background Camera", 8f, -1);
        B.Set(background.gameObject.AddComponent<BackgroundCamera>(), "MainCamera", main);
        Camera ui = Camera("UI Camera", 5.4f, 1);
        canvas.GetComponent<Canvas>().worldCamera = ui;

        GameObject snapshot = B.Ui("BackgroundSnapshot", canvas, 1920f, 1080f);
        snapshot.AddComponent<CanvasGroup>();
        BackgroundSnapshot backgroundSnapshot = snapshot.AddComponent<BackgroundSnapshot>();
        B.Set(backgroundSnapshot, "previousImage", B.Ui<RawImage>("Previous", snapshot.transform, 1920f, 1080f),
            "currentImage", B.Ui<RawImage>("Current", snapshot.transform, 1920f, 1080f));

        CameraScript cameraScript = B.Add<CameraScript>("CameraScript");
        B.Set(cameraScript, "MainCamera", main, "BackgroundCamera", background, "UICamera", ui, "BackgroundSnapshot", backgroundSnapshot);

        SocialSettings social = GameData.Social();
        B.Set(B.Add<GameManager>("GameManager"), "CameraScript", cameraScript, "gameSettings", GameData.Game(), "socialSettings", social);
        B.Set(B.Add<AchievementManager>("AchievementManager"), "settings", GameData.Achievements());
        B.Set(B.Add<ResourceManager>("ResourceManager"), "stackCategoriesFile", Resources.Load<TextAsset>("DataFilesList"),
            "categorySettings", GameData.Categories(), "SFXSettings", GameData.SFX);
        B.Add<SaveManager>("SaveManager");
        B.Set(B.Add<ProgressionManager>("ProgressionManager"), "progressionSettings", GameData.Progression());
        RankedManager ranked = B.Set(B.Add<RankedManager>("RankedManager"), "socialSettings", social);
        B.Set(B.Add<ThemeManager>("ThemeManager"), "ThemeSettings", GameData.Themes(), "GradientMaterial", new Material((Shader)null) { name = "Gradient" });
        B.Add<AnalyticsManager>("AnalyticsManager");
        B.Add<IAPManager>("IAPManager");
        B.Add<UnityAdsManager>("UnityAdsManager");
        B.Set(B.Add<EffectManager>("EffectManager"), "fxSettings", GameData.Fx(holder), "uiRoot", canvas);

        StackPreview preview = B.Add<StackPreview>("StackPreview");
        preview.transform.position = new Vector3(1000f, 0f, 0f);
        Camera previewCamera = B.Add<Camera>("PreviewCamera", preview.transform);
        previewCamera.orthographic = true;
        preview.previewTilePrefab = Prefabs.PreviewTile(holder);
        preview.tileSize = new Vector2(0.94f, 1.19f);
        preview.layerOffset = new Vector2(-0.08f, 0.08f);

        B.Add<EventSystem>("EventSystem");

        UIScreen[] screens = Screens.Build(canvas, holder, cameraScript, ranked);
        B.Set(B.Add<ScreenManager>("ScreenManager"), "startUpScreenIndex", -1, "screens", screens);
    }

    public static void StackScene()
    {
        Transform holder = B.Holder("Prefabs");
        B.Set(B.Add<Stack>("Stack"), "tilePrefab", Prefabs.Tile(holder));
        BoardManager board = B.Add<BoardManager>("BoardManager");
        board.TileHoverPrefab = Prefabs.Sprite(holder, "TileHover");
        board.TileSelectionPrefab = Prefabs.Selection(holder);

        TilePointer pointer = B.Add<TilePointer>("TilePointer");
        GameObject selector = B.Add<SpriteRenderer>("PointerSelector").gameObject;
        B.Set(pointer, "selectorObject", selector);
        B.Set(B.Add<BoardInputManager>("BoardInputManager"), "tilePointer", pointer, "targetObject", selector);

        GameObject background = B.Go("Background");
        background.transform.position = new Vector3(0f, 0f, 20f);
        Transform front = B.Go("FrontPoint", background.transform).transform;
        foreach (string layer in new[] { "NearLayer", "FarLayer" })
            B.Add<SkinnedMeshRenderer>(layer, front).material = new Material((Shader)null) { name = layer };
        MeshRenderer flat = B.Add<MeshRenderer>("StaticBackground", background.transform);
        flat.material = new Material((Shader)null) { name = "Background" };
        Paralax paralax = background.AddComponent<Paralax>();
        paralax.frontPoint = front;
        paralax.staticBackgroundObject = flat;
    }
}

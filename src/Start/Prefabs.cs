// The game's prefabs, built as the Unity project's .prefab files held them and kept under inactive holders.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each builder places its object under the holder it is given. The ones that wire button listeners
/// turn Builder.BuildingPrefab on while they build and off again at the end.
/// </summary>
public static class Prefabs
{
    public static SpriteRenderer Sprite(Transform holder, string name)
    {
        return Builder.Add<SpriteRenderer>(name, holder);
    }

    public static ParticleSystem Particles(Transform holder, string name, bool themed = false)
    {
        GameObject go = Builder.Go(name, holder);
        ParticleSystem particles = go.AddComponent<ParticleSystem>();
        // The check keeps a second renderer from being added when adding the ParticleSystem has
        // already brought one.
        if (go.GetComponent<ParticleSystemRenderer>() == null)
            go.AddComponent<ParticleSystemRenderer>();
        // Themed particles get a ParticleTextureReplacer. GameData.Fx asks for this only on the
        // remove and last-removed effects.
        if (themed)
            go.AddComponent<ParticleTextureReplacer>();
        return particles;
    }

    // A tile: its sprite, a shadow, the centre of its face and the collider that the pointer and the mouse hit.
    public static GameObject Tile(Transform holder)
    {
        GameObject go = Builder.Go("Tile", holder);
        // The tag and the layer go on the root object, which is the one that carries the
        // BoxCollider2D.
        go.tag = "Tile";
        go.layer = 8;
        go.AddComponent<SpriteRenderer>();
        SpriteRenderer shadow = Sprite(go.transform, "Shadow");
        // The shadow sits 0.08 to the right of and below the tile, and 0.01 further along z than
        // the tile's face.
        shadow.transform.localPosition = new Vector3(0.08f, -0.08f, 0.01f);
        // An empty child that Tile receives as its center.
        Transform center = Builder.Go("Center", go.transform).transform;
        BoxCollider2D collider = go.AddComponent<BoxCollider2D>();
        // The same shadow goes to Tile as a GameObject and to TileAnimation as a SpriteRenderer,
        // so both components act on one object.
        Builder.Set(go.AddComponent<Tile>(), "TileShadow", shadow.gameObject, "center", center, "interactionCollider", collider,
            "notSelectableColor", new Color(0.7f, 0.7f, 0.7f, 1f));
        Builder.Set(go.AddComponent<TileAnimation>(), "tileShadow", shadow);
        return go;
    }

    public static SpriteRenderer Selection(Transform holder)
    {
        // The glow is a child of the selection sprite, so it moves and toggles with it.
        SpriteRenderer selection = Sprite(holder, "TileSelection");
        Sprite(selection.transform, "SelectionGlow");
        return selection;
    }

    public static PreviewTile PreviewTile(Transform holder)
    {
        GameObject go = Builder.Go("PreviewTile", holder);
        go.AddComponent<SpriteRenderer>();
        return go.AddComponent<PreviewTile>();
    }

    // UI templates: an Animator for the containers' delayed activation, persistent listeners for Instantiate.
    private static GameObject Element(Transform holder, string name, float width, float height)
    {
        // Every UI template gets the shared UI controller and a CanvasGroup, so a container's
        // UIDelayedActivator can trigger it like any other animated child.
        return Builder.Animated(Builder.Ui(name, holder, width, height));
    }

    public static PopupElement Popup(Transform holder)
    {
        GameObject go = Element(holder, "Popup", 400f, 120f);
        // Nothing here adds a listener, so BuildingPrefab stays off.
        return Builder.Set(go.AddComponent<PopupElement>(), "HeaderText", Builder.Text(go.transform, "Header"), "ContentText", Builder.Text(go.transform, "Content"));
    }

    public static CategorySelector Category(Transform holder)
    {
        // Set before Builder.On so that the click listener is persistent and each Instantiate'd
        // copy calls its own selector. It must be reset at the end; otherwise every later
        // Builder.On call elsewhere would also add persistent listeners.
        Builder.BuildingPrefab = true;
        GameObject go = Element(holder, "Category", 300f, 400f);
        CategorySelector selector = go.AddComponent<CategorySelector>();
        Builder.On(go.AddComponent<Button>().onClick, selector.OnClick);
        Transform t = go.transform;
        // The all-categories, completed and not-completed objects are plain children that the
        // selector receives as fields.
        GameObject all = Builder.Ui("AllCategories", t);
        Builder.Image(all.transform, "AllIcon");
        GameObject on = Builder.Ui("Completed", t);
        Builder.Text(on.transform, "CompletedLabel", "labelCompleted");
        GameObject off = Builder.Ui("NotCompleted", t);
        StackPreviewImage preview = Builder.Ui("Preview", t, 280f, 200f).AddComponent<StackPreviewImage>();
        Builder.Set(selector, "categoryNameText", Builder.Text(t, "Name"), "categoryImage", Builder.Image(t, "Icon"), "previewImage", preview,
            "solvedCounter", Builder.Text(t, "Solved"), "progressSlider", Builder.Radial(t, "Progress"),
            "completedOnObject", on, "completedOffObject", off, "allCategoryObject", all);
        Builder.BuildingPrefab = false;
        return selector;
    }

    public static StackPreviewElement Stack(Transform holder)
    {
        // Same pattern as Category: the play listener is persistent while the template is built,
        // and the flag is reset before returning.
        Builder.BuildingPrefab = true;
        GameObject go = Element(holder, "Stack", 300f, 300f);
        StackPreviewElement element = go.AddComponent<StackPreviewElement>();
        Builder.On(go.AddComponent<Button>().onClick, element.OnButton_Play);
        Transform t = go.transform;
        GameObject locked = Builder.Ui("Locked", t);
        Builder.Text(locked.transform, "LockedLabel", "labelLocked");
        Builder.Set(element, "preview", Builder.Ui<RawImage>("Preview", t, 280f, 200f), "stackName", Builder.Text(t, "Name"), "bestTimeText", Builder.Text(t, "BestTime"),
            "finishedIcon", Builder.Image(t, "Finished", 32f, 32f).gameObject, "rankedIcon", Builder.Image(t, "Ranked", 32f, 32f).gameObject,
            "favouriteIcon", Builder.Image(t, "Favourite", 32f, 32f).gameObject, "lockedParent", locked);
        Builder.BuildingPrefab = false;
        return element;
    }

    public static Placeholder Placeholder(Transform holder)
    {
        // A plain slot with the same 300 by 300 size as a stack template.
        return Builder.Ui<Placeholder>("Slot", holder, 300f, 300f);
    }

    public static ThemeSelector Theme(Transform holder)
    {
        Builder.BuildingPrefab = true;
        GameObject go = Element(holder, "Theme", 300f, 300f);
        // This template also carries its own UIDelayedActivator. That activator skips the Animator
        // on its own object and triggers only animated children.
        go.AddComponent<MS.UIDelayedActivator>();
        ThemeSelector selector = go.AddComponent<ThemeSelector>();
        Builder.On(go.AddComponent<Button>().onClick, selector.OnClick);
        Transform t = go.transform;
        GameObject bg = Builder.Ui("Background", t), ui = Builder.Ui("Interface", t), tiles = Builder.Ui("Tiles", t), music = Builder.Ui("Music", t);
        // Five tile preview images, PreviewTile0 to PreviewTile4, each 60 by 76. They match the
        // five preview sprites of each tile theme.
        for (int i = 0; i < 5; i++)
            Builder.Image(tiles.transform, "PreviewTile" + i, 60f, 76f);
        GameObject selected = Builder.Ui("Selected", t);
        Builder.Text(selected.transform, "SelectedLabel", "labelSelected");
        Builder.Set(selector, "bgPreviewImage", Builder.Image(bg.transform, "BackgroundPreview"), "uiPreviewImage", Builder.Image(ui.transform, "InterfacePreview"),
            "musicPreviewImage", Builder.Image(music.transform, "MusicPreview"), "selectionObject", selected, "lockedObject", Builder.Ui("Locked", t),
            "bgThemeObject", bg, "uiThemeObject", ui, "tileThemeObject", tiles, "musicThemeObject", music, "headerText", Builder.Text(t, "Header"));
        Builder.BuildingPrefab = false;
        return selector;
    }

    public static AchievementSelector Achievement(Transform holder)
    {
        // This template gets a Selectable instead of a Button and adds no listener, so
        // BuildingPrefab is left untouched.
        GameObject go = Element(holder, "Achievement", 300f, 400f);
        AchievementSelector selector = go.AddComponent<AchievementSelector>();
        go.AddComponent<Selectable>();
        Transform t = go.transform;
        GameObject completed = Builder.Ui("Completed", t), locked = Builder.Ui("Locked", t);
        Builder.Text(completed.transform, "CompletedLabel", "labelCompleted");
        Builder.Text(locked.transform, "LockedLabel", "labelLocked");
        Builder.Set(selector, "nameText", Builder.Text(t, "Name"), "descriptionText", Builder.Text(t, "Description"), "progressText", Builder.Text(t, "Progress"),
            "counterText", Builder.Text(t, "Counter"), "levelText", Builder.Text(t, "Level"), "progress", Builder.Radial(t, "ProgressRing"),
            "image", Builder.Image(t, "Icon"), "completedState", completed, "lockedState", locked);
        return selector;
    }

    // A score line of a leaderboard, kept inactive inside its list (LeaderboardsUI copies it there).
    public static ScoreElement Score(Transform list)
    {
        GameObject go = Builder.Ui("Score", list, 600f, 40f, false);
        Transform t = go.transform;
        // The player indicator is a child carrying the You label, and ScoreElement receives it as
        // playerIndicator.
        GameObject player = Builder.Ui("You", t);
        Builder.Text(player.transform, "YouLabel", "labelYou");
        return Builder.Set(go.AddComponent<ScoreElement>(), "rankText", Builder.Text(t, "Rank"), "scoreText", Builder.Text(t, "Time"),
            "nameText", Builder.Text(t, "Player"), "playerIndicator", player);
    }
}

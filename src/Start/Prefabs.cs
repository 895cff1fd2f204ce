// The game's prefabs, built as the Unity project's .prefab files held them and kept under inactive holders.
using UnityEngine;
using UnityEngine.UI;

public static class Prefabs
{
    public static SpriteRenderer Sprite(Transform holder, string name)
    {
        return B.Add<SpriteRenderer>(name, holder);
    }

    public static ParticleSystem Particles(Transform holder, string name, bool themed = false)
    {
        GameObject go = B.Go(name, holder);
        ParticleSystem particles = go.AddComponent<ParticleSystem>();
        if (go.GetComponent<ParticleSystemRenderer>() == null)
            go.AddComponent<ParticleSystemRenderer>();
        if (themed)
            go.AddComponent<ParticleTextureReplacer>();
        return particles;
    }

    // A tile: its sprite, a shadow, the centre of its face and the collider that the pointer and the mouse hit.
    public static GameObject Tile(Transform holder)
    {
        GameObject go = B.Go("Tile", holder);
        go.tag = "Tile";
        go.layer = 8;
        go.AddComponent<SpriteRenderer>();
        SpriteRenderer shadow = Sprite(go.transform, "Shadow");
        shadow.transform.localPosition = new Vector3(0.08f, -0.08f, 0.01f);
        Transform center = B.Go("Center", go.transform).transform;
        BoxCollider2D collider = go.AddComponent<BoxCollider2D>();
        B.Set(go.AddComponent<Tile>(), "TileShadow", shadow.gameObject, "center", center, "interactionCollider", collider,
            "notSelectableColor", new Color(0.7f, 0.7f, 0.7f, 1f));
        B.Set(go.AddComponent<TileAnimation>(), "tileShadow", shadow);
        return go;
    }

    public static SpriteRenderer Selection(Transform holder)
    {
        SpriteRenderer selection = Sprite(holder, "TileSelection");
        Sprite(selection.transform, "SelectionGlow");
        return selection;
    }

    public static PreviewTile PreviewTile(Transform holder)
    {
        GameObject go = B.Go("PreviewTile", holder);
        go.AddComponent<SpriteRenderer>();
        return go.AddComponent<PreviewTile>();
    }

    // UI templates: an Animator for the containers' delayed activation, persistent listeners for Instantiate.
    private static GameObject Element(Transform holder, string name, float width, float height)
    {
        return B.Animated(B.Ui(name, holder, width, height));
    }

    public static PopupElement Popup(Transform holder)
    {
        GameObject go = Element(holder, "Popup", 400f, 120f);
        return B.Set(go.AddComponent<PopupElement>(), "HeaderText", B.Text(go.transform, "Header"), "ContentText", B.Text(go.transform, "Content"));
    }

    public static CategorySelector Category(Transform holder)
    {
        B.Prefab = true;
        GameObject go = Element(holder, "Category", 300f, 400f);
        CategorySelector selector = go.AddComponent<CategorySelector>();
        B.On(go.AddComponent<Button>().onClick, selector.OnClick);
        Transform t = go.transform;
        GameObject all = B.Ui("AllCategories", t);
        B.Image(all.transform, "AllIcon");
        GameObject on = B.Ui("Completed", t);
        B.Text(on.transform, "CompletedLabel", "labelCompleted");
        GameObject off = B.Ui("NotCompleted", t);
        StackPreviewImage preview = B.Ui("Preview", t, 280f, 200f).AddComponent<StackPreviewImage>();
        B.Set(selector, "categoryNameText", B.Text(t, "Name"), "categoryImage", B.Image(t, "Icon"), "previewImage", preview,
            "solvedCounter", B.Text(t, "Solved"), "progressSlider", B.Radial(t, "Progress"),
            "completedOnObject", on, "completedOffObject", off, "allCategoryObject", all);
        B.Prefab = false;
        return selector;
    }

    public static StackPreviewElement Stack(Transform holder)
    {
        B.Prefab = true;
        GameObject go = Element(holder, "Stack", 300f, 300f);
        StackPreviewElement element = go.AddComponent<StackPreviewElement>();
        B.On(go.AddComponent<Button>().onClick, element.OnButton_Play);
        Transform t = go.transform;
        GameObject locked = B.Ui("Locked", t);
        B.Text(locked.transform, "LockedLabel", "labelLocked");
        B.Set(element, "preview", B.Ui<RawImage>("Preview", t, 280f, 200f), "stackName", B.Text(t, "Name"), "bestTimeText", B.Text(t, "BestTime"),
            "finishedIcon", B.Image(t, "Finished", 32f, 32f).gameObject, "rankedIcon", B.Image(t, "Ranked", 32f, 32f).gameObject,
            "favouriteIcon", B.Image(t, "Favourite", 32f, 32f).gameObject, "lockedParent", locked);
        B.Prefab = false;
        return element;
    }

    public static Placeholder Placeholder(Transform holder)
    {
        return B.Ui<Placeholder>("Slot", holder, 300f, 300f);
    }

    public static ThemeSelector Theme(Transform holder)
    {
        B.Prefab = true;
        GameObject go = Element(holder, "Theme", 300f, 300f);
        go.AddComponent<MS.UIDelayedActivator>();
        ThemeSelector selector = go.AddComponent<ThemeSelector>();
        B.On(go.AddComponent<Button>().onClick, selector.OnClick);
        Transform t = go.transform;
        GameObject bg = B.Ui("Background", t), ui = B.Ui("Interface", t), tiles = B.Ui("Tiles", t), music = B.Ui("Music", t);
        for (int i = 0; i < 5; i++)
            B.Image(tiles.transform, "PreviewTile" + i, 60f, 76f);
        GameObject selected = B.Ui("Selected", t);
        B.Text(selected.transform, "SelectedLabel", "labelSelected");
        B.Set(selector, "bgPreviewImage", B.Image(bg.transform, "BackgroundPreview"), "uiPreviewImage", B.Image(ui.transform, "InterfacePreview"),
            "musicPreviewImage", B.Image(music.transform, "MusicPreview"), "selectionObject", selected, "lockedObject", B.Ui("Locked", t),
            "bgThemeObject", bg, "uiThemeObject", ui, "tileThemeObject", tiles, "musicThemeObject", music, "headerText", B.Text(t, "Header"));
        B.Prefab = false;
        return selector;
    }

    public static AchievementSelector Achievement(Transform holder)
    {
        GameObject go = Element(holder, "Achievement", 300f, 400f);
        AchievementSelector selector = go.AddComponent<AchievementSelector>();
        go.AddComponent<Selectable>();
        Transform t = go.transform;
        GameObject completed = B.Ui("Completed", t), locked = B.Ui("Locked", t);
        B.Text(completed.transform, "CompletedLabel", "labelCompleted");
        B.Text(locked.transform, "LockedLabel", "labelLocked");
        B.Set(selector, "nameText", B.Text(t, "Name"), "descriptionText", B.Text(t, "Description"), "progressText", B.Text(t, "Progress"),
            "counterText", B.Text(t, "Counter"), "levelText", B.Text(t, "Level"), "progress", B.Radial(t, "ProgressRing"),
            "image", B.Image(t, "Icon"), "completedState", completed, "lockedState", locked);
        return selector;
    }

    // A score line of a leaderboard, kept inactive inside its list (LeaderboardsUI copies it there).
    public static ScoreElement Score(Transform list)
    {
        GameObject go = B.Ui("Score", list, 600f, 40f, false);
        Transform t = go.transform;
        GameObject player = B.Ui("You", t);
        B.Text(player.transform, "YouLabel", "labelYou");
        return B.Set(go.AddComponent<ScoreElement>(), "rankText", B.Text(t, "Rank"), "scoreText", B.Text(t, "Time"),
            "nameText", B.Text(t, "Player"), "playerIndicator", player);
    }
}

// The start: project settings, the four scenes, the screen printer, and the text host on standard input.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.SceneManagement;

public static class Program
{
    // Declares the project settings, registers the scenes, opens scene 0 as a built game does, and runs a frame.
    public static void Boot()
    {
        // Layers Tiles0 to Tiles4 take indexes 8 to 12 (i of 3 gives Tiles3 on 11), leaving 13 for
        // ExcludedFromSnapshot.
        for (int i = 0; i < 5; i++)
            Engine.DeclareLayer("Tiles" + i, 8 + i);
        Engine.DeclareLayer("ExcludedFromSnapshot", 13);
        Engine.DeclareTag("Tile");
        Engine.DeclareTag("MainCamera");
        InputState.MapButton("Shuffle", KeyCode.R);
        InputState.MapButton("Undo", KeyCode.U);

        // Scene indexes come from the Scene enum, so index 0, LOAD, is the scene opened below.
        SceneManager.RegisterScene((int)Scene.LOAD, "LOAD", Scenes.LoadScene);
        SceneManager.RegisterScene((int)Scene.MAIN, "MAIN", Scenes.MainScene);
        SceneManager.RegisterScene((int)Scene.STACK, "STACK", Scenes.StackScene);
        SceneManager.RegisterScene((int)Scene.SOUND, "SOUND", Scenes.Audio);
        TextHost.ScreenPrinter = PrintScreen;

        SceneManager.LoadScene((int)Scene.LOAD);
        // One frame runs before the text host starts reading standard input.
        Engine.RunFrame();
    }

    public static void Main(string[] args)
    {
        Boot();
        TextHost.Run(Console.In, Console.Out);
    }

    // What a player sees: the visible screens, then the tiles on the board with the pixel of each one's face.
    public static string PrintScreen()
    {
        StringBuilder sb = new StringBuilder();
        if (Scenes.Splash != null && Scenes.Splash.IsVisible)
            sb.Append("[Splash]\n").Append(TextHost.DescribeUI(Scenes.Splash.gameObject));
        ScreenManager screens = SingletonBehaviour<ScreenManager>.Instance;
        if (screens != null && screens.ScreenDictionary != null)
            foreach (UIScreen screen in screens.ScreenDictionary.Values)
            {
                // A screen counts only when it is active in the hierarchy and visible; otherwise
                // ui stays empty and the preview scans below are skipped.
                string ui = screen.gameObject.activeInHierarchy && screen.IsVisible ? TextHost.DescribeUI(screen.gameObject) : "";
                foreach (StackPreviewImage preview in ui.Length > 0 ? screen.GetComponentsInChildren<StackPreviewImage>() : new StackPreviewImage[0])
                    if (preview.GetComponent<UnityEngine.UI.RawImage>().texture != null)
                        ui += "[preview] stack " + preview.StackIndex + "\n";
                // Stack previews count only when their image is active and has a texture; their
                // ids are joined by spaces, as in "stacks 3 4 5".
                var shown = ui.Length > 0 ? screen.GetComponentsInChildren<StackPreviewElement>().Where(e => e.preview.isActiveAndEnabled && e.preview.texture != null) : Enumerable.Empty<StackPreviewElement>();
                if (shown.Any())
                    ui += "[previews] stacks " + string.Join(" ", shown.Select(e => e.StackId)) + "\n";
                if (ui.Length > 0)
                    sb.Append('[').Append(screen.name).Append("]\n").Append(ui);
            }

        Stack stack = SingletonBehaviour<Stack>.Instance;
        GameManager game = PersistentSingleton<GameManager>.Instance;
        // Only the screens are printed while there is no stack or game manager, or while the game
        // is in the MENU state.
        if (stack == null || stack.Tiles == null || game == null || game.CurrentGameState == GameManager.GameState.MENU)
            return sb.ToString();
        // Only live, active tiles that have data are listed.
        var tiles = stack.Tiles.Where(t => t != null && t.gameObject.activeInHierarchy && t.data != null).ToList();
        if (tiles.Count == 0)
            return sb.ToString();
        TilePointer pointer = SingletonBehaviour<BoardInputManager>.Instance.TilePointer;
        // The pointed tile is marked only while the pointer object is active.
        Tile pointed = pointer != null && pointer.gameObject.activeInHierarchy ? pointer.highlightedTile : null;
        sb.AppendFormat("[Board] stack {0}, {1} tiles, {2} possible moves{3}\n", game.CurrentStack, tiles.Count, stack.PossibleMovesCount,
            stack.IsReady ? "" : ", dealing");
        // Order is top layer first, then higher y before lower y, then left to right: a tile on z
        // 2 comes before any tile on z 1.
        foreach (Tile tile in tiles.OrderByDescending(t => t.data.position.z).ThenBy(t => -t.data.position.y).ThenBy(t => t.data.position.x))
        {
            Vector2 pixel = TextHost.WorldToScreenPixel(tile.center.position);
            // Invariant culture keeps a dot as the decimal mark in pixel coordinates, whatever the
            // locale.
            sb.AppendFormat(CultureInfo.InvariantCulture, "  tile id {0} {1} layer {2} {3}{4}{5}{6} at {7} {8}\n", tile.ID, tile.Suit,
                tile.data.position.z, tile.isSelectable ? "free" : "blocked", stack.SelectedTile == tile ? " selected" : "",
                stack.HintedTiles != null && stack.HintedTiles.Contains(tile) ? " hinted" : "", tile == pointed ? " pointer" : "", pixel.x, pixel.y);
        }
        return sb.ToString();
    }
}

/*
 * Runs a single game of a stack. StartGame builds the stack either fresh or from the save, then
 * clears or restores the flags that record undo, reshuffle and hint use. The timer runs while the
 * state is INGAME, and Undo, Shuffle and ShowHint, which act only when the stack is ready, add
 * penalty seconds to it, count the use in player stats, and show a popup and play a sound. Hover
 * and Select each reuse one highlight sprite, moving it under the current tile. Victory writes the
 * completion time, the stack and player stats and the rewards, then submits scores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoardManager : SingletonBehaviour<BoardManager>
{
    /// <summary>
    /// Play time in seconds, including penalties; at victory it becomes the completion time.
    /// </summary>
    public float Timer;
    public float CompletionTime;

    public SpriteRenderer TileHoverPrefab;
    public SpriteRenderer TileSelectionPrefab;

    SpriteRenderer tileHover;
    SpriteRenderer tileSelection;

    public Camera MainCamera { get; private set; }
    public CameraScript CameraScript { get; private set; }

    public bool SelectableHighlightEnabled {
        get { return SaveManager.Instance.SavedGame.Settings.Highlight; }
    }

    /// <summary>
    /// Penalties in seconds added to Timer for each hint, shuffle or undo.
    /// </summary>
    public int HintPenalty = 5;
    public int ShufflePenalty = 30;
    public int UndoPenalty = 10;

    /// <summary>
    /// Loaded in StartGame and written back through UpdateStackStats after each change.
    /// </summary>
    StackStats currentStackStats;
    public bool UsedUndo { get; private set; }
    public bool UsedReshuffle { get; private set; }
    public bool UsedHint { get; private set; }

    /// <summary>
    /// Set by the first move, so a game counts as played once a move is made.
    /// </summary>
    public bool MoveMade { get; set; }

    public string TimerString {
        get {
            return SecondsToString(Timer);
        }
    }

    public string CompletionTimeString {
        get {
            return SecondsToString(CompletionTime);
        }
    }

    public string SecondsToString(float seconds) {
        // Truncates and then splits into minutes and seconds; for example, 125.7 gives 125, which
        // shows as "2:05".
        return ((int) seconds / 60) + ":" + ((int) seconds % 60).ToString("00");
    }


    public override void Awake() {
        base.Awake();
        // Takes the camera from GameManager, so GameManager has to exist before this Awake runs.
        CameraScript = GameManager.Instance.CameraScript;
        MainCamera = CameraScript.MainCamera;
        CameraScript.RenderBackgroundSnapshot(true);
    }

    private void Update() {
        // The timer stops whenever the state is not INGAME, for example while paused.
        if(GameManager.Instance.CurrentGameState == GameManager.GameState.INGAME)
            Timer += Time.deltaTime;
    }

    public void StartGame() {

        ProgressionManager.Instance.UpdateDisplayExpValue();

        currentStackStats = SaveManager.Instance.SavedGame.GetStackStats(GameManager.Instance.CurrentStack);
        // A resumed game continues from the saved time, and a new one starts at zero.
        Timer = GameManager.Instance.FromSave ? SaveManager.Instance.SavedStack.Time : 0;

        Stack.Instance.GenerateStack(GameManager.Instance.CurrentStack, GameManager.Instance.FromSave);

        // The camera resets for new games and for the first game after launch, while later resumed
        // games keep their view.
        if(!GameManager.Instance.FromSave || GameManager.Instance.FirstGameSinceStart)
            CameraScript.ResetPosition();

        if(!GameManager.Instance.FromSave) {
            UsedUndo = false;
            UsedReshuffle = false;
            UsedHint = false;
            MoveMade = false;
            // A new game writes its stats right away; a resumed one takes its flags from the save
            // instead.
            UpdateStackStats();
        } else {
            UsedUndo = SaveManager.Instance.SavedStack.UsedUndo;
            UsedReshuffle = SaveManager.Instance.SavedStack.UsedReshuffle;
            UsedHint = SaveManager.Instance.SavedStack.UsedHint;
            MoveMade = SaveManager.Instance.SavedStack.MoveMade;
        }

        // Cleared so that later resumed games keep the current camera position.
        GameManager.Instance.FirstGameSinceStart = false;

    }

    public void GenerateLastStackPreview() {
        // Passes true, so the preview is built as if resuming from the save.
        Stack.Instance.GenerateStack(GameManager.Instance.CurrentStack, true);
    }

    void UpdateStackStats() {
        SaveManager.Instance.UpdateStackStats(GameManager.Instance.CurrentStack, currentStackStats);
    }

    public void SetMoveMade() {
        // The guard counts TimesPlayed once per game. Tutorials still count in the stack stats but
        // not in TotalTimesPlayed.
        if(!MoveMade) {
            if(!GameManager.Instance.IsTutorial) {
                SaveManager.Instance.PlayerStats.IncrementValue(PlayerStatType.TotalTimesPlayed, 1);
            }
            currentStackStats.TimesPlayed++;
            UpdateStackStats();
            MoveMade = true;
        }
    }

    public void Undo() {

        if(!Stack.Instance.IsReady)
            return;

        // With nothing removed there is no penalty and no stat change, only the CannotUndo popup.
        if(Stack.Instance.RemovedTiles.Count > 0) {
            Stack.Instance.Undo();
            Timer += UndoPenalty;
            DisplayPopup(PopupType.Undo);
            SaveManager.Instance.PlayerStats.IncrementValue(PlayerStatType.UndoCount, 1);
            UsedUndo = true;

            AudioPlayer.PlaySound(ResourceManager.Instance.SFXSettings.UndoUsed);
        } else {
            DisplayPopup(PopupType.CannotUndo);
        }

        // The pointer refreshes after every call, since restored tiles can change what lies under
        // it.
        BoardInputManager.Instance.TilePointer.Refresh();
    }

    public void Shuffle() {

        if(!Stack.Instance.IsReady)
            return;

        // Unlike Undo, a shuffle always applies its penalty and stat count once the stack is
        // ready.
        Stack.Instance.Shuffle();
        Timer += ShufflePenalty;
        DisplayPopup(PopupType.Shuffle);
        SaveManager.Instance.PlayerStats.IncrementValue(PlayerStatType.ReshuffleCount, 1);
        UsedReshuffle = true;
        AudioPlayer.PlaySound(ResourceManager.Instance.SFXSettings.ReshuffleUsed);
        BoardInputManager.Instance.TilePointer.Refresh();
    }

    public void ShowHint() {

        if(!Stack.Instance.IsReady)
            return;

        Stack.Instance.ShowHint();
        Timer += HintPenalty;
        DisplayPopup(PopupType.Hint);
        SaveManager.Instance.PlayerStats.IncrementValue(PlayerStatType.ShowHintCount, 1);
        UsedHint = true;
        AudioPlayer.PlaySound(ResourceManager.Instance.SFXSettings.HintUsed);
    }

    public void DisplayPopup(PopupType popupType) {
        ScreenManager.GetScreen<InGamePopupScreen>().ShowPopup(popupType);
    }

    public void Hover(Tile tile) {
        if(!Stack.Instance.IsReady)
            return;

        // A missing or non-selectable tile hides the hover instead of moving it.
        if(tile == null || !tile.isSelectable) {
            if(tileHover != null) {
                tileHover.gameObject.SetActive(false);
            }
            return;
        }

        // A single hover sprite is created on first use, and after that it is moved under the new
        // tile with its local transform reset.
        if(tileHover == null)
            tileHover = Instantiate(TileHoverPrefab, tile.transform, false);
        else {
            tileHover.transform.SetParent(tile.transform);
            Utils.ResetLocalTransform(tileHover);
            tileHover.gameObject.SetActive(true);
        }

        tileHover.sprite = ThemeManager.Instance.CurrentTileTheme.TileHoverSprite;
        // Sorting order +2 draws the highlight above the tile's own sprite.
        tileHover.sortingOrder = tile.TileSprite.sortingOrder + 2;
    }

    public void Select(Tile tile) {

        if(!Stack.Instance.IsReady)
            return;

        if(tile == null) {
            if(tileSelection != null) {
                tileSelection.gameObject.SetActive(false);
            }
            return;
        }

        if(tileSelection == null)
            tileSelection = Instantiate(TileSelectionPrefab, tile.transform, false);
        else {
            tileSelection.transform.SetParent(tile.transform);
            Utils.ResetLocalTransform(tileSelection);
            tileSelection.gameObject.SetActive(true);
        }

        // Places the first child of the selection marker on the tile's center point.
        tileSelection.transform.GetChild(0).localPosition = tile.center.localPosition;
        tileSelection.sprite = ThemeManager.Instance.CurrentTileTheme.TileSelectedSprite;
        tileSelection.sortingOrder = tile.TileSprite.sortingOrder + 2;
    }

    public void ShowNoMoreMoves() {
        ScreenManager.GetScreen<HUDScreen>().ShowNoMoreMoves();
        SaveManager.Instance.PlayerStats.IncrementValue(PlayerStatType.NoMoreMovesCount, 1);
        AudioPlayer.PlaySound(ResourceManager.Instance.SFXSettings.NoMoreMoves);

    }

    public void HideNoMoreMoves() {
        ScreenManager.GetScreen<HUDScreen>().HideNoMoreMoves();
    }

    public void Victory() {
        // The state check stops a second victory from recording stats twice.
        if(GameManager.Instance.CurrentGameState != GameManager.GameState.INGAME)
            return;

        ScreenManager.GetScreen<HUDScreen>().KillNoMoreMoves();

        UpdateStats();
        GameManager.Instance.Victory();
    }

    // Updates stack stats & player stats;
    public void UpdateStats() {

        // TimesFinished is read before the increment, so zero marks the first solve. That first
        // solve overwrites BestTime whatever value it held.
        bool isFirstSolve = currentStackStats.TimesFinished == 0;

        currentStackStats.TimesFinished++;

        CompletionTime = Timer;
        if(CompletionTime < currentStackStats.BestTime || isFirstSolve) {
            currentStackStats.BestTime = CompletionTime;
            // A best overall time of 0 means none was recorded yet. For example, a previous best
            // of 95 and a completion of 80.4 store 80, because the value is truncated to int.
            if(SaveManager.Instance.PlayerStats[PlayerStatType.BestOverallTime] == 0 || CompletionTime < SaveManager.Instance.PlayerStats[PlayerStatType.BestOverallTime]) {
                SaveManager.Instance.PlayerStats.SetValue(PlayerStatType.BestOverallTime, (int) (CompletionTime));
            }
        }

        UpdateStackStats();

        if(isFirstSolve) { // First solve in this stack
            SaveManager.Instance.PlayerStats.IncrementValue(PlayerStatType.SolvedUniqueStacks, 1);

            if(!GameManager.Instance.IsTutorial) {
                ProgressionManager.Instance.ProcessReward(RewardType.FirstSolve);
            }

            // Checked after the solve is written, so this stack counts toward its category's
            // completion.
            if(ResourceManager.Instance.IsStacksCategoryComplete(GameManager.Instance.CurrentStack)) {
                SaveManager.Instance.PlayerStats.IncrementValue(PlayerStatType.CategoriesFinished, 1);
            }
        }

        // A daily challenge is finished and rewarded only once, and never in the tutorial.
        if(!GameManager.Instance.IsTutorial && GameManager.Instance.IsDaily && !RankedManager.Instance.DailySolved) {
            RankedManager.Instance.FinishDaily();
            ProgressionManager.Instance.ProcessReward(RewardType.Challenge);
        }

        SaveManager.Instance.PlayerStats.IncrementValue(PlayerStatType.TotalSolvedStacks, 1);
        if(!GameManager.Instance.IsTutorial) {
            ProgressionManager.Instance.ProcessReward(RewardType.SolveStack);
        }

        if(!UsedReshuffle) {
            SaveManager.Instance.PlayerStats.IncrementValue(PlayerStatType.SolvedWithoutReshuffle, 1);
        }
        if(!UsedUndo) {
            SaveManager.Instance.PlayerStats.IncrementValue(PlayerStatType.SolvedWithoutUndo, 1);
        }
        if(!UsedHint) {
            SaveManager.Instance.PlayerStats.IncrementValue(PlayerStatType.SolvedWithoutHints, 1);
        }

        // The clean-solve reward needs all three aids unused.
        if(!UsedReshuffle && !UsedUndo && !UsedHint && !GameManager.Instance.IsTutorial) {
            ProgressionManager.Instance.ProcessReward(RewardType.NoHintsUsed);
        }

        RankedManager.Instance.SubmitAllScores(GameManager.Instance.CurrentStack);
    }

    public void ToggleFavouriteStack() {
        // Flips the favourite flag and saves it at once.
        currentStackStats.Favourite = !currentStackStats.Favourite;
        UpdateStackStats();
    }

}

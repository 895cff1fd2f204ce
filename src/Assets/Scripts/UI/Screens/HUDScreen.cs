/*
 * In-game overlay that updates the board counters and timer every frame. It also switches between
 * game and camera controls according to the camera's navigation-only mode. During the tutorial
 * Show does nothing; otherwise it refreshes the hint bars, resets the no-more-moves banner and the
 * first-run overlay, and then shows. Once shown on a first non-tutorial run, it locks board input,
 * displays the first-run overlay and clears FirstRun. CloseFirstRun, which Hide also calls,
 * unlocks input again. The buttons pass pause, hint, undo and shuffle on to the game and board
 * managers.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDScreen : UIScreen
{
    public Text tilesText;
    public Text pairsText;
    public Text timerText;

    public GameObject hintBarSwitch;
    public GameObject hintBarMobile;

    public GameObject gameControlsObject;
    public GameObject cameraControlsObject;

    public AnimatedUIElement firstRunOverlay;
    
    [SerializeField]
    private MS.UIDelayedActivator noMoreMovesObject;
    /// <summary>
    /// Records whether the banner is up, so ShowNoMoreMoves starts its animation only once until it
    /// is hidden or killed.
    /// </summary>
    private bool isNoMoreMovesShown;

    public override void Show()
    {
        if (!PersistentSingleton<GameManager>.Instance.IsTutorial)
        {
            Refresh();

            isNoMoreMovesShown = false;
            noMoreMovesObject.gameObject.SetActive(false);

            if (firstRunOverlay)
                firstRunOverlay.gameObject.SetActive(false);

            base.Show();
        }
    }
    
    public override void Hide()
    {
        CloseFirstRun();

        base.Hide();
    }

    protected override void OnShown()
    {
        base.OnShown();
        
        // FirstRun is cleared even when no overlay is assigned, so this branch runs only while the
        // flag is still set.
        if (PersistentSingleton<GameManager>.Instance.FirstRun && 
            !PersistentSingleton<GameManager>.Instance.IsTutorial)
        {
            if (firstRunOverlay)
            {
                // Input stays locked until CloseFirstRun unlocks it.
                BoardInputManager.Instance.Lock();
                firstRunOverlay.Show();
            }
            PersistentSingleton<GameManager>.Instance.FirstRun = false;
        }
    }

    public void CloseFirstRun()
    {
        if (firstRunOverlay)
        {
            // Hide also reaches this, so input is unlocked whenever the HUD closes with an overlay
            // assigned.
            BoardInputManager.Instance.Unlock();
            firstRunOverlay.Hide();
        }
    }
    
    [ContextMenu("ShowNoMoreMoves")]
    public void ShowNoMoreMoves()
    {
        if (!isNoMoreMovesShown)
        {
            noMoreMovesObject.gameObject.SetActive(true);
            noMoreMovesObject.ActivateSubAnimators();
            isNoMoreMovesShown = true;
            noMoreMovesObject.GetComponent<CanvasGroup>().interactable = true;
        }
    }

    /// <summary>
    /// Deactivates the banner at once without playing its exit animation, unlike HideNoMoreMoves.
    /// </summary>
    public void KillNoMoreMoves()
    {
        noMoreMovesObject.gameObject.SetActive(false);
        isNoMoreMovesShown = false;
    }

    [ContextMenu("HideNoMoreMoves")]
    public void HideNoMoreMoves()
    {
        // The exit animation plays only if the banner is active and marked shown, but interaction
        // with it is switched off in every case.
        if (noMoreMovesObject.gameObject.activeInHierarchy && isNoMoreMovesShown)
        {
            noMoreMovesObject.DeActivateSubAnimators();
        }
        noMoreMovesObject.GetComponent<CanvasGroup>().interactable = false;
        isNoMoreMovesShown = false;
    }
    
    public void Refresh()
    {
        // Fixed at true, so only the mobile hint bar can appear, and only when the help setting is
        // on.
        bool isVertical = true;

        if (hintBarMobile)
        {
            hintBarMobile.SetActive(SaveManager.Instance.SavedGame.Settings.ShowHelp && isVertical);
        }

        if(hintBarSwitch)
        {
            hintBarSwitch.SetActive(SaveManager.Instance.SavedGame.Settings.ShowHelp && isVertical == false);
        }
    }

    /// <summary>
    /// Runs every frame while active, so the labels need no separate refresh call.
    /// </summary>
    private void Update()
    {
        // TotalPairsCount counts pairs, so it is doubled to give tiles; 36 pairs show as 72.
        tilesText.text = (Stack.Instance.TotalPairsCount * 2).ToString();
        pairsText.text = Stack.Instance.PossibleMovesCount.ToString();
        timerText.text = BoardManager.Instance.TimerString;

        gameControlsObject.SetActive(CameraScript.Instance.NavigationOnlyMode == false);
        cameraControlsObject.SetActive(CameraScript.Instance.NavigationOnlyMode);
    }

    #region Button functions

    public void OnButton_Pause()
    {
        PersistentSingleton<GameManager>.Instance.Pause();
    }

    public void OnButton_Hint()
    {
        BoardManager.Instance.ShowHint();
    }

    public void OnButton_Undo()
    {
        BoardManager.Instance.Undo();
    }

    public void OnButton_Shuffle()
    {
        BoardManager.Instance.Shuffle();
    }

    #endregion
}

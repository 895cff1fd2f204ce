/*
 * Shows the pause menu for the current stack. Show fills the favourite buttons and the stack's
 * play statistics from SaveManager before calling base.Show. The button handlers pass resume,
 * restart, main menu and settings on to GameManager and ScreenManager. Most handlers check
 * IsTransitioning, so clicks during a screen animation do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseScreen : UIScreen {

    public PauseScreen() {
    }

    [SerializeField]
    private GameObject buttonAddFavourite;
    [SerializeField]
    private GameObject buttonRemoveFavourite;
    [SerializeField]
    private Text stackIndexText;
    [SerializeField]
    private Text timesPlayedText;
    [SerializeField]
    private Text bestTimeText;
    [SerializeField]
    private Text solvedText;

    /// <summary>
    /// In the tutorial the method returns before base.Show, so the pause screen does not appear
    /// there.
    /// </summary>
    public override void Show() {
        if(PersistentSingleton<GameManager>.Instance.IsTutorial)
            return;

        UpdateFavouriteButtons();
        UpdateStates();
        base.Show();
    }

    private void UpdateStates() {
        StackStats stats = SingletonBehaviour<SaveManager>.Instance.GetCurrentStackStats();
        if (stackIndexText) {
            // CurrentStack is zero-based, so stack 0 is shown as "1".
            stackIndexText.text = (PersistentSingleton<GameManager>.Instance.CurrentStack + 1).ToString();
        }
        if (timesPlayedText) {
            timesPlayedText.text = stats.TimesPlayed.ToString();
        }
        if (bestTimeText) {
            // An unfinished stack has no best time to show, so a fixed placeholder is written
            // instead.
            if (stats.Finished) {
                bestTimeText.text = Utils.SecondsToTimeString(stats.BestTime);
            } else {
                bestTimeText.text = "-:--";
            }
        }
        if (solvedText) {
            solvedText.text = stats.TimesFinished.ToString();
        }
    }

    public void OnButton_Resume() {
        // Settings opens on top of the pause screen, so resuming is refused while it is visible or
        // still animating.
        if(!IsTransitioning && !ScreenManager.GetScreen<SettingsScreen>().IsVisible
            && !ScreenManager.GetScreen<SettingsScreen>().IsTransitioning)
            PersistentSingleton<GameManager>.Instance.Resume();
    }

    public void OnButton_MainMenu() {
        if(!IsTransitioning)
            PersistentSingleton<GameManager>.Instance.BackToMainMenu();
    }

    public void OnButton_Options() {
        if(!IsTransitioning) {
            SaveLastSelection();
            ScreenManager.ShowScreen<SettingsScreen>();
        }
    }

    public void OnButton_Restart() {
        if(!IsTransitioning) {
            // When DemoLocked is set, the current selection is saved and LastSelection is handed
            // to ShowDemoInformation instead of restarting.
            if(SingletonBehaviour<SaveManager>.Instance.DemoLocked) {
                SaveLastSelection();
                PersistentSingleton<GameManager>.Instance.ShowDemoInformation(LastSelection);
            } else {
                PersistentSingleton<GameManager>.Instance.Restart();
            }
        }
    }

    protected override void OnHidden() {
        base.OnHidden();
    }

    private void UpdateFavouriteButtons() {
        // The add button shows when the stack is not a favourite and the remove button when it is;
        // a missing reference is skipped.
        StackStats stats = SingletonBehaviour<SaveManager>.Instance.GetCurrentStackStats();
        if (buttonAddFavourite) {
            buttonAddFavourite.SetActive(!stats.Favourite);
        }
        if (buttonRemoveFavourite) {
            buttonRemoveFavourite.SetActive(stats.Favourite);
        }
    }

    public void OnButton_Favourite() {
        // Stats are read again after the toggle so the visible button matches the new favourite
        // state.
        SingletonBehaviour<BoardManager>.Instance.ToggleFavouriteStack();
        UpdateFavouriteButtons();
    }
}

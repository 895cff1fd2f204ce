/*
 * Loads the saved volumes, sensitivity, toggle options and language into the controls each time
 * the screen is enabled, and ApplySettings writes them back. SaveData is called when the screen
 * hides. Volumes and sensitivity are stored as 0–1 fractions and mapped onto each slider's own
 * range. Closing with Ok returns to the menu or the pause screen, depending on the game state.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsScreen : UIScreen {

    [SerializeField]
    private Slider sfxSlider;
    [SerializeField]
    private Slider bgmSlider;
    [SerializeField]
    private Slider sensitivity;
    [SerializeField]
    private MultistateToggle toggleHighlight;
    [SerializeField]
    private MultistateToggle toggleSnapPointerToSelection;
    [SerializeField]
    private MultistateToggle toggleShowHelp;
    [SerializeField]
    private Toggle[] languageToggles;

    private bool initialized;

    public SettingsScreen() {
    }

    private void OnEnable() {
        InitializeUI();
        Debug.Log("InitializeUI");
    }

    private void InitializeUI() {
        Debug.Log("InitializeUI");
        // Cleared during loading so that ApplySettings ignores any call made while the controls
        // are still being set from the save.
        initialized = false;
        SetSliderNormalizedValue(sfxSlider, SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.SFXVolume);
        SetSliderNormalizedValue(bgmSlider, SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.BGMVolume);
        SetSliderNormalizedValue(sensitivity, SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.Sensitivity);
        if (toggleHighlight) {
            toggleHighlight.SetState(SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.Highlight ? 1 : 0);
        }
        if (toggleSnapPointerToSelection) {
            toggleSnapPointerToSelection.SetState(SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.SnapPointerToSelection ? 1 : 0);
        }
        if (toggleShowHelp) {
            toggleShowHelp.SetState(SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.ShowHelp ? 1 : 0);
        }
        initialized = true;

        int languageIndex = (int)SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.Language;
        // The toggles are indexed by the Language enum's integer value, so the array order must
        // follow that enum.
        languageToggles[languageIndex].isOn = true;
    }

    public void OnButton_SliderPlus(Slider slider) {
        // Moves the value by one unit of the slider's own range, not of the saved 0–1 fraction.
        slider.value++;
    }

    public void OnButton_SliderMinus(Slider slider) {
        slider.value--;
    }

    public void OnButton_Ok() {
        // Hide saves first. The screen behind is then shown again according to the game state; any
        // other state shows nothing.
        Hide();
        switch(PersistentSingleton<GameManager>.Instance.CurrentGameState) {

            case GameManager.GameState.MENU:
            case GameManager.GameState.VICTORY:
                ScreenManager.GetScreen<MenuScreen>().Show();
                break;
            case GameManager.GameState.PAUSE:
                ScreenManager.GetScreen<PauseScreen>().Show();
                // Pairs with the SaveLastSelection call that PauseScreen makes before it opens
                // this screen.
                ScreenManager.GetScreen<PauseScreen>().RestoreLastSelection();
                break;
        }
    }

    

    public void OnButton_TOS()
    {
        ScreenManager.ShowScreen<TermsPopupScreen>();
    }

    public void OnButton_RestorePurchases()
    {
        IAPManager.Instance.RestorePurchases();
    }

    private void SetSliderNormalizedValue(Slider slider, float value) {
        if(slider) {
            // Maps a 0–1 fraction onto the slider range: with min 0 and max 10, a saved 0.3
            // becomes 3.
            slider.value = Mathf.Lerp(slider.minValue, slider.maxValue, value);
        }
    }

    private float GetSliderNormalizedValue(Slider slider) {
        if (slider == null) {
            return 0;
        }
        // Inverse of the mapping above, so a value of 3 on a 0–10 slider returns 0.3; a missing
        // slider gives 0.
        return Mathf.InverseLerp(slider.minValue, slider.maxValue, slider.value);
    }

    public void Toggle(MultistateToggle toggle) {
        if (toggle == null) {
            return;
        }
        // Cycles the toggle to its next state and applies all settings at once.
        toggle.NextState();
        ApplySettings();
    }

    public void ChangeLanguage( int i )  {
        GameManager.Instance.ChangeLanguage( (Language)i );
    }

    public void ApplySettings() {
        if(!initialized)
            return;

        SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.SFXVolume = GetSliderNormalizedValue(sfxSlider);
        SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.BGMVolume = GetSliderNormalizedValue(bgmSlider);
        SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.Sensitivity = GetSliderNormalizedValue(sensitivity);

        // The audio volume is pushed right after the new fractions are stored.
        AudioPlayer.SetVolume( SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.BGMVolume, SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.SFXVolume );

        // Each option counts as on only in state 1.
        SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.Highlight = toggleHighlight.CurrentState == 1;
        SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.SnapPointerToSelection = toggleSnapPointerToSelection.CurrentState == 1;
        SingletonBehaviour<SaveManager>.Instance.SavedGame.Settings.ShowHelp = toggleShowHelp.CurrentState == 1;
    }

    public override void Hide() {
        SingletonBehaviour<SaveManager>.Instance.SaveData();
        base.Hide();
    }
}

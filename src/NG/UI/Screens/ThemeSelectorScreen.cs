/*
 * Theme category menu: a button's integer picks a ThemeType, opens ThemesScreen on it and logs it.
 */
using UnityEngine;

public class ThemeSelectorScreen : UIScreen {
    private ThemesScreen themesScreen;

    public ThemeSelectorScreen() {
    }
    private void Start() {
        themesScreen = ScreenManager.GetScreen<ThemesScreen>();
    }

    public void OnButton_ShowThemes( int i ) {
        SaveLastSelection();
        Hide();

        themesScreen.Show(  (ThemeType)( i ) );

        // The same integer is cast to the analytics ThemeType, so both enums must share value
        // order.
        SingletonBehaviour<AnalyticsManager>.Instance.LogThemeType((AnalyticsManager.ThemeType)(i));
    }
}

/*
 * Shown after a win. On enable it hides the tutorial, plays the victory effect and takes a
 * background snapshot. After hideDelay seconds it hides itself and either returns to the main menu
 * in the tutorial or opens the victory screen.
 */
using UnityEngine;

public class CongratulationsScreen : UIScreen
{
    [SerializeField]
    private float hideDelay = 3f;

    private float hideTimer;
    private bool screenShown;

    private void OnEnable()
    {
        ScreenManager.HideScreen<TutorialScreen>();

        hideTimer = 0f;
        screenShown = false;

        EffectManager.Instance.VictoryFx.Play();

        PersistentSingleton<GameManager>.Instance.CreateBackgroundSnapshot(true);
    }

    private void Update()
    {
        // Unscaled time keeps the countdown running even when the game's time scale is changed.
        hideTimer += Time.unscaledDeltaTime;

        if (hideTimer > hideDelay && screenShown == false)
        {
            Hide();

            if (PersistentSingleton<GameManager>.Instance.IsTutorial)
            {
                PersistentSingleton<GameManager>.Instance.BackToMainMenu();
            }
            else
            {
                ScreenManager.ShowScreen<VictoryScreen>();
            }

            // Update keeps running after the transition, so this flag stops it from happening
            // again.
            screenShown = true;
        }
    }
}

/*
 * Popup with links to the terms, privacy and EULA pages. Accepting or declining records the choice
 * in SaveManager and closes the popup.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class TermsPopupScreen : UIScreen {
    public TermsPopupScreen() {
    }
    public void OnButton_TOS()
    {
        SocialUtils.ShowTOS();
    }

    public void OnButton_Privacy()
    {
        SocialUtils.ShowPrivacy();
    }

    public void OnButton_EULA()
    {
        SocialUtils.ShowEULA();
    }

    public void OnButton_Accept() {
        SingletonBehaviour<SaveManager>.Instance.SetTOSAccepted(true);
        Close();
    }

    public void OnButton_Decline() {
        SingletonBehaviour<SaveManager>.Instance.SetTOSAccepted(false);
        Close();
    }

    private void Close() {
        // During the tutorial, the tutorial screen is shown before this popup hides.
        if(GameManager.Instance.IsTutorial) {
            ScreenManager.ShowScreen<TutorialScreen>();
        }
        Hide();
    }
}

/*
 * Shows how many demo games are left. Back hides the screen, and GameManager is asked to restore
 * the previous screen if IsVisible still reads true after base.Hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class DemoScreen : UIScreen
{
    [SerializeField]
    private Text playCount;

    GameObject previousSelection;
    
    public override void Show()
    {
        // The count is read each time the screen is shown, so it matches the save at that moment.
        playCount.text = SaveManager.Instance.DemoGamesLeft.ToString();

        base.Show();
    }

    public override void Hide()
    {
        base.Hide();

        if (IsVisible)
        {
            PersistentSingleton<GameManager>.Instance.RestorePreviousScreen();
        }
    }

    public void OnButton_Back()
    {
        Hide();
    }

    public void OnButton_Buy()
    {
        Debug.Log("Showing store page");
    }

    public void SetPreviousSelection(GameObject selection)
    {
        previousSelection = selection;
    }
}

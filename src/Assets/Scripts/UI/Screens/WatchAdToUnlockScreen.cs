/*
 * Popup that offers to unlock one stack by watching an ad, or its whole category by purchase.
 * SetStackToUnlock must come before Show, which fills the labels from that index and makes the
 * other screens non-interactive until Hide restores them. A finished ad unlocks and announces the
 * stack; any other result shows an ad error.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class WatchAdToUnlockScreen : UIScreen
{
    [SerializeField]
    private Text stackNumberText;
    [SerializeField]
    private Text categoryNameText;
    [SerializeField]
    private GameObject unlockCategoryButton;

    private int stackToUnlock;

    public void SetStackToUnlock(int stackIndex)
    {
        stackToUnlock = stackIndex;
    }

    public override void Show()
    {
        int categoryIndex = PersistentSingleton<ResourceManager>.Instance.GetCategoryIndex(stackToUnlock);

        if (stackNumberText)
            stackNumberText.text = "#" + (stackToUnlock + 1);
        if (categoryNameText)
            categoryNameText.text = PersistentSingleton<ResourceManager>.Instance.GetCategoryName(categoryIndex);
        if (unlockCategoryButton)
            unlockCategoryButton.SetActive(categoryIndex > 0 && !SaveManager.Instance.IsCategoryUnlocked(categoryIndex));

        ScreenManager.SetOtherScreensInteractable(this, false);
        base.Show();
    }

    public override void Hide()
    {
        ScreenManager.SetOtherScreensInteractable(this, true);
        base.Hide();
    }

    public void OnButton_WatchAd()
    {
        PersistentSingleton<UnityAdsManager>.Instance.ShowAdWhenReady(AdType.UnlockStack, OnAdResult);
    }

    public void OnButton_UnlockCategory()
    {
        int categoryIndex = PersistentSingleton<ResourceManager>.Instance.GetCategoryIndex(stackToUnlock);

        Hide();
        // Closes the popup before buying; RefreshStackScreen is passed as the purchase callback.
        PersistentSingleton<IAPManager>.Instance.PurchaseCategory(categoryIndex, RefreshStackScreen);
    }

    public void OnButton_Close()
    {
        Hide();
    }

    private void OnAdResult(ShowResult result, AdType adType, PlacementState placementState)
    {
        if (result == ShowResult.Finished)
        {
            SaveManager.Instance.UnlockStack(stackToUnlock);
            Hide();
            RefreshStackScreen();
            ScreenManager.GetScreen<ContentUnlockedScreen>().Show(stackToUnlock);
        }
        else
        {
            ScreenManager.GetScreen<DialogPopupScreen>().ShowAdError();
        }
    }

    private void RefreshStackScreen()
    {
        StackSelectionScreen stackScreen = ScreenManager.GetScreen<StackSelectionScreen>();
        // Refreshes only when the stack selection screen exists and is visible.
        if (stackScreen != null && stackScreen.IsVisible)
            stackScreen.Refresh();
    }
}

/*
 * Purchase catalogue. On show it hides the remove-ads option once ads are disabled, fills in
 * prices from IAPManager and blocks the other screens. Unlock purchases pass OnPurchaseSuccess,
 * which refreshes the stack selection and category screens if they are visible. Unlock-all,
 * remove-ads and back are logged to analytics.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPCatalogueScreen : UIScreen
{
    [SerializeField]
    private GameObject removeAdsButton;
    [SerializeField]
    private Text priceTextUnlockAll;
    [SerializeField]
    private Text priceTextRemoveAds;

    public override void Show()
    {
        if(removeAdsButton)
            removeAdsButton.SetActive(SaveManager.Instance.SavedGame.AdsDisabled == false);

        if (priceTextUnlockAll)
            priceTextUnlockAll.text = IAPManager.unlockAllPriceString;

        if (priceTextRemoveAds)
            priceTextRemoveAds.text = IAPManager.removeAdsPriceString;

        ScreenManager.SetOtherScreensInteractable(this, false);

        base.Show();
    }

    protected override void OnHidden()
    {
        base.OnHidden();

        // Other screens are released here rather than in a Hide override, unlike the other modal
        // screens shown here.
        ScreenManager.SetOtherScreensInteractable(this, true);
    }

    public void OnButton_UnlockCategory(int i)
    {
        // The category index goes straight to IAPManager, and the catalogue stays open for this
        // purchase.
        PersistentSingleton<IAPManager>.Instance.PurchaseCategory(i, OnPurchaseSuccess);
    }

    private void OnPurchaseSuccess()
    {
        if (ScreenManager.GetScreen<StackSelectionScreen>().IsVisible)
        {
            ScreenManager.GetScreen<StackSelectionScreen>().Refresh();
        }

        if (ScreenManager.GetScreen<CategoryScreen>().IsVisible)
        {
            ScreenManager.GetScreen<CategoryScreen>().Refresh();
        }
    }

    public void OnButton_UnlockAll()
    {
        Hide();

        PersistentSingleton<IAPManager>.Instance.PurchaseUnlockAll(OnPurchaseSuccess);
        AnalyticsManager.Instance.LogIAPWindow(AnalyticsManager.IAPWindowItem.UnlockAll);
    }

    public void OnButton_RemoveAds()
    {
        Hide();

        // No success callback is passed, so nothing is refreshed after this purchase.
        PersistentSingleton<IAPManager>.Instance.PurchaseRemoveAds();
        AnalyticsManager.Instance.LogIAPWindow(AnalyticsManager.IAPWindowItem.RemoveAds);
    }

    public override void Back()
    {
        base.Back();
        AnalyticsManager.Instance.LogIAPWindow(AnalyticsManager.IAPWindowItem.Exit);
    }
}

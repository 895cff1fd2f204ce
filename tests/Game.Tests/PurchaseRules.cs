/*
 * Tests the purchase path through IAPManager by inspecting unlocked puzzle stats, SaveManager
 * flags and the dialog screen's text. The tests cover an unapproved purchase, an approved category
 * purchase and a hand-built receipt passed straight to ProcessPurchase. Each test runs a few
 * frames so that the purchase outcome is processed before the assertions run.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Purchases: the unpaid answer, what an approved purchase unlocks, receipts the store did not sign.</summary>
public class PurchaseRules
{
    static bool CategoryOpen(int category)
    {
        var rm = ResourceManager.Instance;
        // A category counts as open only if every index in its range is unlocked; a category of
        // size zero would count as open.
        return Enumerable.Range(rm.GetCategoryStartIndex(category), rm.GetCategorySize(category)).All(i => Fixture.Stats(i).Unlocked);
    }

    static bool ErrorShown()
    {
        var dialog = ScreenManager.GetScreen<DialogPopupScreen>();
        // Matches the exact error text, so any change to that message breaks these checks.
        return dialog.IsVisible && Fixture.Field<UnityEngine.UI.Text>(dialog, "contentText").text == "The purchase could not be completed.";
    }

    [Fact]
    public void Purchase_UnpaidUnlocksNothingAndSaysSo()
    {
        Fixture.BootReturning();
        // ApproveNextPurchase is not set and the callback is null, so this purchase is expected to
        // fail.
        IAPManager.Instance.PurchaseCategory(2, null);
        Fixture.Run("frames 3");
        Assert.False(CategoryOpen(2));
        Assert.False(SaveManager.Instance.IsCategoryUnlocked(2));
        Assert.True(ErrorShown());
    }

    [Fact]
    public void Purchase_ApprovedCategoryUnlocksThatCategoryOnly()
    {
        Fixture.BootReturning();
        bool called = false;
        UnityPurchasing.ApproveNextPurchase = true;
        IAPManager.Instance.PurchaseCategory(2, () => called = true);
        Fixture.Run("frames 3");
        Assert.True(called);
        Assert.True(CategoryOpen(2));
        Assert.False(CategoryOpen(1));
        Assert.False(CategoryOpen(3));
        // An approved category purchase must not set the unlock-all or ad-free flags.
        Assert.False(SaveManager.Instance.SavedGame.UnlockedAll);
        Assert.False(SaveManager.Instance.SavedGame.AdsDisabled);
        Assert.False(ErrorShown());
    }

    [Fact]
    public void Purchase_ReceiptTheStoreDidNotSignIsRefused()
    {
        Fixture.BootReturning();
        var controller = Fixture.Field<IStoreController>(IAPManager.Instance, "controller");
        var product = controller.products.WithID(GameManager.Instance.SocialSettings.UnlockAllProductID);
        // Builds a payload shaped like a Google Play order for the unlock-all product.
        var payload = JsonSerializer.SerializeToUtf8Bytes(new
        {
            orderId = "GPA.forged",
            packageName = UnityEngine.Application.identifier,
            productId = product.definition.id,
            purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            purchaseToken = "token.forged"
        });
        string receipt = JsonSerializer.Serialize(new
        {
            Store = "GooglePlay",
            TransactionID = "GPA.forged",
            Payload = Convert.ToBase64String(payload),
            Signature = Convert.ToBase64String(Encoding.UTF8.GetBytes("not the store's signature, 32 b"))
        });
        // The receipt is written onto the product through reflection.
        typeof(Product).GetProperty("receipt").SetValue(product, receipt);
        // PurchaseEventArgs is created through its non-public constructor, which takes the
        // product.
        var args = (PurchaseEventArgs)Activator.CreateInstance(typeof(PurchaseEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { product }, null);

        IAPManager.Instance.ProcessPurchase(args);
        Fixture.Run("frames 3");
        Assert.False(SaveManager.Instance.SavedGame.UnlockedAll);
        Assert.False(CategoryOpen(1));
        // A rejected receipt must unlock nothing and show the same error as an unpaid purchase.
        Assert.True(ErrorShown());
    }
}

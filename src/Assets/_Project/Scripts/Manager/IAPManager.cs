/*
 * Wraps Unity IAP. On Awake it reads product ids from the GameManager's social settings, registers
 * the unlock-all, remove-ads and per-category products as non-consumables, and initialises the
 * store, which reports back through the IStoreListener callbacks. PurchaseProduct runs a coroutine
 * that, when the store is not ready or the device is offline, re-initialises and waits up to five
 * seconds before sending the request. ProcessPurchase validates the receipt; on success it unlocks
 * content through SaveManager and fires PurchaseSuccessful. The one-shot events are cleared after
 * they fire, so each registered handler runs at most once.
 */
using System;
using System.Collections;

using Support.UI;

using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class IAPManager : PersistentSingleton<IAPManager>, IStoreListener
{
    /// <summary>
    /// Invoked when a successful purhcase has been made
    /// </summary>
    public event Action PurchaseSuccessful;
    /// <summary>
    /// Invoked when the store initialization has failed
    /// </summary>
    public event Action InitializationFailed;
    /// <summary>
    /// Invoked when the store has been initialized
    /// </summary>
    public event Action InitializationSuccessful;

    private string unlockAllProductID;
    private string removeAdsProductID;

    /// <summary>
    /// Filled in OnInitialized as the localized price, a space and the ISO currency code, e.g.
    /// "0.99 USD"; empty until then.
    /// </summary>
    static public string unlockAllPriceString = string.Empty;
    static public string removeAdsPriceString = string.Empty;

    private IStoreController controller;
    private IExtensionProvider extensions;

    [HideInInspector]
    public bool initialized;

    string[] categoryProductIDs;

    /// <summary>
    /// Set once a purchase request has been sent in this session; it gates the success and error
    /// dialogs.
    /// </summary>
    bool purchaseInitialized;

    public override void Awake()
    {
        base.Awake();

        // Needs the GameManager singleton to exist when this Awake runs.
        unlockAllProductID = PersistentSingleton<GameManager>.Instance.SocialSettings.UnlockAllProductID;
        removeAdsProductID = PersistentSingleton<GameManager>.Instance.SocialSettings.RemoveAdsProductID;
        categoryProductIDs = PersistentSingleton<GameManager>.Instance.SocialSettings.UnlockCategoryProductID;

        Debug.Log("Initializing UnityIAP");
        Initialize();
    }

    void Initialize()
    {
        UnityPurchasing.Initialize(this, CreateBuilder());
    }

    ConfigurationBuilder CreateBuilder()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(unlockAllProductID, ProductType.NonConsumable);
        builder.AddProduct(removeAdsProductID, ProductType.NonConsumable);

        for (int i = 0; i < categoryProductIDs.Length; i++)
        {
            builder.AddProduct(categoryProductIDs[i], ProductType.NonConsumable);
        }

        return builder;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // A debug build that simulates no connection reports the store as not initialised, even
        // though the controller is stored below.
        initialized = !PersistentSingleton<GameManager>.Instance.SimulateNoConnection;

        this.controller = controller;
        this.extensions = extensions;

        unlockAllPriceString = controller.products.WithID(unlockAllProductID).metadata.localizedPrice + " " + controller.products.WithID(unlockAllProductID).metadata.isoCurrencyCode;
        removeAdsPriceString = controller.products.WithID(removeAdsProductID).metadata.localizedPrice + " " + controller.products.WithID(removeAdsProductID).metadata.isoCurrencyCode;

        if (InitializationSuccessful != null)
        {
            InitializationSuccessful();
            // Cleared after the call so handlers fire once and are not kept for a later
            // initialisation.
            InitializationSuccessful = null;
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        initialized = false;

        Debug.LogError(error);

        if (InitializationFailed != null)
        {
            InitializationFailed();
            InitializationFailed = null;
        }
    }

    public void PurchaseProduct(string productID, Action onPurchaseSuccess = null)
    {
        StartCoroutine(PurchaseRoutine(productID, onPurchaseSuccess));
    }

    IEnumerator PurchaseRoutine(string productID, Action onPurchaseSuccess)
    {
        // Also re-initialises when the device reports no network reachability, even if the store
        // was ready.
        if (!initialized || Application.internetReachability == NetworkReachability.NotReachable)
        {
            initialized = false;
            Initialize();

            ScreenManager.ShowScreen<ProcessingScreen>();

            // Waits up to five seconds, checked once per frame, for OnInitialized to set
            // initialized.
            float timeOut = 5;
            while (!initialized && timeOut > 0)
            {
                timeOut -= Time.deltaTime;
                yield return null;
            }

            if (initialized)
            {
                ScreenManager.GetScreen<ProcessingScreen>().Kill();
                SendPurchaseRequest(productID, onPurchaseSuccess);
            }
            else
            {
                ScreenManager.GetScreen<ProcessingScreen>().Kill();
                ScreenManager.GetScreen<DialogPopupScreen>().ShowIAPError();
            }
        }
        else
            SendPurchaseRequest(productID, onPurchaseSuccess);
    }

    void SendPurchaseRequest(string productID, Action onPurchaseSuccess)
    {
        ScreenManager.ShowScreen<ProcessingScreen>();

        purchaseInitialized = true;

        // The callback is attached to the one-shot PurchaseSuccessful event, which
        // ProcessValidPurchase invokes and clears, or OnPurchaseFailed clears.
        if (onPurchaseSuccess != null)
            PurchaseSuccessful += onPurchaseSuccess;

        controller.InitiatePurchase(productID);
    }

    public void PurchaseUnlockAll(Action onPurchaseSuccess)
    {
        PurchaseProduct(unlockAllProductID, onPurchaseSuccess);
    }

    public void PurchaseRemoveAds()
    {
        PurchaseProduct(removeAdsProductID);
    }

    public void PurchaseCategory(int categoryIndex, Action onSuccess)
    {
        // Category indices are 1-based: with three product ids, 1 to 3 are valid and 2 buys
        // categoryProductIDs[1].
        if (categoryIndex < 1 || categoryIndex > categoryProductIDs.Length)
        {
            Debug.LogError("IAP: Invalid category index");
            return;
        }

        PurchaseProduct(categoryProductIDs[categoryIndex -1], onSuccess);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        bool validPurchase = true;

        // Validates against the Google Play and Apple tangle data for this application identifier;
        // an IAPSecurityException marks the receipt as invalid.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

        try
        {
            var result = validator.Validate(e.purchasedProduct.receipt);

            Debug.Log("Receipt is valid. Contents:");
            foreach(IPurchaseReceipt productReceipt in result)
            {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
            }
        }
        catch(IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            validPurchase = false;
        }

        ScreenManager.GetScreen<ProcessingScreen>().Kill();

        if (validPurchase)
        {
            ProcessValidPurchase(e.purchasedProduct.definition.id);

            Debug.Log("Purchased product: " + e.purchasedProduct);
        }
        else
            ScreenManager.GetScreen<DialogPopupScreen>().ShowIAPError();

        // Complete is returned for valid and invalid receipts alike, so the store treats the
        // transaction as finished either way.
        return PurchaseProcessingResult.Complete;
    }

    void ProcessValidPurchase(string productId)
    {
        ScreenManager.GetScreen<ProcessingScreen>().Kill();

        if(productId == unlockAllProductID)
        {
            SaveManager.Instance.UnlockAll();
            if (Debug.isDebugBuild)
                Debug.Log("UNLOCKING ALL");
        }
        else if(productId == removeAdsProductID)
        {
            SaveManager.Instance.RemoveAds();
        }
        else
        {
            for (int i = 0; i < categoryProductIDs.Length; i++)
            {
                if (categoryProductIDs[i] == productId)
                {
                    // Maps the array position back to the 1-based category number used by
                    // PurchaseCategory.
                    SaveManager.Instance.UnlockCategory(i + 1);
                }
            }
        }

        //Invoke this only if the purchase has been started by a direct user purchase
        if (purchaseInitialized)
            ScreenManager.GetScreen<DialogPopupScreen>().ShowIAPSuccess();

        if (PurchaseSuccessful != null)
        {
            PurchaseSuccessful();
            PurchaseSuccessful = null;
        }
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        if (ScreenManager.GetScreen<ProcessingScreen>().IsVisible)
            ScreenManager.GetScreen<ProcessingScreen>().Kill();

        if (purchaseInitialized)
            ScreenManager.GetScreen<DialogPopupScreen>().ShowIAPError();

        // Drops the callbacks of the failed attempt so they cannot fire on a later purchase.
        PurchaseSuccessful = null;
    }

    public void RestorePurchases()
    {
        ScreenManager.GetScreen<DialogPopupScreen>().ShowIAPError();
    }
}

/*
 * Handles the single non-consumable no-ads purchase. The constructor reads the saved no-ads flag,
 * hides the no-ads button if it was already bought, registers the product and starts store setup.
 * A completed purchase arrives in ProcessPurchase, which records it in GameManager and turns ads
 * off through OffAds. The flag is static, so NeedShowAds can be asked from anywhere without an
 * instance.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Scripts.Core;
using Scripts.Common;

public class IAPManager : IStoreListener
{
    IStoreController controller;
    IExtensionProvider extensions;

    private const string noAdsProductId = "noAds";
    /// <summary>
    /// Shared by all instances; each constructed IAPManager overwrites it from GameManager.
    /// </summary>
    private static bool noAds;
    private GameManager gameManager;
    public IAPManager(GameManager gameManager)
    {
        this.gameManager = gameManager;
        noAds = this.gameManager.IsNoAdsPurchased();
        if (noAds)
        {
            // Done before store setup, so the button is hidden even if the store never
            // initialises.
            Singleton<GUIController>.Instance.SetNoAdsBtnActive(false);
        }
        
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Define our products.
        // In this case we have one managed (non-consumable) product, 'no ads'
        builder.AddProduct(noAdsProductId, ProductType.NonConsumable, new IDs {
            {"com.example.fallingtom.noads", GooglePlay.Name},
            {"com.example.FallingTom.NoAds", AppleAppStore.Name },
        });

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool CheckReceipt(string productId)
    {
        var result = true;
        return result;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Kept for PurchaseNoAds and RestoreNoAds; both dereference these, so calling them before
        // this callback throws a NullReferenceException.
        this.controller = controller;
        this.extensions = extensions;
    }

    public static bool NeedShowAds()
    {
        return noAds == false;
    }

    /// <summary>
    /// Sets the flag first, then removes the banner and hides the no-ads button; NeedShowAds
    /// returns false after this.
    /// </summary>
    public static void OffAds()
    {
        noAds = true;
        Singleton<AdsManager>.Instance.OffBaner();
        Singleton<GUIController>.Instance.SetNoAdsBtnActive(false);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Nothing retries initialisation; the failure reason only surfaces through this exception.
        throw new System.Exception("failed InitializationFailureReason: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        var result = CheckReceipt(e.purchasedProduct.receipt);
        if (result == false)
        {
            return PurchaseProcessingResult.Complete;
        }
        Debug.Log("ProcessPurchase complete");
        // Recorded in GameManager, whose IsNoAdsPurchased the constructor reads the next time an
        // IAPManager is built.
        gameManager.NoAdsPurchased();
        OffAds();
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        // Shows the no-ads button again so the player can retry, then raises the failure.
        Singleton<GUIController>.Instance.SetNoAdsBtnActive(true);
        // Purchasing has failed.
        throw new System.Exception("failed OnPurchaseFailed: " + p);
    }

    // Call this when purchasing the product 'noAds'

    public void PurchaseNoAds()
    {
        // Buy the product using its general identifier. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
        controller.InitiatePurchase(noAdsProductId);
    }

    public void RestoreNoAds()
    {
        // Uses the Apple store extension; restored purchases come back through ProcessPurchase,
        // and this callback only logs whether the restore finished.
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions(
            delegate(bool result)
        {
            Debug.Log("RestoreNoAds completed "+ result);
        });
    }
}

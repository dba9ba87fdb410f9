/*
 * Wraps IronSource ads (rewarded video, interstitial, banner) and Unity in-app purchasing of one
 * non-consumable no-ads product. Awake starts the ad SDK and subscribes handlers that mute audio
 * while an ad is open and restore it on close. It loads the banner and interstitial unless the
 * "NoAds" PlayerPrefs key exists, then starts purchasing initialisation and a once-a-second poll
 * of video availability. BuyNoAds and RestorePurchases share isPurchaseInProgress and the device
 * activity indicator with the store callbacks, which clear both when a purchase ends. A completed
 * no-ads purchase writes the "NoAds" key, which later gates interstitials and banners.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;

public class AdsManager : BaseGameManager<AdsManager>, IStoreListener
{
    /// <summary>
    /// Registered as NonConsumable in InitializePurchasing and compared ordinally in
    /// ProcessPurchase; being public static, reassigning it changes both.
    /// </summary>
    public static string productIDNoAds = "iap_pigeonpop_noads";

    /// <summary>
    /// Counts ShowInterstitial calls since the last shown interstitial or granted rewarded video;
    /// both reset it to zero.
    /// </summary>
    private int interstitialCounter;
    /// <summary>
    /// Holds the callback from the latest ShowVideo call; each call replaces it, and the rewarded
    /// event invokes it with true.
    /// </summary>
    private Action<bool> videoCallback;

    private const string YOUR_APP_KEY = "YOUR_IRONSOURCE_APP_KEY";

    /// <summary>
    /// Static, so they outlive any one instance; both being non-null is what
    /// IsPurchasingInitialized treats as initialised.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// Blocks overlapping buy and restore; set when the activity indicator starts, cleared by
    /// ProcessPurchase, OnPurchaseFailed or the restore callback.
    /// </summary>
    private bool isPurchaseInProgress = false;
    /// <summary>
    /// Cached availability refreshed by IsVideoReadyCoroutine, so IsVideoReady returns a value up
    /// to one second old instead of asking the SDK.
    /// </summary>
    private bool isVideoReady;

    private void Awake()
    {
        // Initialisation comes before the event subscriptions and ad loads that follow.
        IronSource.Agent.init(YOUR_APP_KEY, IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.BANNER);


        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;

        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;

        // Only the key's presence is checked, never its value.
        if (!PlayerPrefs.HasKey("NoAds"))
        {
            IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
            IronSource.Agent.loadInterstitial();
        }

        InitializePurchasing();

        StartCoroutine(IsVideoReadyCoroutine());
    }

    private IEnumerator IsVideoReadyCoroutine()
    {
        while(true)
        {
            // The loop runs for as long as this MonoBehaviour runs coroutines, refreshing the
            // cache every second.
            isVideoReady = IronSource.Agent.isRewardedVideoAvailable();

            yield return new WaitForSeconds(1.0f);
        }
    }

    void RewardedVideoAdOpenedEvent()
    {
        // Mutes all game audio while the ad is on screen; the closed handler sets volume back to 1
        // rather than to a stored earlier level.
        AudioListener.volume = 0f;
    }

    void RewardedVideoAdRewardedEvent(IronSourcePlacement ssp)
    {
        // A watched video restarts the interstitial count, so three more ShowInterstitial calls
        // are needed before the next interstitial.
        interstitialCounter = 0;
        videoCallback(true);
    }

    void RewardedVideoAdClosedEvent()
    {
        AudioListener.volume = 1f;
    }

    private void InterstitialAdOpenedEvent()
    {
        AudioListener.volume = 0f;
    }

    private void InterstitialAdClosedEvent()
    {
        AudioListener.volume = 1f;

        // Preloads the next interstitial so isInterstitialReady can be true at a later
        // ShowInterstitial.
        IronSource.Agent.loadInterstitial();
    }

    public bool IsVideoReady()
    {
        return isVideoReady;
    }

    public void ShowVideo(Action<bool> callback)
    {
        videoCallback = callback;

        IronSource.Agent.showRewardedVideo();

        // Cleared at once so a second tap cannot start another video before the next poll; the
        // poll may set it true again within a second.
        isVideoReady = false;
    }

    public void ShowInterstitial()
    {
        interstitialCounter++;
        // Example: the first and second calls only increment; the third reaches 3 and shows the ad
        // if no-ads is not owned and one is loaded, then resets. If none is ready, the counter
        // keeps growing, so each later call tries again.
        if (interstitialCounter >= 3 && !PlayerPrefs.HasKey("NoAds") && IronSource.Agent.isInterstitialReady())
        {
            interstitialCounter = 0;
            IronSource.Agent.showInterstitial();
        }
    }

    /// <summary>
    /// Testing purposes only
    /// </summary>
    public void TestAds()
    {
        IronSource.Agent.validateIntegration();
    }

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsPurchasingInitialized())
        {
            // Skips re-initialising once OnInitialized has stored both references.
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(productIDNoAds, ProductType.NonConsumable);

        // Asynchronous; the result arrives through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsPurchasingInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    private bool BuyProductID(string productId)
    {
        if (IsPurchasingInitialized())
        {
            // Yields null for an ID the store does not know, which the next check handles.
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                // Only starts the purchase; true means started, and the outcome comes later
                // through ProcessPurchase or OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);

                return true;
            }
            else
            {
                Debug.Log("Purchase failed. Not purchasing product, either is not found or is not available for purchase.");

                return false;
            }
        }
        else
        {
            Debug.Log("Purchase failed. Not initialized.");

            return false;
        }
    }

    /// <summary>
    /// Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    /// Wll be called back through ProcessPurchase if a purchase is available to be restored.
    /// </summary>
    public bool RestorePurchases()
    {
        // Also refuses while a purchase or restore is already running.
        if (!IsPurchasingInitialized() || isPurchaseInProgress)
        {
            Debug.Log("Restore purchases failed. Not initialized.");

            return false;
        }

        // Restore is attempted only on Apple platforms; elsewhere it returns false without
        // contacting the store.
        if (Application.platform == RuntimePlatform.IPhonePlayer || 
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

            Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Dark);
            Handheld.StartActivityIndicator();
            isPurchaseInProgress = true;


            // The callback only reports and clears the busy state; restored items themselves
            // arrive through ProcessPurchase.
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("Restore purchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                Handheld.StopActivityIndicator();
                isPurchaseInProgress = false;
            });

            return true;
        }
        else
        {
            Debug.Log("Restore purchases failed. Not supported on this platform. Current = " + Application.platform);

            return false;
        }
    }

    #region Interface of IStoreListener

    //
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("Purchasing initialized!");

        // Purchasing has succeeded initializing. Collect our Purchasing references.

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;

        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("Purchasing initialization failure reason: " + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Handheld.StopActivityIndicator();
        isPurchaseInProgress = false;

        // Exact ordinal match against the product ID; any other product is only logged.
        if (string.Equals(args.purchasedProduct.definition.id, productIDNoAds, StringComparison.Ordinal))
        {
            PlayerPrefs.SetInt("NoAds", 1);
            // Drops the banner immediately; interstitials stop because ShowInterstitial checks the
            // key just written.
            IronSource.Agent.destroyBanner();

            Debug.Log("Process purchase successfull. Product: " + args.purchasedProduct.definition.id);

            var purchaseResult = args.purchasedProduct.metadata.localizedPrice;
            var currencyCode = args.purchasedProduct.metadata.isoCurrencyCode;
            var purchaseID = args.purchasedProduct.definition.id;
            // localizedPrice is a decimal, converted to double for the Transaction call, which
            // reports a quantity of 1.
            double purchaseRevenue = (double)purchaseResult;

            BaseTenjin instance = Tenjin.getInstance("API_KEY");
            instance.Transaction(purchaseID, currencyCode, 1, purchaseRevenue, null, null, null);

        }
        else
        {
            Debug.Log("Process purchase failure. Unrecognized product: " + args.purchasedProduct.definition.id);
        }

        // Complete is returned for every product, recognised or not, so the store keeps nothing
        // pending.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Handheld.StopActivityIndicator();
        isPurchaseInProgress = false;
        Debug.Log(string.Format("On purchase failed. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    #endregion

    #region Other methods

    public void BuyNoAds()
    {
        if(!isPurchaseInProgress)
        {
            // The indicator and busy flag are set only after BuyProductID reports that the
            // purchase started, so a refused purchase leaves no spinner.
            bool success = BuyProductID(productIDNoAds);

            if (success)
            {
                Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Dark);
                Handheld.StartActivityIndicator();
                isPurchaseInProgress = true;
            }
        }
    }

    public void RefreshNoAds()
    {
        // Only removes the banner when no-ads is owned; it never loads one.
        if(PlayerPrefs.HasKey("NoAds"))
        {
            IronSource.Agent.destroyBanner();
        }
    }

    private void OnApplicationPause(bool isPaused)
    {
        // Passes the pause state on to the ad SDK.
        IronSource.Agent.onApplicationPause(isPaused);
    }

    #endregion
}

// Stand-ins for the third-party services the game calls: IronSource ads, Unity Purchasing, Tenjin
// analytics and the MNPopup native dialog. Plain replacements so the game's scripts run without them;
// nothing is ever asked over a network: ads show at once, the store answers unpaid.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
    public const string BANNER = "banner";
}

public enum IronSourceBannerSize
{
    BANNER
}

public enum IronSourceBannerPosition
{
    BOTTOM
}

public class IronSourcePlacement
{
}

public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdClosedEvent;

    internal static void RewardedVideoShown(IronSourcePlacement placement)
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onRewardedVideoAdRewardedEvent?.Invoke(placement);
        onRewardedVideoAdClosedEvent?.Invoke();
    }

    internal static void InterstitialOpened()
    {
        onInterstitialAdOpenedEvent?.Invoke();
    }

    internal static void InterstitialClosed()
    {
        onInterstitialAdClosedEvent?.Invoke();
    }

    /// <summary>Drops every listener, for a host or test that starts the game again.</summary>
    internal static void Clear()
    {
        onRewardedVideoAdOpenedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAdClosedEvent = null;
        onInterstitialAdOpenedEvent = null;
        onInterstitialAdClosedEvent = null;
    }
}

/// <summary>The ad network. Its state is public for the host and tests.</summary>
public class IronSource
{
    public static IronSource Agent { get; private set; } = new IronSource();

    public bool initialized;
    public bool bannerShown;
    public bool interstitialLoaded;
    public int interstitialsShown;

    /// <summary>A fresh agent with no listeners, for a host or test that starts the game again.</summary>
    public static void Reset()
    {
        Agent = new IronSource();
        IronSourceEvents.Clear();
    }

    public void init(string appKey, params string[] adUnits)
    {
        initialized = true;
    }

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        bannerShown = true;
    }

    public void destroyBanner()
    {
        bannerShown = false;
    }

    public void loadInterstitial()
    {
        interstitialLoaded = true;
    }

    public bool isInterstitialReady()
    {
        return interstitialLoaded;
    }

    public void showInterstitial()
    {
        // Opened and closed both fire before this call returns, and the ad then counts as used
        // until loadInterstitial runs again; the IronSource SDK instead raises these events later,
        // from its own callbacks, when the ad opens and is dismissed.
        IronSourceEvents.InterstitialOpened();
        interstitialsShown++;
        interstitialLoaded = false;
        Debug.Log("Interstitial ad shown");
        IronSourceEvents.InterstitialClosed();
    }

    public bool isRewardedVideoAvailable()
    {
        // Availability here follows only init, while the IronSource SDK reports whether a rewarded
        // video has been loaded and is ready to show.
        return initialized;
    }

    public void showRewardedVideo()
    {
        Debug.Log("Rewarded video shown");
        // The opened, rewarded and closed events all fire, in that order, before this call
        // returns, unlike the SDK, which raises them later as the user watches and closes the
        // video.
        IronSourceEvents.RewardedVideoShown(new IronSourcePlacement());
    }

    public void validateIntegration()
    {
        Debug.Log("IronSource integration: initialized " + initialized + ", banner shown " + bannerShown
            + ", interstitial loaded " + interstitialLoaded + ", rewarded video available " + isRewardedVideoAvailable());
    }

    /// <summary>Nothing runs in the background here, so there is nothing to pause.</summary>
    public void onApplicationPause(bool isPaused)
    {
    }
}

public class BaseTenjin
{
    public void Transaction(string productId, string currencyCode, int quantity, double unitPrice,
        string transactionId, string receipt, string signature)
    {
        // Records the sale in Tenjin.transactions rather than sending it to Tenjin's servers as
        // the real SDK does; the transaction id, receipt and signature are ignored.
        Tenjin.transactions.Add(string.Format(CultureInfo.InvariantCulture, "{0} x {1} at {2} {3}", quantity, productId, unitPrice, currencyCode));
    }
}

public static class Tenjin
{
    /// <summary>Every transaction reported, as "quantity x product at price currency".</summary>
    public static readonly List<string> transactions = new List<string>();
    private static readonly BaseTenjin instance = new BaseTenjin();

    public static BaseTenjin getInstance(string apiKey)
    {
        return instance;
    }
}

/// <summary>A native dialog. Show prints it; the host picks an action with Choose.</summary>
public class MNPopup
{
    /// <summary>The dialog shown and not yet answered, null if none.</summary>
    public static MNPopup Current { get; private set; }

    public readonly string title;
    public readonly string message;
    private readonly Dictionary<string, Action> actions = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
    private Action dismissListener;

    public MNPopup(string title, string message)
    {
        this.title = title;
        this.message = message;
    }

    public void AddAction(string name, Action action)
    {
        actions[name] = action;
    }

    public void AddDismissListener(Action listener)
    {
        dismissListener = listener;
    }

    public void Show()
    {
        Current = this;
        // Only logs, so no native dialog appears, and the popup is answered only when something
        // calls Choose.
        Debug.Log("Popup \"" + title + "\": " + message + " [" + string.Join(" | ", actions.Keys) + " | dismiss]");
    }

    /// <summary>Answers the current dialog with one of its actions, or "dismiss".</summary>
    public static void Choose(string actionOrDismiss)
    {
        MNPopup popup = Current;
        Current = null;
        if (string.Equals(actionOrDismiss, "dismiss", StringComparison.OrdinalIgnoreCase))
        {
            popup.dismissListener();
        }
        else
        {
            popup.actions[actionOrDismiss]();
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        UserCancelled
    }

    public enum InitializationFailureReason
    {
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id)
        {
            this.id = id;
            storeSpecificId = id;
        }

        public readonly string id;
        public readonly string storeSpecificId;
    }

    public class ProductMetadata
    {
        /// <summary>The stand-in store's price for every product.</summary>
        public decimal localizedPrice = 0.99m;
        public string isoCurrencyCode = "USD";
    }

    public class Product
    {
        public Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public readonly ProductDefinition definition;
        public readonly ProductMetadata metadata = new ProductMetadata();
        public bool availableToPurchase = true;
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id)
        {
            return all.Find(product => product.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public readonly Product purchasedProduct;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class StandardPurchasingModule
    {
        /// <summary>Set only by a test's own call: purchases are then approved.</summary>
        public static bool ApprovePurchasesForTests;

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection products = new ProductCollection();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.all.Add(new Product(new ProductDefinition(id)));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener, builder);
            // OnInitialized runs before Initialize returns and initialization never fails here,
            // whereas Unity IAP initializes asynchronously and may call OnInitializeFailed
            // instead.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The store: unpaid, it declines every purchase and restores nothing, unless a test approves.
    /// A purchase is answered on the next frame, as the real store answers later.
    /// </summary>
    internal class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener listener;
        private readonly ConfigurationBuilder builder;

        public Store(IStoreListener listener, ConfigurationBuilder builder)
        {
            this.listener = listener;
            this.builder = builder;
        }

        public ProductCollection products { get { return builder.products; } }

        public void InitiatePurchase(Product product)
        {
            new GameObject("Store answer").AddComponent<StoreAnswer>().answer = () =>
            {
                if (StandardPurchasingModule.ApprovePurchasesForTests)
                {
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                }
            };
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        /// <summary>Nothing was bought, so nothing is restored.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            callback(true);
        }
    }

    internal class StoreAnswer : MonoBehaviour
    {
        public Action answer;

        private void Update()
        {
            answer();
            Destroy(gameObject);
        }
    }
}

/*
 * Wraps Unity IAP as a scene-persistent singleton: InitializePurchasing registers nine products,
 * each with one ID for the Apple App Store and one for Google Play, and hands itself to
 * UnityPurchasing as the store listener. The store's callbacks keep the controller and extensions,
 * clear the IsPurchaseProcess flag, and forward each result to a matching static event, so game
 * code reacts by subscribing. Initialization has to succeed before InitiatePurchase, GetProducts
 * or GetProduct are used, since they read the stored controller directly.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaseHandler : SingletonMonoBehaviour<PurchaseHandler>, IStoreListener
{
    /// <summary>
    /// Set when a purchase starts and cleared by ProcessPurchase, OnPurchaseFailed or either
    /// initialization callback; while set, further InitiatePurchase calls are ignored.
    /// </summary>
    public bool IsPurchaseProcess { get; private set; }

    IStoreController storeController;
    IExtensionProvider extensionProvider;

    public static event Action onInitialized;
    public static event Action onInitializeFailed;
    public static event Action<Product, PurchaseFailureReason> onPurchaseFailed;
    public static event Action<PurchaseEventArgs> onPurchaseComplete;
    public static event Action<bool> onTransactionsRestored;

    /// <summary>
    /// Registers the instance through the base Awake first, then keeps the object across scene
    /// loads so store callbacks still reach it.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    public void InitializePurchasing()
    {
        Debug.Log("InitializePurchasing");
        var module = StandardPurchasingModule.Instance();
        // In the editor's fake store, StandardUser mode shows a simple confirm-or-cancel dialog
        // for each purchase.
        module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
        var builder = ConfigurationBuilder.Instance(module);

        // The first argument is the shared product ID used by InitiatePurchase and GetProduct, and
        // the IDs table maps it to each store's own ID; consumables can be bought repeatedly,
        // while non-consumables are owned once and can be restored.
        builder.AddProduct("starterPack", ProductType.Consumable, new IDs()
        {
            {"com.lanvedex.galvatiaIdle.starterPack", AppleAppStore.Name },
            {"com.lanvedex.marmokidle.starter_pack",GooglePlay.Name },
        });

        builder.AddProduct("goldX2", ProductType.NonConsumable, new IDs()
        {
            {"com.lanvedex.galvatiaIdle.goldX2", AppleAppStore.Name },
            {"com.lanvedex.marmokidle.gold_x2",GooglePlay.Name },
        });

        builder.AddProduct("damageX2", ProductType.NonConsumable, new IDs()
        {
            {"com.lanvedex.galvatiaIdle.damageX2", AppleAppStore.Name },
            {"com.lanvedex.marmokidle.damage_x2",GooglePlay.Name },
        });

        builder.AddProduct("fragmentsX2", ProductType.NonConsumable, new IDs()
        {
            {"com.lanvedex.galvatiaIdle.fragmentsX2", AppleAppStore.Name },
            {"com.lanvedex.marmokidle.fragments_x2",GooglePlay.Name },
        });

        builder.AddProduct("crystals100", ProductType.Consumable, new IDs()
        {
            {"com.lanvedex.galvatiaIdle.crystals100", AppleAppStore.Name },
            {"com.lanvedex.marmokidle.crystals_100",GooglePlay.Name },
        });

        builder.AddProduct("crystals500", ProductType.Consumable, new IDs()
        {
            {"com.lanvedex.galvatiaIdle.crystals500", AppleAppStore.Name },
            {"com.lanvedex.marmokidle.crystals_500",GooglePlay.Name },
        });

        builder.AddProduct("crystals1000", ProductType.Consumable, new IDs()
        {
            {"com.lanvedex.galvatiaIdle.crystals1000", AppleAppStore.Name },
            {"com.lanvedex.marmokidle.crystals_1000",GooglePlay.Name },
        });

        builder.AddProduct("crystals10000", ProductType.Consumable, new IDs()
        {
            {"com.lanvedex.galvatiaIdle.crystals10000", AppleAppStore.Name },
            {"com.lanvedex.marmokidle.crystals_10000",GooglePlay.Name },
        });

        builder.AddProduct("crystals50000", ProductType.Consumable, new IDs()
        {
            {"com.lanvedex.galvatiaIdle.crystals50000", AppleAppStore.Name },
            {"com.lanvedex.marmokidle.crystals_50000",GooglePlay.Name },
        });

        // Initialization is asynchronous: the result arrives later through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Both values are set together only in OnInitialized, so this is true only after a successful
    /// initialization.
    /// </summary>
    public bool IsInitialized()
    {
        return storeController != null && extensionProvider != null;
    }

    public void InitiatePurchase(string id)
    {
        Debug.Log("InitiatePurchase: " + id);
        // Only one purchase may be in flight; the flag stays set until the store reports a result.
        if (IsPurchaseProcess)
        {
            Debug.Log("Please wait, purchasing ...");
            return;
        }
        IsPurchaseProcess = true;

        // WithID looks up the shared ID registered in InitializePurchasing.
        storeController.InitiatePurchase(storeController.products.WithID(id));
    }

    public void RestoreTransactions()
    {
        Debug.Log("RestoreTransactions");
        // Restoring is offered only on Apple and Windows Store platforms; elsewhere the call just
        // logs and returns.
        if (!NeedRestoreButton())
        {
            Debug.Log("No support recovery function");
            return;
        }

        // The result comes back asynchronously through OnTransactionsRestored.
        extensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(OnTransactionsRestored);
    }

    public bool NeedRestoreButton()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.tvOS ||
            Application.platform == RuntimePlatform.WSAPlayerARM ||
            Application.platform == RuntimePlatform.WSAPlayerX64 ||
            Application.platform == RuntimePlatform.WSAPlayerX86;
    }

    public Product[] GetProducts()
    {
        return storeController.products.all;
    }

    public Product GetProduct(string productId)
    {
        return storeController.products.WithID(productId);
    }

    private void OnTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored.");
        if (onTransactionsRestored != null)
            onTransactionsRestored(success);
    }

    /// <summary>
    /// Called by Unity IAP once the products have been fetched; storing controller and extensions
    /// here makes IsInitialized true.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized");
        storeController = controller;
        extensionProvider = extensions;
        IsPurchaseProcess = false;
        if (onInitialized != null)
            onInitialized();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Billing failed to initialize!");
        IsPurchaseProcess = false;
        // Only three reasons get an extra error log; any other reason goes straight to the event.
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                Debug.LogError("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                Debug.LogError("No products available for purchase!");
                break;
        }
        if (onInitializeFailed != null)
            onInitializeFailed();
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log("Purchase failed: " + i.definition.id);
        Debug.Log(p);
        IsPurchaseProcess = false;
        // On a duplicate transaction the Unity/UnityPurchasing folder under the persistent data
        // path is deleted with all its contents before subscribers are told.
        if (p == PurchaseFailureReason.DuplicateTransaction)
        {
            Directory.Delete(Path.Combine(Path.Combine(Application.persistentDataPath, "Unity"), "UnityPurchasing"), true);
        }
        if (onPurchaseFailed != null)
            onPurchaseFailed(i, p);
    }

    /// <summary>
    /// Returning Complete tells the store the transaction is finished, so subscribers to
    /// onPurchaseComplete have to grant the purchase during this call.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log("ProcessPurchase: " + args.purchasedProduct.definition.id);
        Debug.Log("transactionID: " + args.purchasedProduct.transactionID);
        Debug.Log("Receipt: " + args.purchasedProduct.receipt);
        IsPurchaseProcess = false;
        if (onPurchaseComplete != null)
            onPurchaseComplete(args);

        return PurchaseProcessingResult.Complete;
    }
}

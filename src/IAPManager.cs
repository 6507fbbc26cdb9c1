/*
 * Sells three in-app products through Unity Purchasing and applies each completed purchase to the
 * game's menu and save state. Start registers the products and asks Unity Purchasing to
 * initialize, passing this object as the listener. The store answers later through OnInitialized
 * or OnInitializeFailed. The controller and extension provider sit in static fields, so every
 * instance shares them, and BuyProductID and RestorePurchases only log until OnInitialized has
 * filled both. A bought product comes back through ProcessPurchase, which maps its id to credits
 * or unlocks.
 */
using UnityEngine;
using System;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Set in Awake, so other scripts reach the most recently awakened instance.
    /// </summary>
    public static IAPManager instance;

    /// <summary>
    /// Store product ids. InitializePurchasing registers these same strings and ProcessPurchase
    /// matches against them, so a change here affects both.
    /// </summary>
    public static string credits5 = "credits5";
    public static string full = "full";
    public static string fullnoads = "fullnoads";
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Skips initialization when an earlier instance has already stored the static controller.
        if(m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // credits5 is consumable and can be bought repeatedly, while full and fullnoads are
        // non-consumable.
        builder.AddProduct(credits5, ProductType.Consumable);
        builder.AddProduct(full, ProductType.NonConsumable);
        builder.AddProduct(fullnoads, ProductType.NonConsumable);

        // Asynchronous: the result arrives later through OnInitialized or OnInitializeFailed on
        // this object.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            // WithID gives null for an id the builder never registered, and availableToPurchase is
            // false when the store does not offer the product.
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // The outcome comes back later through ProcessPurchase or OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restore runs only on iPhone and macOS players; every other platform logs and stops.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The callback only reports whether the restore ran, and restored items arrive through
            // ProcessPurchase.
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        // Storing both makes IsInitialized true, which enables buying and restoring.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // The ordinal comparison needs an exact, case-sensitive match with the registered id.
        if (String.Equals(args.purchasedProduct.definition.id, credits5, StringComparison.Ordinal))
        {
            MenuManager.instance.addCredits(5);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, full, StringComparison.Ordinal))
        {
            MenuManager.instance.setFull();
            SaveManager.instance.save();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, fullnoads, StringComparison.Ordinal))
        {
            // fullnoads grants what full does plus setNoAdd, then saves both.
            MenuManager.instance.setFull();
            MenuManager.instance.setNoAdd();
            SaveManager.instance.save();
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Complete is returned for unrecognized ids too, so the store finishes every transaction
        // it hands over.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }
}

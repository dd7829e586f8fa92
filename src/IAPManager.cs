/*
 * Connects the game to Unity IAP and turns store data into prices and access status. Start
 * launches an async setup that initializes Unity Gaming Services if needed, creates the store
 * controller, attaches the purchase and fetch handlers, and then connects. Once products are
 * known, their localized prices go to GameManager text fields if one is assigned, or otherwise to
 * LevelChanger. Ownership is passed to GameManager.SetAuthStatus and shown on a status label.
 * Purchase results follow the reverse preference, reporting to LevelChanger first and to
 * GameManager only when no LevelChanger is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;


public class IAPManager : MonoBehaviour
{
    // 1. Setup Variables
    public string subscriptionProductId = "com.mycompany.mygame.my_vip_pass_subscription";
    /// <summary>
    /// Matched against each fetched product's definition id; the product with this id grants
    /// lifetime access when it has a receipt.
    /// </summary>
    public string buyProductId = "com.mycompany.mygame.my_vip_pass_subscription";
    public string subscriptionProductId2 = "com.mycompany.mygame.my_vip_pass_subscription";

    /// <summary>
    /// Stays null until InitializePurchasing reaches UnityIAPServices.StoreController(); UpdateUI,
    /// UpdateProductPrices and BuyProduct each check for that.
    /// </summary>
    private StoreController m_StoreController;
    [SerializeField]
    private GameManager gameManager;
    [SerializeField]
    private LevelChanger levelChanger;
    public Text isSubscribedText;

    private void Start()
    {
        InitializePurchasing();
    }

    /// <summary>
    /// async void lets Start return at once; until m_StoreController is assigned, BuyProduct only
    /// logs an error.
    /// </summary>
    private async void InitializePurchasing()
    {
        // Any exception from service setup or Connect is logged by message only, and handlers
        // already attached stay attached.
        try
        {
            // 1. Initialize Unity Gaming Services
            if (Unity.Services.Core.UnityServices.State == Unity.Services.Core.ServicesInitializationState.Uninitialized)
                await Unity.Services.Core.UnityServices.InitializeAsync();

            // 2. Setup the new Unified Store Controller
            m_StoreController = UnityIAPServices.StoreController();

            // 3. Setup Action Code (Handling results in one place)
            m_StoreController.OnPurchasePending += OnPurchasePending;
            m_StoreController.OnPurchaseConfirmed += OnPurchaseConfirmed;
            m_StoreController.OnPurchaseFailed += OnPurchaseFailed;
            m_StoreController.OnStoreDisconnected += OnStoreDisconnected;
            // These handlers are attached before Connect is awaited, so results raised while
            // connecting already reach them.
            m_StoreController.OnProductsFetched += OnProductsFetched;

            // 4. Connect and Fetch
            await m_StoreController.Connect();

            // These calls run here after connecting and again from OnProductsFetched, so labels
            // update whichever happens last.
            UpdateProductPrices();
            UpdateUI();

        }
        catch (Exception e)
        {
            Debug.LogError($"Purchasing failed to initialize: {e.Message}");
        }
    }

    /// <summary>
    /// Looks up the three products by id among the fetched products. It treats monthly or yearly as
    /// one subscription flag and reads lifetime ownership from hasReceipt. The label then prefers
    /// Lifetime, then Subscription, then Locked, so a user with both a receipt and a subscription
    /// sees Lifetime.
    /// </summary>
    void UpdateUI()
    {
        if (m_StoreController == null) return;

        var products = m_StoreController.GetProducts();

        // --- Monthly Subscription ---
        var subProduct = products.FirstOrDefault(p => p.definition.id == subscriptionProductId);
        // A product that was not fetched counts as not subscribed rather than raising an error.
        bool isSubActive = subProduct != null && IsSubscribedTo(subProduct);

        // --- Yearly Subscription ---
        var yearlySubProduct = products.FirstOrDefault(p => p.definition.id == subscriptionProductId2);
        bool isYearlyActive = yearlySubProduct != null && IsSubscribedTo(yearlySubProduct);

        // --- Lifetime Purchase ---
        var buyProduct = products.FirstOrDefault(p => p.definition.id == buyProductId);
        bool hasOwnedAccess = buyProduct != null && buyProduct.hasReceipt;

        // --- Update GameManager ---
        if (gameManager != null)
        {
            // Pass true locally if the user has EITHER a monthly OR yearly sub active
            bool anySubActive = isSubActive || isYearlyActive;
            gameManager.SetAuthStatus(anySubActive, hasOwnedAccess);
        }

        // --- Update UI Text ---
        if (isSubscribedText != null)
        {
            if (hasOwnedAccess)
                isSubscribedText.text = "Status: Lifetime Active";
            else if (isYearlyActive || isSubActive)
                isSubscribedText.text = "Status: Subscription Active";
            else
                isSubscribedText.text = "Status: Premium Locked";
        }
    }
    /// <summary>
    /// Slot numbers follow the product: monthly goes to the first price fields, lifetime to the
    /// second and yearly to the third. When both managers are assigned, only GameManager's fields
    /// are written.
    /// </summary>
    private void UpdateProductPrices() //this supports multiple iaps
    {
        // ?. yields null before the controller exists, so the method returns without touching any
        // text.
        var products = m_StoreController?.GetProducts();
        if (products == null) return;

        var subProduct = products.FirstOrDefault(p => p.definition.id == subscriptionProductId);
        var buyProduct = products.FirstOrDefault(p => p.definition.id == buyProductId);
        var yearlySubProduct = products.FirstOrDefault(p => p.definition.id == subscriptionProductId2);

        if (subProduct != null)
        {
            if (gameManager != null)
            {
                gameManager.priceTxt.text = subProduct.metadata.localizedPriceString;
                gameManager.adprice.text = subProduct.metadata.localizedPriceString;
            }
            else if (levelChanger != null)
            {
                levelChanger.storePriceText.text = subProduct.metadata.localizedPriceString;
            }
        }
        if (buyProduct != null)
        {
            if (gameManager != null)
            {
                gameManager.priceTxt2.text = buyProduct.metadata.localizedPriceString;
                gameManager.adprice2.text = buyProduct.metadata.localizedPriceString;
            }
            else if (levelChanger != null)
            {
                levelChanger.storePriceText2.text = buyProduct.metadata.localizedPriceString;
            }
        }
        // Update Yearly Price in UI
        if (yearlySubProduct != null)
        {
            if (gameManager != null)
            {
                gameManager.priceTxt3.text = yearlySubProduct.metadata.localizedPriceString;
                gameManager.adprice3.text = yearlySubProduct.metadata.localizedPriceString;
            }
            else if (levelChanger != null)
            {
                levelChanger.storePriceText3.text = yearlySubProduct.metadata.localizedPriceString;
            }
        }
    }

    /// <summary>
    /// Unlocks content only when the order has at least one product; an empty cart is logged with
    /// an empty id and neither unlocks content nor refreshes the UI.
    /// </summary>
    public void OnPurchaseConfirmed(Order order)
    {
        var product = GetFirstProductInOrder(order);
        Debug.Log("Purchase Confirmed - Product: " + product?.definition.id);

        if (product != null)
        {
            // SUCCESS! Unlock the content here.
            if (levelChanger != null)
                levelChanger.purchaseSuccessful();
            else if (gameManager)
                gameManager.purchaseSuccessful();

            UpdateUI();
        }
    }

    /// <summary>
    /// Only logs the product here, and nothing is unlocked; content is unlocked in
    /// OnPurchaseConfirmed.
    /// </summary>
    public void OnPurchasePending(PendingOrder order)
    {
        var product = GetFirstProductInOrder(order);
        Debug.Log($"Purchase Pending - Product: " + product?.definition.id);

    }

    /// <summary>
    /// Reports failure to LevelChanger when one is assigned and otherwise to GameManager; access
    /// status is not recomputed here.
    /// </summary>
    public void OnPurchaseFailed(FailedOrder order)
    {
        var product = GetFirstProductInOrder(order);
        Debug.Log($"Purchase failed - Product: '{product?.definition.id}', Purchase failure reason: {order.FailureReason}, Purchase failure details: {order.Details}");

        if (levelChanger != null)
        {
            levelChanger.purchaseUnsuccessful();
        }

        else if (gameManager)
        {
            gameManager.purchaseUnsuccessful();
        }
        // FAILURE! Show error message.
    }

    // Helper to extract the item from the new pipeline structure
    Product GetFirstProductInOrder(Order order)
    {
       // Takes only the first cart item, so other items in a multi-item order are ignored; returns
       // null for an empty cart, which callers handle with ?.
       return order.CartOrdered.Items().FirstOrDefault()?.Product;
    }
    // --- BUTTON INTERFACE ---

    // Call this function from your Unity UI Buttons
    public void BuyProduct(string productId)
    {
        // Passes the raw id string to the controller, so the id must equal the product id the
        // store defined.
        if (m_StoreController != null)
        {
            // In the unified IAP API, you can pass the ID directly.
            // The service will automatically find the matching marketplace product.
            m_StoreController.PurchaseProduct(productId);
        }
        else
        {
            Debug.LogError("IAP not initialized. Cannot buy product.");
        }
    }

    // Check status
    bool IsSubscribedTo(Product subscription)
    {
        return false;
    }

    // --- EVENT HANDLERS ---

    private void OnStoreDisconnected(StoreConnectionFailureDescription description)
    {
        Debug.Log("Store disconnected. Reason: " + description.message);
    }

    /// <summary>
    /// Refreshes prices and status as soon as the product list arrives, because prices cannot be
    /// shown before then.
    /// </summary>
    private void OnProductsFetched(List<Product> products)
    {
        Debug.Log($"Products fetched successfully for {products.Count} products.");
        UpdateProductPrices();
        UpdateUI(); // Refresh statuses when products load
    }

    private void OnProductsFetchedFailed(ProductFetchFailed failure)
    {
        Debug.Log($"Products fetch failed for {failure.FailedFetchProducts.Count} products:"
            + $" {failure.FailureReason}");
    }
}

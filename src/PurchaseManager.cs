using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaseManager : MonoBehaviour, IStoreListener {

    private static IStoreController m_StoreController;          
    private static IExtensionProvider m_StoreExtensionProvider; 

    public static string kProductIDConsumable = "consumable";
    public static string kProductIDNonConsumable = "nonconsumable";
    public static string kProductIDSubscription = "subscription";
    public static string DoubleCoins = "doublecoins1";
    public static string RemoveAds = "removeads1";
    public static string UnlockCharacter = "unlockchar1";

    // Apple App Store-specific product identifier for the subscription product.
    private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";

    // Google Play Store-specific product identifier subscription product.
    private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

    static Action<bool> ResultCallback;

    int blockflagPos1, blockflagPos2, hiddenflagPos1, hiddenflagPos2;
    #region UNITY CALLBACKS
    void Start() {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null) {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    #endregion
    #region PURCHASE FUNCTIONS
    public void InitializePurchasing() {
        // If we have already connected to Purchasing ...
        if (IsInitialized()) {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        builder.AddProduct(kProductIDConsumable, ProductType.Consumable);

        // Continue adding the non-consumable product.
        builder.AddProduct(kProductIDNonConsumable, ProductType.NonConsumable);
        builder.AddProduct(RemoveAds, ProductType.NonConsumable);
        builder.AddProduct(DoubleCoins, ProductType.NonConsumable);
        builder.AddProduct(UnlockCharacter, ProductType.Consumable);

        // And finish adding the subscription product. Notice this uses store-specific IDs, illustrating
        // if the Product ID was configured differently between Apple and Google stores. Also note that
        // one uses the general kProductIDSubscription handle inside the game - the store-specific IDs 
        // must only be referenced here. 
        // Subscription Product
        builder.AddProduct(kProductIDSubscription, ProductType.Subscription, new IDs() {
            {kProductNameAppleSubscription, AppleAppStore.Name},
            {kProductNameGooglePlaySubscription, GooglePlay.Name},
        });

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized() {   // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyConsumable() {    // Buy the consumable product using its general identifier. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDConsumable, BuyCallback);
    }

    public void BuyNonConsumable() { // Buy the non-consumable product using its general identifier. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDNonConsumable, BuyCallback);
    }

    public void BuySubscription() {  // Buy the subscription product using its the general identifier. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDSubscription, BuyCallback); // Notice how we use the general product identifier in spite of this ID being mapped to custom store-specific identifiers above.
    }

    public void BuyCallback(bool result) {
        if (result)
            Debug.LogWarning("Success!");
        else
            Debug.LogWarning("Fail");
    }

    public string CheckPrice(string productId) {
        string _price = string.Empty;
        if (IsInitialized()) {
            _price = m_StoreController.products.WithID(productId).metadata.localizedPriceString;
        } else {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }

        return _price;
    }

    public void CheckReceipt(string productId, Action<bool> CheckReceiptCallback){
        Product product     = m_StoreController.products.WithID(productId);
        if (product != null && product.hasReceipt) {
            Debug.LogWarning("PurchaseManager: HasReceipt");
            CheckReceiptCallback(true);
        } else{
            Debug.LogWarning("PurchaseManager: NO HasReceipt");
            CheckReceiptCallback(false);
        }
    }

    public void BuyProductID(string productId, Action<bool> BuyProductIDCallback) {
        ResultCallback = BuyProductIDCallback;
        // If Purchasing has been initialized ...
        if (IsInitialized()) {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase) {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // Asynchronously.
                m_StoreController.InitiatePurchase(product);
            } else {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        } else {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases() {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized()) {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
        Application.platform == RuntimePlatform.OSXPlayer) {
            Debug.Log("RestorePurchases started ...");
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        } else {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    #endregion

    // This function confirms that Unity Purchasing is configured correctly and that the build's availble for sale.
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDConsumable, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }

        else if (string.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }

        else if (string.Equals(args.purchasedProduct.definition.id, kProductIDSubscription, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }
        else if (String.Equals(args.purchasedProduct.definition.id, RemoveAds, StringComparison.Ordinal)){
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            PlayerPrefs.SetInt("ACTIVE_ADS", 0);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, DoubleCoins, StringComparison.Ordinal)){
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            PlayerPrefs.SetInt("DOUBLE_COINS", 1);
            UnLockCharacter();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, UnlockCharacter, StringComparison.Ordinal)){
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            UnLockCharacter();
        }
        else {
            if (ResultCallback != null) ResultCallback(false);
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // e.gReturn a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Is useful when saving purchased products to the cloud, and when that save is delayed.
        return PurchaseProcessingResult.Complete;
    }

    void UnLockCharacter()
    {
        string _SceneName = PlayerPrefs.GetString("UNLOCKED_SCENE");

        blockflagPos1     = PlayerPrefs.GetInt(_SceneName + "_UNLOCKED_BLIT_FLAGS_1", -1);
        blockflagPos2     = PlayerPrefs.GetInt(_SceneName + "_UNLOCKED_BLIT_FLAGS_2", -1);
        hiddenflagPos1    = PlayerPrefs.GetInt(_SceneName + "_HIDDEN_BLIT_FLAGS_1", -1);
        hiddenflagPos2    = PlayerPrefs.GetInt(_SceneName + "_HIDDEN_BLIT_FLAGS_2", -1);

        int _UnlockedChar = PlayerPrefs.GetInt("UNLOCKED_CHARACTER", 0);

        int _tmpPos, _bitPos, _result, _res, _restore, _sort;
        _bitPos     = 0;
        _result     = 0;
        _restore    = 0;
        if(_UnlockedChar >= 30)
        {
            if (blockflagPos2 == -1) blockflagPos2 = 0;
            if (hiddenflagPos2 == -1) hiddenflagPos2 = 0;

            _tmpPos = _UnlockedChar - 30;
            _bitPos = 1 << _tmpPos;

            _sort = _bitPos & blockflagPos2;

            if (_sort == _bitPos) {
                Debug.LogWarning("Repetido");
            } else {
                _result = _bitPos | blockflagPos2;
                PlayerPrefs.SetInt(_SceneName + "_UNLOCKED_BLIT_FLAGS_2", _result);

                _restore = _bitPos | hiddenflagPos2;
                _res = _restore ^ _bitPos;
                PlayerPrefs.SetInt(_SceneName + "_HIDDEN_BLIT_FLAGS_2", _res);
            }
        }
        else
        {
            if (blockflagPos1 == -1) blockflagPos1 = 0;
            if (hiddenflagPos1 == -1) hiddenflagPos1 = 0;

            _bitPos = 1 << _UnlockedChar;

            _sort = _bitPos & blockflagPos1;

            if (_sort == _bitPos) {
                Debug.LogWarning("Repetido");
            } else {
                _result = _bitPos | blockflagPos1;
                PlayerPrefs.SetInt(_SceneName + "_UNLOCKED_BLIT_FLAGS_1", _result);

                _restore = _bitPos | hiddenflagPos1;
                _res = _restore ^ _bitPos;
                PlayerPrefs.SetInt(_SceneName + "_HIDDEN_BLIT_FLAGS_1", _res);
            }
        }

        if (ResultCallback != null) ResultCallback(true);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}

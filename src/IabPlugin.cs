/*
 * Bridges Google Play in-app billing between the game and an Android activity. Init fetches the
 * current Unity activity and passes it a public key chosen by deploy target, plus the comma-joined
 * SKUs known to ProductManager; Purchase and Consume then call named methods on that same
 * activity. Results come back as strings to the public On... handlers, which parse them and either
 * invoke the callbacks saved by the latest Purchase or update ProductManager. Each purchase
 * becomes a Product whose Receipt is the JSON built by FormatUnifiedReceipt, and Consume later
 * reads the Token back out of it. On China builds the store is skipped: Init and Consume return at
 * once and Purchase reports an error.
 */
using System.Collections.Generic;
using SolJSON.Convert;
using UnityEngine;
using Melvator.Types;
using SimpleJSON;
using Melvator.IAP;
using System.Linq;
using Melvator.Analytics;
using Melvator.Log;
using Melvator.Helper;
using Melvator.Helper.SDKHelper;

internal class IabPlugin : MonoBehaviour
{
    /// <summary>
    /// Cached singleton; Unity's overloaded truth test treats a destroyed component as false, so
    /// Instance rebuilds it after destruction.
    /// </summary>
    private static IabPlugin _instance;
    /// <summary>
    /// Both callbacks are overwritten by every Purchase call and never cleared, so only the latest
    /// request's handlers receive results; a second Purchase before the first result arrives sends
    /// that result to the new handlers.
    /// </summary>
    private System.Action<Product> PurchaseSuccessCallback;
    private System.Action<SDKHelper.Error> PurchaseErrorCallback;

    private readonly string Base64EncodedPublicKeyGlobal = "YOUR_BASE64_ENCODED_PUBLIC_KEY_GLOBAL";
    private readonly string Base64EncodedPublicKeyGlobalPub = "YOUR_BASE64_ENCODED_PUBLIC_KEY_GLOBAL_PUB";
    
    public static IabPlugin Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(IabPlugin)) as IabPlugin;


                if (!_instance)
                {
                    // The new object is named IabPlugin and survives scene loads, since
                    // DontDestroyOnLoad on a component keeps its whole GameObject.
                    var obj = new GameObject {name = "IabPlugin"};
                    _instance = obj.AddComponent(typeof(IabPlugin)) as IabPlugin;
                    DontDestroyOnLoad(_instance);
                }
            }

            return _instance;
        }
    }

    
    private readonly string ActivityCallInitIab = "initIab";
    private readonly string ActivityCallPurchase = "purchase";
    private readonly string ActivityCallConsume = "consume";
    /// <summary>
    /// Set only by Init; Purchase and Consume call through it, so Init must run first on non-China
    /// builds.
    /// </summary>
    private AndroidJavaObject activity;

    /// <summary>
    /// Chooses the Pub key for PRODUCTION_GLOBAL_PUB and the Global key for every other deploy
    /// target.
    /// </summary>
    private string Base64EncodedPublicKey
    {
        get
        {
            switch (Melvator.Version.DeployTarget)
            {
                case DeployTarget.PRODUCTION_GLOBAL_PUB:
                    return Base64EncodedPublicKeyGlobalPub;
                default:
                    return Base64EncodedPublicKeyGlobal;
            }
        }
    }
    
    public void Init()
    {
        if (Melvator.SystemOption.IsChinaBuild)
        {
            return;
        }
        
        var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        activity = player.GetStatic<AndroidJavaObject>("currentActivity");

        // SKUs are the keys of ProductManager.Products at call time, joined with commas, e.g. keys
        // a and b give "a,b"; an empty dictionary sends an empty string.
        string[] skus = ProductManager.Instance.Products.Select(x => x.Key).ToArray();
        string publicKey = Base64EncodedPublicKey;

        activity.Call(ActivityCallInitIab, publicKey, string.Join(",", skus));
    }
    
    public void Purchase(string sku, string payload,
        System.Action<Product> successCallback, System.Action<SDKHelper.Error> errorCallback)
    {
        PurchaseSuccessCallback = successCallback;
        PurchaseErrorCallback = errorCallback;
        
        // Callbacks are stored first, so China builds still reach the error handler, with the same
        // -999 code used below when parsing throws.
        if (Melvator.SystemOption.IsChinaBuild)
        {
            if (PurchaseErrorCallback != null)
            {
                PurchaseErrorCallback(new SDKHelper.Error()
                {
                    code = -999,
                    message = "Can't Google Purchase"
                });
            }
            return;
        }
        
        activity.Call(ActivityCallPurchase, sku, payload);
    }
    

    public void OnPurchaseSuccess(string result)
    {
        if (PurchaseSuccessCallback == null) return;

        try
        {
            var purchase = JsonConverter.ToObject<Purchase>(result);

            var product = new Product
            {
                ProductId = purchase.productId,
                Receipt = FormatUnifiedReceipt(purchase),
                TransactionId = purchase.orderId ?? string.Format("sandbox_melvator_{0}", purchase.purchaseTime)
            };

            PurchaseSuccessCallback(product);
        }
        catch (System.Exception e)
        {
            // The try also wraps the success handler, so an exception it throws is logged and
            // reported as a -999 error too.
            Common.LogException(e.Message);
            
            if (PurchaseErrorCallback != null)
            {
                PurchaseErrorCallback(new SDKHelper.Error()
                {
                    code = -999,
                    message = e.Message
                });
            }
        }
    }

    public void OnPurchaseFailure(string result)
    {
        if (PurchaseErrorCallback == null) return;

        try
        {
            // Expects mResponse as integer text and mMessage; if mResponse doesn't parse,
            // int.Parse throws and the catch reports -999 with the exception message.
            var json = JSON.Parse(result);

            PurchaseErrorCallback(new SDKHelper.Error()
            {
                code = int.Parse(json["mResponse"]),
                message = json["mMessage"]
            });
        }
        catch (System.Exception e)
        {
            Common.LogException(e.Message);
            
            PurchaseErrorCallback(new SDKHelper.Error()
            {
                code = -999,
                message = e.Message
            });
        }
    }

    public static int ERROR_USER_CANCELLED = -1005;
    public static int ERROR_ALREADY_OWNED = 7;

    public void Consume(Product product)
    {
        if (Melvator.SystemOption.IsChinaBuild)
        {
            return;
        }
        
        if (!product.HasReceipt)
        {
            return;
        }

        // Consumable 타입만 consume 해준다.
        ProductInfo productInfo = ProductManager.Instance.Products.ContainsKey(product.ProductId) ? ProductManager.Instance.Products[product.ProductId] : null;
        if (productInfo == null || productInfo.Type != "inapp")
        {
            return;
        }
        
        // Reads Receipt back in the shape FormatUnifiedReceipt writes, where Token is always
        // present, empty when the purchase had none.
        var r = JsonConverter.ToObject<Dictionary<string, string>>(product.Receipt);
        string token = r["Token"];

        activity.Call(ActivityCallConsume, product.ProductId, token);
    }

    /// <summary>
    /// Null payload and token become empty strings so every key exists in the JSON.
    /// </summary>
    public static string FormatUnifiedReceipt(Purchase purchase)
    {
        return JsonConverter.ToJSON(new Dictionary<string, object>()
        {
            {"Store",StoreType.GooglePlay.ToString()},
            {"TransactionId",purchase.orderId ?? string.Format("sandbox_melvator_{0}", purchase.purchaseTime)},
            {"Payload", purchase.developerPayload ?? string.Empty},
            {"Token", purchase.purchaseToken ?? string.Empty},
        });
    }

    public void OnInitSuccess(string result)
    {
    }
    
    public void OnInitFailure(string result)
    {
    }

    public void OnConsumeSucces(string result)
    {
    }

    public void OnConsumeFailure(string result)
    {
    }

    /// <summary>
    /// Each SKU's details replace its ProductManager entry, owned purchases for that SKU are queued
    /// in RemainedProducts, and ProductManager.Consume runs once after the loop.
    /// </summary>
    public void OnQueryInventorySuccess(string result)
    {
        try
        {
            Inventory inventory = JsonConverter.ToObject<Inventory>(result);
            foreach (KeyValuePair<string, SkuDetails> pair in inventory.skuMap)
            {
                SkuDetails sku = pair.Value;
                string productId = sku.productId;
                
                // Price divides micros by one million, e.g. 1990000 becomes 1.99, while PriceStr
                // keeps the store's formatted text.
                ProductManager.Instance.Products[productId] = new ProductInfo()
                {
                    Title = sku.title,
                    Description = sku.description,
                    IsoCurrencyCode = sku.priceCurrencyCode,
                    Price = sku.priceAmountMicros / new decimal(1000000),
                    PriceStr = sku.price,
                    Type = sku.type,
                };
                
                Purchase purchase;
                if (inventory.purchaseMap.TryGetValue(productId, out purchase))
                {
                    ProductManager.Instance.RemainedProducts.Add(new Product()
                    {
                        ProductId = productId,
                        Receipt = FormatUnifiedReceipt(purchase),
                        TransactionId = purchase.orderId ?? string.Format("sandbox_melvator_{0}", purchase.purchaseTime)
                    });
                }
            }

            ProductManager.Instance.Consume();
        }
        catch (System.Exception e)
        {
            // An exception stops the loop where it happened: entries already written stay and
            // ProductManager.Consume is skipped.
            Melvator.Log.Logger.Instance.LogException("OnQueryInventorySuccess", e, string.Empty);
        }
    }
}

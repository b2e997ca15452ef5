// Stand-in for the studio's native in-app billing bridge (IAPAgent and its result types): the store lists no products and
// every purchase answers unpaid. Only a test's own call, SetPaidForTest, makes the next purchase of a product succeed.
// The store keeps the paid non-consumables of the account and gives them back on a restore.
using System;
using System.Collections.Generic;
using System.Linq;

public enum IAPCode
{
    INIT_DONE,
    INIT_DONE_PREV,
    PRODUCTS_LOADED,
    PRODUCTS_ALREDY_LOADED,
    PURCHASE_DONE,
    INTERNET_CONNECTION,
    PLUGIN_ERROR_MSG
}

public class IAPProduct
{
    public string m_id;
    public string m_formattedPrice;
    public double m_currencyAmount;
    public string m_currencyCode;
}

public class IAPVerifiedProduct
{
    public string productId;
    // the receipt and its signature, as the store hands them for validation
    public string[] validationData;
}

public class IAPAgent
{
    private static IAPAgent s_instance;

    private bool m_isInit;
    private bool m_isProductRequested;
    private string m_userId = string.Empty;
    private int m_orderCount;
    private readonly HashSet<string> m_paidForTest = new HashSet<string>();
    // paid purchases that the game has not confirmed (consumed) yet
    private readonly List<IAPVerifiedProduct> m_unconfirmed = new List<IAPVerifiedProduct>();
    // paid non-consumables that the game has confirmed: the account owns them
    private readonly List<IAPVerifiedProduct> m_owned = new List<IAPVerifiedProduct>();

    // the products the store sells as non-consumables (the store's own setting of each product)
    private static readonly HashSet<string> s_nonConsumables = new HashSet<string>(new[]
    {
        "ancientfeypromo", "ancientfey", "keepersofthelight", "lumicrownlantern", "divinetiara", "spiritofthestaff",
        "easterbundle2018", "easterdressset2019", "halloweendress2018", "halloweendress2018promo", "halloweendressset2019",
        "cnydressset2019", "cnydressset2020", "christmasdressset2018", "christmasdressset2019", "riocarnivaldressset2019",
        "ramadandressset2019", "midautumndressset2019", "thanksgivingdressset2019", "forestdaydressset2020",
        "evmevandaydressset2020", "maycoviddressset", "fairydaydressset2020", "summerdaydressset2020"
    }.Select(name => "com.evmevan.lightaway." + name));

    public static IAPAgent Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new IAPAgent();
            }
            return s_instance;
        }
    }

    public void init(Action<IAPCode, string> callback)
    {
        IAPCode result = m_isInit ? IAPCode.INIT_DONE_PREV : IAPCode.INIT_DONE;
        m_isInit = true;
        callback(result, string.Empty);
    }

    public void requestIAPProduct(Action<IAPCode, string, List<IAPProduct>, List<IAPVerifiedProduct>> callback)
    {
        IAPCode result = m_isProductRequested ? IAPCode.PRODUCTS_ALREDY_LOADED : IAPCode.PRODUCTS_LOADED;
        m_isProductRequested = true;
        callback(result, string.Empty, new List<IAPProduct>(), new List<IAPVerifiedProduct>(m_unconfirmed));
    }

    public void setUserId(string userId)
    {
        m_userId = userId;
    }

    public void purchaseItem(string productId, Action<IAPCode, string, IAPVerifiedProduct> callback)
    {
        if (!m_paidForTest.Remove(productId))
        {
            callback(IAPCode.PLUGIN_ERROR_MSG, "Payment not completed: " + productId, null);
            return;
        }

        m_orderCount++;
        string receipt = "{\"orderId\":\"TEST." + m_orderCount + "\",\"productId\":\"" + productId + "\",\"obfuscatedAccountId\":\"" + m_userId + "\"}";
        IAPVerifiedProduct product = new IAPVerifiedProduct { productId = productId, validationData = new string[] { receipt, string.Empty } };
        m_unconfirmed.Add(product);
        callback(IAPCode.PURCHASE_DONE, string.Empty, product);
    }

    public void confirmPurchase(string productId)
    {
        int index = m_unconfirmed.FindIndex(p => p.productId == productId);
        if (index >= 0)
        {
            if (s_nonConsumables.Contains(productId))
            {
                m_owned.Add(m_unconfirmed[index]);
            }
            m_unconfirmed.RemoveAt(index);
        }
    }

    public void restorePurchases(Action<IAPCode, string, List<IAPVerifiedProduct>> callback)
    {
        callback(IAPCode.PURCHASE_DONE, string.Empty, m_owned.Concat(m_unconfirmed).ToList());
    }

    // Stand-in only, for tests: the next purchase of this product is paid.
    public void SetPaidForTest(string productId)
    {
        m_paidForTest.Add(productId);
    }
}

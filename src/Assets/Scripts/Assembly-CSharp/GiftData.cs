/// <summary>
/// Holds one gift record fetched from the server, together with the shapes its payload is parsed
/// into. m_giftData is a JSON array of GiftItemData entries, each a GIFT_TYPE with an amount, and
/// GiftMessage carries a title and a description.
/// </summary>
public class GiftData 
{
    /// <summary>
    /// Json.NET maps the integer type values in a gift payload onto these members, so the numbers
    /// must not change.
    /// </summary>
    public enum GIFT_TYPE
    {
        Gem = 1,
        Dress = 2,
        Pet = 3,
        
        Lightstone = 4,
        Staff = 5,
        Lightseed = 6,

        CommonAmanita = 7,
        CommonCotton = 8,
        CommonFeather = 9,
        CommonFlower = 10,
        RareAmanita = 11,
        RareCotton = 12,
        RareFeather = 13,
        RareFlower = 14,
        EpicAmanita = 15,
        EpicCotton = 16,
        EpicFeather = 17,
        EpicFlower = 18,        
    }

    public string m_id;

    public string m_messageKey;
    
    /// <summary>
    /// ObscuredString converts implicitly from and to string, which lets the JSON getter assign to
    /// it and lets it be passed where a string is expected.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredString m_giftData;

    public bool m_isGlobalGift;

    public GiftData()
    {

    }

    /// <summary>
    /// Leaves m_isGlobalGift false; the two-argument overload sets it.
    /// </summary>
    public GiftData(JsonObject obj)
    {
        m_id = obj.Get<string>("objectId");
        m_messageKey = obj.Get<string>("message");
        m_giftData = obj.Get<string>("giftData");
    }

    public GiftData(JsonObject obj, bool isGlobalGift)
    {
        m_id = obj.Get<string>("objectId");
        m_messageKey = obj.Get<string>("message");
        m_giftData = obj.Get<string>("giftData");
        m_isGlobalGift = isGlobalGift;
    }
}

public class GiftItemData
{
    public GiftData.GIFT_TYPE m_type;
    
    public int m_amount;
    
    public GiftItemData()
    {

    }
}

public class GiftMessage
{
    public string m_title;
    
    public string m_desc;
    
    public GiftMessage()
    {

    }
}

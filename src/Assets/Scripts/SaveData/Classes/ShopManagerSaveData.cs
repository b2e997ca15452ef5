using System;
using System.Collections.Generic;

public class ShopManagerSaveData
{
    public bool m_shownAncientFeyPromo; //Keeps track if player has been shown Ancient Fey promo
    public DateTime m_ancientFeyPromoEndDate; // Save it so that if player quits game midway he can continue from where he left off!
    public List<LimitedUserTimeIAPSaveData> m_limitedUserTimeIAPSaveDataList = new List<LimitedUserTimeIAPSaveData>(); //For User time event IAPs like Lucky Light Up
    public List<LimitedRealTimeIAPSaveData> m_limitedRealTimeIAPSaveDataList = new List<LimitedRealTimeIAPSaveData>(); //For Real time event IAPs like Lucky Light Up
}

public class LimitedUserTimeIAPSaveData
{
    public string m_itemKey; //Identifies which item is this
    public int m_durationLeft; //The duration left in seconds
    public bool m_bought; //Flag to check if the player has already bought this item
}

public class LimitedRealTimeIAPSaveData 
{
    public string m_itemKey; //Identifies which item is this
    public DateTime m_endDate; //The date when the offer ends
    public bool m_bought; //Flag to check if the player has already bought this item
}

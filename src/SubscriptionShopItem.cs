using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Parse;
using Newtonsoft.Json;

/// <summary>
/// Holds data for the purchased subscription.
/// </summary>
public class SubscriptionShopItem : ShopItem
{
    public ObscuredInt collectedDays = 0;
    public ItemData[] dailyItems;

    public DateTime? startDate;

    public bool IsActive {
		get {
			// Activity depends only on startDate. Claiming the last day clears it, which ends the
			// subscription.
			return (startDate != null);
		}
	}

	public void Activate(DateTime startDate) {
		this.startDate = startDate;
		
		// Reactivating restarts rewards from day 0.
		collectedDays = 0;
	}

    /// <summary>
    /// Returns a list of all unclaimed rewards, up to specified day count
    /// </summary>
    /// <returns>A list of all unclaimed rewards, up to specified day count</returns>
    /// <param name="days">The amount of sequential daily subscription rewards to claim</param>
    public ItemData[] Claim(int days) {
        ItemData[] itemList = new ItemData[0];
        // Asking past the end returns an empty array and changes nothing. For example, with 7
        // daily items and 5 collected, days 2 returns items 5 and 6, then collectedDays reaches 7
        // and everything resets. Asking for days 3 in the same state returns nothing.
        if (collectedDays + days <= dailyItems.Length) {
            itemList = new ItemData[days];
            for (int i = 0; i < days; i++) {
                itemList[i] = dailyItems[collectedDays + i];
            }

            collectedDays += days;

            if (collectedDays >= dailyItems.Length) {
                startDate = null;
                collectedDays = 0;
            }
        }
        return itemList;
    }
}

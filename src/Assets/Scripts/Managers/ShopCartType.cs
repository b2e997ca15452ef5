// Cart type sent with each business (real money) analytics event: where in the game the purchase was made
public enum ShopCartType
{
    /// <summary>
    /// Values count from 0 in this order, so inserting an entry renumbers every entry after it.
    /// </summary>
    ShopPurchase,
    ShopPacks,
    PremiumItemPurchase,
    NotEnoughDiamondPopUp,
    StardustStorm,
    GuildShopSpecialDailyPack,
    HalloweenDress2018,
    EasterChest2019,
    EasterDress2019,
    RioCarnivalChest2019,
    RioCarnivalDress2019,
    RamadanChest2019,
    RamadanDress2019,
    ThanksGivingChest2019,
    ThanksGivingDress2019,
    ThanksGivingStaffChest2019,
    HalloweenChest2019,
    HalloweenDress2019,
    HalloweenStaffChest2019,
    MidAutumnChest2019,
    MidAutumnDress2019
}

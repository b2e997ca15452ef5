/*
 * A stat pairs a Type with an integer amount and turns it into display text. Descriptions come
 * from the "Stats" localization sheet, under keys built from the type's number, and are filled
 * with a formatted amount and, for some overloads, tk2d colour codes. GetTypeAmountFormat picks
 * the sign and suffix pattern for each type, and GetAmountString applies it, dividing two types by
 * ten first. The same type numbers also build icon names and split slot stats from global ones.
 */
using System;
using UnityEngine;

[Serializable]
public class Stat
{
    private const string LOCALIZATION_SHEET_NAME = "Stats";

    // values below 11 are a creature slot's own stats, the others are held by GlobalStatsManager
    public enum Type
    {
        AllCreatureDamageIncrease = 11,
        AllCreatureCriticalChanceIncrease = 12,
        AllCreatureCriticalDamageIncrease = 13,
        AllCreatureChargeDamageIncrease = 14,
        AllCreatureDamageVsBoss = 15,

        AllAutoCreatureSpawnSpeedIncrease = 21,
        AllAutoCreatureCriticalExtraDamage = 22,

        StaffPiercingBoost = 31,

        MonsterGoldBoost = 41,
        GoldenMonsterChanceIncrease = 42,
        MonsterReceiveExtraDmg = 43,
        BossTimerSpeedReduce = 44,
        ProgressDistanceReduced = 45,

        SkillGoldAmountIncrease = 51,
        FairySkillDurationIncrease = 52,
        ChargeCountMultiplier = 53,
        ChargeAmountMaxDecrease = 54,

        AllPlayerCreatureSkillDamageIncrease = 61,
        AllPlayerCreatureBonusFromAutoDamage = 65,

        PrestigeStartProgress = 71,

        // Pet boosts of the orbs, in orb id order
        PetBoostOrbA1 = 101,
        PetBoostOrbA2 = 102,
        PetBoostOrbA3 = 103,
        PetBoostOrbA4 = 104,
        PetBoostOrbA5 = 105,
        PetBoostOrbB1 = 106,
        PetBoostOrbB2 = 107,
        PetBoostOrbB3 = 108,
        PetBoostOrbB4 = 109,
        PetBoostOrbB5 = 110,
        PetBoostOrbC1 = 111,
        PetBoostOrbC2 = 112,
        PetBoostOrbC3 = 113,
        PetBoostOrbC4 = 114,
        PetBoostOrbC5 = 115
    }

    public Type type;
    public int amount;

    public Stat(Type type, int amount)
    {
        this.type = type;
        this.amount = amount;
    }

    public string GetDescription()
    {
        // The localized text has three slots: {0} is the amount, and {1} and {2} are colour codes.
        // This overload fills both colour slots with empty strings, so the text is uncoloured. For
        // MonsterGoldBoost the key is "stat_41_desc".
        return string.Format(Language.Get(string.Format("stat_{0}_desc", (int)type), LOCALIZATION_SHEET_NAME), GetAmountString(), string.Empty, string.Empty);
    }

    public string GetDescription(Color amountColor, Color textColor)
    {
        return string.Format(Language.Get(string.Format("stat_{0}_desc", (int)type), LOCALIZATION_SHEET_NAME), GetAmountString(), amountColor.ToTk2dTextColorCode(), textColor.ToTk2dTextColorCode());
    }

    // bonusPercent: the prestige bonus on this stat, shown as " (x150%)" after the amount
    public string GetDescriptionWithBonus(Color amountColor, Color textColor, int bonusPercent, Color bonusColor)
    {
        string bonusText = bonusColor.ToTk2dTextColorCode() + " (x" + bonusPercent + "%)" + textColor.ToTk2dTextColorCode();
        // Slot {2} receives the bonus text here instead of the plain text colour. The bonus text
        // ends with the text colour code, so whatever follows it is drawn in textColor again. For
        // example, bonusPercent 150 inserts " (x150%)" in bonusColor.
        return string.Format(Language.Get(string.Format("stat_{0}_desc", (int)type), LOCALIZATION_SHEET_NAME), GetAmountString(), amountColor.ToTk2dTextColorCode(), bonusText);
    }

    public string GetAmountString()
    {
        // these two are kept in tenths of a percent
        if (type == Type.PrestigeStartProgress || type == Type.AllPlayerCreatureBonusFromAutoDamage)
        {
            // With amount 25 and PrestigeStartProgress the result is "2.5%". With amount 30, the
            // "0.#" format drops the zero tenth and gives "3", and
            // AllPlayerCreatureBonusFromAutoDamage then uses the default pattern, giving "+3%".
            return string.Format(GetTypeAmountFormat(type), (amount / 10f).ToString("0.#"));
        }

        return string.Format(GetTypeAmountFormat(type), amount);
    }

    public bool IsNotGlobalStats()
    {
        // This compares the numeric values. Every named member is 11 or above, so only a value
        // under 11 that was cast from an integer returns true.
        return type < Type.AllCreatureDamageIncrease;
    }

    public static string GetIconType(Type type)
    {
        // For example, PetBoostOrbA1 gives "icon_stat_101".
        return string.Format("icon_stat_{0}", (int)type);
    }

    public static string GetShortDescriptionFormat(Type type)
    {
        return Language.Get(string.Format("stat_{0}_shortdesc", (int)type), LOCALIZATION_SHEET_NAME);
    }

    public static string GetTypeAmountFormat(Type type)
    {
        // Any type not listed falls to "+{0}%", including every pet boost and all the creature
        // damage types. For example, ChargeCountMultiplier with amount 2 reads "x2", and
        // BossTimerSpeedReduce with amount 10 reads "-10%".
        switch (type)
        {
            case Type.MonsterGoldBoost:
            case Type.ChargeCountMultiplier:
                return "x{0}";
            case Type.ProgressDistanceReduced:
                return "-{0}";
            case Type.BossTimerSpeedReduce:
            case Type.ChargeAmountMaxDecrease:
                return "-{0}%";
            case Type.FairySkillDurationIncrease:
                return "+{0}s";
            case Type.PrestigeStartProgress:
                return "{0}%";
            default:
                return "+{0}%";
        }
    }
}

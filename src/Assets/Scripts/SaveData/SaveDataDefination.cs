/// <summary>
/// Save data defination. CAREFUL WHEN EDITING THE VALUE, BACKWARD COMPATIBILITY IS IMPORTANT SINCE IT WILL AFFECT SAVING
/// THAT WAS ALREADY WRITTEN IN LOCAL!!
/// </summary>
public class SaveDataDefination
{
    public const string SAVE_KEY = "SAV"; // NEVER EDIT THIS
    public const string SAVE_VERSION = "VER"; // For LOP version 1.4.0
    public const string APP_VERSION = "APP_VER"; // Real app version
    public const string CREATURE_SAVE = "CREATURE_KEY";
    public const string PLAYER_SAVE = "PLAYER_KEY";
    public const string ABILITY_SAVE = "ABILITY_KEY";
    public const string ARTIFACT_SAVE = "ARTIFACT_KEY";
    public const string SHOP_SAVE = "SHOP_KEY";
    public const string STAGE_SAVE = "STAGE_KEY";
    public const string STAFF_SAVE = "STAFF_KEY";
    public const string ORB_SAVE = "ORB_KEY";
    public const string ACHIEVEMENT_SAVE = "ACHIEVEMENT_KEY";
    public const string STATISTICS_SAVE = "STATISTICS_KEY";
    public const string DAILY_MONSTER_SAVE = "DAILY_MONSTER_KEY";
    public const string DAILY_GEM_SAVE = "DAILY_GEM_KEY";
    public const string VENDOR_SAVE = "VENDOR_KEY";
    public const string BIRD_SAVE = "BIRD_KEY";
    public const string CHEST_SAVE = "CHEST_KEY";
    public const string SAVEKEY_TIME = "TIME_KEY";
    public const string CLOUD_SAVE_ID = "CLOUD_SAVE_ID";
    public const string PRESTIGE_SAVE_KEY = "PRESTIGE_BONUS_KEY";

    // Added in v1.2
    public const string TUTORIAL_SAVE = "TUTORIAL_KEY";

    // Added in v1.3
    public const string FOLLOW_SAVE = "FOLLOW_SAVE";
    public const string AVATAR_SAVE = "AVATAR_SAVE";
    public const string PET_SAVE = "PET_SAVE";

    // Added in v1.4
    public const string GIFT_SAVE = "GIFT_SAVE";
    public const string DAILY_LOOT = "DAILY_LOOT_SAVE";
    public const string EVENT_MISSION_SAVE = "EVENT_MISSION_KEY";
    public const string AVATAR_MISSION_SAVE = "AVATAR_MISSION_KEY";

    // Added in v1.5
    public const string QUEST_SAVE = "QUEST_KEY";

    // Added in v1.7
    public const string COMIC_SAVE = "COMIC_KEY";

    // Added in v1.8
    public const string GUILD_SAVE = "GUILD_KEY";

    // Added in v2.0
    public const string LOP_TOKEN_HUNT_SAVE = "LOP_TOKEN_HUNT_KEY";
}

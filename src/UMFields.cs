/// <summary>
/// String keys, many of them slash-separated paths grouped under parents such as Map, Levels and
/// Analytics, plus methods that build per-item keys from enum values or a guid.
/// </summary>
public static class UMFields
{
    /// <summary>
    /// Changing any value makes it a different key, so data written under the old text is not found
    /// by it.
    /// </summary>
    public const string VERSION = "Version";
    public const string GAME_VERSION = "GameVersion";
    public const string INSTALL_ID = "InstallId";
    public const string USER_GROUP = "UserGroup";
    public const string IS_CHEATING = "IsCheating";
    public const string FIRST_RUN = "FirstRun";
    public const string HELIPAD_PROGRESS = "HelipadProgress";
    public const string HELIPAD_PIECE = "HelipadPiece";
    public const string PENDING_REWARD = "PendingReward";
    public const string BOOSTERS_TUTORIAL_SHOWED = "BoostersTutorialShowed";

    public const string MAP = "Map";
    public const string MAP_IS_INTRO_COMPLETED = "Map/IsIntroCompleted";
    public const string MAP_IS_BUILDING_TUTORIAL_COMPLETED = "Map/IsBuildingTutorialCompleted";
    public const string MAP_MANUFACTURERS = "Map/Manufactures";
    public const string MAP_IS_HELIPAD_UNLOCKED = "Map/IsHelipadUnlocked";
    public const string MAP_AVATAR_POSITION = "Map/AvatarPosition";
    /// <summary>
    /// Ends with a slash because it is a prefix to which a per-building part is appended.
    /// </summary>
    public const string MAP_SPECIAL_BUILDING_LEVEL = "Map/SpecialBuildingLevel/";
    public const string MAP_BUILDING_LEVEL = "Map/BuildingLevel/";

    public const string LEVELS = "Levels";
    public const string LEVELS_LAST_UNLOCKED = "Levels/LastUnlockedLevel";

    public const string TUTORIAL_STORAGE_STATE = "TutorialStorageState";
    public const string TUTORIAL_BOBER_LEVITATION = "TutorialBoberLevitation";
    /// <summary>
    /// The key text omits Castle, unlike the constant's name; only the text matters when keys are
    /// matched.
    /// </summary>
    public const string TUTORIAL_BOBER_CASTLE_LEVEL_ONE_RESOURCE_ENOUGH = "TutorialBoberLevelOneResourceEnough";

    public const string FSM = "Fsm";
    public const string DEBUG_ACTIVE = "Debug/Active";
    public const string SOUND = "Sound";
    public const string MUSIC = "Music";
    public const string PENDING_FORCED_UPDATE = "PendingForced";
    public const string LOGIN_BONUS_USED = "LoginBonusUsed";

    public const string ANALYTICS = "Analytics";
    public const string PLAY_TIME = "Analytics/PlayTime";
    public const string INAP_ORDERS_CACHE = "Analytics/InappOrdersCache";

    public static string MAP_SPECIAL_BUILDING_ELEMENT_REWARD_COINS(SpecialBuildingType buildingType, BuildingElementEnum buildingElement)
    {
        // Enum values render as member names, so building type B and element E give
        // Map/SpecialBuilding/RewardCoins/B/E.
        return "Map/SpecialBuilding/RewardCoins/" + buildingType + "/" + buildingElement;
    }

    public static string MAP_BUILDING_ELEMENT_REWARD_COINS(string guid, CurrencyType rewardType)
    {
        // For guid g and reward type R this yields Map/Building/g/R, one key per building and
        // currency.
        return "Map/Building/" + guid + "/" + rewardType;
    }

    public static string ManufacturerData(ManufacturerType type)
    {
        // The prefix equals MAP_MANUFACTURERS, so each manufacturer's key sits under that entry.
        return "Map/Manufactures/" + type.ToString();
    }
}

/// <summary>
/// Declares many independent state enums, each numbered implicitly from zero in declaration order,
/// so the same member name can carry different integers in different enums. Inserting or reordering
/// a member shifts every later value in that enum.
/// </summary>
public enum FsmStateApiary
{
    Hi,
    QuestBubble,
    QuestBober,
    WaitForQuest,
    Rebuilding,
    Rebuilded
}

/// <summary>
/// Army states run Hi = 0 to Disabled = 13; Soldier1, Soldier2 and Soldier3 take 7, 8 and 9.
/// </summary>
public enum FsmStateArmy
{
    Hi,
    QuestBubble,
    QuestBober,
    SpawnCannoner,
    CannonerBubble,
    RobinQuestBubble,
    WantResources,
    Soldier1,
    Soldier2,
    Soldier3,
    HasResourses,
    Rebuilding,
    Rebuilded,
    Disabled
}

public enum FsmStateBakery
{
    Hi,
    QuestBubble,
    QuestBober,
    WantResources,
    HasResourses,
    Rebuilding,
    Rebuilded
}

/// <summary>
/// Rebuilding is 5 here while Rebuilded is 7, since ForwardToMill sits between them.
/// </summary>
public enum FsmStateBakery2
{
    Hi,
    QuestBubble,
    QuestBober,
    WaitForQuest,
    HasResoursesAheadOfTime,
    Rebuilding,
    ForwardToMill,
    Rebuilded,
    WaitForGrab,
    Disabled
}

public enum FsmStateBear
{
    Hi,
    QuestBubble,
    QuestBober,
    QuestBoberNoApiary,
    WaitApiary,
    WantResources,
    HasResourses,
    Rebuilding,
    Rebuilded
}

public enum FsmStateBeekeeper
{
    Hi,
    QuestBubble,
    QuestBober,
    WantResources,
    HasResourses,
    Rebuilding,
    Rebuilded
}

/// <summary>
/// No Rebuilding member here; values run from Hi = 0 to HammerCreated = 10.
/// </summary>
public enum FsmStateBlackSmith
{
    Hi,
    WantAnvil,
    WantAnvilPresented,
    WantAnvilHasResources,
    AnvilCreating,
    HasAnvil,
    HammerQuest,
    HammerOffer,
    HammerOfferResourcesEnought,
    HammerCreating,
    HammerCreated
}

public enum FsmStateBridge
{
    Hi,
    WantResourcesFirstMeetBubble,
    WantResourcesHummer,
    WantResourcesQuest,
    WantResources,
    ResourcesEnought,
    Rebuilding,
    Rebuilded
}

public enum FsmStateCannon
{
    Hi,
    QuestBubble,
    QuestBober,
    WaitForQuest,
    ReadyForFire,
    Rebuilding,
    Rebuilded,
    FinalDialog,
    Disabled
}

public enum FsmStateCastle
{
    Hi,
    QuestBubble,
    QuestBober,
    WantResources,
    HasResourses,
    Rebuilding,
    Rebuilded,
    Disabled
}

public enum FsmStateCrest
{
    Hi,
    QuestBubble,
    QuestBober,
    WaitForQuest,
    QuestCompleted,
    Rebuilding,
    Rebuilded,
    Disabled
}

/// <summary>
/// No access modifier, so this enum is internal; Rebuilding is 5 here but 4 in FsmStateApiary, so
/// casting an int across these enums changes the named state.
/// </summary>
enum FsmStateCurrent
{
    Hi,
    QuestBubble,
    QuestBober,
    WantResources,
    HasResourses,
    Rebuilding,
    Rebuilded,
    WaitForQuest,
    Disabled,
    WantResourcesQuest,
    WantAnvilPresented,
    HasAnvil,
    HammerOffer
}

public enum FsmStateJohn
{
    Hi,
    AskScissorsBober,
    AskScissorsBuble,
    AskScissorsBober2,
    WantScissors,
    HasScissorsAheadOfTime,
    HasScissorsAheadOfTimeBuble,
    HasScissorsAheadOfTimeBober,
    HasScissors,
    Releasing,
    Released
}

public enum FsmStateJohn2
{
    Hi,
    QuestBubble,
    QuestBober,
    BlackSmithOffer,
    WantResources,
    HasResourses,
    Rebuilding,
    Rebuilded
}

/// <summary>
/// Baker-prefixed steps take 3 to 7, ahead of the unprefixed WantResources at 9 and Rebuilded at
/// 13.
/// </summary>
public enum FsmStateOrphans
{
    Hi,
    QuestBubble,
    QuestBober,
    BakerQuestBubble,
    BakerWantResources,
    BakerHasResources,
    BakerRebuilding,
    BakerRebuilded,
    WaitForRobin,
    WantResources,
    HasResourses,
    HasResoursesAheadOfTime,
    Rebuilding,
    Rebuilded
}

public enum FsmStatePlagueBoiler
{
    Hi,
    QuestBubble,
    QuestBober,
    WaitForQuest,
    Rebuilding,
    Rebuilded,
    Disabled
}

public enum FsmStatePlagueHoney
{
    Hi,
    QuestBubble,
    QuestBober,
    WantResources,
    HasResourses,
    Rebuilding,
    Rebuilded
}

/// <summary>
/// Port states span Hi = 0 to Disabled = 13, with the Bear-prefixed steps at 5 through 10.
/// </summary>
public enum FsmStatePort
{
    Hi,
    Intro,
    IntroDialog,
    WaitForRobin,
    QuestBobers,
    BearQuestBubble,
    BearWantResources,
    BearHasResourcesAheadOfTimeBubble,
    BearHasResources,
    BearRebuilding,
    BearRebuilded,
    Battle,
    FinalBobers,
    Disabled
}

/// <summary>
/// Hided is declared first, so it is 0 and the default of a field of this type, while Hi is 1 here
/// but 0 in every other enum in this file.
/// </summary>
public enum FsmStateSailor
{
    Hided,
    Hi,
    QuestBubble,
    QuestBober,
    WaitForQuest,
    BetweenQuests,
    WaitForQuest2,
    Rebuilding,
    Rebuilded,
    Disabled
}

public enum FsmStateSailor1
{
    Hi,
    QuestBubble,
    QuestBober,
    WantResources,
    HasResourses,
    Rebuilding,
    Rebuilded,
    Sailing,
    Sailed,
    Disabled
}

public enum FsmStateWell
{
    Hi,
    QuestBubble,
    QuestBober,
    WaitForQuest,
    Rebuilding,
    Rebuilded,
    Disabled
}

public enum FsmStateWindmill
{
    Hi,
    QuestBubble,
    QuestBober,
    WaitForQuest,
    Rebuilding,
    Rebuilded
}

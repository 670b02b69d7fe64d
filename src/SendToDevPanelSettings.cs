/*
 * Declares a flags enum of analytics set bits, one enum per set listing its field names, and three
 * detail enums numbered from zero.
 */
using System;

[Flags]
public enum AnalyticsSets
{
    /// <summary>
    /// Each set is one bit via a shift, so sets combine with OR: Basic | Economy is 1 + 4 = 5, and
    /// None (0) selects no set.
    /// </summary>
    None        = 0,
    Basic       = 1 << 0,
    Player      = 1 << 1,
    Economy     = 1 << 2,
    Progression = 1 << 3,
    Social      = 1 << 4,
}

public enum AnalyticsBasicSet
{
    BFGUDID,
    raveID,
    googleAdvertisingId,
    androidId,
    platform,
    appVersion,
    appBuildVersion,
    sessionID,
    playSessionId,
}

public enum AnalyticsPlayerSet
{
    userlvl,
    maxlevel,
    timeplayed,
    ispaying,
    isfb,
    abgroup,
    ischeat,
}

public enum AnalyticsEconomySet
{
    premiumbal,
    itemid,
    sourceid,
    tierid,
    txnid,
    crbal,
    johnbal,
    ltbal,
    stonebal,
    lifebal,
}

public enum AnalyticsProgressionSet
{
    boost,
    restart,
    abandon,
    extra_moves,
    req_build,
    req_collect,
    req_score,
    req_moves,
    req_free_cells,
    storage_usage,
    cr_inv,
    lt_inv,
    john_inv,
    lvl_type,
    sheriff_attacks,
}

public enum AnalyticsSocialSet
{
    login_channel,
}

/// <summary>
/// AnalyticsDetails1, 2 and 3 each start with None at 0, so an unset field of any of them reads as
/// None.
/// </summary>
public enum AnalyticsDetails1
{
    None,
    Economy,
    Progression,
    Social,
    Custom,
}

public enum AnalyticsDetails2
{
    None,
    Collect,
    Spend,
    Tutorial,
    Main,
    Side,
    Quest,
    Building,
    Special_building,
    Login,
    Logout,
    Button,
    Event,
    Dialog,
    Context_offer,
}

public enum AnalyticsDetails3
{
    None,
    Soft,
    Items,
    Start,
    Success,
    Fail,
    Rebuild,
    Showed,
    Closed,
    Click,
}

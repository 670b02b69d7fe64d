// Rave social SDK: its C# callback delegates, enums and the current-user observer interface. Vendored
// with the game; moved here from src/ because the Rave stand-in (RaveSocial, RaveUsersManager...) uses them.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Most callbacks here end with an error string passed alongside the result values.
/// </summary>
public delegate void RaveAccessTokenCallback(string accessToken, string error);

public delegate void RaveAccountExistsCallback(bool accountExists, bool hasPassword, string error);

/// <summary>
/// Enabled is 0 and None is 3, so an unset field reads as Enabled, not None.
/// </summary>
public enum RaveCALState {
    Enabled,
    NoPermission,
    OptedOut,
    None
};

/// <summary>
/// RaveResultSuccessful is 0, so an unset result reads as success.
/// </summary>
public enum RaveCallbackResult {
    RaveResultSuccessful,
    RaveResultCanceled,
    RaveResultError
};

public delegate void RaveCompletionCallback(string anError);

public delegate void RaveConnectCallback(bool connected, string error);

/// <summary>
/// Disabled is 0, so an unset state reads as Disabled.
/// </summary>
public enum RaveConnectControllerState {
    RaveConnectControllerStateDisabled,
    RaveConnectControllerStateConnected,
    RaveConnectControllerStateConnecting,
    RaveConnectControllerStateDisconnected,
    RaveConnectControllerStateDisconnecting
};

public delegate void RaveConnectControllerCallback(RaveConnectControllerState state);

/// <summary>
/// NotDownloaded is 0, so an unset state reads as NotDownloaded.
/// </summary>
public enum RaveConnectFriendsControllerState {
    RaveFriendsControllerStateNotDownloaded,
    RaveFriendsControllerStateDownloading,
    RaveFriendsControllerStateDownloaded
};

public delegate void RaveConnectFriendsControllerCallback(RaveConnectFriendsControllerState state);

public delegate void RaveContactGiftResultsCallback(List<RaveGiftRequest> results, string error);

public delegate void RaveContactsCallback(List<RaveContact> contacts, string error);

/// <summary>
/// IncludeAll is 0, so an unset filter includes all contacts.
/// </summary>
public enum RaveContactsFilter {
    RaveContactsFilterIncludeAll,
    RaveContactsFilterIncludeOnlyUsingApp,
    RaveContactsFilterExcludeUsingApp
};

public interface RaveCurrentUserObserver {

    string CallbackId {
        get;
        set;
    }

    /// This method is called any time the RaveUser object does change and returns a list with all the changed keys
    void UserChanged(List<string> changes);
}

public delegate void RaveDisconnectCallback(bool stillLoggedIn, string error);

/// <summary>
/// Share requests and per-contact gift results arrive together with one error string.
/// </summary>
public delegate void RaveGiftAndShareResultsCallback(List<RaveShareRequest> shareRequests, List<RaveContactGiftResult> contactGiftResults, string error);

public delegate void RaveGiftContentCallback(string key, string requestId, string error);

public delegate void RaveGiftKeyCallback(string giftKey, string error);

/// <summary>
/// Succeeded and failed are separate lists, so a mixed outcome arrives in one call.
/// </summary>
public delegate void RaveGiftResultCallback(List<string> succeeded, List<string> failed, string error);

public delegate void RaveIdentitiesCallback(List<string> identities, string error);

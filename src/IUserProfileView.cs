/*
 * Two UI toggles; only the logged-in one receives user id and name.
 */
using UnityEngine;

public interface IUserProfileView
{
    void ToggleUiToLoggedState(string profileButtonText, string userId, string userName);
    void ToggleUiToNotLoggedState(string profileButtonText);
}

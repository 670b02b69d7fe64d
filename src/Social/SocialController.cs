/*
 * Ties the Rave login session to the game's backend account through a lazily created singleton.
 * LogIn asks RaveController to sign in; on success, ProcessRaveLogin copies the Rave user's fields
 * into a fresh local User and posts it to the backend, which fills in tokens and a support id. The
 * user is then saved to config and SocialLogInEvent is raised; backend failures log out of Rave,
 * clear the saved user and raise SocialLogInErrorEvent. IsUserLoggedIn requires that Rave is
 * initialized, a non-guest Rave user exists and the saved user's id matches the Rave id, so a user
 * saved earlier for another account never counts as logged in.
 */
using System;
using Sellevo.Core;
using UnityEngine;
using Logger = Sellevo.Core.Logger;
using Random = System.Random;

namespace Social
{
    public class SocialLogInEvent : GameEvent { }

    public class SocialLogOutEvent : GameEvent { }

    public class SocialLogInCancelledEvent : GameEvent { }

    /// <summary>
    /// Carries the message shown for a failed login; it is null for automatic logins.
    /// </summary>
    public class SocialLogInErrorEvent : GameEvent
    {
        public string Error;
    }

    public class SocialController
    {
        #region Utility delegates

        private delegate void SocialLoginOkCallback(User user);
        private delegate void SocialLoginFailCallback(User user, BackendResponse backendResponse);

        #endregion

        /// <summary>
        /// The current local user record. It is loaded from config at construction, and ClearUser
        /// replaces it with a blank user that is also saved.
        /// </summary>
        private User m_user;
        public bool m_isInitialized;

        #region Static fields

        private static SocialController s_instance;

        #endregion

        /// <summary>
        /// Private, so the instance comes only from Instance; it starts from any user saved in
        /// config, or a blank one.
        /// </summary>
        private SocialController()
        {
            LeakWatcher.Instance.Ctor(this);
            Logger.Log("SocialController: Ctor");
            m_user = User.CreateFromConfigIfExists();
        }

        public User SavedUser
        {
            get
            {
                return m_user;
            }
        }

        public bool IsInitialized
        {
            get
            {
                return RaveController.Instance.IsInitialized;
            }
        }

        /// <summary>
        /// Checks run in order and each failing check logs its reason; the last one compares the
        /// saved user to the live Rave id.
        /// </summary>
        public bool IsUserLoggedIn
        {
            get
            {
                if (!RaveController.Instance.IsInitialized)
                {
                    Logger.Log("SocialController: IsUserLoggedIn: FALSE (RaveController.Instance.IsInitialized == false)");
                    return false;
                }

                if (RaveUsersManager.Current == null)
                {
                    Logger.Log("SocialController: IsUserLoggedIn: FALSE (RaveUsersManager.Current == null)");
                    return false;
                }

                if (RaveUsersManager.Current.isGuest)
                {
                    Logger.Log("SocialController: IsUserLoggedIn: FALSE (RaveUsersManager.Current.isGuest == true)");
                    return false;
                }

                // A blank user left by ClearUser has a null id, so it fails here until a backend
                // login succeeds and sets the id.
                if (m_user == null || m_user.Id != UserId)
                {
                    Logger.Log("SocialController: IsUserLoggedIn: FALSE (m_user == null || m_user.Id != UserId)");
                    return false;
                }

                Logger.Log("SocialController: IsUserLoggedIn: TRUE");
                return true;
            }
        }

        /// <summary>
        /// Priority is Facebook, then Google Plus, then third party; a user with both a Facebook id
        /// and a Google Plus id gets Facebook, and an email-only user gets None.
        /// </summary>
        public LoginChanel GetLoginChanel()
        {
            var result = LoginChanel.None;
            if (IsUserLoggedIn)
            {
                if (!string.IsNullOrEmpty(RaveUsersManager.Current.facebookId))
                {
                    result = LoginChanel.Facebook;
                }
                else if (!string.IsNullOrEmpty(RaveUsersManager.Current.googlePlusId))
                {
                    result = LoginChanel.Plus;
                }
                else if (!string.IsNullOrEmpty(RaveUsersManager.Current.thirdPartyId))
                {
                    result = LoginChanel.Bfg;
                }
                else
                {
                    //Only email
                }
            }

            return result;
        }

        /// <summary>
        /// True when Rave has a signed-in non-guest user that the backend login has not matched,
        /// for example after a failed backend call left a blank saved user.
        /// </summary>
        public bool IsRaveUserExistsButNotConnectedToBackend()
        {
            return RaveController.Instance.IsInitialized &&
                   RaveUsersManager.Current != null &&
                   !RaveUsersManager.Current.isGuest &&
                   !IsUserLoggedIn;
        }

        /// <summary>
        /// Each Rave-backed getter returns null until Rave is initialized or while there is no
        /// current Rave user.
        /// </summary>
        public string UserId
        {
            get
            {
                if (RaveController.Instance.IsInitialized == false)
                {
                    return null;
                }
                return RaveUsersManager.Current != null ? RaveUsersManager.Current.raveId : null;
            }
        }

        public string FacebookId
        {
            get
            {
                if (RaveController.Instance.IsInitialized == false)
                {
                    return null;
                }
                return RaveUsersManager.Current != null ? RaveUsersManager.Current.facebookId : null;
            }
        }

        public string UserName
        {
            get
            {
                if (RaveController.Instance.IsInitialized == false)
                {
                    return null;
                }
                return RaveUsersManager.Current != null ? RaveUsersManager.Current.displayName : null;
            }
        }

        public string UserEmail
        {
            get
            {
                if (RaveController.Instance.IsInitialized == false)
                {
                    return null;
                }
                return RaveUsersManager.Current != null ? RaveUsersManager.Current.email : null;
            }
        }

        /// <summary>
        /// The automatic flag only decides whether a failure carries an error message for display.
        /// </summary>
        public void ProcessRaveLogin(bool automatic, string analytics)
        {
            Logger.Log("SocialController: ProcessRaveLogin: automatic: " + automatic);
            // Starts from a blank user so tokens and the support id of a previous user cannot
            // carry over; the blank user is saved immediately.
            ClearUser();

            m_user.Id = UserId;
            m_user.LoginProvider = LoginProvider.Rave;
            m_user.Name = UserName;
            m_user.Email = UserEmail;
            m_user.FacebookId = FacebookId;

            // Saves the user only after the backend has filled in its tokens, so the config holds
            // a complete login.
            var okCallback = new SocialLoginOkCallback(user =>
            {
                user.SaveToConfig();
                EventDispatcher.Instance.Raise(new SocialLogInEvent());

                AnalyticsEvents.SendLoginEvent();
            });
            // Automatic logins fail silently, with a null Error; manual ones get text built from
            // the backend response.
            var failCallback = new SocialLoginFailCallback((user, response) =>
            {
                ClearUser();
                EventDispatcher.Instance.Raise(new SocialLogInErrorEvent()
                {
                    Error = (automatic ? null : new BackendResponseMessagesGenerator(response).GetText()),
                });
                return;
            });

            LoginToBackend(m_user, okCallback, failCallback);
        }

        #region Utilty method

        ~SocialController()
        {
            LeakWatcher.Instance.Dtor(this);
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Created on first access, with Init run once right after construction; later calls return
        /// the same instance.
        /// </summary>
        public static SocialController Instance
        {
            get
            {
                if (s_instance != null)
                {
                    return s_instance;
                }
                s_instance = new SocialController();
                s_instance.Init();
                return s_instance;
            }
        }

        #endregion

        public void Init()
        {

        }

        public void LogIn(string analytics)
        {
            Logger.Log("SocialController: LogIn");

            // Successful, error and cancelled results are handled; any other result value does
            // nothing.
            RaveController.Instance.LogIn((result, error) =>
            {
                switch (result)
                {
                    case RaveCallbackResult.RaveResultSuccessful:
                        ProcessRaveLogin(false, analytics);
                        break;
                    case RaveCallbackResult.RaveResultError:
                        ClearUser();
                        Logger.LogWarning(error);
                        EventDispatcher.Instance.Raise(new SocialLogInErrorEvent()
                        {
                            Error = error,
                        });
                        break;
                    case RaveCallbackResult.RaveResultCanceled:
                        ClearUser();
                        EventDispatcher.Instance.Raise(new SocialLogInCancelledEvent());
                        break;
                }
            });
        }

        public void LogOut(bool manual)
        {
            Logger.Log("SocialController: LogOut");
            // After Rave logs out, a new install id replaces the old one before the user is
            // cleared and SocialLogOutEvent is raised.
            RaveController.Instance.LogOut(error =>
            {
                UserManagerInitializer.ReplaceInstallIdWithNewOne();

                ClearUser();
                EventDispatcher.Instance.Raise(new SocialLogOutEvent());

                AnalyticsEvents.SendLogoutEvent();
            }, manual);
        }

        private void ClearUser()
        {
            Logger.Log("SocialController: ClearUser");
            m_user = User.CreateNew();
            m_user.SaveToConfig();
        }

        public void ManageProfile(Action onComplete)
        {
            Logger.Log("SocialController: ManageProfile");

            // The profile screen can end the session, so if the user is no longer logged in
            // afterwards this runs a full logout to clear the user and raise the logout event;
            // onComplete runs in both cases.
            RaveController.Instance.ManageProfile((result, data, error) =>
            {
                //We should pass through next scene even if session was finished (come to sign up screen after background appearing)
                if (!IsUserLoggedIn)
                {
                    LogOut(false);
                }

                if (onComplete != null)
                {
                    onComplete.Invoke();
                }
            });
        }

        private void LoginToBackend(User user, SocialLoginOkCallback onOk, SocialLoginFailCallback onFail)
        {
            Logger.Log("SocialController: LoginToBackend");

            Backend.User.CreateOrUpdate(user, (backendResponse) =>
            {
                try
                {
                    if (backendResponse.IsOk)
                    {
                        // The social token is read only for Facebook logins; Rave logins from
                        // ProcessRaveLogin keep the null token from the blank user.
                        if (user.LoginProvider == LoginProvider.Facebook)
                        {
                            var socialToken = (string)backendResponse.ResultAsJson["socialToken"];
                            user.SocialToken = socialToken;
                        }
                        var backendToken = (string)backendResponse.ResultAsJson["backendToken"];
                        user.BackendToken = backendToken;
                        var supportId = (string)backendResponse.ResultAsJson["supportId"];
                        user.SupportId = supportId;
                        // At least one token must be non-empty; for a Rave login, whose social
                        // token is null, this means the backend token must be present.
                        if (string.IsNullOrEmpty(user.BackendToken) && string.IsNullOrEmpty(user.SocialToken))
                        {
                            throw new Exception("Wrong token: " + backendResponse.ResponseAsText);
                        }
                        onOk(user);
                    }
                    else
                    {
                        // A non-OK response takes the same path as a bad token, into the catch
                        // below.
                        throw new Exception("!backendResponse.IsOk");
                    }
                }
                catch (Exception e)
                {
                    // Any exception in the block logs out of Rave and reports failure; onFail then
                    // clears the saved user at once, before the asynchronous logout finishes.
                    Logger.LogError(e.Message);
                    LogOut(true);
                    onFail(user, backendResponse);
                }
            });
        }
    }
}

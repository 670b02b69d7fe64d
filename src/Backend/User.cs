/*
 * Sends a social user's id, Facebook id, token, name, email, login provider and the Unity runtime
 * platform to the backend's create-or-update endpoint, then passes the backend's response to the
 * caller's callback.
 */
using System;
using System.Collections.Generic;
using Sellevo.Core;

namespace Backend
{
    public class User
    {
        public static void CreateOrUpdate(Social.User user, NetworkUtils.PostToBackendCallback callback)
        {
            var data = new Dictionary<string, string>
            {
                { "user_id", user.Id },
                { "facebook_id", user.FacebookId },
                { "social_token", user.SocialToken },
                { "name", user.Name },
                { "email", user.Email },
                { "login_provider", user.LoginProvider.ToString().ToLower() },
                { "platform", UnityEngine.Application.platform.ToString() }
            };
            NetworkUtils.Instance.PostToBackend("user/create-or-update", data, delegate(BackendResponse result)
            {
                Logger.Assert(callback != null, "callback != null");
                callback.Invoke(result);
            }, 15);
        }
    }
}

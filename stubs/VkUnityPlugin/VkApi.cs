// Stand-in for the VK sign-in plug-in: Login signs in with the token of its setting (VK_TOKEN, or
// VkApi.Token) and reports LoggedIn at the next frame, or AccessDenied when no token is set. Call
// answers the requests the game makes (apps.sendRequest) and keeps them.
using System;
using System.Collections.Generic;

namespace com.playGenesis.VkUnityPlugin
{
    public class Error
    {
        public string error_code;
        public string error_msg;
    }

    public class VKToken
    {
        public string access_token = "";

        public static void ResetToken()
        {
            VkApi.CurrentToken = new VKToken();
        }
    }

    public class VKRequest
    {
        public string url;
        public Action<VKRequest> CallBackFunction;
        public Error error;
        public string response;
    }

    public class VkApi
    {
        /// <summary>Stand-in setting: the token a login gives; empty refuses the login.</summary>
        public static string Token = Environment.GetEnvironmentVariable("VK_TOKEN") ?? "";

        /// <summary>Stand-in only: the requests the game sent, in order.</summary>
        public static readonly List<string> Requests = new List<string>();

        public static VkApi VkApiInstance { get; } = new VkApi();
        public static VKToken CurrentToken { get; internal set; } = new VKToken();

        public Action LoggedIn;
        public event EventHandler<Error> AccessDenied;

        public void ClearEvents()
        {
            LoggedIn = null;
            AccessDenied = null;
        }

        public void Login()
        {
            UnityEngine.Engine.Post(() =>
            {
                if (string.IsNullOrEmpty(Token))
                {
                    AccessDenied?.Invoke(this, new Error { error_code = "5", error_msg = "User authorization failed." });
                    return;
                }
                CurrentToken = new VKToken { access_token = Token };
                LoggedIn?.Invoke();
            });
        }

        public void Call(VKRequest request)
        {
            UnityEngine.Engine.Post(() =>
            {
                if (string.IsNullOrEmpty(CurrentToken.access_token))
                    request.error = new Error { error_code = "5", error_msg = "User authorization failed." };
                else
                {
                    Requests.Add(request.url);
                    request.response = "{\"response\":1}";
                }
                request.CallBackFunction?.Invoke(request);
            });
        }
    }
}

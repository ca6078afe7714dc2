using System;
using System.Collections.Generic;

namespace UnityVKPluginNS
{
    /// <summary>
    /// The native side as VKSdk drives it: calls go out through the methods, replies come back as
    /// the events.
    /// </summary>
    public interface IVKPlatform
    {
        event Action<VKAccessToken> OnTokenHasExpired;
        event Action<VKAccessToken> OnReceivedNewToken;
        event Action<int, VKResponse> OnApiResponse;
        event Action<int, VKError> OnApiError;
        event Action<int, VKShareDialogResult> OnShareDialogResult;
        event Action<bool, VKAccessToken> OnInitComplete;
        event Action<bool, VKAccessToken> OnAuthComplete;

        void Init(string appID, string[] permissions);
        void Authorize(string[] permissions);
        void ForceLogout();
        void Request(string method, IDictionary<string, string> parameters, int requestID);
        void OpenShareDialog(IDictionary<string, string> parameters, int requestID);

        bool InstaledFromCatalog { get; }
    }
}

/*
 * Exercises the VK SDK wrapper end to end against the engine's frame loop: login, API requests,
 * share dialog, logout, token expiry, wall photo upload, the mock request client, permission masks
 * and the JSON message helpers. Most SDK calls only finish on a later Engine.Frame, so each test
 * issues a call, advances one or more frames, then checks the callbacks. VKSdk.instance is shared
 * by every test, so login() skips Init once it has run, and handlers added to SDK events are
 * removed in finally blocks so they don't fire during later tests.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityVKPluginNS;
using UnityVKPluginNS.SimpleJSON;
using Xunit;

public class VKTests
{
    private static readonly string[] PERMS = { "friends", "wall", "photos" };

    /// <summary>
    /// Inits the SDK, once a process, and logs in, as the game does before its calls.
    /// </summary>
    private static VKSdk login()
    {
        VKSdk sdk = VKSdk.instance;
        // Init runs at most once per process because the singleton stays initialized; a second
        // Init only logs a message, as the first test checks.
        if (!sdk.initialized)
        {
            bool? initialized = null;
            Action<bool, VKAccessToken> onInit = (success, token) => initialized = success;
            sdk.OnInitComplete += onInit;
            sdk.Init("5000000", PERMS);
            // Init has not completed at this point; it finishes on the next frame, which is when
            // onInit records the result.
            Assert.False(sdk.initialized);
            Engine.Frame(0.02f);
            // Unsubscribe so the shared instance keeps no handler that points at this call's
            // local.
            sdk.OnInitComplete -= onInit;
            Assert.True(initialized);
            Assert.True(sdk.initialized);
        }
        // Authorize runs even when a session already exists, so every test starts from a fresh
        // login and a new token.
        sdk.Authorize(PERMS);
        Engine.Frame(0.02f);
        Assert.True(sdk.isLoggedIn);
        return sdk;
    }

    /// <summary>
    /// Advances count frames of 0.02 each; zero or a negative count advances nothing.
    /// </summary>
    private static void frames(int count)
    {
        for (int i = 0; i < count; ++i)
            Engine.Frame(0.02f);
    }

    [Fact]
    public void SdkLogsInRequestsSharesAndLogsOut()
    {
        VKSdk sdk = VKSdk.instance;
        List<string> events = new List<string>();
        Action<bool, VKAccessToken> onAuth = (success, token) => events.Add("auth " + success + " " + token.userId);
        Action<VKAccessToken> onNewToken = token => events.Add("new token");
        Action<VKAccessToken> onExpired = token => events.Add("expired " + token.userId);
        sdk.OnAuthComplete += onAuth;
        sdk.OnReceivedNewToken += onNewToken;
        sdk.OnTokenHasExpired += onExpired;
        // The finally block removes the three handlers even when an assertion throws.
        try
        {
            login();
            // A login raises two events in this order: OnAuthComplete, then OnReceivedNewToken.
            Assert.Equal(new[] { "auth True 1001", "new token" }, events);
            Assert.Equal("1001", sdk.accessToken.userId);
            Assert.False(sdk.instaledFromCatalog);

            VKResponse response = null;
            VKError error = null;
            Action<VKResponse, VKError> callback = (r, e) => { response = r; error = e; };
            sdk.Request("users.get", new Dictionary<string, string> { { "fields", "photo_200" } }, callback);
            // The callback has not run yet, because request results arrive only on a frame.
            Assert.Null(response);
            Engine.Frame(0.02f);
            Assert.Null(error);
            Assert.Equal("users.get", response.request.method);
            Assert.Equal("photo_200", response.request.parameters["fields"]);
            Assert.Equal("1001", response.json[0]["id"].Value);
            Assert.StartsWith("https://", response.json[0]["photo_200"].Value);

            // The callback overwrites both locals, so after a failure the response left over from
            // the previous request becomes null and only error is set.
            sdk.Request("no.such", null, callback);
            Engine.Frame(0.02f);
            Assert.Null(response);
            Assert.Equal(3, error.errorCode);
            Assert.Equal("Unknown method passed", error.message);
            Assert.Equal("no.such", error.request.method);

            VKShareDialogResult shared = null;
            sdk.OpenShareDialog(new Dictionary<string, string> { { "text", "hi" } }, r => shared = r);
            Engine.Frame(0.02f);
            Assert.Equal("success", shared.status);
            Assert.False(string.IsNullOrEmpty(shared.postID));
            Assert.Null(shared.error);

            // ForceLogout takes effect at once, and requests made afterwards fail with error code
            // 5.
            sdk.ForceLogout();
            Assert.False(sdk.isLoggedIn);
            sdk.Request("friends.get", null, callback);
            Engine.Frame(0.02f);
            Assert.Equal(5, error.errorCode);

            // Clear the list so the last event after re-login can only come from the expiry below.
            events.Clear();
            login();
            // A single frame step of 24*60*60 = 86400. The next request is expected to fail with
            // code 5, raise OnTokenHasExpired for user 1001 and end the session.
            Engine.Frame(24 * 60 * 60);
            sdk.Request("friends.get", null, callback);
            Engine.Frame(0.02f);
            Assert.Equal(5, error.errorCode);
            Assert.Equal("expired 1001", events[events.Count - 1]);
            Assert.False(sdk.isLoggedIn);

            // LogCapture collects log output only inside this using block.
            using (LogCapture log = new LogCapture())
            {
                sdk.Init("5000000", PERMS);
                Assert.Contains("[VKSdk] already initialized", log.text);
            }
        }
        finally
        {
            sdk.OnAuthComplete -= onAuth;
            sdk.OnReceivedNewToken -= onNewToken;
            sdk.OnTokenHasExpired -= onExpired;
        }
    }

    [Fact]
    public void WallPhotoSaverUploadsOnceAndReportsErrors()
    {
        VKSdk sdk = login();
        List<VKWallPhotoSaver> completed = new List<VKWallPhotoSaver>();
        Action<VKWallPhotoSaver> onComplete = s => completed.Add(s);
        // OnComplete is a static event, so the handler is removed in finally to keep it from
        // seeing other tests' savers.
        VKWallPhotoSaver.OnComplete += onComplete;
        try
        {
            VKWallPhotoSaver saver = new VKWallPhotoSaver(new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            saver.StartLoading();
            // Five frames is the time allowed for the upload to finish.
            frames(5);
            Assert.Equal(new[] { saver }, completed);
            Assert.True(saver.isCompletedSuccessful);
            // The attachment string is built from the logged-in user's id (1001) followed by an
            // underscore and digits.
            Assert.Matches(new Regex("^photo1001_[0-9]+$"), saver.attachmentStr);
            using (LogCapture log = new LogCapture())
            {
                saver.StartLoading();
                Assert.Contains("StartLoading() can be called only once", log.text);
            }

            // While logged out, the upload still completes and fires OnComplete, but it fails with
            // error code 5.
            sdk.ForceLogout();
            VKWallPhotoSaver failing = new VKWallPhotoSaver(new byte[] { 1 });
            failing.StartLoading();
            frames(5);
            Assert.Same(failing, completed[completed.Count - 1]);
            Assert.False(failing.isCompletedSuccessful);
            Assert.Equal(5, failing.error.errorCode);

            // Log in again so that the empty byte array is the only cause of the next failure.
            login();
            VKWallPhotoSaver empty = new VKWallPhotoSaver(new byte[0]);
            empty.StartLoading();
            frames(5);
            Assert.Same(empty, completed[completed.Count - 1]);
            Assert.False(empty.isCompletedSuccessful);
        }
        finally
        {
            VKWallPhotoSaver.OnComplete -= onComplete;
        }
    }

    [Fact]
    public void MockRequestsCallTheApiWithTheToken()
    {
        VKSdk sdk = login();
        VKMockRequests requests = new VKMockRequests();
        Dictionary<int, string> answers = new Dictionary<int, string>();
        // Answers are keyed by the caller's request id. A success stores the json's string value,
        // and an error stores its message.
        requests.OnApiResponse += (id, response) => answers[id] = response.json.Value;
        requests.OnApiError += (id, error) => answers[id] = error.message;

        // Requests 1 and 2 run in the same batch: before the join, isMember returns "0" for group
        // 77. Request 4 in the next batch returns "1", so the join persists between requests.
        requests.Request(sdk.accessToken.accessToken, "groups.isMember", new Dictionary<string, string> { { "group_id", "77" } }, 1);
        requests.Request(sdk.accessToken.accessToken, "groups.join", new Dictionary<string, string> { { "group_id", "77" } }, 2);
        // A wrong token brings an error whose message contains error_code 5.
        requests.Request("wrong", "groups.join", null, 3);
        // Two frames let each batch's responses arrive before the next batch depends on them.
        frames(2);
        requests.Request(sdk.accessToken.accessToken, "groups.isMember", new Dictionary<string, string> { { "group_id", "77" } }, 4);
        requests.Request(sdk.accessToken.accessToken, "groups.join", new Dictionary<string, string> { { "group_id", "fans & friends" } }, 5);
        frames(2);
        // Request 6 returns "0" and request 7 returns "1", so "fans " is not treated as the group
        // "fans & friends" joined by request 5.
        requests.Request(sdk.accessToken.accessToken, "groups.isMember", new Dictionary<string, string> { { "group_id", "fans " } }, 6);
        requests.Request(sdk.accessToken.accessToken, "groups.isMember", new Dictionary<string, string> { { "group_id", "fans & friends" } }, 7);
        frames(2);
        Assert.Equal("0", answers[1]);
        Assert.Equal("1", answers[2]);
        Assert.Contains("\"error_code\":5", answers[3]);
        Assert.Equal("1", answers[4]);
        Assert.Equal("0", answers[6]);
        Assert.Equal("1", answers[7]);
    }

    [Fact]
    public void PermissionsMapToMaskAndBack()
    {
        // Photos and wall give the mask 8196, and parsing that mask gives the names back in the
        // order photos, wall.
        Assert.Equal(8196, VKPermissions.PermissionsToInteger(new[] { VKPermissions.VK_PER_PHOTOS, VKPermissions.VK_PER_WALL }));
        Assert.Equal(new[] { "photos", "wall" }, VKPermissions.ParseVkPermissionsFromInteger(8196));
        Assert.Empty(VKPermissions.ParseVkPermissionsFromInteger(0));
        // VK_PER_NOHTTPS has no entry in the mask table, so the lookup throws.
        Assert.Throws<KeyNotFoundException>(() => VKPermissions.PermissionsToInteger(new[] { VKPermissions.VK_PER_NOHTTPS }));
    }

    [Fact]
    public void MessagesAreBuiltParsedAndPrinted()
    {
        // The expected strings fix the key order of each message. The request id is written as a
        // string, and a null parameter map is left out.
        Assert.Equal("{\"perms\":[\"wall\"],\"app_id\":\"42\"}", VKJson.CreateInitJSON("42", new[] { "wall" }).ToString());
        // A null permission list becomes an empty perms array.
        Assert.Equal("{\"perms\":[]}", VKJson.CreateAuthJson(null).ToString());
        Assert.Equal("{\"request_id\":\"3\",\"params\":{\"a\":\"b\"},\"method\":\"m\"}",
                     VKJson.CreateRequestJson("m", new Dictionary<string, string> { { "a", "b" } }, 3).ToString());
        Assert.Equal("{\"request_id\":\"1\"}", VKJson.CreateJson(null, 1).ToString());
        Assert.Null(JSON.Parse("{\"a\":1}").GetValueOrNull("b"));

        // ParseError reads code, message, the nested request (method and params) and the raw json.
        JSONClass errorJson = JSON.Parse("{\"code\":5,\"message\":\"denied\",\"request\":{\"method\":\"wall.post\",\"params\":{\"a\":\"1\"}},\"json\":{\"x\":[1,2]}}").AsObject;
        VKError error = VKError.ParseError(errorJson);
        Assert.Equal(5, error.errorCode);
        Assert.Equal("denied", error.message);
        Assert.Equal("1", error.request.parameters["a"]);
        Assert.Equal("{\"x\":[1,2]}", error.json.ToString());
        // When the request key is missing, request is null.
        Assert.Null(VKError.ParseError(JSON.Parse("{\"message\":\"m\"}").AsObject).request);

        VKResponse response = VKResponse.ParseResponse(JSON.Parse("{\"json\":{\"count\":2}}").AsObject);
        Assert.Null(response.request);
        Assert.Equal(2, response.json["count"].AsInt);
        // An empty object gives a response whose json is null.
        Assert.Null(VKResponse.ParseResponse(new JSONClass()).json);

        VKShareDialogResult result = VKShareDialogResult.Parse(JSON.Parse("{\"status\":\"error\",\"error\":{\"code\":7,\"message\":\"no\"}}"));
        // A missing postID becomes an empty string, and the nested error object is parsed into a
        // VKError.
        Assert.Equal("", result.postID);
        Assert.Equal(7, result.error.errorCode);

        // The userID key fills userId, and a missing email becomes an empty string.
        VKAccessToken token = VKAccessToken.ParseAccessTokenData(JSON.Parse("{\"accessToken\":\"t\",\"userID\":\"9\"}"));
        Assert.Equal("9", token.userId);
        Assert.Equal("", token.email);
        // Removing "\r" makes the comparison independent of the platform's newline.
        Assert.Equal("[VKAccessToken]\naccessToken = t\nuserId = 9\nemail = \n", token.ToString().Replace("\r", ""));

        // The message is the prefix, then the response dump with its json pretty-printed at
        // four-space indent and the null request printed as "null", then the error dump with its
        // request.
        string text = VKUtils.GenerateResponseMessage("prefix", response, error).Replace("\r", "");
        Assert.StartsWith("prefix\n[VKResponse]\njson = \n{\n    \"count\": 2\n}\nrequest\nnull\n[VKError]\nerrorCode = 5\n", text);
        Assert.Contains("[VKRequest]\nmethod = wall.post\nparameters = \n    a: 1\n", text);
        Assert.Contains("message:\ndenied\n", text);
        Assert.Contains("[VKShareDialogResult]\npostID = \nstatus = error\nerror\n[VKError]", result.ToString().Replace("\r", ""));
    }
}

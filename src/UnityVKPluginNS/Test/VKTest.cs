/*
 * A MonoBehaviour test harness draws an IMGUI panel that drives the VKSdk singleton step by step.
 * At first the panel shows only an init button. Once the SDK is initialized it shows a login
 * button, then a get-user-info button, and once the avatar has loaded it shows every request
 * section. SDK events subscribed in Awake, button clicks and every request callback all report
 * through AddMessage, which keeps a short rolling log shown at the bottom of the panel.
 * Friend-list responses fill ID arrays, and those arrays switch on the selection grids used to
 * send app requests.
 */
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using UnityVKPluginNS.SimpleJSON;
using UnityEngine;

namespace UnityVKPluginNS.Test {

	public class VKTest : MonoBehaviour {
		/// <summary>
		/// Upper bound on log lines. AddMessage drops the oldest line once this many are queued.
		/// </summary>
		private const int MAX_MESSAGES = 15;
		/// <summary>
		/// The same scope list is passed to Init and to Authorize.
		/// </summary>
		private static readonly string[] PERMS = {"email", "friends", "wall", "groups", "photos", "nohttps"};

		/// <summary>
		/// Passed to VKSdk Init when the init button is clicked.
		/// </summary>
		public string AppID;
		/// <summary>
		/// Used as group_id by both group buttons.
		/// </summary>
		public string groupID;
		/// <summary>
		/// Rendered offscreen by the save photo button.
		/// </summary>
		public Camera screenshotCamera;

		/// <summary>
		/// Stays null until LoadPhoto finishes. OnGUI uses it as the gate between the user-info
		/// step and the full set of logged-in sections.
		/// </summary>
		private Texture2D mUserAvatar;

		private Vector2 mScrollPos;

		/// <summary>
		/// Chooses between friends.getAppUsers (checked) and friends.get (unchecked).
		/// </summary>
		private bool    mGetAppFriends;
		/// <summary>
		/// Stays null until an apps.getFriendsList reply of type request brings a non-empty items
		/// array. While it is null, the send-request grid is hidden.
		/// </summary>
		private string[]mAppFriendsIDs;
		private int     mSelectedAppFriendIndex;
		/// <summary>
		/// Filled the same way from replies of type invite. It shows the invite grid once set.
		/// </summary>
		private string[]mInviteFriendsIDs;
		private int     mSelectedInviteFriendsIndex;
		/// <summary>
		/// Chooses the type sent to apps.getFriendsList: invite when checked, request when not.
		/// </summary>
		private bool    mGetInviteList;

		/// <summary>
		/// Holds at most MAX_MESSAGES timestamped lines, oldest first.
		/// </summary>
		private Queue<string> mMessages;
		/// <summary>
		/// Joined text of mMessages, rebuilt only when a message is added so OnGUI does not rejoin
		/// the queue every frame.
		/// </summary>
		private string mDisplayMessages;

		//--------------------------------------------------------------------------
		private void Awake() {
			// The queue must exist before any handler below can run, since each handler calls
			// AddMessage.
			mMessages = new Queue<string>();
			VKSdk.instance.OnTokenHasExpired	+= OnTokenHasExpired;
			VKSdk.instance.OnReceivedNewToken	+= OnReceivedNewToken;
			VKSdk.instance.OnInitComplete		+= OnInitComplete;
			VKSdk.instance.OnAuthComplete		+= OnAuthComplete;
		}

		//--------------------------------------------------------------------------
		private void OnApplicationPause(bool paused) {
			AddMessage("OnAppliationPause: " + paused);
		}

		//--------------------------------------------------------------------------
		private void OnGUI() {
			var originalMatrix = GUI.matrix;
			// Scales the GUI by 2; the scroll view is sized at half the screen so that after
			// scaling it fills the screen.
			var gui2xScaleMatrix = Matrix4x4.Scale(new Vector3(2.0f, 2.0f, 2.0f));
			
			GUI.matrix = originalMatrix * gui2xScaleMatrix;
			// For example, a 1920x1080 screen gives a 960x540 scroll view, which the 2x matrix
			// draws at 1920x1080.
			mScrollPos = GUILayout.BeginScrollView(mScrollPos, 
			                                       GUILayout.Width(Screen.width / 2.0f),
			                                       GUILayout.Height(Screen.height / 2.0f));
			GUILayout.BeginVertical();
			// Not initialized shows only init. Initialized but logged out shows login. Logged in
			// shows the rest.
			if(VKSdk.instance.initialized) {
				if(VKSdk.instance.isLoggedIn) {
					// Until the avatar is loaded, only the user-info button is offered.
					if(mUserAvatar == null) {
						DrawGetUserInfoSection();
					} else {
						DrawGetFriendsSection();
						DrawWallPost();
						DrawFriendsGetList();
						DrawDeleteAppRequests();
						DrawGroupPart();
						// Each grid appears only after OnFriendsGetList has filled its ID array.
						if(mAppFriendsIDs != null) {
							DrawAppFriendsRequest();
						}
						
						if(mInviteFriendsIDs != null) {
							DrawInviteFriendsRequest();
						}
					}

					// Logout is offered in both logged-in states, before and after the avatar
					// loads.
					if(GUILayout.Button("logout")) {
						AddMessage("call logout");
						VKSdk.instance.ForceLogout();
					}
				} else {
					DrawLoginSection();
				}
			} else {
				if(GUILayout.Button("init")) {
					AddMessage("call init");
					VKSdk.instance.Init(AppID, PERMS);
				}
			}

			// Drawn whenever an avatar has been loaded, independent of the login branch above.
			if(mUserAvatar != null) {
				GUILayout.Box(mUserAvatar);
			}
			
			if(!string.IsNullOrEmpty(mDisplayMessages)) {
				// Disabling the GUI makes the text area read-only. It is switched back on right
				// after so the disabled state does not carry over to other controls.
				GUI.enabled = false;
				GUILayout.TextArea(mDisplayMessages);
				GUI.enabled = true;
			}

			GUILayout.EndVertical();
			GUILayout.EndScrollView();
		}
		//--------------------------------------------------------------------------
		private void AddMessage(string message) {
			// Dequeuing before enqueuing keeps Count at MAX_MESSAGES or below. With 15 lines
			// queued, the oldest goes and the new one makes 15 again.
			if (mMessages.Count >= MAX_MESSAGES) {
				mMessages.Dequeue();
			}

			// Prefixes the seconds since startup, for example "[12.5]:call init".
			message = string.Format("[{0}]:{1}", Time.realtimeSinceStartup, message);
			mMessages.Enqueue(message);

			// The whole display string is rebuilt from the queue, oldest line first.
			var sb = new System.Text.StringBuilder();
			foreach (var msg in mMessages) {
				sb.AppendLine(msg);
			}

			mDisplayMessages = sb.ToString();
		}
		//--------------------------------------------------------------------------
		private void DrawLoginSection() {
			GUILayout.BeginHorizontal();
			if(GUILayout.Button("login")) {
				VKSdk.instance.Authorize(PERMS);
			}
			
			GUILayout.EndHorizontal();
		}
		//--------------------------------------------------------------------------
		private void OnInitComplete(bool success, VKAccessToken token) {
			// Logs the success flag and the token's own dump, or a note when no token came with
			// the event.
			var builder = new StringBuilder();
			
			builder.AppendLine("[OnInitComplete]");
			builder.AppendLine("success: " + success);
			if(token != null) {
				token.ToString(builder);
			} else {
				builder.AppendLine("token is null");
			}
			AddMessage(builder.ToString());
		}
		//--------------------------------------------------------------------------
		private void OnAuthComplete(bool success, VKAccessToken token) {
			// Same log format as OnInitComplete, under its own heading.
			var builder = new StringBuilder();
			
			builder.AppendLine("[OnAuthComplete]");
			builder.AppendLine("success: " + success);
			if(token != null) {
				token.ToString(builder);
			} else {
				builder.AppendLine("token is null");
			}
			AddMessage(builder.ToString());
		}
		//--------------------------------------------------------------------------
		private void OnTokenHasExpired(VKAccessToken token) {
			// Logs the token passed with the event under its own heading.
			var builder = new StringBuilder();
			
			builder.AppendLine("[OnTokenHasExpired]");
			token.ToString(builder);
			AddMessage(builder.ToString());
		}
		//--------------------------------------------------------------------------
		private void OnReceivedNewToken(VKAccessToken token) {
			var builder = new StringBuilder();
			
			builder.AppendLine("[OnReceivedNewToken]");
			token.ToString(builder);
			AddMessage(builder.ToString());
		}

		//--------------------------------------------------------------------------
		private void DrawGetUserInfoSection() {
			if(GUILayout.Button("get user info")) {
				var parameters = new Dictionary<string, string>();
				
				// photo_200 is the field TryLoadUserPhoto reads to fetch the avatar.
				parameters.Add("fields", "sex,bdate,photo_200");
				
				VKSdk.instance.Request("users.get", parameters, OnGetUserInfo);
			}
		}
		//--------------------------------------------------------------------------
		private void OnGetUserInfo(VKResponse response, VKError error) {
			// The reply is logged first, and an avatar load is tried only when a response exists.
			LogRequestCallback("[OnGetUserInfo]", response, error);
			if(response != null) {
				TryLoadUserPhoto(response.json);
			}
		}
		//--------------------------------------------------------------------------
		private void TryLoadUserPhoto(JSONNode json) {
			if (json == null)
				return;
			Debug.Log ("[VKTest] TryLoadUserPhoto()");
			// Expects the reply to be an array of users and reads the first user's photo_200 URL.
			var jsonArr = json.AsArray;
			if(jsonArr == null) {
				Debug.Log ("[VKTest] jsonArr is null");
				return;
			}
			var url = jsonArr[0]["photo_200"].Value;
			// With an empty URL no download starts, so the avatar stays null and the get-user-info
			// button remains.
			if(!string.IsNullOrEmpty(url)) {
				// A coroutine is used because the download spans several frames.
				StartCoroutine(LoadPhoto(url));
			}
		}
		//--------------------------------------------------------------------------
		private IEnumerator LoadPhoto(string url) {
			Debug.Log ("[VKTest] LoadPhoto()");
			WWW www = new WWW(url);
			// Suspends until the download completes.
			yield return www;
			// Once this is set, OnGUI switches to the full logged-in sections on the next GUI
			// pass.
			mUserAvatar = www.texture;
			www.Dispose();
		}

		//-------------------------------------------------------------------------
		private void DrawGetFriendsSection() {
			GUILayout.BeginHorizontal();
			mGetAppFriends = GUILayout.Toggle(mGetAppFriends, "get app friends");
			if(GUILayout.Button("get")) {
				if(mGetAppFriends) {
					// No parameters are sent for the app-users list.
					VKSdk.instance.Request("friends.getAppUsers", null, OnGetAppFriends);
				}else {
					var parameters = new Dictionary<string, string>();
					parameters.Add("fields", "sex, bdate, photo_200, has_mobile");
					
					VKSdk.instance.Request("friends.get", parameters, OnGetFriends);
				}
			}
			GUILayout.EndHorizontal();
		}
		//-------------------------------------------------------------------------
		private void OnGetAppFriends(VKResponse response, VKError error) {
			LogRequestCallback("[OnGetAppFriends]", response, error);
		}
		//-------------------------------------------------------------------------
		private void OnGetFriends(VKResponse response, VKError error) {
			LogRequestCallback("[OnGetFriends]", response, error);
		}
		//-------------------------------------------------------------------------
		private void LogRequestCallback(string callbackName, VKResponse response, VKError error) {
			// Every request callback goes through VKUtils.GenerateResponseMessage into the
			// on-screen log.
			AddMessage(VKUtils.GenerateResponseMessage(callbackName, response, error));
		}
		//-------------------------------------------------------------------------
		private void DrawDeleteAppRequests() {
			if(GUILayout.Button("delete app requests")) {
				VKSdk.instance.Request("apps.deleteAppRequests", null, OnDeleteAppRequests);
			}
		}
		//-------------------------------------------------------------------------
		private void OnDeleteAppRequests(VKResponse response, VKError error) {
			LogRequestCallback("[OnDeleteAppRequests]", response, error);
		}

		//-------------------------------------------------------------------------
		private void DrawGroupPart() {
			if(GUILayout.Button("group join")) {
				var parameters = new Dictionary<string, string>();
				parameters.Add("group_id", groupID);
				VKSdk.instance.Request("groups.join", parameters, OnGroupPart);
			}

			if(GUILayout.Button("group is member")) {
				var parameters = new Dictionary<string, string>();
				parameters.Add("group_id", groupID);
				// Reads the current token's user id. This section is drawn only in the logged-in
				// branch.
				parameters.Add("user_id", VKSdk.instance.accessToken.userId);
				VKSdk.instance.Request("groups.isMember", parameters, OnGroupPart);
			}
		}
		//-------------------------------------------------------------------------
		private void OnGroupPart(VKResponse response, VKError error) {
			LogRequestCallback("[OnGroupPart]", response, error);
		}
		
		//-------------------------------------------------------------------------
		private void DrawFriendsGetList() {
			GUILayout.BeginHorizontal();
			mGetInviteList = GUILayout.Toggle(mGetInviteList, "get invite list");
			if(GUILayout.Button("friends get list")) {
				var parameters = new Dictionary<string, string>();
				parameters.Add("type", (mGetInviteList) ? "invite" : "request");
				// Copied into a local so the lambda captures the toggle value at click time.
				// Reading the field inside the callback would pick up whatever the toggle shows
				// when the reply arrives.
				bool inviteList = mGetInviteList;
				VKSdk.instance.Request("apps.getFriendsList", parameters, (response, error) => OnFriendsGetList(response, error, inviteList));
			}
			GUILayout.EndHorizontal();
		}
		
		//-------------------------------------------------------------------------
		private void OnFriendsGetList(VKResponse response, VKError error, bool inviteList) {
			LogRequestCallback("[OnFriendsGetList]", response, error);
			// A null response means the request failed. The error has already been logged above,
			// and there is nothing to fill.
			if(response == null) {
				return;
			}
			// AsArray can yield null when items is missing or not an array. FillFriendsIDs handles
			// that case.
			var jsonItem = response.json["items"].AsArray;
			// The list is picked by the toggle as it was when the request was made. The selection
			// starts over, as the new list may be shorter.
			if(inviteList) {
				FillFriendsIDs(ref mInviteFriendsIDs, jsonItem);
				mSelectedInviteFriendsIndex = 0;
			} else {
				FillFriendsIDs(ref mAppFriendsIDs, jsonItem);
				mSelectedAppFriendIndex = 0;
			}
			
		}
		
		//-------------------------------------------------------------------------
		private void FillFriendsIDs(ref string[] friendIDs, JSONArray friendsJson) {
			// An empty or missing array leaves the previous IDs in place, so an earlier grid stays
			// on screen while the caller still resets its index to 0.
			if(friendsJson == null || friendsJson.Count == 0) {
				return;
			}
			// Logs the raw items array before converting it.
			AddMessage(friendsJson.ToString());
			// A new array replaces the old one.
			friendIDs = new string[friendsJson.Count];
			for (int i = 0; i < friendsJson.Count; i++) {
				// Each item's Value becomes one grid label and one user_id string.
				friendIDs[i] = friendsJson[i].Value;
			}
		}
		
		//-------------------------------------------------------------------------
		private void DrawInviteFriendsRequest() {
			// Lays the IDs out three per row, so 7 IDs give three rows. The index stays in range
			// because each refill resets it to 0.
			mSelectedInviteFriendsIndex = GUILayout.SelectionGrid(mSelectedInviteFriendsIndex, mInviteFriendsIDs, 3);
			if(GUILayout.Button("invite")) {
				var parameters = new Dictionary<string, string>();
				// Sends the invite to the ID selected in the grid.
				parameters.Add("user_id", mInviteFriendsIDs[mSelectedInviteFriendsIndex]);
				parameters.Add("type", "invite");
				parameters.Add("text", "Invite");
				parameters.Add("name", "uniq_request");
				parameters.Add("key", "uniq_request");
				VKSdk.instance.Request("apps.sendRequest", parameters, OnFriendsRequest);
			}
		}

		//-------------------------------------------------------------------------
		private void DrawAppFriendsRequest() {
			mSelectedAppFriendIndex = GUILayout.SelectionGrid(mSelectedAppFriendIndex, mAppFriendsIDs, 3);
			if(GUILayout.Button("send request")) {
				var parameters = new Dictionary<string, string>();
				// Unlike the invite button, this request sends no type parameter.
				parameters.Add("user_id", mAppFriendsIDs[mSelectedAppFriendIndex]);
				parameters.Add("text", "Eager to get started? This page gives a good introduction in how to get started with Requests.");
				parameters.Add("name", "uniq_request");
				parameters.Add("key", "uniq_request");
				VKSdk.instance.Request("apps.sendRequest", parameters, OnFriendsRequest);
			}
		}
		//-------------------------------------------------------------------------
		private void OnFriendsRequest(VKResponse response, VKError error) {
			LogRequestCallback("[OnFriendsRequest]", response, error);
		}
		
		//-------------------------------------------------------------------------
		private void DrawWallPost() {
			if(GUILayout.Button("save photo")) {
				var parameters = new Dictionary<string, string>();
				
				// The same file under persistentDataPath is overwritten on every click.
				var path = Path.Combine(Application.persistentDataPath, "testScreenshot.png");
				
				// The share dialog opens only when the file was written. On failure,
				// SaveScreenToFile has already logged the exception to the Unity console, and
				// nothing else happens.
				if(ScreenshotMaker.SaveScreenToFile(screenshotCamera, path)) {
					// The dialog gets the local file path, not an uploaded attachment.
					parameters.Add("photoFile", path);
					parameters.Add("link", "http://gamestudio.example/");
					parameters.Add("linkCaption", "gamestudio");
					parameters.Add("text", "join us");
					parameters.Add("title", "title");
					
					VKSdk.instance.OpenShareDialog(parameters, OnSharedDialogResult);
				}
				
			}
		}
		//-------------------------------------------------------------------------
		private void OnPhotoSaved(VKWallPhotoSaver saver) {
			// Removes itself from the static OnComplete event, so each subscription handles one
			// completion.
			VKWallPhotoSaver.OnComplete -= OnPhotoSaved;
			
			var builder = new StringBuilder();
			builder.AppendLine("[OnPhotoSaved]");
			// On success, the share dialog gets the saver's attachment string as photo instead of
			// a file path.
			if(saver.isCompletedSuccessful) {
				builder.AppendFormat("Completed successful: {0}\n", saver.attachmentStr);
				var parameters = new Dictionary<string, string>();
				parameters.Add("photo", saver.attachmentStr);
				parameters.Add("link", "http://gamestudio.example/");
				parameters.Add("linkCaption", "gamestudio");
				parameters.Add("text", "join us");
				parameters.Add("title", "title");
				
				VKSdk.instance.OpenShareDialog(parameters, OnSharedDialogResult);
			} else {
				builder.AppendLine("error");
			}
			
			// Any error the saver holds is appended whether or not it succeeded.
			if(saver.error != null) {
				saver.error.ToString(builder);
			}
			AddMessage(builder.ToString());
		}
		//-------------------------------------------------------------------------
		private void MakeWallPost(VKWallPhotoSaver saver) {
			var parameters = new Dictionary<string, string>();
			// Posts to the user's own wall with the saver's attachment string.
			parameters.Add("owner_id", VKSdk.instance.accessToken.userId);
			parameters.Add("message", "from Unity with love");
			parameters.Add("attachments", saver.attachmentStr);
			
			VKSdk.instance.Request("wall.post", parameters, OnWallPostComplete);
		}
		//-------------------------------------------------------------------------
		private void OnSharedDialogResult(VKShareDialogResult result) {
			// The dialog result is logged as its own string form.
			AddMessage(result.ToString());
		}
		//-------------------------------------------------------------------------
		private void OnWallPostComplete(VKResponse response, VKError error) {
			LogRequestCallback("[OnWallPostComplete]", response, error);
		}
	}
}

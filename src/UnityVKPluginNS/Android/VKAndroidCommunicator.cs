/*
 * Connects the VK communicator base class to a Java class on Android, turning each native request
 * into a static Java call. InternalAwake has to run before any other member, because it creates
 * the handle that every call uses. A call made earlier would dereference a null field. Requests
 * pass their JSON strings to Java unchanged, and only the catalog-install query returns a value.
 */
namespace UnityVKPluginNS.Android
{
    public class VKAndroidCommunicator : VKCommunicator
    {
        private const string JAVA_CLASS_NAME = "com.gallator.vk.unity.VKUnityCommunicator";

        private const string JAVA_METHOD_NAME_INIT = "UnityCall_Init";

        private const string JAVA_METHOD_NAME_FORCE_LOGOUT = "UnityCall_ForceLogout";

        private const string JAVA_METHOD_NAME_CALL_API = "UnityCall_CallAPI";

        private const string JAVA_METHOD_NAME_AUTHORIZE = "UnityCall_Authorize";

        private const string JAVA_METHOD_NAME_OPEN_SHARE_DIALOG = "UnityCall_OpenShareDialog";

        private const string JAVA_METHOD_NAME_INSTALED_FROM_CATALOG = "IsInstaledFromCatalog";

		/// <summary>
		/// Static-class handle that every Java call in this class goes through.
		/// </summary>
		private UnityEngine.AndroidJavaClass mJavaCommunicator;

		protected override void InternalAwake()
		{
			mJavaCommunicator = new UnityEngine.AndroidJavaClass(JAVA_CLASS_NAME);
		}

		protected override void CallNativeInit(string jsonStr)
		{
			mJavaCommunicator.CallStatic(JAVA_METHOD_NAME_INIT, jsonStr);
		}

		protected override void CallNativeAuthorize(string jsonStr)
		{
			mJavaCommunicator.CallStatic(JAVA_METHOD_NAME_AUTHORIZE, jsonStr);
		}

		protected override void CallNativeCallAPI(string jsonStr)
		{
			mJavaCommunicator.CallStatic(JAVA_METHOD_NAME_CALL_API, jsonStr);
		}

		protected override void CallNativeForceLogout()
		{
			// The logout call takes no payload, so the Java method is called without arguments.
			mJavaCommunicator.CallStatic(JAVA_METHOD_NAME_FORCE_LOGOUT);
		}

		protected override void CallNativeOpenShareDialog(string jsonStr)
		{
			mJavaCommunicator.CallStatic(JAVA_METHOD_NAME_OPEN_SHARE_DIALOG, jsonStr);
		}

		public override bool InstaledFromCatalog
		{
			get
			{
				// A failing Java call, for example a missing method, is logged and read as false
				// instead of being thrown, so callers reading this property never get an
				// exception.
				try
				{
					return mJavaCommunicator.CallStatic<bool>(JAVA_METHOD_NAME_INSTALED_FROM_CATALOG);
				}
				catch (System.Exception exception)
				{
					UnityEngine.Debug.LogException(exception);
					return false;
				}
			}
		}
    }
}

namespace UnityVKPluginNS.Android
{
    /// <summary>
    /// Each CallNative method passes its JSON string unchanged to a static method of the Java
    /// class.
    /// </summary>
    public class VKAndroidCommunicator : VKCommunicator
    {
        private const string JAVA_CLASS_NAME = "com.gallator.vk.unity.VKUnityCommunicator";

        private const string JAVA_METHOD_NAME_INIT = "UnityCall_Init";

        private const string JAVA_METHOD_NAME_FORCE_LOGOUT = "UnityCall_ForceLogout";

        private const string JAVA_METHOD_NAME_CALL_API = "UnityCall_CallAPI";

        private const string JAVA_METHOD_NAME_AUTHORIZE = "UnityCall_Authorize";

        private const string JAVA_METHOD_NAME_OPEN_SHARE_DIALOG = "UnityCall_OpenShareDialog";

        private const string JAVA_METHOD_NAME_INSTALED_FROM_CATALOG = "IsInstaledFromCatalog";

		private UnityEngine.AndroidJavaClass mJavaCommunicator;

		/// <summary>
		/// Must run before any native call, since every call goes through mJavaCommunicator and
		/// fails while it is null.
		/// </summary>
		protected override void InternalAwake()
		{
			// The lookup is by name at runtime, so this must match the Java class exactly.
			this.mJavaCommunicator = new UnityEngine.AndroidJavaClass("com.gallator.vk.unity.VKUnityCommunicator");
		}

		protected override void CallNativeInit(string jsonStr)
		{
			this.mJavaCommunicator.CallStatic("UnityCall_Init", new object[]
			{
				jsonStr
			});
		}

		protected override void CallNativeAuthorize(string jsonStr)
		{
			this.mJavaCommunicator.CallStatic("UnityCall_Authorize", new object[]
			{
				jsonStr
			});
		}

		protected override void CallNativeCallAPI(string jsonStr)
		{
			this.mJavaCommunicator.CallStatic("UnityCall_CallAPI", new object[]
			{
				jsonStr
			});
		}

		protected override void CallNativeForceLogout()
		{
			this.mJavaCommunicator.CallStatic("UnityCall_ForceLogout", new object[0]);
		}

		protected override void CallNativeOpenShareDialog(string jsonStr)
		{
			this.mJavaCommunicator.CallStatic("UnityCall_OpenShareDialog", new object[]
			{
				jsonStr
			});
		}

		public override bool InstaledFromCatalog
		{
			get
			{
				bool result;
				try
				{
					// A missing class or method throws here; the error is logged and read as not
					// installed from the catalog.
					result = this.mJavaCommunicator.CallStatic<bool>("IsInstaledFromCatalog", new object[0]);
				}
				catch (System.Exception exception)
				{
					UnityEngine.Debug.LogException(exception);
					result = false;
				}
				return result;
			}
		}
    }
}

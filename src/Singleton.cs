/// <summary>
/// Plain C# singleton: instance creates the object on first use.
/// </summary>
public class Singleton<T> where T : new() {
	private static T sInstance;

	public static T instance {
		get {
			if (sInstance == null)
				sInstance = new T();
			return sInstance;
		}
	}
}

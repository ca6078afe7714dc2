/*
 * Keeps the first awakened instance of T as a scene-surviving singleton; any later duplicate
 * destroys its whole GameObject before init runs.
 */
using UnityEngine;

public class BaseSingletonBehaviour<T> : MonoBehaviour where T : Component {
	private static T    sInstance;
	private static bool sDestroyed;

	protected static T GetInstance() { return sInstance; }
	protected static bool IsDestroyed() { return sDestroyed; }

	protected virtual void init() { }

	protected virtual void clear() { }


	protected void Awake() {
		var instance = this as T;
		if ( sInstance != null ) {
			Destroy( gameObject );
			return;
		}

		sInstance = instance;
		DontDestroyOnLoad( gameObject );
		init();
	}

	protected void OnDestroy() {
		if ( sInstance == this ) {
			// Nothing resets this, so IsDestroyed stays true afterwards.
			sDestroyed = true;
			sInstance  = null;
			clear();
		}
	}
}

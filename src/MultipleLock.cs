/// <summary>
/// Tracks a set of distinct string keys and counts as locked while at least one key is held. Lock
/// raises OnLocked through SaveCalls.Call only when the first key goes in, and Unlock raises
/// OnUnlocked only when the last key comes out. Reset empties the set without raising either event.
/// </summary>
public class MultipleLock {
    private System.Collections.Generic.HashSet<string> mLockObjects;
    
    public MultipleLock() {
        mLockObjects = new System.Collections.Generic.HashSet<string>();
    }
    
    public event System.Action OnLocked;
    public event System.Action OnUnlocked;
    
    public bool isLocked {
        get {
            return this.mLockObjects.Count > 0;
        }
    }
    
    public void Reset() {
        this.mLockObjects.Clear();
    }
    
    public void Lock(string key, bool strict) {
        bool added = this.mLockObjects.Add(key);
        // Keys are not reference-counted: locking "a" twice and then unlocking "a" once already
        // empties the set and fires OnUnlocked.
        if (added && this.mLockObjects.Count == 1) {
            SaveCalls.Call(this.OnLocked);
        }
        // In strict mode a duplicate key is only logged, and the call still returns normally.
        if (strict && !added) {
            UnityEngine.Debug.LogException(new System.Exception("[MultipleLock] key not added: " + key));
        }
    }
    
    public void Unlock(string key, bool strict) {
        bool removed = this.mLockObjects.Remove(key);
        if (removed && this.mLockObjects.Count == 0) {
            SaveCalls.Call(this.OnUnlocked);
        }
        if (strict && !removed) {
            UnityEngine.Debug.LogException(new System.Exception("[MultipleLock] key not removed: " + key));
        }
    }
}

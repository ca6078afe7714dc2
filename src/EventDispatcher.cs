/*
 * Singleton that re-raises Unity frame, scene-load, pause and quit messages as events, and runs
 * queued one-shot callbacks at the start of the next Update. Callbacks go into a weak set, which
 * ClearWeekCalls empties, or a strong set, which it keeps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EventDispatcher : SingletonBehaviour<EventDispatcher> {
	public event System.Action OnUpdate;
	public event System.Action OnLateUpdate;
	public event System.Action OnFixedUpdate;
	
	public event System.Action OnLevelLoaded;
	public event System.Action<int> OnLevelLoadedIndex;
	public event System.Action<bool> OnAppPaused;
	public event System.Action OnAppQuit;
	
	public static bool appQuitting{get;private set;}

	private HashSet<System.Action> m_SingleCalls;
	private HashSet<System.Action> m_StrongSingleCalls;
	private HashSet<System.Action> m_InProgressSingleCalls;

	/// <summary>
	/// The sets exist only after init has run. Both are hash sets, so a delegate added twice runs
	/// once.
	/// </summary>
	public void AddSingleCall(System.Action callback, bool strong = false){
		if(strong)
			m_StrongSingleCalls.Add (callback);
		else
			m_SingleCalls.Add (callback);
	}

	public bool RemoveSingleCall(System.Action callback){
		if(m_StrongSingleCalls.Remove (callback))
			return true;
		return m_SingleCalls.Remove (callback);
	}

	protected override void init (){
		gameObject.name = "EventDispatcher";
		m_SingleCalls = new HashSet<System.Action> ();
		m_StrongSingleCalls = new HashSet<System.Action> ();
		m_InProgressSingleCalls = new HashSet<System.Action> ();
	}
	
	void Update () {
		if(m_SingleCalls.Count > 0 || m_StrongSingleCalls.Count > 0){
			try {
				// hate garbage collector
				var ptr = m_InProgressSingleCalls;
				m_InProgressSingleCalls = m_SingleCalls;
				foreach(var call in m_StrongSingleCalls) {
					m_InProgressSingleCalls.Add (call);
				}
				m_StrongSingleCalls.Clear ();
				m_SingleCalls = ptr;
				
				// If a callback throws, the finally drops the rest of the batch, and OnUpdate is
				// not raised this frame.
				foreach(var call in m_InProgressSingleCalls) {
					call.Call();
				}
			} finally {
				m_InProgressSingleCalls.Clear (); // clear dic, even in case of exception
			}
		}
		if (OnUpdate != null)
			OnUpdate ();
	}

	void LateUpdate () {
		if (OnLateUpdate != null)
			OnLateUpdate ();
	}

	void FixedUpdate () {
		if (OnFixedUpdate != null)
			OnFixedUpdate ();
	}

	public void ClearWeekCalls(){
		Debug.Log("Clear weak single calls");
		m_SingleCalls.Clear ();
	}

	void OnLevelWasLoaded(int index){
		if (OnLevelLoaded != null)
			OnLevelLoaded ();
		if (OnLevelLoadedIndex != null)
			OnLevelLoadedIndex (index);
	}
	void OnApplicationQuit () {
		appQuitting = true;
		if(OnAppQuit != null)
			OnAppQuit ();
		// Quitting also raises OnAppPaused with true, after OnAppQuit.
		OnApplicationPause (true);
	}
	
	void OnApplicationPause(bool aPaused) {
		if (OnAppPaused != null) {
			OnAppPaused(aPaused);
		}
	}
}

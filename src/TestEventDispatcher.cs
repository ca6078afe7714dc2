using System;
using UnityEngine;

public class TestEventDispatcher : MonoBehaviour {
	private int m_CallCounter;

	private void Start() {
		SingletonBehaviour<EventDispatcher>.instance.AddSingleCall( func1, false );
		SingletonBehaviour<EventDispatcher>.instance.AddSingleCall( func2, false );
	}

	/// <summary>
	/// Re-registers before throwing, so the failing callback is queued again despite the exception.
	/// </summary>
	private void func2() {
		SingletonBehaviour<EventDispatcher>.instance.AddSingleCall( func2, false );
		throw new Exception( "real exception" );
	}

	private void func1() {
		SingletonBehaviour<EventDispatcher>.instance.AddSingleCall( func1, false );
		m_CallCounter++;
		// Logs every 100th call.
		if ( m_CallCounter % 100 == 0 ) {
			Debug.Log("[TestEventDispatcher] call counter: " + m_CallCounter);
		}
	}
}

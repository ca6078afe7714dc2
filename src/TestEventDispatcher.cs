/*
 * Drives the event dispatcher with two callbacks that each register themselves again before doing
 * their work: one counts calls, one always throws.
 */
using System;
using UnityEngine;

public class TestEventDispatcher : MonoBehaviour {
	private int m_CallCounter;

	private void Start() {
		SingletonBehaviour<EventDispatcher>.instance.AddSingleCall( countingCall, false );
		SingletonBehaviour<EventDispatcher>.instance.AddSingleCall( throwingCall, false );
	}

	private void throwingCall() {
		// Registration happens before the throw, so the exception cannot skip it.
		SingletonBehaviour<EventDispatcher>.instance.AddSingleCall( throwingCall, false );
		throw new Exception( "real exception" );
	}

	private void countingCall() {
		SingletonBehaviour<EventDispatcher>.instance.AddSingleCall( countingCall, false );
		m_CallCounter++;
		// Logs only at every hundredth call, such as 100 and 200.
		if ( m_CallCounter % 100 == 0 ) {
			Debug.Log("[TestEventDispatcher] call counter: " + m_CallCounter);
		}
	}
}

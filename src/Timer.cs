/*
 * Runs callbacks after a delay, a set number of times or indefinitely, driven by an update event
 * it subscribes to only while a callback is registered. Entries are kept sorted by next call time,
 * and m_NextUpdateCall holds the earliest so most frames return at once. Each delegate can be
 * registered once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Action = System.Action;

public class Timer: Singleton<Timer> {
	class WaitObject: IComparable<WaitObject> {
		int m_CallsCount;
		float m_Period;
		public WaitObject(Action cb, int callsCount, float period) { callback=cb; SetData(callsCount, period); }
		public float nextCallTime { get; private set; }
		public Action callback { get; private set; }

		void SetData(int callsCount, float period) {
			nextCallTime=Time.time+period;
			m_CallsCount=callsCount;
			m_Period=period;
		}

		public bool Call() {
			try {
				callback();
			}
			catch(Exception e) {
				Debug.LogException(e);
				// A throwing callback is logged and then ends its timer.
				m_CallsCount=0;
			}
			// A count of -1 never reaches 0, so it repeats forever; a count of 0 skips the
			// decrement and still ends after one call.
			if(m_CallsCount>0)
				m_CallsCount--;
			if(m_CallsCount==0)
				return true;
			// Adding the period to the scheduled time, not the current time, keeps calls on a
			// fixed grid; an entry late by several periods fires once per pass until it catches
			// up.
			nextCallTime+=m_Period;
			return false;
		}

		public int CompareTo(WaitObject other) { return nextCallTime.CompareTo(other.nextCallTime); }
	}

	List<WaitObject> m_Objects=new List<WaitObject>();
	List<WaitObject> m_CallableObjects=new List<WaitObject>();

	float m_NextUpdateCall;

	public bool HasCallback(Action a_callback) { return findObject(a_callback)>=0; }
	public void AddDelayCall(Action callback, float delay) { Add(callback, delay, 1); }
	public void AddTickTimer(Action callback, float period) { Add(callback, period, -1); }

	public void Add(Action callback, float period, int callsCount=-1) {
		int index=findObject(callback);
		if(index>=0)
			throw new Exception("[Timer] callback already added to timer");

		m_Objects.Add(new WaitObject(callback, callsCount, period));

		if(m_Objects.Count==1)
			SingletonBehaviour<EventDispatcher>.instance.OnUpdate+=onUpdate;

		onObjectsUpdated();
	}

	public bool Remove(Action callback) {
		int index=findObject(callback);
		if(index<0)
			return false;

		m_Objects.RemoveAt(index);

		if(m_Objects.Count==0)
			SingletonBehaviour<EventDispatcher>.instance.OnUpdate-=onUpdate;
		return true;
	}

	void onUpdate() {
		if(m_NextUpdateCall>Time.time)
			return;

		m_CallableObjects.Clear();
		// Walks a copy so removals made by callbacks or by finished entries don't shift the
		// indexes being walked.
		m_CallableObjects.AddRange(m_Objects);

		for(int i=0; i<m_CallableObjects.Count; ++i) {
			if(m_CallableObjects[i].nextCallTime>Time.time)
				break;
			// A callback removed by an earlier one in this pass is skipped.
			if(!m_Objects.Contains(m_CallableObjects[i]))
				continue;

			if(m_CallableObjects[i].Call())
				Remove(m_CallableObjects[i].callback);
		}

		if(m_Objects.Count>0)
			onObjectsUpdated();
	}

	int findObject(Action callback) {
		for(int i=0; i<m_Objects.Count; ++i) {
			if(m_Objects[i].callback==callback)
				return i;
		}
		return -1;
	}

	void onObjectsUpdated() {
		m_Objects.Sort();
		m_NextUpdateCall=m_Objects[0].nextCallTime;
	}
}

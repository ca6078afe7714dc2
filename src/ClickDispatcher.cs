/*
 * Forwards OnClick to whatever ClickCallback holds, through SaveCalls.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class ClickDispatcher : MonoBehaviour {
	public Action ClickCallback;
	
	private void OnClick() {
		SaveCalls.Call(ClickCallback);
	}
}

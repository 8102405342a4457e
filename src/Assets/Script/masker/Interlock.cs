/*
 * Singleton holding named boolean flags and a single done callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interlock
{
	Dictionary<string, bool> list = new Dictionary<string, bool> ();

	private Interlock(){

	}

	private static Interlock il = new Interlock();
	public static Interlock getInstance(){
		return il;
	}

	public delegate void doneDelegate();
	private event doneDelegate onDone;

	/// <summary>
	/// Assignment replaces any previously set handler instead of adding another.
	/// </summary>
	public void OnEventDone(doneDelegate action){
		onDone = action;
	}

	/// <summary>
	/// Unknown names read as false.
	/// </summary>
	public bool getEvent(string eventName) {
		if (list.ContainsKey (eventName)) {
			return list[eventName];
		}
		return false;
	}
}

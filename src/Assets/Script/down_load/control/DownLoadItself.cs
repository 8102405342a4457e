/*
 * Keeps the download host object alive across scene loads.
 */
using UnityEngine;

public class DownLoadItself : MonoBehaviour {
	void Start () {
		DontDestroyOnLoad (this);
	}
}

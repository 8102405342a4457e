/*
 * Singleton that toggles the renderer of the masker-tagged object.
 */
using UnityEngine;

public class PanelMask {
	
	private static PanelMask pm = new PanelMask ();
	public static PanelMask getInstance(){
		return pm;
	}

	/// <summary>
	/// The lookup happens once, at first use; if no masker existed then, both methods do nothing.
	/// </summary>
	private PanelMask(){
		masker = GameObject.FindGameObjectWithTag("masker");
	}

	private GameObject masker;

	public void maskAll(){
		if (masker != null) {
			masker.GetComponent<MeshRenderer>().enabled = true;
		}
	}
	
	public void unMaskAll(){
		if (masker != null) {
			masker.GetComponent<MeshRenderer>().enabled = false;
		}
	}
}

/*
 * Holds one colour, white by default and editable in the inspector.
 */
using UnityEngine;

public class ColorSave : MonoBehaviour {
	public Color Save=Color.white;
	void Start () {}
	void Update () {}
}

/*
 * Applies the inspector value sortOrder to this TextMesh's renderer.
 */
using UnityEngine;

public class SortOrder : MonoBehaviour {
	public int sortOrder;
	void Start () {
		onDraw();
	}

	public void onDraw()
	{
		GetComponent<TextMesh>().renderer.sortingOrder = sortOrder;
	}
}

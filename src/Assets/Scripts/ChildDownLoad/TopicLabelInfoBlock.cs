/*
 * Holds the name, url, order, label object and width of one topic label.
 */
using UnityEngine;

public class TopicLabelInfoBlock
{
	public string name = string.Empty;
	public string url = string.Empty;
	public int seq;
	public GameObject label;
	public float width;
}

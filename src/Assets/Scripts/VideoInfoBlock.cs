/*
 * Holds one video's name, size, length, button text and download path.
 */
using UnityEngine;

public class VideoInfoBlock {
	public string video_name;
	public string video_size;
	public string video_length;
	public string video_button;//打开
	public string video_downloadpath;
}

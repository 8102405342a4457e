// Stand-in for Easy Movie Texture's MediaPlayerCtrl, a video player device: Load readies a file that exists
// (file://) and calls OnReady in the next frame; Play advances the position on the frame clock; the duration of
// every placeholder video is one minute.
using System.IO;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIA_SCALE { SCALE_X_TO_Y }

	public delegate void VideoReady();

	public MEDIA_SCALE m_ScaleValue;
	public GameObject m_TargetMaterial;
	public VideoReady OnReady;
	public string LoadedFile;
	public bool Ready, Playing;
	float position;

	public void Load(string strFileName)
	{
		LoadedFile = strFileName;
		Ready = false;
		Playing = false;
		position = 0;
		pending = File.Exists(strFileName.Replace("file://", ""));
	}

	bool pending;

	void Update()
	{
		if (pending)
		{
			pending = false;
			Ready = true;
			if (OnReady != null) OnReady();
		}
		if (Playing) position += Time.deltaTime * 1000;
		if (position >= GetDuration()) Playing = false;
	}

	public void Play() { Playing = Ready; }
	public void Pause() { Playing = false; }
	public void Stop() { Playing = false; position = 0; }
	public void UnLoad() { Stop(); Ready = false; LoadedFile = null; }
	public void SeekTo(int iSeek) { position = iSeek; }
	public void Resize() { }
	public int GetDuration() { return Ready ? 60000 : 0; }
	public int GetSeekPosition() { return (int)position; }
	/// <summary>
	/// Width and height are fixed here, whereas the plug-in reports the loaded video's size.
	/// </summary>
	public int GetVideoWidth() { return Ready ? 640 : 0; }
	public int GetVideoHeight() { return Ready ? 360 : 0; }
}

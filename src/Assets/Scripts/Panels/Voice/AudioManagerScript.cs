/*
 * Lazily creates one persistent AudioManager object with an AudioSource and plays clips from
 * Resources/voice on it, stopping the previous clip first so that only one voice sounds.
 */
using UnityEngine;

/// <summary>
/// 语音播放: 播放Resources/voice里与按钮同名的声音, 返回它的时长
/// </summary>
public class AudioManagerScript : MonoBehaviour {

	private static AudioManagerScript ams;
	public static AudioManagerScript getInstance(){
		if (ams == null) {
			GameObject go = new GameObject("AudioManager");
			DontDestroyOnLoad(go);
			ams = go.AddComponent<AudioManagerScript>();
			ams.source = go.AddComponent<AudioSource>();
		}
		return ams;
	}

	private AudioSource source;

	public float play(string name){
		source.Stop();
		source.clip = Resources.Load<AudioClip>("voice/" + name);
		source.Play();
		// Returns the length in seconds; a name with no clip leaves clip null, and this line then
		// throws.
		return source.clip.length;
	}

	public void stop(){
		source.Stop();
	}
}

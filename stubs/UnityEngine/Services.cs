// Stand-in for the Unity engine's services: Application, PlayerPrefs (a file under persistentDataPath), Resources
// (a folder), Screen, Input and the on-screen keyboard, Time, Debug, the orthographic main camera, renderers,
// colliders, textures and WWW (real HTTP and file://).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public sealed class Application
	{
		public static string persistentDataPath { get { return Host.DataPath; } }
		public static string streamingAssetsPath { get { return Host.StreamingAssetsPath; } }
		public static void LoadLevel(string name) { Host.RequestLevel(name); }
		public static void Quit() { Host.QuitRequested = true; }
	}

	public sealed class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		static string FilePath { get { return Path.Combine(Host.DataPath, "PlayerPrefs.txt"); } }

		// Reads the stored preferences again, as the player does at launch.
		internal static void Reload()
		{
			values.Clear();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
			}
		}

		public static void Save()
		{
			File.WriteAllLines(FilePath, values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		}

		public static int GetInt(string key, int defaultValue)
		{
			return values.TryGetValue(key, out string v) && v.StartsWith("i") ? int.Parse(v.Substring(1)) : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			return values.TryGetValue(key, out string v) && v.StartsWith("s") ? v.Substring(1) : defaultValue;
		}

		/// <summary>
		/// Each Set and DeleteAll writes the whole file at once, unlike Unity's PlayerPrefs, which
		/// keeps changes in memory until Save or until the application quits.
		/// </summary>
		public static void SetInt(string key, int value) { values[key] = "i" + value; Save(); }
		public static void SetString(string key, string value) { values[key] = "s" + value; Save(); }
		public static void DeleteAll() { values.Clear(); Save(); }
	}

	public sealed class Resources
	{
		public static Object Load(string path)
		{
			string dir = Path.Combine(Host.ResourcesPath, Path.GetDirectoryName(path));
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			if (file == null) return null;
			byte[] data = File.ReadAllBytes(file);
			string ext = Path.GetExtension(file).ToLowerInvariant();
			Object asset;
			if (ext == ".png" || ext == ".jpg")
			{
				Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
				tex.LoadImage(data);
				asset = tex;
			}
			else if (ext == ".wav") asset = new AudioClip(data);
			else asset = new TextAsset(data);
			asset.name = Path.GetFileNameWithoutExtension(file);
			return asset;
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
		/// <summary>
		/// Empty body: nothing is freed here. Unity unloads assets that are no longer referenced
		/// and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}

	public sealed class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
		public static ScreenOrientation orientation { get; set; }
	}

	public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3 }

	public sealed class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public sealed class Debug
	{
		public static void Log(object message) { Host.Write(message == null ? "Null" : message.ToString()); }

		public static void LogError(object message)
		{
			Host.Errors.Add(message.ToString());
			Host.Write("Error: " + message);
		}
	}

	public enum KeyCode { A = 97, B = 98, Escape = 27, Menu = 319 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public sealed class Input
	{
		internal static readonly List<Touch> touches = new List<Touch>();
		public static Vector3 mousePosition { get; set; }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return Host.keysDown.Contains(key); }
		public static void SetTouches(params Touch[] current) { touches.Clear(); touches.AddRange(current); }
	}

	public enum TouchScreenKeyboardType { Default }

	// The on-screen keyboard: the host types into the open one through Current.
	public sealed class TouchScreenKeyboard
	{
		public static TouchScreenKeyboard Current { get; private set; }
		public string text { get; set; }
		public bool active { get; set; }
		public static bool visible { get { return Current != null && Current.active; } }

		internal static void Reset() { Current = null; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
		{
			return Current = new TouchScreenKeyboard { text = text, active = true };
		}

		/// <summary>
		/// The autocorrection, multiline, secure, alert and placeholder arguments are ignored here.
		/// Unity passes them on to the platform keyboard.
		/// </summary>
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			return Open(text, keyboardType);
		}
	}

	// Orthographic: 100 pixels a unit at 640x960, 4.8 units from the centre to the top of the screen.
	public class Camera : Behaviour
	{
		public float orthographicSize = 4.8f;

		public static Camera main
		{
			// When no object tagged MainCamera holds a Camera, this stub creates one and keeps it
			// across loads. Unity returns null in that case.
			get
			{
				GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
				if (go != null && go.GetComponent<Camera>() != null) return go.GetComponent<Camera>();
				go = new GameObject("Main Camera") { tag = "MainCamera" };
				DontDestroyOnLoad(go);
				return go.AddComponent<Camera>();
			}
		}

		public static Camera mainCamera { get { return main; } }

		float UnitsPerPixel { get { return 2 * orthographicSize / Screen.height; } }

		/// <summary>
		/// The camera's rotation is ignored, so this mapping holds only for an unrotated camera.
		/// Unity applies the full camera transform.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3((w.x - c.x) / UnitsPerPixel + Screen.width / 2f, (w.y - c.y) / UnitsPerPixel + Screen.height / 2f, w.z - c.z);
		}
	}

	public class Material : Object { }

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material material { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public sealed class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
		public Sprite sprite { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
	}

	public sealed class TextMesh : Component { }

	public class TextAsset : Object
	{
		internal TextAsset(byte[] data) { bytes = data; }
		public byte[] bytes { get; private set; }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public enum TextureFormat { RGBA32 = 4 }

	public sealed class Texture2D : Texture
	{
		/// <summary>
		/// The format and mipmap arguments are ignored and no pixels are kept; only the size is
		/// stored.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
		}

		// Reads the size from a PNG header; other data keeps the size given.
		public bool LoadImage(byte[] data)
		{
			// Only PNG data is recognised. A JPG returns false and keeps the constructor's size,
			// unlike Unity, which decodes both formats.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		/// <summary>
		/// The rect and pivot are ignored; the sprite holds only its texture.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture };
		}
	}

	// A sound: its length read from a WAV header (the byte rate and the size of the data chunk).
	public sealed class AudioClip : Object
	{
		internal AudioClip(byte[] wav)
		{
			int byteRate = BitConverter.ToInt32(wav, 28);
			for (int i = 12; i + 8 <= wav.Length; i += 8 + BitConverter.ToInt32(wav, i + 4))
				if (Encoding.ASCII.GetString(wav, i, 4) == "data") length = BitConverter.ToInt32(wav, i + 4) / (float)byteRate;
		}

		public float length { get; private set; }
	}

	// Plays a clip on the frame clock: isPlaying until its length has run or Stop.
	public sealed class AudioSource : Behaviour
	{
		float started = -1;
		public AudioClip clip { get; set; }
		public bool isPlaying { get { return started >= 0 && clip != null && Host.time - started < clip.length; } }
		public void Play() { started = Host.time; }
		public void Stop() { started = -1; }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate { }

	// Fetches the URL on a worker thread (http, https and file://); a coroutine that yields it resumes in the
	// next frame that finds it done, and the frame waits for it (up to 10 s) as if it had taken that long.
	public sealed class WWW
	{
		readonly ManualResetEvent done = new ManualResetEvent(false);
		byte[] data;
		public string error { get; private set; }

		public WWW(string url)
		{
			new Thread(() =>
			{
				try
				{
					using (WebClient client = new WebClient()) data = client.DownloadData(url);
				}
				catch (Exception e)
				{
					error = e.Message;
				}
				done.Set();
			}) { IsBackground = true }.Start();
		}

		public bool isDone { get { return done.WaitOne(0); } }
		internal bool Wait() { return done.WaitOne(10000); }
		public byte[] bytes { get { return data; } }
		public string text { get { return data == null ? "" : Encoding.UTF8.GetString(data); } }

		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(8, 8, TextureFormat.RGBA32, false);
				tex.LoadImage(data);
				return tex;
			}
		}
	}
}

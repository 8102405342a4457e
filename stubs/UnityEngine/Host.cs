// Stand-in for the Unity player loop: the host (a test or the example) resets the engine, registers the scene
// builders, presses keys and advances the frame clock, which runs Start, Update, coroutines, invokes, tweens and
// queued main-thread work, then the deferred destroys and a pending level load.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static float time;
		static readonly List<Object> doomed = new List<Object>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Queue<Action> mainThread = new Queue<Action>();
		static string pendingLevel;
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();

		// The live objects of the scene.
		public static IEnumerable<GameObject> Scene { get { return objects.Where(go => !go.destroyed).ToList(); } }

		public static int Frame { get; private set; }
		public static string DataPath, StreamingAssetsPath, ResourcesPath;
		public static string LoadedLevel { get; private set; }
		public static bool QuitRequested { get; internal set; }
		public static bool Echo;
		public static readonly List<string> Log = new List<string>();
		public static readonly List<string> Errors = new List<string>();
		public static readonly List<string> AndroidCalls = new List<string>();

		// Starts the engine afresh: no objects, a fresh data folder (or the one given), PlayerPrefs read from it.
		public static void Reset(string dataPath = null)
		{
			// An object made while others are torn down (a manager looked up in OnDisable) goes too.
			while (objects.Count > 0) foreach (GameObject go in objects.ToList()) Kill(go);
			doomed.Clear();
			scenes.Clear();
			lock (mainThread) mainThread.Clear();
			keysDown.Clear();
			keysPressed.Clear();
			Log.Clear();
			Errors.Clear();
			AndroidCalls.Clear();
			pendingLevel = LoadedLevel = null;
			QuitRequested = false;
			time = 0;
			Frame = 0;
			Time.deltaTime = 0;
			Screen.width = 640;
			Screen.height = 960;
			Input.mousePosition = Vector3.zero;
			Input.touches.Clear();
			TouchScreenKeyboard.Reset();
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			StreamingAssetsPath = Path.Combine(bin, "StreamingAssets");
			ResourcesPath = Path.Combine(bin, "Resources");
			DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "kaola-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataPath);
			PlayerPrefs.Reload();
			DG.Tweening.ShortcutExtensions.tweens.Clear();
			Messenger.Cleanup();
		}

		// Makes an object built inactive into an asset (a prefab): out of the scene, active in its copies.
		public static GameObject AsAsset(GameObject built)
		{
			foreach (Transform t in built.transform.Subtree()) objects.Remove(t.gameObject);
			built.SetActiveSilently(true);
			return built;
		}

		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		// Loads a level now (as the player does with the first scene).
		public static void LoadLevel(string name)
		{
			foreach (GameObject go in objects.ToList())
				if (go.transform.parent == null && !go.keepOnLoad) Kill(go);
			LoadedLevel = name;
			if (scenes.TryGetValue(name, out Action build)) build();
			else Debug.LogError("Level " + name + " has no scene builder");
		}

		internal static void RequestLevel(string name)
		{
			pendingLevel = name;
		}

		public static void PressKey(KeyCode key)
		{
			keysPressed.Add(key);
		}

		public static void Dispatch(Action action)
		{
			lock (mainThread) mainThread.Enqueue(action);
		}

		public static void Step(float deltaTime = 1f / 30)
		{
			Frame++;
			Time.deltaTime = deltaTime;
			time += deltaTime;
			keysDown.Clear();
			keysDown.UnionWith(keysPressed);
			keysPressed.Clear();
			List<MonoBehaviour> live = Behaviours();
			foreach (MonoBehaviour mb in live.Where(mb => !mb.started))
			{
				mb.started = true;
				if (Alive(mb)) mb.Call("Start");
			}
			// Unlike Unity's loop, no FixedUpdate or LateUpdate is ever called. OnGUI runs once a
			// frame, right after Update and before coroutines and invokes. Unity resumes
			// yield-null coroutines after Update and calls OnGUI late in the frame, possibly
			// several times.
			foreach (MonoBehaviour mb in live) if (Alive(mb)) mb.Call("Update");
			foreach (MonoBehaviour mb in live) if (Alive(mb)) mb.Call("OnGUI");
			foreach (MonoBehaviour mb in live)
			{
				foreach (MonoBehaviour.Routine r in mb.routines.ToList())
					if (Alive(mb) && mb.routines.Contains(r) && r.frame < Frame && Ready(r)) Advance(mb, r);
				foreach (MonoBehaviour.Invocation i in mb.invocations.ToList())
				{
					if (!Alive(mb) || i.due > time) continue;
					if (i.repeat < 0) mb.invocations.Remove(i);
					else i.due += Math.Max(i.repeat, deltaTime);
					mb.Call(i.method);
				}
			}
			DG.Tweening.ShortcutExtensions.Tick(deltaTime);
			while (true)
			{
				Action work;
				lock (mainThread)
				{
					if (mainThread.Count == 0) break;
					work = mainThread.Dequeue();
				}
				Guard("main-thread work", work);
			}
			foreach (Object o in doomed.ToList()) Kill(o);
			doomed.Clear();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevel(level);
			}
		}

		// Runs the clock for the given time, frame after frame.
		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds; t += 1f / 30) Step();
		}

		static List<MonoBehaviour> Behaviours()
		{
			return objects.Where(go => !go.destroyed && go.activeInHierarchy)
				.SelectMany(go => go.components.OfType<MonoBehaviour>())
				.Where(mb => mb.enabled && !mb.destroyed && mb.awoken).ToList();
		}

		internal static IEnumerable<BoxCollider> Colliders()
		{
			return objects.Where(go => !go.destroyed).SelectMany(go => go.components.OfType<BoxCollider>());
		}

		static bool Alive(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		static bool Ready(MonoBehaviour.Routine r)
		{
			if (r.waitFor is WaitForSeconds) return time >= r.waitUntil;
			if (r.waitFor is WWW www) return www.Wait();
			// Any other yielded value, WaitForEndOfFrame and WaitForFixedUpdate included, resumes
			// on the next frame after Update here, unlike Unity, which resumes WaitForEndOfFrame
			// at the end of the same frame.
			return true;
		}

		internal static void Advance(MonoBehaviour mb, MonoBehaviour.Routine r)
		{
			r.frame = Frame;
			while (r.stack.Count > 0)
			{
				System.Collections.IEnumerator top = r.stack.Peek();
				bool more = false;
				if (!Guard(mb.GetType().Name + " coroutine", () => more = top.MoveNext()))
				{
					mb.routines.Remove(r);
					return;
				}
				if (!more)
				{
					r.stack.Pop();
					continue;
				}
				if (top.Current is System.Collections.IEnumerator nested)
				{
					r.stack.Push(nested);
					continue;
				}
				r.waitFor = top.Current;
				if (r.waitFor is WaitForSeconds w) r.waitUntil = time + w.seconds;
				return;
			}
			mb.routines.Remove(r);
		}

		internal static void QueueDestroy(Object o)
		{
			if (!doomed.Contains(o)) doomed.Add(o);
		}

		static void Kill(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go)
			{
				if (go.activeInHierarchy) foreach (MonoBehaviour mb in go.ActiveBehaviours()) mb.Call("OnDisable");
				foreach (Transform t in go.transform.Subtree().ToList())
				{
					foreach (Component c in t.gameObject.components.ToList())
					{
						if (c is MonoBehaviour mb && mb.awoken) mb.Call("OnDestroy");
						c.destroyed = true;
					}
					t.gameObject.destroyed = true;
					objects.Remove(t.gameObject);
				}
				go.transform.SetParentKeepLocal(null);
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb && mb.awoken)
				{
					if (mb.enabled && mb.gameObject.activeInHierarchy) mb.Call("OnDisable");
					mb.Call("OnDestroy");
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}

		internal static bool Guard(string where, Action action)
		{
			try
			{
				action();
				return true;
			}
			catch (Exception e)
			{
				Fail(where, e);
				return false;
			}
		}

		internal static void Fail(string where, Exception e)
		{
			string line = "Exception in " + where + ": " + e;
			Errors.Add(line);
			Write(line);
		}

		internal static void Write(string line)
		{
			Log.Add(line);
			if (Echo) Console.WriteLine(line);
		}
	}
}

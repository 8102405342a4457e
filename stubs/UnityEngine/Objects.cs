// Stand-in for the Unity engine (UnityEngine.dll): objects, components, the Transform tree and MonoBehaviour life.
// A small working engine driven by Host's frame clock; only the members that the project's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		internal bool keepOnLoad;
		string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			if (IsNull(x) || IsNull(y)) return IsNull(x) && IsNull(y);
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public override bool Equals(object o)
		{
			return o is Object other ? this == other : (o == null && destroyed);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static void Destroy(Object obj)
		{
			if (!IsNull(obj)) Host.QueueDestroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component c ? c.gameObject : target as GameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			if (original is GameObject go) return Cloner.Clone(go);
			Component c = (Component)original;
			GameObject copy = Cloner.Clone(c.gameObject);
			return copy.GetComponent(c.GetType());
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public Renderer renderer { get { return owner.renderer; } }

		public override string name
		{
			get { return owner.name; }
			set { owner.name = value; }
		}

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour mb && owner.activeInHierarchy && mb.awoken)
					mb.Call(value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool selfActive = true;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Attach(new Transform());
			Host.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public bool activeSelf { get { return selfActive; } }

		public bool activeInHierarchy
		{
			get
			{
				Transform parent = transform.parent;
				return selfActive && !destroyed && (parent == null || parent.gameObject.activeInHierarchy);
			}
		}

		internal void SetActiveSilently(bool value)
		{
			selfActive = value;
		}

		internal Component Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = Attach((Component)Activator.CreateInstance(type));
			if (c is MonoBehaviour mb && activeInHierarchy) mb.Wake();
			return c;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault(c => !((Component)(object)c).destroyed);
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		}

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			List<MonoBehaviour> before = ActiveBehaviours();
			selfActive = value;
			if (value)
			{
				foreach (MonoBehaviour mb in ActiveBehaviours())
				{
					if (!mb.awoken) mb.Wake();
					else mb.Call("OnEnable");
				}
			}
			else
			{
				foreach (MonoBehaviour mb in before)
				{
					mb.routines.Clear();
					mb.Call("OnDisable");
				}
			}
		}

		internal List<MonoBehaviour> ActiveBehaviours()
		{
			return transform.Subtree().Where(t => t.gameObject.activeInHierarchy)
				.SelectMany(t => t.gameObject.components.OfType<MonoBehaviour>())
				.Where(mb => mb.enabled && !mb.destroyed).ToList();
		}

		public void SendMessage(string methodName)
		{
			Deliver(methodName, false, null);
		}

		public void SendMessage(string methodName, object value)
		{
			Deliver(methodName, true, value);
		}

		// Unity's rules: every MonoBehaviour of an active object that has the method receives it; a method
		// without parameters takes a message with a value; none at all is an error in the log.
		void Deliver(string methodName, bool hasValue, object value)
		{
			if (!activeInHierarchy)
			{
				Debug.LogError("SendMessage " + methodName + " to inactive object " + name);
				return;
			}
			bool received = false;
			foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
			{
				foreach (MethodInfo m in MonoBehaviour.Methods(mb.GetType(), methodName))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0) { received = true; mb.Run(m, null); break; }
					if (ps.Length == 1 && hasValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
					{
						received = true;
						mb.Run(m, new[] { value });
						break;
					}
				}
			}
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Host.objects.ToList())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (name.Contains("/"))
				{
					Transform found = go.transform.parent == null ? go.transform.Find(name.Substring(name.IndexOf('/') + 1)) : null;
					if (found != null && name.StartsWith(go.name + "/")) return found.gameObject;
				}
				else if (go.name == name) return go;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined just finds nothing in this stub, unlike Unity, which
			// throws for an undefined tag.
			return Host.objects.FirstOrDefault(go => !go.destroyed && go.tag == tag && go.activeInHierarchy);
		}
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles = Vector3.zero;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				Vector3 scale = lossyScale;
				SetParentKeepLocal(value);
				position = world;
				Vector3 p = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(Div(scale.x, p.x), Div(scale.y, p.y), Div(scale.z, p.z));
			}
		}

		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		internal void SetParentKeepLocal(Transform value)
		{
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = value;
			if (value != null) value.children.Add(this);
		}

		internal Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		internal Vector3 lossyScale
		{
			get
			{
				Vector3 p = parentTransform == null ? Vector3.one : parentTransform.lossyScale;
				return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
			}
		}

		/// <summary>
		/// Positions use only offsets and scale; localEulerAngles is never applied. In Unity,
		/// position, TransformPoint and InverseTransformPoint also rotate.
		/// </summary>
		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z) + localPosition;
			return parentTransform == null ? local : parentTransform.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = (parentTransform == null ? p : parentTransform.InverseTransformPoint(p)) - localPosition;
			return new Vector3(Div(q.x, localScale.x), Div(q.y, localScale.y), Div(q.z, localScale.z));
		}

		// "a/b/c": a path of child names below this transform.
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.destroyed);
				if (t == null) return null;
			}
			return t;
		}

		public Transform FindChild(string path) { return Find(path); }

		internal IEnumerable<Transform> Subtree()
		{
			yield return this;
			foreach (Transform c in children.ToList())
				foreach (Transform t in c.Subtree()) yield return t;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal readonly List<Routine> routines = new List<Routine>();
		internal readonly List<Invocation> invocations = new List<Invocation>();

		internal class Routine
		{
			public string name;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object waitFor;
			public float waitUntil;
			public int frame;
		}

		internal class Invocation
		{
			public string method;
			public float due, repeat;
		}

		internal static IEnumerable<MethodInfo> Methods(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name) yield return m;
		}

		internal void Wake()
		{
			awoken = true;
			Call("Awake");
			if (enabled && owner.activeInHierarchy) Call("OnEnable");
		}

		internal object Call(string method)
		{
			MethodInfo m = Methods(GetType(), method).FirstOrDefault(x => x.GetParameters().Length == 0);
			return m == null ? null : Run(m, null);
		}

		internal object Run(MethodInfo m, object[] args)
		{
			try
			{
				object result = m.Invoke(this, args);
				if (result is IEnumerator routine && m.Name == "Start") StartCoroutine(routine);
				return result;
			}
			catch (TargetInvocationException e)
			{
				Host.Fail(GetType().Name + "." + m.Name, e.InnerException);
				return null;
			}
		}

		/// <summary>
		/// This stub returns no Coroutine, so a caller can't yield on the started routine as it can
		/// in Unity. It also starts and advances the routine on an inactive object, where Unity
		/// logs an error and starts nothing.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			StartRoutine(routine, null);
		}

		public void StartCoroutine(string methodName)
		{
			MethodInfo m = Methods(GetType(), methodName).First();
			StartRoutine((IEnumerator)m.Invoke(this, null), methodName);
		}

		void StartRoutine(IEnumerator routine, string name)
		{
			Routine r = new Routine { name = name };
			r.stack.Push(routine);
			routines.Add(r);
			Host.Advance(this, r);
		}

		public void StopCoroutine(string methodName)
		{
			routines.RemoveAll(r => r.name == methodName);
		}

		public void StopAllCoroutines()
		{
			routines.Clear();
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			invocations.Add(new Invocation { method = methodName, due = Host.time + time, repeat = repeatRate });
		}

		public void CancelInvoke(string methodName)
		{
			invocations.RemoveAll(i => i.method == methodName);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	// Instantiate: a deep copy of the object tree; serialized fields (the scripts' public ones, all of the engine's
	// own components) are copied, and references that
	// point inside the copied tree are re-pointed to the copies, as Unity does with a prefab.
	static class Cloner
	{
		public static GameObject Clone(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(new RefEq());
			GameObject copy = CopyTree(original, null, map);
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
				if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
			copy.name = original.name + "(Clone)";
			if (copy.activeInHierarchy)
				foreach (MonoBehaviour mb in copy.ActiveBehaviours()) if (!mb.awoken) mb.Wake();
			return copy;
		}

		class RefEq : IEqualityComparer<Object>
		{
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name) { tag = src.tag };
			go.SetActiveSilently(src.activeSelf);
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.SetParentKeepLocal(parent);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localScale = src.transform.localScale;
			go.transform.localEulerAngles = src.transform.localEulerAngles;
			foreach (Component c in src.components.Skip(1))
			{
				if (c.destroyed) continue;
				Component n = go.Attach((Component)Activator.CreateInstance(c.GetType()));
				if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
				map[c] = n;
			}
			foreach (Transform child in src.transform.children) CopyTree(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Private script fields marked [SerializeField] are skipped here, unlike
					// Unity's Instantiate, which copies them along with the public ones.
					if ((!f.IsPublic && t.Assembly != typeof(Object).Assembly) || f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(dst, Map(f.GetValue(src), map));
				}
		}

		static object Map(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (value is Array a)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Map(a.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Map(item, map));
				return copy;
			}
			// Any other reference value, such as an instance of a [Serializable] class, ends up
			// shared by the original and the copy here, where Unity gives the copy its own
			// instance.
			return value;
		}
	}
}

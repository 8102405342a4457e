// Stand-in for the Android side (UnityEngine.AndroidJavaClass/AndroidJavaObject): a device. Each call is recorded
// in Host.AndroidCalls as "Class.method(args)" and answered with an empty value ("" or 0).
using System;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			if (args.Length > 0) Record("<init>", args);
		}

		object Record(string method, object[] args)
		{
			string line = className + "." + method + "(" + string.Join(", ", args.Select(a => a == null ? "null" : a.ToString())) + ")";
			Host.AndroidCalls.Add(line);
			Host.Write("Android: " + line);
			return null;
		}

		/// <summary>
		/// The stub returns "" for strings, a new recording object for Java object types, and
		/// default otherwise; the real class returns the Java method's result.
		/// </summary>
		static T Empty<T>(string name)
		{
			if (typeof(T) == typeof(string)) return (T)(object)"";
			if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(name);
			return default(T);
		}

		public void Call(string methodName, params object[] args) { Record(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { Record(methodName, args); return Empty<T>(methodName); }
		public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { Record(methodName, args); return Empty<T>(methodName); }
		public T GetStatic<T>(string fieldName) { return Empty<T>(fieldName); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

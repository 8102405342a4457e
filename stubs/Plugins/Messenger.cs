// Stand-in for the Advanced C# Messenger (a string-keyed event bus). Listeners are kept by event name and delegate
// type, so that one event may be broadcast with and without an argument (onIncorrect is).
using System;
using System.Collections.Generic;

public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);

public static class Messenger
{
	static readonly Dictionary<string, Delegate> listeners = new Dictionary<string, Delegate>();

	/// <summary>
	/// Keying by name and delegate type lets one name hold listeners of different signatures; the
	/// real messenger keys by name only and throws when a listener with another signature is added.
	/// </summary>
	static string Key(string eventType, Type type) { return eventType + "|" + type.FullName; }

	internal static void Cleanup() { listeners.Clear(); }

	static void Add(string eventType, Delegate handler)
	{
		string key = Key(eventType, handler.GetType());
		listeners.TryGetValue(key, out Delegate d);
		listeners[key] = Delegate.Combine(d, handler);
	}

	static void Remove(string eventType, Delegate handler)
	{
		string key = Key(eventType, handler.GetType());
		if (listeners.TryGetValue(key, out Delegate d)) listeners[key] = Delegate.Remove(d, handler);
	}

	static T Get<T>(string eventType) where T : class
	{
		listeners.TryGetValue(Key(eventType, typeof(T)), out Delegate d);
		return d as T;
	}

	public static void AddListener(string eventType, Callback handler) { Add(eventType, handler); }
	public static void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }
	public static void AddListener<T, U>(string eventType, Callback<T, U> handler) { Add(eventType, handler); }
	public static void RemoveListener(string eventType, Callback handler) { Remove(eventType, handler); }
	public static void RemoveListener<T>(string eventType, Callback<T> handler) { Remove(eventType, handler); }
	public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler) { Remove(eventType, handler); }

	public static void Broadcast(string eventType)
	{
		Callback c = Get<Callback>(eventType);
		if (c != null) c();
	}

	public static void Broadcast<T>(string eventType, T arg1)
	{
		Callback<T> c = Get<Callback<T>>(eventType);
		if (c != null) c(arg1);
	}

	public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
	{
		Callback<T, U> c = Get<Callback<T, U>>(eventType);
		if (c != null) c(arg1, arg2);
	}
}

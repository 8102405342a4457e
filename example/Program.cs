// The start: plays the part of the Unity player. It sets the host up (screen 640x960, a fresh data folder for
// the run, the school service's stand-in and the base address that points at it), loads the first scene, runs the
// frame clock paced by the real clock, delivers the user's and the device's input named on the command line (see
// Deliver) and prints the log, the texts on screen that are new or changed after each word, and the Android-side calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

static class Program
{
	static readonly Dictionary<string, string> shown = new Dictionary<string, string>();
	static string shownLevel;

	static int Main(string[] args)
	{
		Host.Echo = true;
		Host.Reset();
		SchoolService school = new SchoolService();
		Exchange.WebServiceHttpHead = school.BaseAddress;
		// A video comes in over more than a second, as on a device, so that a download can be paused.
		school.ChunkDelayMs = 40;
		Console.WriteLine("data folder: " + Host.DataPath + ", school service: " + school.BaseAddress);
		Scenes.Register();
		Host.LoadLevel("first");
		RunOneSecond();
		PrintTexts();
		foreach (string word in args)
		{
			for (int i = 0; i < 300 && LockScreen(); i++) Host.Step();
			Deliver(word);
			RunOneSecond();
			PrintTexts();
		}
		Console.WriteLine("Android-side calls:");
		foreach (string call in Host.AndroidCalls) Console.WriteLine("  " + call);
		Console.WriteLine("errors: " + Host.Errors.Count);
		school.Dispose();
		return Host.Errors.Count == 0 ? 0 : 1;
	}

	// One word of input: "back" (the back key), "keyboard=TEXT" (typed into the open on-screen keyboard, which
	// then closes), "Name.method=ARG" (the Android side's message to the object Name), an object path with a "/"
	// (a tap on the tk2dUIItem or tk2dButton there), or else a method sent to the screen that has the keys.
	static void Deliver(string word)
	{
		int eq = word.IndexOf('=');
		if (word == "back")
		{
			Console.WriteLine("back key");
			Host.PressKey(KeyCode.Escape);
		}
		else if (word.StartsWith("keyboard="))
		{
			TouchScreenKeyboard keyboard = TouchScreenKeyboard.Current;
			if (keyboard == null || !keyboard.active)
			{
				Console.WriteLine("type " + word.Substring(eq + 1) + ": no keyboard is open");
				return;
			}
			Console.WriteLine("type " + word.Substring(eq + 1));
			keyboard.text = word.Substring(eq + 1);
			Host.Step();
			keyboard.active = false;
		}
		else if (eq > 0 && word.IndexOf('.') > 0 && word.IndexOf('.') < eq)
		{
			string name = word.Substring(0, word.IndexOf('.')), method = word.Substring(name.Length + 1, eq - name.Length - 1);
			GameObject target = GameObject.Find(name);
			Console.WriteLine("message " + method + "(" + word.Substring(eq + 1) + ") to " + name + (target == null ? ": no such object" : ""));
			if (target != null) target.SendMessage(method, word.Substring(eq + 1));
		}
		else if (word.Contains("/"))
		{
			Transform at = Host.Scene.Where(g => g.transform.parent == null && word.StartsWith(g.name + "/"))
				.Select(g => g.transform.Find(word.Substring(g.name.Length + 1))).FirstOrDefault(t => t != null);
			tk2dUIItem item = at == null ? null : at.GetComponent<tk2dUIItem>();
			tk2dButton button = at == null ? null : at.GetComponent<tk2dButton>();
			Console.WriteLine("tap " + word + (item == null && button == null ? ": nothing to tap there" : ""));
			if ((item != null || button != null) && !(item != null ? item.Click() : button.Click())) Console.WriteLine("  the touch does not reach it");
		}
		else
		{
			GameObject screen = keyMonitor.getInstance().CurrentReceiver;
			Console.WriteLine(screen == null ? "tap " + word + ": no screen has the keys" : "tap " + word + " on " + screen.name);
			if (screen != null) screen.SendMessage(word);
		}
	}

	// One second of the frame clock, paced by the real clock so that work on other threads comes in.
	static void RunOneSecond()
	{
		for (int i = 0; i < 30; i++)
		{
			Thread.Sleep(33);
			Host.Step();
		}
	}

	// The texts on screen that are new or changed since the last print; all of them after a level loads.
	static void PrintTexts()
	{
		if (shownLevel != Host.LoadedLevel) shown.Clear();
		shownLevel = Host.LoadedLevel;
		bool header = false;
		foreach (GameObject go in Host.Scene.Where(g => g.activeInHierarchy))
		{
			tk2dTextMesh text = go.GetComponent<tk2dTextMesh>();
			string path = Path(go.transform), old;
			if (text == null || text.text == "" || shown.TryGetValue(path, out old) && old == text.text) continue;
			if (!header) Console.WriteLine("level " + Host.LoadedLevel + ", texts on screen, new or changed:");
			header = true;
			shown[path] = text.text;
			Console.WriteLine("  " + path + ": " + text.text);
		}
	}

	static bool LockScreen()
	{
		GameObject locker = GameObject.FindGameObjectWithTag("locker");
		return locker != null && locker.GetComponent<BoxCollider>().enabled;
	}

	static string Path(Transform t)
	{
		return t.parent == null ? t.gameObject.name : Path(t.parent) + "/" + t.gameObject.name;
	}
}

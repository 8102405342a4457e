// The start: plays the part of the Unity player. It sets the host up (screen 640x960, a fresh data folder for
// the run, the school service's stand-in and the base address that points at it), loads the first scene, runs the frame clock, delivers the taps named on the command line (each the
// name of a button's method, sent to the screen that has the keys, as a tap on a wired button does), and prints
// the log, the Android-side calls and the texts on screen.
using System;
using System.Linq;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		Host.Echo = true;
		Host.Reset();
		SchoolService school = new SchoolService();
		Exchange.WebServiceHttpHead = school.BaseAddress;
		Console.WriteLine("data folder: " + Host.DataPath + ", school service: " + school.BaseAddress);
		Scenes.Register();
		Host.RegisterScene("pageMain", () => Console.WriteLine("level pageMain requested; bank loaded: 科目一 "
			+ Exchange.DT1.Rows.Count + " questions, 科目四 " + Exchange.DT4.Rows.Count + " questions"));
		Host.LoadLevel("first");
		Host.Run(1f);
		PrintTexts();
		foreach (string tap in args)
		{
			for (int i = 0; i < 300 && LockScreen(); i++) Host.Step();
			GameObject screen = keyMonitor.getInstance().CurrentReceiver;
			if (screen == null)
			{
				Console.WriteLine("tap " + tap + ": no screen has the keys");
				continue;
			}
			Console.WriteLine("tap " + tap + " on " + screen.name);
			screen.SendMessage(tap);
			Host.Run(1f);
			PrintTexts();
		}
		Console.WriteLine("Android-side calls:");
		foreach (string call in Host.AndroidCalls) Console.WriteLine("  " + call);
		Console.WriteLine("errors: " + Host.Errors.Count);
		school.Dispose();
		return Host.Errors.Count == 0 ? 0 : 1;
	}

	static void PrintTexts()
	{
		Console.WriteLine("level " + Host.LoadedLevel + ", texts on screen:");
		foreach (GameObject go in Host.Scene.Where(g => g.activeInHierarchy))
		{
			tk2dTextMesh text = go.GetComponent<tk2dTextMesh>();
			if (text != null && text.text != "") Console.WriteLine("  " + Path(go.transform) + ": " + text.text);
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

// The start: plays the part of the Unity player. It sets the host up (screen 640x960, a fresh data folder for
// the run) and runs the frame clock, printing the log.
using System;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		Host.Echo = true;
		Host.Reset();
		Console.WriteLine("data folder: " + Host.DataPath);
		Host.Run(1f);
		Console.WriteLine("frames run: " + Host.Frame);
		return Host.Errors.Count == 0 ? 0 : 1;
	}
}

// Replacement for the Loom threading helper: starts a thread, and queues work for the main thread, which the
// host's frame clock runs.
using System;
using System.Threading;
using UnityEngine;

public static class Loom
{
	public static Thread StartSingleThread(ThreadStart targetFunction, System.Threading.ThreadPriority priority, bool isBackground)
	{
		Thread thread = new Thread(targetFunction) { Priority = priority, IsBackground = isBackground };
		thread.Start();
		return thread;
	}

	public static void DispatchToMainThread(Action action)
	{
		Host.Dispatch(action);
	}
}

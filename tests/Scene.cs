using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The host set up for a test: a fresh engine and data folder (or the one given, as a relaunch) with the lock
// screen's collider.
static class Scene
{
	public static string Reset(string dataPath = null)
	{
		Host.Reset(dataPath);
		Scenes.Locker();
		return Host.DataPath;
	}

	public static bool Locked { get { return GameObject.FindGameObjectWithTag("locker").GetComponent<BoxCollider>().enabled; } }

	public static void NoErrors()
	{
		Assert.Equal(new string[0], Host.Errors.ToArray());
	}
}

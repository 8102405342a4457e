using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The host set up for a test: a fresh engine and data folder (or the one given, as a relaunch) with the lock
// screen's collider.
static partial class Scene
{
	public static string Reset(string dataPath = null)
	{
		Host.Reset(dataPath);
		Scenes.Locker();
		return Host.DataPath;
	}

	/// <summary>
	/// True while the collider on the "locker" object is enabled, which blocks touches. Fails if
	/// nothing in the scene carries that tag.
	/// </summary>
	public static bool Locked { get { return GameObject.FindGameObjectWithTag("locker").GetComponent<BoxCollider>().enabled; } }

	public static void NoErrors()
	{
		Assert.Equal(new string[0], Host.Errors.ToArray());
	}

	// Runs the clock until the lock screen lets touches through again.
	public static void Settle()
	{
		// Capped at 100 steps so a lock that never lifts can't hang the run. The Click assert that
		// follows then fails instead.
		for (int i = 0; i < 100 && Locked; i++) Host.Step();
	}

	public static void Tap(GameObject item, float seconds = 1f)
	{
		Settle();
		Assert.True(item.GetComponent<tk2dUIItem>().Click());
		Host.Run(seconds);
	}

	public static void Press(GameObject button)
	{
		Settle();
		Assert.True(button.GetComponent<tk2dButton>().Click());
		Host.Run(1f);
	}

	public static void Back()
	{
		Settle();
		Host.PressKey(KeyCode.Escape);
		Host.Run(1f);
	}

	public static GameObject Find(string name)
	{
		// Instantiated prefabs get the "(Clone)" suffix, so pass the prefab's name.
		return GameObject.Find(name + "(Clone)");
	}

	public static string Text(GameObject go, string path)
	{
		return go.transform.Find(path).GetComponent<tk2dTextMesh>().text;
	}

	public static string Sprite(GameObject go, string path)
	{
		return go.transform.Find(path).GetComponent<tk2dSprite>().CurrentSprite.name;
	}
}

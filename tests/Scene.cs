using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Builds the few objects that a job looks up.
static class Scene
{
	// A fresh engine and data folder (or the one given, as a relaunch), with the lock screen's collider.
	public static string Reset(string dataPath = null)
	{
		Host.Reset(dataPath);
		GameObject locker = new GameObject("locker") { tag = "locker" };
		locker.transform.localPosition = new Vector3(0, 0, -100);
		BoxCollider c = locker.AddComponent<BoxCollider>();
		c.size = new Vector3(100, 100, 1);
		c.enabled = false;
		return Host.DataPath;
	}

	public static bool Locked { get { return GameObject.FindGameObjectWithTag("locker").GetComponent<BoxCollider>().enabled; } }

	// An object with named children, each given by its path below it ("content/switch1").
	public static GameObject Make(string name, params string[] paths)
	{
		GameObject root = new GameObject(name);
		foreach (string path in paths)
		{
			Transform parent = root.transform;
			foreach (string part in path.Split('/'))
			{
				Transform child = parent.Find(part);
				if (child == null)
				{
					child = new GameObject(part).transform;
					child.parent = parent;
				}
				parent = child;
			}
		}
		return root;
	}

	public static GameObject Child(this GameObject go, string path)
	{
		return go.transform.Find(path).gameObject;
	}

	public static void NoErrors()
	{
		Assert.Equal(new string[0], Host.Errors.ToArray());
	}
}

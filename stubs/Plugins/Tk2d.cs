// Stand-in for 2D Toolkit (tk2d), a renderer and UI add-on of the engine: sprites, text meshes and animators keep
// the state that callers set and read; a tap (Click) on a tk2dUIItem or tk2dButton raises the events and the
// send-message target that a real tap does, unless a collider in front of it (the lock screen) takes the touch.
using System;
using System.Linq;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dBaseSprite : MonoBehaviour
{
	public string spriteName = "";
	public Color color { get; set; } = Color.white;
	public Vector3 scale { get; set; } = Vector3.one;
	public int SortingOrder { get; set; }
	public tk2dSpriteDefinition CurrentSprite { get { return new tk2dSpriteDefinition { name = spriteName }; } }

	public bool SetSprite(string spriteName)
	{
		this.spriteName = spriteName;
		return true;
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions { get; set; } = new Vector2(100, 100);
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public string CurrentClip;
	public int CurrentFrame;
	public bool Playing;

	public void Play(string name) { PlayFromFrame(name, 0); }
	public void PlayFromFrame(int frame) { PlayFromFrame(CurrentClip, frame); }

	public void PlayFromFrame(string name, int frame)
	{
		CurrentClip = name;
		CurrentFrame = frame;
		Playing = true;
	}

	public void Stop() { Playing = false; }
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text { get; set; } = "";
	public Color color { get; set; } = Color.white;
	public int maxChars { get; set; } = 30;
	public int SortingOrder { get; set; }

	// An estimate from the characters: 0.3 units a character, 0.4 units a line.
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = str.Split('\n');
		return new Bounds { size = new Vector3(lines.Max(l => l.Length) * 0.3f, lines.Length * 0.4f, 0) };
	}
}

public class tk2dCameraAnchor : MonoBehaviour
{
	public Camera AnchorCamera { get; set; }
	public void ForceUpdateTransform() { }
}

public static class tk2dUITime
{
	public static float deltaTime { get { return Time.deltaTime; } }
}

public class tk2dUIManager : MonoBehaviour
{
	static tk2dUIManager instance;
	public event Action OnInputUpdate;

	public static tk2dUIManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("tk2dUIManager");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<tk2dUIManager>();
			}
			return instance;
		}
	}

	void Update()
	{
		if (OnInputUpdate != null) OnInputUpdate();
	}

	public void OverrideClearAllChildrenPresses(tk2dUIItem item) { }

	// A touch reaches the object unless its own collider is off, or an enabled collider of another object lies in
	// front of it (smaller z) and covers its point.
	internal static bool Reaches(GameObject target)
	{
		BoxCollider own = target.GetComponent<BoxCollider>();
		if (!target.activeInHierarchy || own != null && !own.enabled) return false;
		Vector3 p = target.transform.position;
		foreach (BoxCollider c in Host.Colliders())
		{
			if (!c.enabled || c.gameObject == target || !c.gameObject.activeInHierarchy) continue;
			Vector3 q = c.transform.position;
			Vector3 s = c.transform.lossyScale;
			if (q.z < p.z && Mathf.Abs(p.x - q.x) <= Mathf.Abs(c.size.x * s.x) / 2 && Mathf.Abs(p.y - q.y) <= Mathf.Abs(c.size.y * s.y) / 2)
				return false;
		}
		return true;
	}
}

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnDownMethodName = "";
	public string SendMessageOnUpMethodName = "";
	public string SendMessageOnClickMethodName = "";
	public string SendMessageOnReleaseMethodName = "";

	public event Action OnDown;
	public event Action OnRelease;
	public event Action<tk2dUIItem> OnDownUIItem;
	public event Action<tk2dUIItem> OnUpUIItem;
	public event Action<tk2dUIItem> OnClickUIItem;

	// A tap: press, then release over the item. Returns false when the touch did not reach it.
	public bool Click()
	{
		if (!Press()) return false;
		Release();
		return true;
	}

	// A touch going down on the item (a drag then moves Input.mousePosition frame by frame before Release).
	public bool Press()
	{
		if (!enabled || !tk2dUIManager.Reaches(gameObject)) return false;
		if (OnDown != null) OnDown();
		if (OnDownUIItem != null) OnDownUIItem(this);
		Send(SendMessageOnDownMethodName);
		return true;
	}

	public void Release()
	{
		if (OnRelease != null) OnRelease();
		Send(SendMessageOnReleaseMethodName);
		if (OnUpUIItem != null) OnUpUIItem(this);
		Send(SendMessageOnUpMethodName);
		if (OnClickUIItem != null) OnClickUIItem(this);
		Send(SendMessageOnClickMethodName);
	}

	void Send(string method)
	{
		if (sendMessageTarget != null && method != "") sendMessageTarget.SendMessage(method, this);
	}
}

public class tk2dButton : MonoBehaviour
{
	public delegate void ButtonHandlerDelegate(tk2dButton source);

	public GameObject targetObject;
	public string messageName = "";
	public bool pressed;
	public bool pressedColor;

	public event ButtonHandlerDelegate ButtonPressedEvent;
	public event ButtonHandlerDelegate ButtonDownEvent;
	public event ButtonHandlerDelegate ButtonUpEvent;

	public void setPress(bool press) { pressed = press; }
	public void setPressColor(bool press) { pressedColor = press; }

	// A tap: down, up, then pressed and the target's message. Returns false when the touch did not reach it.
	public bool Click()
	{
		if (!enabled || !tk2dUIManager.Reaches(gameObject)) return false;
		if (ButtonDownEvent != null) ButtonDownEvent(this);
		if (ButtonUpEvent != null) ButtonUpEvent(this);
		if (ButtonPressedEvent != null) ButtonPressedEvent(this);
		if (targetObject != null && messageName != "") targetObject.SendMessage(messageName);
		return true;
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public GameObject contentContainer;
	public float ContentLength { get; set; }
	public float VisibleAreaLength { get; set; }
	public float Value;
	public bool scrollable = true;

	public void removeScroll() { scrollable = false; }
	public void SetScrollPercentWithoutEvent(float percent) { Value = percent; }
}

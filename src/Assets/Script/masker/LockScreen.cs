/*
 * Singleton that turns on the collider of the object tagged "locker" so that it takes every touch,
 * and turns it off again. The object is found once and kept, and both calls do nothing when no
 * locker exists.
 */
using UnityEngine;

//锁屏: 页面切换时挡住所有触摸
public class LockScreen {

	private static LockScreen ls = new LockScreen ();
	public static LockScreen getInstance(){
		return ls;
	}

	private LockScreen(){
	}

	private GameObject locker;

	//场景里tag为locker的全屏碰撞体, 开启时在最前面接住触摸
	private BoxCollider getLocker(){
		// Unity reports a destroyed object as null, so the tag lookup runs again after the
		// locker's scene is unloaded.
		if (locker == null) {
			locker = GameObject.FindGameObjectWithTag("locker");
		}
		return locker == null ? null : locker.GetComponent<BoxCollider>();
	}

	public void lockAll(){
		BoxCollider c = getLocker();
		if (c != null) {
			c.enabled = true;
		}
	}

	public void unlockAll(){
		BoxCollider c = getLocker();
		if (c != null) {
			c.enabled = false;
		}
	}
}

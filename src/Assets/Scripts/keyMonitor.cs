/*
 * Singleton that forwards presses of Escape, Menu, A and B to CurrentReceiver as an onKeyCode
 * message carrying the KeyCode. Its Update runs on a persistent object that the first getInstance
 * call creates, so no key is forwarded before that call.
 */
using UnityEngine;

//按键监听: 把返回键/菜单键交给当前接收者的onKeyCode
public class keyMonitor {

	private static keyMonitor km = new keyMonitor();
	public static keyMonitor getInstance(){
		if (km.updater == null) {
			GameObject go = new GameObject("keyMonitor");
			Object.DontDestroyOnLoad(go);
			km.updater = go.AddComponent<Updater>();
		}
		return km;
	}

	private keyMonitor(){
	}

	private Updater updater;

	public GameObject CurrentReceiver { get; set; }

	private class Updater : MonoBehaviour {
		static KeyCode[] keys = { KeyCode.Escape, KeyCode.Menu, KeyCode.A, KeyCode.B };

		void Update () {
			foreach (KeyCode kc in keys) {
				// The receiver is read again for each key, so if one onKeyCode handler changes it,
				// the later keys of the same frame go to the new receiver.
				GameObject receiver = km.CurrentReceiver;
				if (Input.GetKeyDown(kc) && receiver != null) {
					receiver.SendMessage("onKeyCode", kc);
				}
			}
		}
	}
}

using UnityEngine;

/// <summary>
/// 练习统计的饼图: mData 各块的角度 [0]答对 [1]答错 [2]未做
/// </summary>
public class CallDraw : MonoBehaviour {
	public float[] mData = new float[3];
}

/*
 * While the left mouse button is held, the tube's thikness rises by 0.1 each frame; while the
 * right is held, it falls by the same step.
 */
using UnityEngine;

public class test : MonoBehaviour {

	public Tube tube;


	void Update () {
		if (Input.GetMouseButton(0)) {
			tube.thikness += 0.1F;
		}
		if (Input.GetMouseButton(1)) {
			tube.thikness -= 0.1F;
		}
	}
}

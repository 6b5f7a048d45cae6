/*
 * Moves a gift bullet along its own right axis at one unit per second and destroys it 2 s after it
 * is enabled.
 */
using UnityEngine;

public class BulletGift : MonoBehaviour {

	private void OnEnable () {
	    Destroy(gameObject,2f);
	}
	
    void Update () {
	    transform.position += transform.right* Time.deltaTime * 1f;

	}
}

/*
 * Keeps this object at the head's position while easing its rotation toward the head's.
 */
using UnityEngine;

public class HeadFollower : MonoBehaviour {
	public Transform head;

	void Start() {
		transform.position = head.position;
		transform.rotation = head.rotation;
	}

	void Update() {
		transform.position = head.position;
		// Closes 2% of the remaining rotation gap each frame, so the easing speed depends on frame
		// rate.
		transform.rotation = Quaternion.Lerp(transform.rotation, head.rotation, 0.02f);
	}
}

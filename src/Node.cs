using UnityEngine;

/// <summary>
/// A node of the boundary in the scene.
/// </summary>
public class Node : MonoBehaviour {
	public Vector3 Position => transform.position;
}

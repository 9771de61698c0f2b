using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the boundary's nodes, in order.
/// </summary>
public class NodeManager : MonoBehaviour {
	public static NodeManager Instance { get; private set; }

	public List<Node> nodes = new List<Node>();

	void Awake() {
		Instance = this;
	}

	/// <summary>
	/// Replaces the scene's nodes by new ones at positions.
	/// </summary>
	public static void CreateNodes(Vector3[] positions, bool addUndoState, bool zoomToFit) {
		foreach (Node n in Instance.nodes) Destroy(n.gameObject);

		Instance.nodes.Clear();

		foreach (Vector3 position in positions) {
			Node node = new GameObject("Node" + Instance.nodes.Count, typeof(Node)).GetComponent<Node>();
			node.transform.parent = Instance.transform;
			node.transform.position = position;
			Instance.nodes.Add(node);
		}

		if (addUndoState) UndoManager.AddUndoState();

		if (zoomToFit) Instance.StartCoroutine(NodeMover.ZoomToFitNodes());
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class NodeMover {
	/// <summary>
	/// Puts the top-down main camera over the middle of the nodes and sizes its view so that all
	/// of them fit, with a small margin.
	/// </summary>
	public static IEnumerator ZoomToFitNodes() {
		List<Node> nodes = NodeManager.Instance.nodes;

		if (nodes.Count == 0) yield break;

		float minX = nodes.Min(n => n.Position.x), maxX = nodes.Max(n => n.Position.x);
		float minZ = nodes.Min(n => n.Position.z), maxZ = nodes.Max(n => n.Position.z);

		Camera camera = Camera.main;
		camera.transform.position = new Vector3((minX + maxX) / 2, camera.transform.position.y, (minZ + maxZ) / 2);
		// The orthographic size is half the view's height; its width is that times the aspect.
		camera.orthographicSize = Math.Max((maxZ - minZ) / 2, (maxX - minX) / 2 / camera.aspect) * 1.1f;
	}
}

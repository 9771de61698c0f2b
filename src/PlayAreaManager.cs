using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the four play-area corners, its PlayAreaCorner children, and drags them so that they stay
/// an axis-aligned rectangle: 0 and 2 share x, 1 and 3 share x, 0 and 1 share z, 2 and 3 share z.
/// </summary>
public class PlayAreaManager : MonoBehaviour {
	public static PlayAreaManager Instance { get; private set; }

	/// <summary>
	/// The index of the corner being dragged, -1 while none is.
	/// </summary>
	public int draggingIndex = -1;

	PlayAreaCorner[] corners;

	void Awake() {
		Instance = this;
		corners = GetComponentsInChildren<PlayAreaCorner>().OrderBy(c => c.index).ToArray();
	}

	public static Vector3[] GetPlayAreaVectors(bool localSpace) {
		return Instance.corners.Select(c => localSpace ? c.transform.localPosition : c.transform.position).ToArray();
	}

	public static void SetCorners(Vector3[] corners, bool addUndoState) {
		for (int i = 0; i < 4; i++) Instance.corners[i].transform.position = corners[i];

		if (addUndoState) UndoManager.AddUndoState();
	}

	public void OnCornerDown(int index) {
		draggingIndex = index;
	}

	/// <summary>
	/// Moves the corner to the point of the floor under the mouse; the corner across x (index ^ 2)
	/// takes its x and the one across z (index ^ 1) its z, the opposite corner stays.
	/// </summary>
	public void OnCornerDrag(int index) {
		Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Vector3[] positions = GetPlayAreaVectors(false);

		positions[index] = new Vector3(point.x, 0.01f, point.z);
		positions[index ^ 2].x = point.x;
		positions[index ^ 1].z = point.z;

		SetCorners(positions, false);
	}

	public void OnCornerUp(int index) {
		draggingIndex = -1;

		UndoManager.AddUndoState();
	}
}

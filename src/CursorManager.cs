using UnityEngine;

/// <summary>
/// Shows the hand cursor in the frames in which someone asks for it, the default cursor otherwise.
/// </summary>
public class CursorManager : MonoBehaviour {
	public Texture2D handCursor;

	static CursorManager instance;

	bool handSet;
	bool handShown;

	void Awake() {
		instance = this;
	}

	public static void SetHandCursor() {
		if (!instance.handShown) Cursor.SetCursor(instance.handCursor, new Vector2(), CursorMode.Auto);

		instance.handShown = instance.handSet = true;
	}

	void LateUpdate() {
		// Nobody set the hand again in this frame, so the default cursor comes back.
		if (handShown && !handSet) {
			Cursor.SetCursor(null, new Vector2(), CursorMode.Auto);
			handShown = false;
		}

		handSet = false;
	}
}

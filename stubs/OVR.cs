// Stand-in for the headset's plug-in and input (OVRPlugin, OVRInput): it holds the headset's and
// the controllers' state, which the start sets from typed commands. No headset is read.
using System.Collections.Generic;
using UnityEngine;

public static class OVRPlugin {
	public static bool positionTracked;
}

public static class OVRInput {
	public enum Controller { LTouch, RTouch, Active }

	public enum Button { One, Two, Three, Four }

	// The tracked controllers and their positions; a controller that is absent is not tracked.
	public static readonly Dictionary<Controller, Vector3> positions = new Dictionary<Controller, Vector3>();

	// The buttons pressed in this frame; the start clears them after each frame.
	public static readonly HashSet<Button> pressed = new HashSet<Button>();

	public static bool GetControllerPositionTracked(Controller controller) {
		return positions.ContainsKey(controller);
	}

	public static Vector3 GetLocalControllerPosition(Controller controller) {
		positions.TryGetValue(controller, out Vector3 position);
		return position;
	}

	public static bool GetDown(Button button, Controller controller) {
		return pressed.Contains(button);
	}
}

/*
 * Quits the application when Escape is pressed, checked every frame.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {
	private void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) Application.Quit();
	}
}

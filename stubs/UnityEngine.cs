// Stand-in for the Unity engine: only the types and members that this project calls, and in Engine
// the engine's part at run time (the scene's objects, the frame loop, coroutines and quitting).
// Nothing is rendered; the scene is made in code by the start.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name { get; set; }

		public override string ToString() => name;

		public static T FindObjectOfType<T>() where T : Object {
			return Engine.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// Copies the original's object, without its other components, under parent.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent) where T : Component {
			GameObject copy = new GameObject(original.name + "(Clone)");
			copy.transform.parent = parent;
			return copy.GetComponent<T>();
		}

		public static void Destroy(Object obj) {
			GameObject gameObject = (GameObject)obj;
			gameObject.SetActive(false);
			gameObject.transform.parent = null;
			Engine.scene.Remove(gameObject);
		}
	}

	public class GameObject : Object {
		public readonly List<Component> components = new List<Component>();
		bool active = true;

		public GameObject(string name, params Type[] types) {
			this.name = name;
			Engine.scene.Add(this);

			foreach (Type type in types.Prepend(typeof(Transform))) {
				Component component = (Component)Activator.CreateInstance(type);
				component.name = name;
				component.gameObject = this;
				components.Add(component);
			}
		}

		public Transform transform => (Transform)components[0];
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) {
			active = value;
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>() {
			return gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
		}
	}

	public class MonoBehaviour : Component {
		internal bool awoken, started;

		public void StartCoroutine(IEnumerator routine) {
			Engine.Step(new Engine.Routine { routine = routine });
		}
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Quaternion rotation = new Quaternion(0, 0, 0, 1);
		public readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		/// <summary>
		/// Keeps the world position, as the engine does.
		/// </summary>
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 worldPosition = position;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				position = worldPosition;
			}
		}
	}

	public class Renderer : Component {
		public Material sharedMaterial;
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
	}

	public class Material : Object { }

	public class Sprite : Object { }

	public class Texture2D : Object { }

	/// <summary>
	/// A top-down orthographic camera: it looks down the y axis, the screen's up is world z.
	/// </summary>
	public class Camera : Component {
		public float orthographicSize = 5;

		public static Camera main => FindObjectOfType<Camera>();
		public float aspect => (float)Screen.width / Screen.height;

		public Vector3 ScreenToWorldPoint(Vector3 point) {
			float unitsPerPixel = 2 * orthographicSize / Screen.height;
			Vector3 center = transform.position;
			return new Vector3(center.x + (point.x - Screen.width / 2f) * unitsPerPixel, center.y - point.z, center.z + (point.y - Screen.height / 2f) * unitsPerPixel);
		}
	}

	public static class Screen {
		public static int width = 1280, height = 720;
	}

	public struct Vector2 {
		public float x, y;
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

		public override bool Equals(object other) => other is Vector3 v && v == this;
		public override int GetHashCode() => (x, y, z).GetHashCode();
		public override string ToString() => string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		/// <summary>
		/// Interpolates the shorter way from a to b and normalizes the result.
		/// </summary>
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
			t = Math.Clamp(t, 0, 1);
			float s = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -t : t;
			Quaternion q = new Quaternion(a.x * (1 - t) + b.x * s, a.y * (1 - t) + b.y * s, a.z * (1 - t) + b.z * s, a.w * (1 - t) + b.w * s);
			float length = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
		}

		public override string ToString() => string.Format("({0:F3}, {1:F3}, {2:F3}, {3:F3})", x, y, z, w);
	}

	public enum KeyCode { Escape, LeftControl, RightControl, Y, Z }

	public static class Input {
		public static Vector3 mousePosition;

		// Keys are held for one frame only, so a held key is also one pressed in this frame.
		public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) => keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
	}

	public enum CursorMode { Auto }

	public static class Cursor {
		// The cursor that was set last; null is the default cursor.
		public static Texture2D current;

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) {
			current = texture;
		}
	}

	public static class Application {
		public static string dataPath => Directory.CreateDirectory(AppContext.BaseDirectory + "Data").FullName;

		public static void Quit() {
			Engine.quitting = true;
		}

		public static void CancelQuit() {
			Engine.quitCancelled = true;
		}
	}

	public class WaitForSeconds {
		public readonly float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// Loads what a file URL holds at once.
	/// </summary>
	public class WWW {
		public readonly string text;

		public WWW(string url) {
			text = File.ReadAllText(new Uri(url).LocalPath);
		}
	}

	public class TextAreaAttribute : Attribute {
		public TextAreaAttribute(int minLines, int maxLines) { }
	}

	public class RequireComponent : Attribute {
		public RequireComponent(Type type) { }
	}

	/// <summary>
	/// The frame loop. Each frame advances game time by a fixed step, sends Awake to the active
	/// components that have not had it, then Start, steps the coroutines that are due, and sends
	/// Update, OnMouseOver to the hovered object, LateUpdate and, after Application.Quit,
	/// OnApplicationQuit.
	/// </summary>
	public static class Engine {
		public const float step = 0.02f;
		public static readonly List<GameObject> scene = new List<GameObject>();
		public static GameObject hovered;
		public static bool quit;
		internal static bool quitting, quitCancelled;
		static float time;
		static readonly List<Routine> routines = new List<Routine>();

		internal class Routine {
			public IEnumerator routine;
			public float until;
		}

		public static void Run(float seconds) {
			for (float t = 0; t < seconds && !quit; t += step) Frame();
		}

		public static void Frame() {
			time += step;
			List<Routine> due = routines.Where(r => r.until <= time + 0.001f).ToList();
			List<MonoBehaviour> behaviours = scene.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

			foreach (MonoBehaviour b in behaviours) if (!b.awoken) b.awoken = Send(b, "Awake");
			foreach (MonoBehaviour b in behaviours) if (!b.started) b.started = Send(b, "Start");
			due.ForEach(Step);
			foreach (MonoBehaviour b in behaviours) Send(b, "Update");
			if (hovered != null) Send(hovered, "OnMouseOver");
			foreach (MonoBehaviour b in behaviours) Send(b, "LateUpdate");

			Input.keys.Clear();

			if (!quitting) return;
			quitting = quitCancelled = false;
			foreach (MonoBehaviour b in behaviours) Send(b, "OnApplicationQuit");
			quit = !quitCancelled;
		}

		/// <summary>
		/// Runs the routine to its next yield; WaitForSeconds holds it for that much game time,
		/// anything else until the next frame.
		/// </summary>
		internal static void Step(Routine r) {
			routines.Remove(r);

			try {
				if (!r.routine.MoveNext()) return;
			} catch (Exception e) {
				Console.WriteLine(e);
				return;
			}

			r.until = time + ((r.routine.Current as WaitForSeconds)?.seconds ?? 0);
			routines.Add(r);
		}

		/// <summary>
		/// Calls the component's method of that name, if it has one; false when its object is
		/// inactive. An exception is printed and the loop goes on.
		/// </summary>
		public static bool Send(Component component, string message) {
			if (!component.gameObject.activeInHierarchy) return false;

			try {
				MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
				if (method?.Invoke(component, null) is IEnumerator routine) ((MonoBehaviour)component).StartCoroutine(routine);
			} catch (TargetInvocationException e) {
				Console.WriteLine(e.InnerException);
			}

			return true;
		}

		public static void Send(GameObject gameObject, string message) {
			foreach (Component component in gameObject.components.ToList()) Send(component, message);
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text;
	}

	public class Button : Component {
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent {
			event Action listeners;

			public void AddListener(Action call) {
				listeners += call;
			}

			public void Invoke() {
				listeners?.Invoke();
			}
		}
	}
}

namespace UnityEngine.EventSystems {
	public class BaseEventData { }

	public class PointerEventData : BaseEventData { }

	public interface IPointerEnterHandler {
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler {
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerDownHandler {
		void OnPointerDown(PointerEventData eventData);
	}

	public interface ISelectHandler {
		void OnSelect(BaseEventData eventData);
	}

	public interface IDeselectHandler {
		void OnDeselect(BaseEventData eventData);
	}
}

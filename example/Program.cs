// The start: it does the engine's part. It makes the scene's objects in code and sets their fields
// as the scene would, runs half a second of frames, then reads commands from standard input, one a
// line, each followed by one frame, until the program quits or input ends.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program {
	public static void Main() {
		// Each manager gets an object of its own named after its type. Engine.Frame sends Awake in
		// the order objects joined the scene, so these wake first, in the first frame of
		// Engine.Run.
		foreach (Type manager in new[] { typeof(FileManager), typeof(GameManager), typeof(UndoManager), typeof(NodeManager), typeof(GuardianManager), typeof(CursorManager) })
			new GameObject(manager.Name, manager);

		// The texture's name is what ShowBoundary prints as the cursor while the hand is set.
		UnityEngine.Object.FindObjectOfType<CursorManager>().handCursor = new Texture2D { name = "Hand" };
		// Camera.main is the first camera in the scene; ZoomToFitNodes moves it only in x and z,
		// so this height of 10 stays.
		new GameObject("Main Camera", typeof(Camera)).transform.position = new Vector3(0, 10, 0);

		Transform playArea = new GameObject("PlayArea", typeof(PlayAreaManager)).transform;
		Material normal = new Material { name = "Normal" }, hovered = new Material { name = "Hovered" };

		// The corners must be PlayArea's children before the first frame, since PlayAreaManager
		// gathers and sorts them by index in Awake and pairs index with index ^ 1 and index ^ 2
		// when dragging.
		for (int i = 0; i < 4; i++) {
			GameObject corner = new GameObject("Corner" + i, typeof(PlayAreaCorner), typeof(Renderer));
			corner.transform.parent = playArea;
			corner.GetComponent<Renderer>().sharedMaterial = normal;

			PlayAreaCorner playAreaCorner = corner.GetComponent<PlayAreaCorner>();
			playAreaCorner.index = i;
			playAreaCorner.normalMaterial = normal;
			playAreaCorner.hoveredMaterial = hovered;
		}

		GameObject tooltip = new GameObject("Tooltip", typeof(TooltipView), typeof(Text));
		tooltip.GetComponent<TooltipView>().tooltipText = tooltip.GetComponent<Text>();

		FileManager files = UnityEngine.Object.FindObjectOfType<FileManager>();
		AddButton("Backup", "Save a copy of the settings database.", files.CreateBackup);
		AddButton("Restore", "Put a backup in place of the settings database.", files.RestoreBackup);
		AddButton("Export", "Save the boundary to a .bnd file.", files.ExportNodes);
		AddButton("Import", "Load a boundary from a .bnd file.", files.ImportNodes);
		AddButton("Apply", "Write this boundary into the settings database.", () => files.ApplyBoundary());

		TouchManager touch = new GameObject("TouchManager", typeof(TouchManager)).GetComponent<TouchManager>();
		touch.trackingAnchor = new GameObject("Anchor").transform;
		touch.leftHand = AddSprite("LeftHand", touch.trackingAnchor);
		touch.rightHand = AddSprite("RightHand", touch.trackingAnchor);
		touch.tracked = new Sprite { name = "Tracked" };
		touch.idle = new Sprite { name = "Idle" };
		touch.occluded = new Sprite { name = "Occluded" };
		// A prefab is no part of the scene: it stays inactive, its copies are active.
		touch.markerPrefab = new GameObject("Marker").transform;
		touch.markerPrefab.gameObject.SetActive(false);

		Transform head = new GameObject("Head").transform;
		new GameObject("View", typeof(HeadFollower)).GetComponent<HeadFollower>().head = head;

		CanvasSampleOpenFileText openFile = new GameObject("OpenFile", typeof(Button), typeof(CanvasSampleOpenFileText)).GetComponent<CanvasSampleOpenFileText>();
		openFile.Title = "Open File";
		openFile.Extension = "txt";
		openFile.output = new GameObject("Output", typeof(Text)).GetComponent<Text>();

		// Half a second at a step of 0.02 is about 25 frames; the first sends every Awake and
		// Start.
		Engine.Run(0.5f);

		string line;
		// Engine.quit is checked before each read, so no line is taken once a frame has quit.
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			try {
				Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
			} catch (Exception e) {
				Console.WriteLine(e.Message);
			}

			Engine.Frame();
			// A press lasts only the frame after its command; Engine.Frame clears the keys itself.
			OVRInput.pressed.Clear();
		}

		if (Engine.quit) Console.WriteLine("Quit.");
	}

	static void AddButton(string name, string tooltip, Action onClick) {
		GameObject button = new GameObject(name, typeof(Button), typeof(TooltipTrigger));
		button.GetComponent<TooltipTrigger>().text = tooltip;
		button.GetComponent<Button>().onClick.AddListener(onClick);
	}

	static SpriteRenderer AddSprite(string name, Transform parent) {
		GameObject sprite = new GameObject(name, typeof(SpriteRenderer));
		sprite.transform.parent = parent;
		return sprite.GetComponent<SpriteRenderer>();
	}

	static void Command(string[] a) {
		// The first object with the name in a[1], inactive ones included.
		GameObject Target() => Engine.scene.Find(g => g.name == a[1]) ?? throw new ArgumentException("No object named " + a[1]);
		Vector3 Point(int first) => new Vector3(float.Parse(a[first]), float.Parse(a[first + 1]), float.Parse(a[first + 2]));

		// An empty line gives null here and falls to the list of commands.
		switch (a.FirstOrDefault()) {
			case "click":
				Target().GetComponent<Button>().onClick.Invoke();
				break;
			case "hover":
				GameObject target = a.Length > 1 ? Target() : null;

				// The old object gets its exit before the new one its enter; each frame then sends
				// OnMouseOver to Engine.hovered.
				if (Engine.hovered != null) {
					Engine.hovered.GetComponent<IPointerExitHandler>()?.OnPointerExit(new PointerEventData());
					Engine.Send(Engine.hovered, "OnMouseExit");
				}

				Engine.hovered = target;

				if (target != null) {
					target.GetComponent<IPointerEnterHandler>()?.OnPointerEnter(new PointerEventData());
					Engine.Send(target, "OnMouseEnter");
				}
				break;
			case "drag":
				GameObject dragged = Target();
				// The whole drag happens in this one command, with a[2] and a[3] as screen pixels.
				// With the camera at (0, 10, -0.25) and size 2.475, 800 440 gives world x (800 -
				// 640) * 4.95 / 720 = 1.10 and z -0.25 + 80 * 4.95 / 720 = 0.30.
				Engine.Send(dragged, "OnMouseDown");
				Input.mousePosition = new Vector3(float.Parse(a[2]), float.Parse(a[3]), 0);
				Engine.Send(dragged, "OnMouseDrag");
				Engine.Send(dragged, "OnMouseUp");
				break;
			case "key":
				// Keys meant to be held together go on one line, since Engine.Frame clears them
				// after the next frame.
				foreach (string key in a.Skip(1)) Input.keys.Add(Enum.Parse<KeyCode>(key));
				break;
			case "move":
				// The form is move name x y z yaw, with yaw in degrees about y; the quaternion
				// holds the sine and cosine of half the angle, so 90 gives (0, 0.707, 0, 0.707).
				double halfYaw = double.Parse(a[5]) * Math.PI / 360;
				Transform moved = Target().transform;
				moved.position = Point(2);
				moved.rotation = new Quaternion(0, (float)Math.Sin(halfYaw), 0, (float)Math.Cos(halfYaw));
				break;
			case "hmd":
				OVRPlugin.positionTracked = a[1] == "on";
				break;
			case "hand":
				// The hand command takes a controller name and then either off or x y z.
				OVRInput.Controller controller = Enum.Parse<OVRInput.Controller>(a[1]);
				if (a[2] == "off") OVRInput.positions.Remove(controller);
				else OVRInput.positions[controller] = Point(2);
				break;
			case "press":
				OVRInput.pressed.Add(Enum.Parse<OVRInput.Button>(a[1]));
				break;
			case "wait":
				Engine.Run(float.Parse(a[1]));
				break;
			case "show":
				if (a.Length > 1) Show(Target());
				else ShowBoundary();
				break;
			default:
				Console.WriteLine("Commands: click, hover, drag, key, move, hmd, hand, press, wait, show");
				break;
		}
	}

	static void ShowBoundary() {
		Console.WriteLine("nodes: " + string.Join(" ", NodeManager.Instance.nodes.Select(n => n.Position)));
		Console.WriteLine("corners: " + string.Join(" ", PlayAreaManager.GetPlayAreaVectors(false)));
		Console.WriteLine("camera: " + Camera.main.transform.position + ", size " + Camera.main.orthographicSize.ToString("F2"));
		Console.WriteLine("cursor: " + (Cursor.current?.name ?? "default"));
	}

	static void Show(GameObject target) {
		Console.WriteLine(target.name + (target.activeSelf ? " active" : " inactive") + ", position " + target.transform.position + ", rotation " + target.transform.rotation);

		// Skip(1) leaves out the Transform, each object's first component; only public instance
		// fields are listed.
		foreach (Component component in target.components.Skip(1))
			foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				Console.WriteLine("  " + component.GetType().Name + "." + field.Name + ": " + field.GetValue(component));

		foreach (Transform child in target.transform.children)
			Console.WriteLine("  child " + child.name + ", position " + child.position);
	}
}

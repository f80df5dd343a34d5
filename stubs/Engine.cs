// Stand-in for the Unity engine's player loop: scene loading, the frame loop, lifecycle calls,
// coroutines and queued input. The few public members here are what the host (example/) needs
// and what Unity keeps inside the engine.
using System.Collections;

namespace UnityEngine {

	public static class Engine {
		internal class Routine {
			public MonoBehaviour owner;
			public IEnumerator body;
			public int frame;
			public double until;
			public bool endOfFrame;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly Queue<Action> input = new Queue<Action>();
		static string levelToLoad;
		internal static int frame;
		internal static double time;

		// Builds a scene by name: Application.LoadLevel asks for these.
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

		public static bool quitRequested { get; internal set; }

		// The live objects of the loaded scene.
		public static IEnumerable<GameObject> liveObjects => objects.ToArray();

		// Takes an object built in code out of the scene, as a prefab asset is.
		public static void Prefab(GameObject go) {
			objects.Remove(go);
			foreach (Transform child in go.transform.children) Prefab(child.gameObject);
		}

		// Unloads the current scene and builds the named one.
		public static void LoadLevel(string name) {
			foreach (GameObject go in liveObjects) {
				if (go.transform.parent == null) Object.Destroy(go);
			}
			routines.Clear();
			scenes[name]();
			foreach (GameObject go in liveObjects) {
				if (go.transform.parent == null) Wake(go);
			}
		}

		internal static void RequestLevel(string name) {
			levelToLoad = name;
		}

		// Queues a touch, a left click or a key for the next frame that has none.
		public static void Touch(TouchPhase phase, Vector2 position) {
			input.Enqueue(() => Input.touch = new Touch { phase = phase, position = position });
		}

		public static void Click(Vector3 position) {
			input.Enqueue(() => { Input.mouseDown = true; Input.mousePosition = position; });
		}

		public static void Key(KeyCode key) {
			input.Enqueue(() => Input.key = key);
		}

		// Runs one frame of Time.deltaTime on the simulated clock.
		public static void Frame() {
			frame++;
			time = frame * (double)Time.deltaTime;
			Input.touch = null;
			Input.mouseDown = false;
			Input.key = null;
			if (input.Count > 0) input.Dequeue()();

			foreach (MonoBehaviour b in Behaviours()) {
				if (!b.started && b) {
					b.started = true;
					b.Call("Start");
				}
			}
			foreach (MonoBehaviour b in Behaviours()) {
				if (b && b.started && b.gameObject.activeInHierarchy) b.Call("Update");
			}
			foreach (Routine r in routines.ToArray()) {
				if (!r.endOfFrame && r.frame < frame && time >= r.until - 1e-6 && routines.Contains(r)) Step(r);
			}
			foreach (Routine r in routines.ToArray()) {
				if (r.endOfFrame && routines.Contains(r)) Step(r);
			}
			if (levelToLoad != null) {
				string name = levelToLoad;
				levelToLoad = null;
				LoadLevel(name);
			}
		}

		static List<MonoBehaviour> Behaviours() {
			return objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
		}

		// Runs a coroutine to its next yield and decides when it goes on.
		internal static void Step(Routine r) {
			routines.Remove(r);
			try {
				if (!r.body.MoveNext()) return;
			} catch (Exception e) {
				Console.WriteLine("Exception: " + e);
				return;
			}
			r.frame = frame;
			r.until = r.body.Current is WaitForSeconds wait ? time + wait.seconds : 0;
			r.endOfFrame = r.body.Current is WaitForEndOfFrame;
			routines.Add(r);
		}

		// Calls Awake (once) and OnEnable on the active behaviours of an object and its children.
		internal static void Wake(GameObject go) {
			if (!go.activeInHierarchy) return;
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray()) {
				if (!b.awoken) {
					b.awoken = true;
					b.Call("Awake");
				}
				b.Call("OnEnable");
			}
			foreach (Transform child in go.transform.children.ToArray()) Wake(child.gameObject);
		}

		// Calls OnDisable and stops the coroutines of an object going inactive, and of its children.
		internal static void Sleep(GameObject go) {
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray()) {
				b.Call("OnDisable");
				routines.RemoveAll(r => r.owner == b);
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				if (child.gameObject.activeSelf) Sleep(child.gameObject);
			}
		}

		internal static void Kill(GameObject go) {
			go.destroyed = true;
			objects.Remove(go);
			foreach (Transform child in go.transform.children.ToArray()) Kill(child.gameObject);
		}

		internal static void Quit() {
			foreach (MonoBehaviour b in Behaviours()) b.Call("OnApplicationQuit");
			quitRequested = true;
		}
	}
}

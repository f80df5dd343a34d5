// Stand-in for the Unity engine (UnityEngine): objects, components, transforms and behaviours.
// Only what the game's scripts and the host's part call; no rendering, no physics beyond raycasts.
using System.Collections;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		internal bool destroyed;

		public string name { get; set; }

		internal virtual bool alive => !destroyed;

		public static implicit operator bool(Object o) {
			return !ReferenceEquals(o, null) && o.alive;
		}

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b) {
			if (!a || !b) return !a && !b;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object other) {
			return base.Equals(other);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public override string ToString() {
			return name + " (" + GetType().FullName + ")";
		}

		// Copies the object's GameObject with its children and components; references inside the
		// copy that point into the original point into the copy.
		public static T Instantiate<T>(T original) where T : Object {
			GameObject source = original is Component c ? c.gameObject : original as GameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Clone(source, map);
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = source.transform.position;
			foreach (Object o in map.Values) {
				for (Type t = o.GetType(); o is Component && t != typeof(Component); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (f.GetValue(o) is Object value && map.TryGetValue(value, out Object mapped)) f.SetValue(o, mapped);
					}
				}
			}
			Engine.Wake(copy);
			return (T)map[original];
		}

		static GameObject Clone(GameObject source, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject(source.name) { layer = source.layer };
			copy.active = source.active;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components) {
				if (c is Transform) continue;
				Component n = (Component)c.MemberwiseClone();
				n.go = copy;
				copy.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children) {
				GameObject childCopy = Clone(child.gameObject, map);
				childCopy.transform.parent = copy.transform;
				childCopy.transform.localPosition = child.localPosition;
			}
			return copy;
		}

		public static void Destroy(Object obj) {
			GameObject go = obj as GameObject;
			if (!go) return;
			if (go.activeInHierarchy) Engine.Sleep(go);
			go.transform.parent = null;
			Engine.Kill(go);
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		public int layer;

		public Transform transform { get; }

		public bool activeSelf => active;

		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name) {
			this.name = name;
			transform = new Transform { go = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T { go = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}

		public void SetActive(bool value) {
			if (value == active) return;
			bool wasActive = activeInHierarchy;
			active = value;
			if (wasActive && !value) Engine.Sleep(this);
			else if (activeInHierarchy) Engine.Wake(this);
		}
	}

	public class Component : Object {
		internal GameObject go;

		internal override bool alive => go;

		public GameObject gameObject => go;

		public Transform transform => go.transform;

		public T GetComponent<T>() {
			return go.GetComponent<T>();
		}
	}

	public class Transform : Component {
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;

		// Setting the parent keeps the world position, as in Unity.
		public Transform parent {
			get { return _parent; }
			set {
				Vector3 world = position;
				_parent?.children.Remove(this);
				_parent = value;
				_parent?.children.Add(this);
				position = world;
			}
		}

		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}
	}

	public class MonoBehaviour : Component {
		internal bool awoken;
		internal bool started;

		// Calls a method of the script by name, as the engine calls Awake, Update and the others.
		// An exception is printed and the frame goes on, as in Unity's console.
		internal object Call(string method) {
			MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			try {
				return m?.Invoke(this, null);
			} catch (TargetInvocationException e) {
				Console.WriteLine("Exception: " + e.InnerException);
				return null;
			}
		}

		public void StartCoroutine(IEnumerator routine) {
			Engine.Step(new Engine.Routine { owner = this, body = routine });
		}

		// A method that returns no IEnumerator is simply called.
		public void StartCoroutine(string methodName) {
			if (Call(methodName) is IEnumerator routine) StartCoroutine(routine);
		}
	}
}

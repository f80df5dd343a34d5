// Stand-in for the Unity engine's services and built-in components (UnityEngine): application,
// prefs, input, camera and raycasts, screen capture, web helpers, text, sprites, sound and
// animator. Nothing is drawn: what Unity would show or play is kept in fields or printed.
using System.Buffers.Binary;
using System.IO.Compression;
using System.Net;
using System.Text;

namespace UnityEngine {

	public static class Application {
		/// <summary>
		/// This property can be set here; in Unity, isEditor is read-only and comes from the
		/// running player.
		/// </summary>
		public static bool isEditor { get; set; }

		public static string persistentDataPath { get; set; } = Directory.GetCurrentDirectory();

		// Loads the named scene after the current frame, through the host's scene builders.
		public static void LoadLevel(string name) {
			Engine.RequestLevel(name);
		}

		public static void Quit() {
			Console.WriteLine("Application.Quit");
			Engine.Quit();
		}

		public static void OpenURL(string url) {
			Console.WriteLine("OpenURL: " + url);
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}
	}

	// Kept as key=value lines in a file under Application.persistentDataPath, so the next run reads them.
	public static class PlayerPrefs {
		static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		static Dictionary<string, int> Read() {
			if (!File.Exists(file)) return new Dictionary<string, int>();
			return File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]));
		}

		public static int GetInt(string key) {
			return Read().GetValueOrDefault(key);
		}

		public static void SetInt(string key, int value) {
			Dictionary<string, int> prefs = Read();
			prefs[key] = value;
			File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
		}
	}

	public static class Input {
		internal static Touch? touch;
		internal static bool mouseDown;
		internal static KeyCode? key;

		public static Vector3 mousePosition { get; internal set; }

		public static int touchCount => touch.HasValue ? 1 : 0;

		/// <summary>
		/// Ignores the index and returns the single touch, whereas Unity returns the touch at that
		/// index.
		/// </summary>
		public static Touch GetTouch(int index) => touch.Value;

		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

		public static bool GetKeyDown(KeyCode k) => key == k;
	}

	public static class Screen {
		/// <summary>
		/// Fixed at 600 by 1000 pixels, whereas Unity reports the real screen size.
		/// </summary>
		public static int width => 600;

		public static int height => 1000;
	}

	// An orthographic camera looking along +z.
	public class Camera : Component {
		const float orthographicSize = 5f;

		/// <summary>
		/// Takes the first camera on an active object, whereas Unity's Camera.main also requires
		/// the MainCamera tag and an enabled camera.
		/// </summary>
		public static Camera main => Engine.objects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c);

		float pixelsPerUnit => Screen.height / (2 * orthographicSize);

		public Ray ScreenPointToRay(Vector3 point) {
			// Ignores the point's z and gives the ray no direction, whereas Unity's ray points
			// along the camera's view.
			return new Ray { origin = transform.position + new Vector3((point.x - Screen.width / 2f) / pixelsPerUnit, (point.y - Screen.height / 2f) / pixelsPerUnit, 0) };
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 d = position - transform.position;
			return new Vector3(d.x * pixelsPerUnit + Screen.width / 2f, d.y * pixelsPerUnit + Screen.height / 2f, d.z);
		}
	}

	public static class Physics {
		// Finds the nearest active box collider under the ray's origin, ahead of it.
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) {
			hit = new RaycastHit();
			foreach (GameObject go in Engine.objects) {
				BoxCollider c = go.GetComponent<BoxCollider>();
				if (!c || !go.activeInHierarchy) continue;
				Vector3 d = go.transform.position - ray.origin;
				if (d.z < 0 || d.z > maxDistance || Math.Abs(d.x) > c.size.x / 2 || Math.Abs(d.y) > c.size.y / 2) continue;
				if (!hit.collider || d.z < hit.collider.transform.position.z - ray.origin.z) hit.collider = c;
			}
			return hit.collider;
		}
	}

	public class Collider : Component {
	}

	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;
	}

	public static class LayerMask {
		static readonly List<string> layers = new List<string> { "Default" };

		/// <summary>
		/// Adds an unknown name as a new layer, whereas Unity returns -1 for a layer name that is
		/// not defined.
		/// </summary>
		public static int NameToLayer(string name) {
			if (!layers.Contains(name)) layers.Add(name);
			return layers.IndexOf(name);
		}
	}

	public enum TextureFormat { RGB24 }

	// No renderer: the pixels stay blank, and EncodeToPNG writes them as a real PNG.
	public class Texture2D : Object {
		readonly int width, height;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			this.width = width;
			this.height = height;
		}

		public void ReadPixels(Rect source, int destX, int destY) {
		}

		public void Apply() {
		}

		public byte[] EncodeToPNG() {
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, width);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
			header[8] = 8;
			header[9] = 2;
			Chunk(png, "IHDR", header);
			MemoryStream rows = new MemoryStream();
			using (ZLibStream z = new ZLibStream(rows, CompressionLevel.Optimal, true)) {
				z.Write(new byte[(width * 3 + 1) * height]);
			}
			Chunk(png, "IDAT", rows.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream png, string type, byte[] data) {
			byte[] typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			byte[] number = new byte[4];
			BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
			png.Write(number);
			png.Write(typed);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in typed) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
			png.Write(number);
		}
	}

	public static class WWW {
		// Escapes as a form value: spaces become '+'.
		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
	}

	public class WWWForm {
		internal readonly List<string> fields = new List<string>();

		public void AddField(string fieldName, string value) {
			fields.Add(fieldName + "=" + value);
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName) {
			fields.Add(fieldName + "=" + fileName + " (" + contents.Length + " bytes)");
		}
	}

	public class TextMesh : Component {
		public string text;
		public int fontSize;
	}

	public class Sprite : Object {
	}

	public class SpriteRenderer : Component {
		public Sprite sprite;
		public Color color;
		public int sortingOrder;
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Component {
		public AudioClip clip;

		public void Play() {
			Console.WriteLine("Sound: " + clip.name);
		}
	}

	// Keeps the parameters and the last trigger; there is no animation.
	public class Animator : Component {
		Dictionary<string, bool> bools;

		public string lastTrigger { get; private set; }

		public void SetBool(string name, bool value) {
			bools ??= new Dictionary<string, bool>();
			bools[name] = value;
		}

		public bool GetBool(string name) {
			return bools != null && bools.GetValueOrDefault(name);
		}

		public void SetTrigger(string name) {
			lastTrigger = name;
		}

		public void Play(string stateName) {
		}
	}
}

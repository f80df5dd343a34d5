/*
 * Builds the logo and game scenes from plain GameObjects, advances the simulated frame loop, turns
 * named taps and tile drags into queued engine input and prints the scene as text. Start registers
 * both builders in Engine.scenes and builds the logo scene at once. Tap and Drag only queue input,
 * which Engine applies one item per frame once Run advances frames. Find, TileAt and Screen read
 * Engine.liveObjects in creation order.
 */
using System.Text;
using UnityEngine;

// The host's part that Unity plays: the two scenes built in code (blank art), the frame loop,
// taps and drags as a player gives them, and the screen printed as text.
public static class Host {
	public const string LogoScene = "logo";
	public const string GameScene = "game";

	public static void Start(string dataPath, bool editor) {
		// PlayerPrefs writes its file into this folder with File.WriteAllLines, which fails if the
		// folder is missing.
		Directory.CreateDirectory(dataPath);
		Application.persistentDataPath = dataPath;
		Application.isEditor = editor;
		Engine.scenes[LogoScene] = BuildLogo;
		Engine.scenes[GameScene] = BuildGame;
		// Builds the scene and runs Awake and OnEnable right away, so the data path and the editor
		// flag must already be set.
		Engine.LoadLevel(LogoScene);
	}

	// Runs frames of 1/60 s on the simulated clock.
	public static void Run(float seconds) {
		// Runs Round(seconds / deltaTime) frames: 3 s gives 180 frames and 0.5 s gives 30.
		for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++) Engine.Frame();
	}

	static void BuildLogo() {
		// At z -10 the camera lies behind every object, and Physics.Raycast skips colliders that
		// lie behind the ray origin.
		Make("Main Camera", null, 0, 0, -10).AddComponent<Camera>();
		GameObject logo = Button("logo", null, 0, 0);
		logo.AddComponent<LogoSceneManager>().sceneToload = GameScene;
	}

	static void BuildGame() {
		Make("Main Camera", null, 0, 0, -10).AddComponent<Camera>();
		Transform board = Make("board", null, -2, 2).transform;
		// At z 1 the background lies behind the z-0 tiles and buttons, so the raycast's
		// nearest-hit rule lets it catch only taps that hit nothing else.
		Button("background", null, 0, 0, 1).GetComponent<BoxCollider>().size = new Vector3(5, 5, 1);

		// The tile prefab is an asset, not a scene object.
		GameObject prefab = Make("Tile", null, 0, 0);
		Tile tile = prefab.AddComponent<Tile>();
		tile.spriteRanderer = prefab.AddComponent<SpriteRenderer>();
		prefab.AddComponent<Animator>();
		prefab.AddComponent<BoxCollider>().size = new Vector3(0.9f, 0.9f, 1);
		tile.tileNumber = Make("tileNumber", prefab.transform, 0, 0);
		tile.textMesh = tile.tileNumber.AddComponent<TextMesh>();
		tile.colorArray = new[] { new Color(1, 0.9f, 0.6f), new Color(1, 0.7f, 0.4f), new Color(0.6f, 0.8f, 1), new Color(0.7f, 1, 0.6f) };
		// Called only after tileNumber is attached, because Prefab also removes the children the
		// object has at that moment; the template is then never awoken, never tapped and never
		// seen by TileAt or Screen.
		Engine.Prefab(prefab);

		GameObject billing = Make("billing", null, 0, 0);
		GameObject controllerObject = Make("SceneController", null, 0, 0);
		SceneController controller = controllerObject.AddComponent<SceneController>();
		billing.AddComponent<GoogleIABEventListener>().controller = controller;
		controller.board = board;
		controller.tile = tile;
		controller.sound = controllerObject.AddComponent<AudioSource>();
		controller.soundArray = new[] { "reject", "merge1", "merge2", "merge3", "merge4" }.Select(n => new AudioClip { name = n }).ToArray();
		controller.AdMobId = "admob-id-placeholder";
		controller.InAppKey = "billing-key-placeholder";
		controller.scoreBoard = Text("score", null, 0, 4.5f);
		controller.highScorePlayPanel = Text("highScore", null, -2.5f, 4.5f);
		controller.maxNumberPlayPanel = Text("maxNumber", null, -1.5f, 4.5f);
		Button("pauseButton", null, 2.5f, 4.5f);

		GameObject main = Window("mainWindow", true);
		controller.mainWindow = main;
		// x = i - 2.5 puts play at -2.5 and exit at 2.5; menu[1] below must stay soundButton.
		GameObject[] menu = new[] { "play", "soundButton", "howtoplay", "facebook", "twitter", "exit" }.Select((n, i) => Button(n, main.transform, i - 2.5f, -3.5f)).Append(Button("removeAds", main.transform, -2.5f, -4.5f)).ToArray();
		controller.soundButtonRenderer = menu[1].AddComponent<SpriteRenderer>();
		controller.soundOnSprite = controller.soundButtonRenderer.sprite = new Sprite { name = "soundOn" };
		controller.soundOffSprite = new Sprite { name = "soundOff" };
		controller.mainHighscoreText = Text("mainHighscore", main.transform, -1, 2.5f);
		controller.mainMaxNumberText = Text("mainMaxNumber", main.transform, 1, 2.5f);
		GameObject startPanel = Make("StartPanel", null, 0, 0);
		startPanel.AddComponent<SpriteRenderer>().sprite = new Sprite { name = "startPanel" };
		AsynchronousLoading intro = Make("intro", null, 0, 0).AddComponent<AsynchronousLoading>();
		intro.ObjectList = menu;
		intro.StartPanel = startPanel;
		// Find ignores inactive buttons, so taps miss these until something activates them.
		foreach (GameObject button in menu) button.SetActive(false);

		GameObject pause = Window("pauseWindow", false);
		controller.pauseWindow = pause;
		// loseWindow also has a button named restart; when both windows show, Find takes the first
		// active one, which is this one.
		Button("continue", pause.transform, -1.5f, -4.5f);
		Button("restart", pause.transform, -0.5f, -4.5f);

		GameObject lose = Window("loseWindow", false);
		controller.loseWindow = lose;
		Button("restart", lose.transform, 0.5f, -4.5f);
		Button("facebook", lose.transform, 1.5f, -4.5f);
		Button("twitter", lose.transform, 2.5f, -4.5f);
		controller.finalScore = Text("finalScore", lose.transform, 0, 1);
		controller.loseHighscoreText = Text("loseHighscore", lose.transform, 0, 0);
		controller.loseMaxNumberText = Text("loseMaxNumber", lose.transform, 0, -1);

		GameObject win = Window("winPanel", false);
		controller.winPanel = win;
		Button("winContiniue", win.transform, -2.5f, 3.5f);

		GameObject quit = Window("quitWindow", false);
		controller.quitWindow = quit;
		Button("yesQuitButton", quit.transform, -1.5f, 3.5f);
		Button("noQuitButton", quit.transform, -0.5f, 3.5f);

		controller.tutorialWindow = Button("TutorialWindow", null, 0.5f, 3.5f);
		controller.tutorialWindow.SetActive(false);
	}

	static GameObject Make(string name, Transform parent, float x, float y, float z = 0) {
		GameObject go = new GameObject(name);
		// The parent is set first because its setter keeps the new object at the world origin;
		// localPosition then places the object relative to the parent.
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static GameObject Button(string name, Transform parent, float x, float y, float z = 0) {
		GameObject go = Make(name, parent, x, y, z);
		go.AddComponent<BoxCollider>();
		return go;
	}

	static TextMesh Text(string name, Transform parent, float x, float y) {
		return Make(name, parent, x, y).AddComponent<TextMesh>();
	}

	static GameObject Window(string name, bool shown) {
		GameObject window = Make(name, null, 0, 0);
		window.AddComponent<Animator>();
		window.SetActive(shown);
		return window;
	}

	// The active object of that name that a tap can hit.
	public static GameObject Find(string name) {
		return Engine.liveObjects.FirstOrDefault(go => go.name == name && go.activeInHierarchy && go.GetComponent<BoxCollider>());
	}

	public static Tile TileAt(int column, int row) {
		// Inactive tiles are included, and if two tiles share a cell, the one created last wins.
		return Engine.liveObjects.Select(go => go.GetComponent<Tile>()).LastOrDefault(t => t && t.column == column && t.row == row);
	}

	static Vector3 ScreenPoint(Component c) {
		// With the camera at (0, 0, -10) and 100 pixels per unit, world (1, 2, 0) maps to screen
		// (400, 700).
		return Camera.main.WorldToScreenPoint(c.transform.position);
	}

	// A touch pressed and released on the object, or a click in the editor.
	public static bool Tap(string name) {
		GameObject go = Find(name);
		// Returns false only when no active object with a collider has that name; true does not
		// mean the game reacted.
		if (!go) return false;
		Vector3 point = ScreenPoint(go.transform);
		if (Application.isEditor) {
			Engine.Click(point);
		} else {
			// Engine applies one queued input per frame, so Began and Ended fall on consecutive
			// frames.
			Engine.Touch(TouchPhase.Began, point);
			Engine.Touch(TouchPhase.Ended, point);
		}
		return true;
	}

	// Presses the first tile, moves to the second and releases there; two clicks in the editor.
	public static bool Drag(int column, int row, int toColumn, int toRow) {
		Tile from = TileAt(column, row);
		Tile to = TileAt(toColumn, toRow);
		if (!from || !to) return false;
		if (Application.isEditor) {
			Engine.Click(ScreenPoint(from));
			Engine.Click(ScreenPoint(to));
		} else {
			// The screen points are taken now; if the tiles move before the frames run, the input
			// goes to their old places.
			Engine.Touch(TouchPhase.Began, ScreenPoint(from));
			Engine.Touch(TouchPhase.Moved, ScreenPoint(to));
			Engine.Touch(TouchPhase.Ended, ScreenPoint(to));
		}
		return true;
	}

	// The board as a grid of numbers, then each other active object that shows something.
	public static string Screen() {
		StringBuilder screen = new StringBuilder();
		Tile[] tiles = Engine.liveObjects.Select(go => go.GetComponent<Tile>()).Where(t => t).ToArray();
		// Rows and columns run from 0 to the largest tile row and column, and empty cells print as
		// "   .", so a lone 2 at column 1, row 0 gives "   .   2".
		for (int row = 0; tiles.Length > 0 && row <= tiles.Max(t => t.row); row++) {
			for (int column = 0; column <= tiles.Max(t => t.column); column++) {
				screen.Append(TileAt(column, row)?.number.ToString().PadLeft(4) ?? "   .");
			}
			screen.AppendLine();
		}
		foreach (GameObject go in Engine.liveObjects) {
			TextMesh text = go.GetComponent<TextMesh>();
			SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
			Animator animator = go.GetComponent<Animator>();
			// Tiles and their number labels already appear in the grid.
			if (!go.activeInHierarchy || go.GetComponent<Tile>() || go.name == "tileNumber") continue;
			// Objects with nothing to show or tap, such as the board and the camera, are skipped.
			if (!text && !sprite && !animator && !go.GetComponent<BoxCollider>()) continue;
			screen.Append("[" + go.name + "]");
			if (text?.text != null) screen.Append(" \"" + text.text + "\"");
			if (sprite?.sprite != null) screen.Append(" " + sprite.sprite.name);
			if (animator?.lastTrigger != null) screen.Append(" (" + animator.lastTrigger + ")");
			screen.AppendLine();
		}
		return screen.ToString();
	}
}

using UnityEngine;
using Xunit;

// The engine's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays example/'s scenes on the engine stand-in's frame loop, each test in its own data folder,
// with what the stand-ins print captured.
public abstract class GameTest : IDisposable {
	protected readonly string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
	readonly StringWriter printed = new StringWriter();
	readonly TextWriter console = Console.Out;

	protected GameTest() {
		Console.SetOut(printed);
	}

	public void Dispose() {
		Console.SetOut(console);
	}

	protected string Printed => printed.ToString();

	protected static int LiveTiles => Engine.liveObjects.Count(go => go.GetComponent<Tile>());

	protected static GameObject Live(string name) => Engine.liveObjects.First(go => go.name == name);

	protected static TextMesh Text(string name) => Live(name).GetComponent<TextMesh>();

	protected static string Trigger(string name) => Live(name).GetComponent<Animator>().lastTrigger;

	protected static bool Shown(string name) => Host.Find(name);

	// The game scene, after its intro.
	protected void StartGame(bool editor = false) {
		Host.Start(data, editor);
		Engine.LoadLevel(Host.GameScene);
		Host.Run(3.5f);
	}

	protected void Restart() {
		Engine.LoadLevel(Host.GameScene);
		Host.Run(3.5f);
	}

	protected static void Tap(string name) {
		Assert.True(Host.Tap(name), name + " is not on screen");
		Host.Run(3);
	}

	protected static void Drag(int column, int row, int toColumn, int toRow) {
		Assert.True(Host.Drag(column, row, toColumn, toRow));
		Host.Run(3);
	}

	protected static int Number(int column, int row) => Host.TileAt(column, row).number;

	// A board with no equal neighbours (numbers 4 to 8), then the given tiles set.
	protected static void Arrange(params (int column, int row, int number)[] tiles) {
		for (int column = 0; column < 5; column++) {
			for (int row = 0; row < 5; row++) Host.TileAt(column, row).setNumber(4 + (column + 2 * row) % 5);
		}
		foreach ((int column, int row, int number) in tiles) Host.TileAt(column, row).setNumber(number);
	}

	// A new game that is lost after one merge in place: 30 + 30 into the top-left corner.
	protected void Lose() {
		StartGame();
		Tap("play");
		Arrange((0, 0, 30), (0, 1, 30));
		Drag(0, 1, 0, 0);
	}
}

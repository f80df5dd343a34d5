using UnityEngine;
using Xunit;

// The rules that the jobs rest on.
public class RuleTests : GameTest {
	// Each case takes its own branch of the move check; a rejected move leaves the score at 0.
	[Theory]
	[InlineData(4, 0, 2, 0, 0)]  // row, leftwards, another number between
	[InlineData(0, 0, 0, 2, 0)]  // column, downwards, another number between
	[InlineData(4, 4, 4, 2, 240)]  // column, upwards, an equal number between: 60 * 2^2
	[InlineData(1, 1, 2, 2, 0)]  // equal numbers not in line
	public void MovesNeedOneLineOfEqualNumbers(int column, int row, int toColumn, int toRow, int score) {
		StartGame();
		Tap("play");
		Arrange((4, 0, 40), (3, 0, 41), (2, 0, 40), (0, 0, 50), (0, 1, 51), (0, 2, 50), (4, 4, 60), (4, 3, 60), (4, 2, 60), (1, 1, 70), (2, 2, 70));
		Drag(column, row, toColumn, toRow);
		Assert.Equal(score.ToString(), Text("score").text);
		Assert.Equal(score == 0, Printed.Contains("Sound: reject"));
	}

	[Fact]
	public void ReleaseOnTheBackgroundMergesIntoTheLastTileUnderTheFinger() {
		StartGame();
		Tap("play");
		Arrange((0, 4, 30), (1, 4, 30), (2, 4, 30), (3, 4, 90), (4, 4, 90));
		Engine.Touch(TouchPhase.Began, Camera.main.WorldToScreenPoint(Host.TileAt(0, 4).transform.position));
		Engine.Touch(TouchPhase.Moved, Camera.main.WorldToScreenPoint(Host.TileAt(2, 4).transform.position));
		Engine.Touch(TouchPhase.Ended, Camera.main.WorldToScreenPoint(new Vector3(0.5f, -2, 0)));
		Host.Run(3);
		Assert.Equal("120", Text("score").text);
	}

	[Fact]
	public void MergingToNewGenerationAtRaisesTheLowTiles() {
		StartGame();
		Tap("play");
		Arrange((0, 4, 7), (1, 4, 7), (4, 0, 1), (4, 1, 2), (3, 4, 90), (4, 4, 90));
		Drag(0, 4, 1, 4);
		Assert.Equal(new[] { 3, 4 }, new[] { Number(4, 0), Number(4, 1) });
		Assert.Equal(3, PlayerPrefs.GetInt("Generation"));
		Assert.Equal(11, PlayerPrefs.GetInt("GenerationAt"));
	}

	// After a merge that leaves one pair, in the last row or the last column, play goes on.
	[Theory]
	[InlineData(3, 4)]
	[InlineData(4, 3)]
	public void AnEqualNeighbourPairAnywhereKeepsTheGameGoing(int column, int row) {
		StartGame();
		Tap("play");
		Arrange((0, 0, 30), (0, 1, 30), (4, 4, 90), (column, row, 90));
		Drag(0, 1, 0, 0);
		Assert.False(Live("loseWindow").activeSelf);
		Assert.Equal(25, LiveTiles);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AMissingOrUnreadableSavedBoardMakesTheNextPlayANewGame(bool unreadable) {
		StartGame();
		Tap("play");
		string path = Path.Combine(data, "BoardTiles.dat");
		if (unreadable) File.WriteAllText(path, "not a board");
		else File.Delete(path);

		Restart();
		Tap("play");
		Assert.Equal(0, LiveTiles);
		Tap("play");
		Assert.Equal(25, LiveTiles);
	}
}

using System.Reflection;
using Facebook;
using UnityEngine;
using Xunit;

// One test for each job in ../shared/JOBS.md, in its order.
public class JobTests : GameTest {
	[Fact]
	public void SplashLoadsTheGameAfterShowTimeOrAtATap() {
		Host.Start(data, false);
		// The logo is still up at 5.4 seconds and gone by 5.6, so the show time falls between
		// them. A live SceneController means the game scene has loaded.
		Host.Run(5.4f);
		Assert.True(Shown("logo"));
		Host.Run(0.2f);
		Assert.False(Shown("logo"));
		Assert.True(Live("SceneController"));

		// Starting again brings back the splash, and a tap hides the logo without waiting out the
		// show time.
		Host.Start(data, false);
		Tap("logo");
		Assert.False(Shown("logo"));
	}

	[Fact]
	public void IntroShowsTheMenuOneByOneThenHidesTheStartPanel() {
		Host.Start(data, false);
		Engine.LoadLevel(Host.GameScene);
		// Half a second in, only the first menu button is on screen. By 3.5 seconds the later
		// buttons are shown and the start panel is inactive.
		Host.Run(0.5f);
		Assert.True(Shown("play"));
		Assert.False(Shown("removeAds"));
		Assert.True(Live("StartPanel").activeSelf);
		Host.Run(3);
		Assert.True(Shown("removeAds"));
		Assert.False(Live("StartPanel").activeSelf);
	}

	[Fact]
	public void StartLoadsPrefsAndSetsUpAdsAndBilling() {
		Host.Start(data, false);
		// The prefs are written after Start, so Restart's reload of the game scene reads them into
		// both the play-panel and the main-menu texts.
		PlayerPrefs.SetInt("MaxScore", 1234);
		PlayerPrefs.SetInt("MaxNumber", 9);
		Restart();
		Assert.Equal("1234", Text("highScore").text);
		Assert.Equal("9", Text("maxNumber").text);
		Assert.Equal("1234", Text("mainHighscore").text);
		Assert.Equal("9", Text("mainMaxNumber").text);
		Assert.Contains("Billing: inventory asked for remove_ads", Printed);
		Assert.Equal("hidden", AdMobAndroid.bannerState);
	}

	[Fact]
	public void PlayBuildsANewBoardOnAnEmptyDataFolder() {
		StartGame();
		Tap("play");
		Assert.Equal(25, LiveTiles);
		// Each tile of a new board holds a number from 1 to 3.
		Assert.All(Engine.liveObjects.Select(go => go.GetComponent<Tile>()).Where(t => t), t => Assert.InRange(t.number, 1, 3));
		Assert.Equal("0", Text("score").text);
		Assert.Equal("exit", Trigger("mainWindow"));
		Assert.False(Live("mainWindow").activeSelf);
		Assert.True(File.Exists(Path.Combine(data, "BoardTiles.dat")));
		Assert.Equal(1, PlayerPrefs.GetInt("LoadBoard"));
		Assert.Equal("shown", AdMobAndroid.bannerState);
	}

	[Fact]
	public void PlayResumesTheSavedBoardAndScore() {
		StartGame();
		Tap("play");
		// The two 30s in the bottom row merge for 60. The 90 pair leaves an equal neighbour pair
		// after the merge, so the game is not lost.
		Arrange((0, 4, 30), (1, 4, 30), (3, 4, 90), (4, 4, 90));
		Drag(0, 4, 1, 4);
		// The board is read row by row: index i is column i % 5, row i / 5, so 7 is (2, 1).
		int[] board = Enumerable.Range(0, 25).Select(i => Number(i % 5, i / 5)).ToArray();

		Restart();
		Tap("play");
		// Play after a reload reads BoardTiles.dat and the score back instead of building a new
		// board.
		Assert.Equal(board, Enumerable.Range(0, 25).Select(i => Number(i % 5, i / 5)));
		Assert.Equal("60", Text("score").text);
	}

	[Fact]
	public void MergeScoresUpgradesRefillsAndSaves() {
		StartGame();
		Tap("play");
		Arrange((0, 4, 30), (1, 4, 30), (2, 4, 30), (3, 4, 90), (4, 4, 90));
		// Host.Drag is called without Tap's three-second run, so the chain can be checked two
		// frames in, before the merge finishes.
		Host.Drag(0, 4, 2, 4);
		Host.Run(2 / 60f);
		Assert.True(Host.TileAt(1, 4).GetComponent<Animator>().GetBool("selected"));
		Assert.True(Host.TileAt(2, 4).GetComponent<Animator>().GetBool("selected"));
		Host.Run(3);

		// The score is the number times 2^(count - 1): three 30s give 30 * 2^2 = 120. The target
		// goes up by one to 31, and the emptied cells are refilled.
		Assert.Equal("120", Text("score").text);
		Assert.Equal(31, Number(2, 4));
		Assert.Equal(new[] { 5, 6 }, new[] { Number(0, 4), Number(1, 4) });
		Assert.Equal(25, LiveTiles);
		// Every tile settles at local position (column, -row), so row numbers grow downwards.
		Assert.All(Engine.liveObjects.Select(go => go.GetComponent<Tile>()).Where(t => t), t => Assert.True(t.transform.localPosition == new Vector3(t.column, -t.row, 0)));
		Assert.Equal(120, PlayerPrefs.GetInt("Score"));
	}

	[Fact]
	public void RejectedMovePlaysTheRejectSoundAndReleaseOnThePressedTileCancels() {
		StartGame();
		Tap("play");
		Arrange((3, 4, 90), (4, 4, 90));
		// A drag that starts and ends on the same tile cancels without the reject sound.
		Drag(1, 1, 1, 1);
		Assert.DoesNotContain("Sound: reject", Printed);
		// (3, 3) holds a number other than 90, so this move is rejected and nothing changes.
		Drag(3, 4, 3, 3);
		Assert.Contains("Sound: reject", Printed);
		Assert.Equal(90, Number(3, 4));
		Assert.Equal("0", Text("score").text);
	}

	[Fact]
	public void EditorClicksSelectDeselectMoveAndPressButtons() {
		StartGame(editor: true);
		Tap("play");
		Arrange((0, 4, 30), (1, 4, 30), (3, 4, 90), (4, 4, 90));
		// The tile's world position is turned into a screen point. A second click on the same tile
		// clears the selection.
		Vector3 point = Camera.main.WorldToScreenPoint(Host.TileAt(0, 4).transform.position);
		Engine.Click(point);
		Host.Run(0.1f);
		Assert.True(Host.TileAt(0, 4).GetComponent<Animator>().GetBool("selected"));
		Engine.Click(point);
		Host.Run(0.1f);
		Assert.False(Host.TileAt(0, 4).GetComponent<Animator>().GetBool("selected"));
		Drag(0, 4, 1, 4);
		Assert.Equal("60", Text("score").text);
	}

	[Fact]
	public void LoseShowsTheLoseWindowAndSaves() {
		Host.Start(data, false);
		// The stored high score is above this game's 60, so the lose window shows 123456, and the
		// six digits are expected at font size 70.
		PlayerPrefs.SetInt("MaxScore", 123456);
		Lose();
		Assert.Equal(0, LiveTiles);
		Assert.True(Live("loseWindow").activeSelf);
		Assert.Equal("60", Text("finalScore").text);
		Assert.Equal("123456", Text("loseHighscore").text);
		Assert.Equal(70, Text("loseHighscore").fontSize);
		// The 30 + 30 merge made 31, the largest number of this game.
		Assert.Equal("31", Text("loseMaxNumber").text);
		// LoadBoard 0 keeps the lost board from being resumed by the next play.
		Assert.Equal(0, PlayerPrefs.GetInt("LoadBoard"));
	}

	[Fact]
	public void FirstTwentyOneShowsTheWinPanel() {
		StartGame();
		Tap("play");
		// 20 + 20 makes the first 21, which raises the win panel and saves hasWon.
		Arrange((0, 0, 20), (0, 1, 20), (3, 4, 90), (4, 4, 90));
		Drag(0, 1, 0, 0);
		Assert.True(Live("winPanel").activeSelf);
		Assert.Equal("Win", Trigger("winPanel"));
		Assert.Equal(1, PlayerPrefs.GetInt("hasWon"));
		Tap("winContiniue");
		Assert.Equal("WinOff", Trigger("winPanel"));
	}

	[Fact]
	public void RestartBuildsOneNewBoardFromThePauseAndLoseWindows() {
		Lose();
		Tap("restart");
		Assert.False(Live("loseWindow").activeSelf);
		Assert.Equal(25, LiveTiles);
		Assert.Equal(1, PlayerPrefs.GetInt("LoadBoard"));

		Tap("pauseButton");
		// Restart is tapped twice, half a second apart. The count staying at 25 checks that only
		// one new board is built.
		Host.Tap("restart");
		Host.Run(0.5f);
		Host.Tap("restart");
		Host.Run(3);
		Assert.Equal(25, LiveTiles);
		Assert.Equal("exit", Trigger("pauseWindow"));
		Assert.Equal("shown", AdMobAndroid.bannerState);
	}

	[Fact]
	public void PauseButtonOrBackOpensThePauseWindowAndContinueResumes() {
		StartGame();
		Tap("play");
		Tap("pauseButton");
		Assert.Equal("enter", Trigger("pauseWindow"));
		Assert.Equal("hidden", AdMobAndroid.bannerState);
		Tap("continue");
		Assert.Equal("exit", Trigger("pauseWindow"));
		Assert.Equal("shown", AdMobAndroid.bannerState);

		// During play Escape opens the pause window; on the menu it asks to quit instead.
		Engine.Key(KeyCode.Escape);
		Host.Run(1);
		Assert.Equal("enter", Trigger("pauseWindow"));
	}

	[Fact]
	public void BackOrExitAsksToQuit() {
		StartGame();
		Engine.Key(KeyCode.Escape);
		Host.Run(0.1f);
		Assert.True(Shown("yesQuitButton"));
		Tap("noQuitButton");
		Assert.False(Shown("yesQuitButton"));
		Tap("exit");
		Tap("yesQuitButton");
		Assert.Contains("Application.Quit", Printed);
	}

	[Fact]
	public void SoundButtonFlipsSavesAndIsRestoredAndSilences() {
		StartGame();
		Tap("soundButton");
		Assert.Equal("soundOff", Live("soundButton").GetComponent<SpriteRenderer>().sprite.name);
		Assert.True(File.Exists(Path.Combine(data, "SoundInfo.dat")));

		Restart();
		Assert.Equal("soundOff", Live("soundButton").GetComponent<SpriteRenderer>().sprite.name);
		Tap("play");
		// With no tiles given, the board has no equal neighbours, so this drag is rejected. With
		// the sound off, the reject is logged as unacceptableMove but no Sound line is printed.
		Arrange();
		Drag(0, 0, 1, 0);
		Assert.Contains("unacceptableMove", Printed);
		Assert.DoesNotContain("Sound:", Printed);
	}

	[Fact]
	public void HowToPlayTogglesTheTutorial() {
		StartGame();
		Tap("howtoplay");
		Assert.True(Shown("TutorialWindow"));
		Tap("TutorialWindow");
		Assert.False(Shown("TutorialWindow"));
	}

	[Fact]
	public void ScoreFontShrinksWithDigitsAndPlayPanelFollows() {
		StartGame();
		Tap("play");
		// 5000 + 5000 scores 10000, and five digits give font size 100. The merge also sets the
		// high score and makes 5001 the max number.
		Arrange((0, 4, 5000), (1, 4, 5000), (3, 4, 90), (4, 4, 90));
		Drag(0, 4, 1, 4);
		Assert.Equal("10000", Text("score").text);
		Assert.Equal(100, Text("score").fontSize);
		Assert.Equal("10000", Text("highScore").text);
		Assert.Equal("5001", Text("maxNumber").text);
	}

	[Fact]
	public void TwitterOpensTheEscapedTweet() {
		StartGame();
		Tap("twitter");
		// On the menu, score and max number are 0. Spaces become +, the newline %0A and # %23.
		Assert.Contains("OpenURL: http://twitter.com/intent/tweet?text=My+score+is+0+with+max+number+0!!!++%0A++%23elbevex+%23onetwothree&url=&related=MeltaZo&lang=en", Printed);
	}

	[Fact]
	public void FacebookPostsTheLastLossScreenshotAndAFailedLoginLogsOut() {
		Lose();
		// Logging out first makes the tap go through login, which here fails. A failed login is
		// followed by a logout and no API call.
		FB.Logout();
		FB.loginError = "declined";
		Tap("facebook");
		Assert.DoesNotContain("FB.API", Printed);
		Assert.Matches(@"FB.Login .*: declined\s+FB.Logout", Printed);

		FB.loginError = null;
		Tap("facebook");
		// The posted screenshot must be a file of at least one byte.
		Assert.Matches(@"FB.API POST me/photos: image=InteractiveConsole.png \([1-9]\d* bytes\); message=Hey!", Printed);

		// Before any loss in a session, the current screen is posted.
		Restart();
		Tap("facebook");
		// Two FB.API lines in all mean the post made before any loss in the new session also went
		// through.
		Assert.Equal(2, Printed.Split("FB.API").Length - 1);
	}

	[Fact]
	public void FacebookShareOpensTheEscapedFeedDialog() {
		// Called statically with no scene. The link's colon, slashes and space are escaped, and so
		// is the ampersand in the picture.
		SceneController.FacebookShare("http://a.b/c d", "p&q", "n", "c", "d", "r");
		Assert.Contains("OpenURL: http://www.facebook.com/dialog/feed?app_id=YOUR_FACEBOOK_APP_ID&link=http%3A%2F%2Fa.b%2Fc+d&picture=p%26q&name=n&caption=c&description=d&redirect_uri=r", Printed);
	}

	[Fact]
	public void RemoveAdsIsRefusedUnpaidAndAPurchaseRemovesTheBannerForGood() {
		StartGame();
		// The unpaid purchase leaves the banner hidden. Raising the purchase event destroys it,
		// and after a reload play creates no banner at all.
		Tap("removeAds");
		Assert.Contains("Billing: purchase of remove_ads not paid", Printed);
		Assert.Equal("hidden", AdMobAndroid.bannerState);

		GoogleIABManager.purchaseSucceededEvent(new GooglePurchase());
		Assert.Equal("destroyed", AdMobAndroid.bannerState);
		Restart();
		Tap("play");
		Assert.Null(AdMobAndroid.bannerState);
	}

	[Fact]
	public void BillingListenerSubscribesWhileEnabled() {
		StartGame();
		// The public fields are read as static event delegates. All are non-null while the billing
		// object is active and all are null once it is deactivated.
		FieldInfo[] events = typeof(GoogleIABManager).GetFields();
		Assert.All(events, e => Assert.NotNull(e.GetValue(null)));
		Live("billing").SetActive(false);
		Assert.All(events, e => Assert.Null(e.GetValue(null)));
	}

	[Fact]
	public void BinarySaverWritesReadsAndRefusesForeignTypes() {
		Directory.CreateDirectory(data);
		string path = Path.Combine(data, "x.dat");
		// Loading a file that does not exist gives null.
		Assert.Null(BinarySaver.Load(path));
		BinarySaver.Save(new[] { "one", "two", "three" }, path);
		// Saving again to the same path replaces the earlier contents.
		BinarySaver.Save(new[] { 1, 2 }, path);
		Assert.Equal(new[] { 1, 2 }, BinarySaver.Load(path));
		BinarySaver.Save(new List<int> { 1 }, path);
		// After a List<int> is saved, Load returns null.
		Assert.Null(BinarySaver.Load(path));
	}

	[Fact]
	public void TileShowsItsNumberInSizeAndColourAndCanRiseAboveAll() {
		StartGame();
		Tap("play");
		Tile tile = Host.TileAt(0, 0);
		tile.setNumber(123);
		// Three and four digits both give size 80, and one digit gives 100.
		Assert.Equal(80, tile.textMesh.fontSize);
		tile.setNumber(1234);
		Assert.Equal(80, tile.textMesh.fontSize);
		tile.setNumber(4);
		Assert.Equal("4", tile.textMesh.text);
		Assert.Equal(100, tile.textMesh.fontSize);
		tile.upgrade();
		Assert.Equal(5, tile.number);
		// After the upgrade to 5, the sprite takes the first colour of colorArray.
		Assert.Equal(tile.colorArray[0], tile.spriteRanderer.color);

		tile.AboveAllOn();
		// AboveAllOn sets sorting order 10 and moves the number onto the Score layer; AboveAllOff
		// sets -10.
		Assert.Equal(10, tile.spriteRanderer.sortingOrder);
		Assert.Equal(LayerMask.NameToLayer("Score"), tile.tileNumber.layer);
		tile.AboveAllOff();
		Assert.Equal(-10, tile.spriteRanderer.sortingOrder);
		tile.selected = true;
		Assert.True(tile.GetComponent<Animator>().GetBool("selected"));
	}
}

/*
 * Runs a 5×5 number-merging puzzle. The player picks a tile and a second tile with the same number
 * in the same row or column, and every tile between them must match too. Those tiles slide into
 * the second tile, which rises by one, and the freed cells are refilled. Update raycasts mouse
 * input (editor only) or touch input into the shared hit field, which the handlers read to select
 * tiles, trace drag paths or press named menu objects. A move runs through checkForMove, Move,
 * moveTiles (scoring, refill, drops, generation step) and checkCondition, which either reopens
 * input or ends the game. Progress is kept in PlayerPrefs and BinarySaver files, and sharing uses
 * the tweet intent URL and the Facebook SDK.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using UnityEngine;

#endregion

public class SceneController : MonoBehaviour
{
    #region Static Fields

    /// <summary>
    /// Base of the tweet intent URL; TweetIt appends its escaped query parameters to it.
    /// </summary>
    private const string Address = "http://twitter.com/intent/tweet";

    private const string AppId = "YOUR_FACEBOOK_APP_ID";

    /// <summary>
    /// Feed dialog endpoint that FacebookShare combines with AppId and its escaped parameters.
    /// </summary>
    private const string ShareUrl = "http://www.facebook.com/dialog/feed";

    #endregion

    #region Fields

    private readonly Log log = new Log();

    /// <summary>
    /// Speed in local units per second at which dropTile moves refilled tiles toward their grid
    /// cells.
    /// </summary>
    public float dropSpeed = 5.0f;

    public TextMesh scoreBoard;

    public GameObject loseWindow;

    public GameObject mainWindow;

    public GameObject tutorialWindow;

    public GameObject quitWindow;

    public GameObject pauseWindow;

    public GameObject winPanel;

    public TextMesh finalScore;

    public TextMesh loseMaxNumberText;

    public TextMesh loseHighscoreText;

    public TextMesh maxNumberPlayPanel;

    public TextMesh highScorePlayPanel;

    public Transform board;

    public Tile tile;

    public TextMesh mainMaxNumberText;

    public TextMesh mainHighscoreText;

    /// <summary>
    /// Indexed by the number of tiles a move consumes; index 0 is the rejected-move sound. On a
    /// 5-wide board a move consumes at most 4 tiles (the selected one plus up to 3 between), so
    /// indices 0 to 4 are used.
    /// </summary>
    public AudioClip[] soundArray;

    public SpriteRenderer soundButtonRenderer;

    public Sprite soundOnSprite;

    public Sprite soundOffSprite;

    public AudioSource sound;

    /// <summary>
    /// Gate for tile input. It is false while a board is built or loaded or a move animates, and is
    /// set again by loadLevel, buildLevel or checkCondition.
    /// </summary>
    private bool canPlay;

    /// <summary>
    /// Side length of the square board; tileArray's size and every board loop use it for both
    /// dimensions.
    /// </summary>
    private int rows = 5;

    /// <summary>
    /// Indexed [column, row]; row 0 is the top row because cells sit at y = -gap * row.
    /// </summary>
    private Tile[,] tileArray;

    /// <summary>
    /// First tile of a move; it is also the tile whose arrival ends the slide in moveAndDestroy.
    /// </summary>
    private Tile selectedTile;

    /// <summary>
    /// Target tile that absorbs the move and is upgraded.
    /// </summary>
    private Tile secondTile;

    /// <summary>
    /// Last tile the finger passed over while dragging; it becomes the target when the touch ends
    /// on the background.
    /// </summary>
    private Tile fingeredTile;

    /// <summary>
    /// Tiles currently highlighted along the drag path, kept so they can be unhighlighted when the
    /// path changes.
    /// </summary>
    private List<Tile> oldSelectedTileList = new List<Tile>();

    /// <summary>
    /// Distance between cell centres in the board's local space.
    /// </summary>
    private float gap = 1.0f;

    /// <summary>
    /// Tiles consumed by the pending move: the selected tile plus each tile strictly between it and
    /// the target, never the target itself.
    /// </summary>
    private List<Tile> tileList = new List<Tile>();

    /// <summary>
    /// Best score across games; it follows score live and is persisted by Save.
    /// </summary>
    private int highscore;

    /// <summary>
    /// Highest tile number ever reached, persisted by Save.
    /// </summary>
    private int maxNumber;

    /// <summary>
    /// 1 means the next press of play resumes the saved board; 0 means it builds a fresh one. lose
    /// sets it back to 0.
    /// </summary>
    private int loadBoard;

    /// <summary>
    /// Lowest number a new tile can get; spawns draw from generation to generation + 2.
    /// </summary>
    private int generation = 1;

    /// <summary>
    /// Tile number that, when a merge produces it, raises generation.
    /// </summary>
    private int newGenerationAt = 5;

    /// <summary>
    /// Amount newGenerationAt grows by at each generation step.
    /// </summary>
    private int generationGap = 3;

    /// <summary>
    /// Amount generation grows by, and also the upgrade given to tiles left below the new
    /// generation.
    /// </summary>
    private int generationFloor = 2;

    /// <summary>
    /// Highest number in the current game; WinDialog reacts when it equals 21.
    /// </summary>
    private int curMaxNumber = 3;

    /// <summary>
    /// Non-tile object under the touch when it began; it acts as a button only if the touch also
    /// ends on it.
    /// </summary>
    private GameObject gameObjectTouched;

    /// <summary>
    /// Result of the latest raycast in Update. The handlers read it instead of taking an argument,
    /// so they must run right after a successful raycast.
    /// </summary>
    private RaycastHit hit;

    /// <summary>
    /// Number of dropTile coroutines still running; moveTiles waits until it returns to zero.
    /// </summary>
    private int movingCounter;

    private int score;

    private int number;

    private Ray ray;

    private float rayCastLength = 500.0f;

    /// <summary>
    /// Target of the running move, kept so moveAndDestroy can call AboveAllOff after moveTiles has
    /// already cleared secondTile.
    /// </summary>
    private Tile tempTile;

    /// <summary>
    /// Becomes 1 once the win panel has shown in this game, so it shows only once; restart and play
    /// reset it to 0.
    /// </summary>
    private int hasWon;

    private bool soundOn = true;

    /// <summary>
    /// Blocks a second restart until buildLevel finishes and sets it back to true.
    /// </summary>
    private bool restartFlag = true;

    /// <summary>
    /// Product id queried and bought through the in-app billing plugin.
    /// </summary>
    private string purchase = "remove_ads";

    /// <summary>
    /// True while the pause window is shown or still animating out, so pause does not replay its
    /// enter animation.
    /// </summary>
    private bool pauseShow = false;

    /// <summary>
    /// 1 after the remove-ads product is recorded as bought; OnEnable turns any other loaded value
    /// into 0.
    /// </summary>
    public int adsPurchase;

    private string savePath = String.Empty;

    private string saveSoundPath = String.Empty;

    private string savePurchaseAdsPath = String.Empty;

    private SoundInfo soundInfo = new SoundInfo();

    private BoardTile boardTiles = new BoardTile();

    public string AdMobId;

    public string InAppKey;


    #region FacebookFields

    /// <summary>
    /// PNG bytes from the last TakeScreenshot, kept for uploadScreenshot for the rest of the
    /// session.
    /// </summary>
    private byte[] screenshot;


    public bool IncludeFeedProperties;

    public string FeedToId = string.Empty;

    /// <summary>
    /// Link, name, caption and description that CallFBFeed passes to FB.Feed.
    /// </summary>
    public string FeedLink = "http://wallpaperscraft.ru/image/3831/3840x2160.jpg?orig=3";

    public string FeedLinkName = "This is SPARTAA";

    public string FeedLinkCaption = "This is Caption";

    public string FeedLinkDescription = "This is description";

    public string FeedPicture = string.Empty;

    public string FeedMediaSource = string.Empty;

    public string FeedActionName = string.Empty;

    public string FeedActionLink = string.Empty;

    public string FeedReference = string.Empty;

    private Dictionary<string, string[]> FeedProperties = new Dictionary<string, string[]>();

    #endregion
    #endregion

    #region Methods

    private void OnEnable()
    {
        hasWon = 0;
        // The save paths sit under the persistent data folder and must be set before LoadSound,
        // SaveBoard or LoadBoard use them.
        savePath = Application.persistentDataPath + "/BoardTiles.dat";
        saveSoundPath = Application.persistentDataPath + "/SoundInfo.dat";
        savePurchaseAdsPath = Application.persistentDataPath + "/PurchaseAds.dat";
        // Load runs before the menu texts are filled so they show stored values.
        Load();

        if (adsPurchase != 1)
        {
            adsPurchase = 0;
        }

        FillMainMenu();
        UpdatePlayMaxScore(highscore.ToString(), maxNumber.ToString());

        // The ad and billing plugins are initialised before CreateBanner asks for a banner.
        InitAdMob();
        InitInApp();

        CreateBanner();
        LoadSound();
        // The grid is allocated here, before any play, load or restart can fill it.
        tileArray = new Tile[rows, rows];
    }

    private void Update()
    {
        // Mouse input is handled only in the editor, through the click-based clickHandler rather
        // than the touch handlers.
        if (Application.isEditor)
        {
            if (Input.GetMouseButtonDown(0))
            {
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit, rayCastLength))
                {
                    clickHandler();
                }
            }
        }

        // Escape pauses a running game and otherwise opens the quit prompt.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (canPlay)
            {
                pause();
            }
            else
            {
                quitWindow.SetActive(true);
            }
        }

        // Only the first touch is followed.
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    ray = Camera.main.ScreenPointToRay(touch.position);
                    if (Physics.Raycast(ray, out hit, rayCastLength))
                    {
                        beginTouchHandler();
                    }

                    break;
                case TouchPhase.Ended:
                    ray = Camera.main.ScreenPointToRay(touch.position);
                    if (Physics.Raycast(ray, out hit, rayCastLength))
                    {
                        endTouchHandler();
                    }

                    break;
                case TouchPhase.Moved:
                    // Drag highlighting runs only while a first tile is held.
                    if (canPlay)
                    {
                        if (selectedTile)
                        {
                            ray = Camera.main.ScreenPointToRay(touch.position);
                            if (Physics.Raycast(ray, out hit, rayCastLength))
                            {
                                moveTouchHandler();
                            }
                        }
                    }

                    break;
            }
        }
    }

    private void beginTouchHandler()
    {
        // A touch that starts on a tile during play selects it as the first tile. A touch that
        // starts on anything else records that object, so endTouchHandler can treat a press and a
        // release on it as a button press.
        if (hit.collider.gameObject.name == "Tile(Clone)" && canPlay)
        {
            selectedTile = hit.transform.GetComponent<Tile>();
            selectedTile.selected = true;
        }
        else
        {
            gameObjectTouched = hit.collider.gameObject;
        }
    }

    private void endTouchHandler()
    {
        // Drag highlights are cleared on every release.
        foreach (Tile t in oldSelectedTileList)
        {
            t.selected = false;
        }

        oldSelectedTileList.Clear();

        if (selectedTile && canPlay)
        {
            selectedTile.selected = false;

            // Releasing over the selected tile cancels it. Releasing over another tile makes that
            // tile the target, and releasing over the background uses the last tile dragged over.
            // On a non-tile hit GetComponent<Tile> gives null, so this comparison fails and the
            // checks below decide.
            if (selectedTile == hit.transform.GetComponent<Tile>())
            {
                selectedTile = null;
            }

            else if (hit.collider.gameObject.name == "Tile(Clone)")
            {
                secondTile = hit.transform.GetComponent<Tile>();
                checkForMove();
            }
            else if (fingeredTile && hit.collider.gameObject.name == "background")
            {
                secondTile = fingeredTile;
                checkForMove();
            }
            else
            {
                unacceptableMove();
            }
        }
        else if (gameObjectTouched && hit.collider.gameObject == gameObjectTouched)
        {
            // Reached only when the touch began and ended on the same non-tile object; the
            // object's name picks the action.
            switch (hit.collider.gameObject.name)
            {
                case "restart":
                    if (restartFlag)
                    {
                        restartFlag = false;
                        pauseShow = false;
                        hasWon = 0;
                        ShowBanner();
                        restart();
                    }

                    break;
                case "play":
                    // loadBoard 0 builds a new board after the menu's exit animation; 1 restores
                    // the saved board.
                    if (loadBoard == 0)
                    {
                        StartCoroutine("PlayCoroutine");
                        hasWon = 0;
                        loadBoard = 1;
                        ShowBanner();
                    }
                    else
                    {
                        // LoadBoard throws when the loaded board is null. The coroutine is then
                        // never started and loadBoard drops to 0, so the next press of play builds
                        // a new board.
                        try
                        {
                            if (loadBoard == 1)
                            {
                                LoadBoard();

                                StartCoroutine("LoadBoardCoroutine");
                                // Adding 0 refreshes the score text and its font size with the
                                // loaded score.
                                updateScore(0);
                                ShowBanner();
                            }
                        }
                        catch
                        {
                            loadBoard = 0;
                        }
                    }

                    break;
                case "soundButton":
                    switchSound();
                    break;
                case "facebook":
                    StartCoroutine("facebookSDK");
                    Debug.Log("FaceBook");
                    break;
                case "yesQuitButton":
                    Application.Quit();
                    break;
                case "noQuitButton":
                    quitWindow.SetActive(false);
                    break;
                case "twitter":
                    TweetIt("My score is " + highscore + " with max number " + maxNumber + "!!!" + "  \n  #elbevex #onetwothree", string.Empty, "MeltaZo");
                    break;
                case "howtoplay":
                    tutorial();
                    break;
                case "TutorialWindow":
                    tutorial();
                    break;
                case "exit":
                    quitWindow.SetActive(true);
                    break;
                case "pauseButton":
                    if (canPlay)
                    {
                        HideBanner();
                        pause();
                        
                    }

                    break;
                case "continue":
                    ShowBanner();
                    // canPlay is restored at once while unPause plays the exit animation.
                    StartCoroutine(unPause());
                    canPlay = true;
                    break;
                    case "removeAds":
                    PurchaseAds();
                    break;
                case "winContiniue":
                    WinPanelOff();
                    break;
            }
        }

        // Cleared so a later release on the same object needs a new begin before it counts as a
        // press.
        gameObjectTouched = null;
    }

    private void moveTouchHandler()
    {
        // Back on the selected tile, the drag path is empty.
        if (hit.collider.gameObject == selectedTile.gameObject)
        {
            foreach (Tile t in oldSelectedTileList)
            {
                t.selected = false;
            }

            oldSelectedTileList.Clear();
        }
        else if (hit.collider.gameObject.name == "Tile(Clone)")
        {
            // The path runs from the cell next to the selected tile up to and including the
            // fingered tile. Example: selected at column 1 and fingered at column 4 of the same
            // row give columns 2, 3 and 4.
            fingeredTile = hit.transform.GetComponent<Tile>();
            List<Tile> tList = new List<Tile>();

            if (selectedTile.row == fingeredTile.row)
            {
                int tempColumn = selectedTile.column;
                if (selectedTile.column > fingeredTile.column)
                {
                    tempColumn--;

                    while (tempColumn >= fingeredTile.column)
                    {
                        tList.Add(tileArray[tempColumn, selectedTile.row]);
                        tempColumn--;
                    }
                }
                else
                {
                    tempColumn++;
                    while (tempColumn <= fingeredTile.column)
                    {
                        tList.Add(tileArray[tempColumn, selectedTile.row]);
                        tempColumn++;
                    }
                }

                // Only tiles that left the path are unhighlighted before the new path is
                // highlighted and stored.
                foreach (Tile t in oldSelectedTileList)
                {
                    if (!tList.Contains(t))
                    {
                        t.selected = false;
                    }
                }

                foreach (Tile t in tList)
                {
                    t.selected = true;
                }

                oldSelectedTileList.Clear();
                oldSelectedTileList.AddRange(tList);
            }
            else if (selectedTile.column == fingeredTile.column)
            {
                // Same as the row case, walking along rows inside the selected tile's column.
                int tempRow = selectedTile.row;
                if (selectedTile.row > fingeredTile.row)
                {
                    tempRow--;

                    while (tempRow >= fingeredTile.row)
                    {
                        tList.Add(tileArray[selectedTile.column, tempRow]);
                        tempRow--;
                    }
                }
                else
                {
                    tempRow++;
                    while (tempRow <= fingeredTile.row)
                    {
                        tList.Add(tileArray[selectedTile.column, tempRow]);
                        tempRow++;
                    }
                }

                foreach (Tile t in oldSelectedTileList)
                {
                    if (!tList.Contains(t))
                    {
                        t.selected = false;
                    }
                }

                foreach (Tile t in tList)
                {
                    t.selected = true;
                }

                oldSelectedTileList.Clear();
                oldSelectedTileList.AddRange(tList);
            }
            else
            {
                // A tile not in line with the selected one clears the path, but fingeredTile still
                // holds it.
                foreach (Tile t in oldSelectedTileList)
                {
                    t.selected = false;
                }

                oldSelectedTileList.Clear();
            }
        }
    }

    public IEnumerator loadLevel()
    {
        // Input is blocked until every tile is placed.
        canPlay = false;

        for (int j = 0; j < rows; j++)
        {
            for (int i = 0; i < rows; i++)
            {
                // Tiles are created row by row from the top, with numbers read from the
                // deserialized boardTiles. One tile per 0.05 s makes the 25 tiles take about 1.25
                // s.
                tileArray[i, j] = Instantiate(tile);
                tileArray[i, j].transform.parent = board.transform;
                tileArray[i, j].setNumber(boardTiles.tileArray[i, j].number);
                tileArray[i, j].row = j;
                tileArray[i, j].column = i;
                tileArray[i, j].transform.localPosition = new Vector3(gap * i, -1f * gap * j, 0f);

                yield return new WaitForSeconds(0.05f);
            }
        }

        canPlay = true;
    }

    public IEnumerator buildLevel()
    {
        canPlay = false;
        // Subtracting the current score through updateScore zeroes it and refreshes the display.
        updateScore(-score);
        generation = 1;
        // With generation 1, new tiles draw 1 to 3, because Random.Range excludes its int upper
        // bound. The first generation step comes when a merge produces 8.
        newGenerationAt = 8;

        for (int j = 0; j < rows; j++)
        {
            for (int i = 0; i < rows; i++)
            {
                tileArray[i, j] = Instantiate(tile);
                tileArray[i, j].transform.parent = board.transform;
                tileArray[i, j].setNumber(UnityEngine.Random.Range(generation, generation + 3));
                tileArray[i, j].row = j;
                tileArray[i, j].column = i;
                tileArray[i, j].transform.localPosition = new Vector3(gap * i, -1f * gap * j, 0f);
                yield return new WaitForSeconds(0.05f);
            }
        }

        // 3 is the highest number a fresh board can hold.
        curMaxNumber = 3;

        // The new board and counters are persisted right away so the game can be resumed;
        // restartFlag is re-armed only after that.
        Save();
        SaveWonInfo();
        SaveBoard();
        canPlay = true;
        restartFlag = true;
        mainWindow.SetActive(false);
        Debug.Log(mainWindow);
    }

    private IEnumerator LoadBoardCoroutine()
    {
        mainWindow.GetComponent<Animator>().SetTrigger("exit");
        // The 1 s wait lets the main menu's exit animation play before the tiles appear.
        yield return new WaitForSeconds(1f);
        StartCoroutine("loadLevel");
    }

    private void switchSound()
    {
        soundOn = !soundOn;
        soundInfo.soundOn = soundOn;
        // The setting is written at once, so a toggle survives a restart.
        SaveSound();

        if (soundOn)
        {
            soundButtonRenderer.sprite = soundOnSprite;
        }
        else
        {
            soundButtonRenderer.sprite = soundOffSprite;
        }
    }

    private void clickHandler()
    {
        // Editor version of the touch handlers. The first click on a tile selects it, a second
        // click on the same tile deselects it, and a click on another tile tries the move.
        // Non-tile objects act on the click itself, with no press-and-release match.
        if (hit.collider.gameObject.name == "Tile(Clone)" && canPlay)
        {
            if (selectedTile)
            {
                if (selectedTile == hit.transform.GetComponent<Tile>())
                {
                    selectedTile.selected = false;
                    selectedTile = null;
                }
                else
                {
                    secondTile = hit.transform.GetComponent<Tile>();
                    checkForMove();
                }
            }
            else
            {
                selectedTile = hit.transform.GetComponent<Tile>();
                selectedTile.selected = true;
            }
        }
        else
        {
            switch (hit.collider.gameObject.name)
            {
                case "restart":
                    if (restartFlag)
                    {
                        restartFlag = false;
                        pauseShow = false;
                        hasWon = 0;
                        restart();
                    }

                    break;
                case "play":
                    if (loadBoard == 0)
                    {
                        StartCoroutine("PlayCoroutine");
                        hasWon = 0;
                        loadBoard = 1;
                    }
                    else
                    {
                        try
                        {
                            if (loadBoard == 1)
                            {
                                LoadBoard();

                                StartCoroutine("LoadBoardCoroutine");
                                updateScore(0);
                            }
                        }
                        catch
                        {
                            loadBoard = 0;
                        }
                    }

                    break;
                case "soundButton":
                    switchSound();
                    break;
                case "facebook":
                    StartCoroutine("facebookSDK");
                    Debug.Log("FaceBook");
                    break;
                case "yesQuitButton":
                    Application.Quit();
                    break;
                case "noQuitButton":
                    quitWindow.SetActive(false);
                    break;
                case "twitter":
                    TweetIt("My score is " + highscore + " with max number " + maxNumber + "!!!" + " + \n + #elbevex #onetwothree", string.Empty, "MeltaZo");
                    break;
                case "howtoplay":
                    tutorial();
                    break;
                case "TutorialWindow":
                    tutorial();
                    break;
                case "exit":
                    quitWindow.SetActive(true);
                    break;
                case "pauseButton":
                    Debug.Log("pause");
                    if (canPlay)
                    {
                        pause();
                    }

                    break;
                case "continue":
                    StartCoroutine(unPause());
                    canPlay = true;
                    break;
                case "removeAds":
                    break;
                case "winContiniue":
                    WinPanelOff();
                    break;
            }
        }
    }

    public void tutorial()
    {
        // Toggles the tutorial window; both the help button and the window itself call it.
        tutorialWindow.SetActive(!tutorialWindow.activeSelf);
    }

    private IEnumerator PlayCoroutine()
    {
        mainWindow.GetComponent<Animator>().SetTrigger("exit");
        // Same wait as LoadBoardCoroutine, here before building a fresh board.
        yield return new WaitForSeconds(1f);
        StartCoroutine("buildLevel");
    }

    public void pause()
    {
        // pauseShow keeps a second Escape or button press from replaying the enter animation.
        if (!pauseShow)
        {
            pauseShow = true;
            pauseWindow.SetActive(true);
            pauseWindow.GetComponent<Animator>().SetTrigger("enter");
        }
    }

    public IEnumerator unPause()
    {
        pauseWindow.GetComponent<Animator>().SetTrigger("exit");
        // pauseShow is cleared only after 0.8 s, so pause stays blocked while the window animates
        // out.
        yield return new WaitForSeconds(0.8f);
        pauseShow = false;
    }
    
    private void restart()
    {
        canPlay = false;
        hasWon = 0;
        loadBoard = 1;
        loseWindow.SetActive(false);

        // Cells can be null, for example before the first board is built, hence the check.
        foreach (Tile t in tileArray)
        {
            if (t != null)
            {
                Destroy(t.gameObject);
            }
        }

        // The window's local position is the test for whether the pause window is on screen.
        if (pauseWindow.transform.localPosition == Vector3.zero)
        {
            pauseWindow.GetComponent<Animator>().SetTrigger("exit");
        }

        // buildLevel re-arms restartFlag when it finishes.
        StartCoroutine("buildLevel");    
    }

    private void checkForMove()
    {
        // A move needs equal numbers at both ends, the two tiles on one row or column, and each
        // tile strictly between them equal to that number too. Example: for 2, 2, 2 in columns 0
        // to 2 with selection at 0 and target at 2, tileList gets columns 0 and 1 and the move
        // passes; 2, 3, 2 fails at column 1.
        if (selectedTile.number == secondTile.number)
        {
            if (selectedTile.row == secondTile.row || selectedTile.column == secondTile.column)
            {
                // The selected tile goes in first. On a mismatch, unacceptableMove clears the
                // partial list.
                tileList.Add(selectedTile);
                if (selectedTile.row == secondTile.row)
                {
                    int tempColumn = selectedTile.column;
                    if (selectedTile.column > secondTile.column)
                    {
                        tempColumn--;
                        // Walks toward the target and stops before it, so adjacent tiles skip the
                        // loop and move directly.
                        while (tempColumn > secondTile.column)
                        {
                            if (tileArray[tempColumn, selectedTile.row].number != selectedTile.number)
                            {
                                unacceptableMove();
                                return;
                            }

                            tileList.Add(tileArray[tempColumn, selectedTile.row]);

                            tempColumn--;
                        }

                        Move();
                    }
                    else
                    {
                        tempColumn++;
                        while (tempColumn < secondTile.column)
                        {
                            if (tileArray[tempColumn, selectedTile.row].number != selectedTile.number)
                            {
                                unacceptableMove();
                                return;
                            }

                            tileList.Add(tileArray[tempColumn, selectedTile.row]);

                            tempColumn++;
                        }

                        Move();
                    }
                }
                else
                {
                    int tempRow = selectedTile.row;
                    if (selectedTile.row > secondTile.row)
                    {
                        tempRow--;
                        while (tempRow > secondTile.row)
                        {
                            if (tileArray[selectedTile.column, tempRow].number != selectedTile.number)
                            {
                                unacceptableMove();
                                return;
                            }

                            tileList.Add(tileArray[selectedTile.column, tempRow]);

                            tempRow--;
                        }

                        Move();
                    }
                    else
                    {
                        tempRow++;
                        while (tempRow < secondTile.row)
                        {
                            if (tileArray[selectedTile.column, tempRow].number != selectedTile.number)
                            {
                                unacceptableMove();
                                return;
                            }

                            tileList.Add(tileArray[selectedTile.column, tempRow]);

                            tempRow++;
                        }

                        Move();
                    }
                }
            }
            else
            {
                unacceptableMove();
            }
        }
        else
        {
            unacceptableMove();
        }
    }

    private void Move()
    {
        // Input stays blocked until checkCondition finds a possible move.
        canPlay = false;
        StartCoroutine("moveTiles");
    }

    private IEnumerator moveAndDestroy(List<Tile> _tileList, Tile _secondTile, Tile _selectedTile)
    {
        // The list is copied because moveTiles clears tileList while these tiles are still
        // sliding.
        List<Tile> listToMove = new List<Tile>();
        listToMove.AddRange(_tileList);
        Vector3 destinationPoint = _secondTile.transform.position;
        // The selected tile is the farthest from the destination and all tiles move at one speed,
        // so once it arrives every other tile has arrived as well.
        Tile longestTile = _selectedTile;
        while (longestTile.transform.position != destinationPoint)
        {
            foreach (Tile t in listToMove)
            {
                t.transform.position = Vector3.MoveTowards(t.transform.position, destinationPoint, Time.deltaTime * 8f);
            }

            yield return null;
        }

        foreach (Tile t in listToMove)
        {
            Destroy(t.gameObject);
        }

        tempTile.AboveAllOff();
    }

    private IEnumerator moveTiles()
    {
        tempTile = secondTile;
        // The target is raised while the consumed tiles slide onto it; moveAndDestroy lowers it
        // again.
        tempTile.AboveAllOn();
        // The clip index equals the number of consumed tiles.
        sound.clip = soundArray[tileList.Count];
        playSound();
        // Points use the target's number before its upgrade, doubled per consumed tile. Example:
        // three 4s in a row, two of them consumed, give 4 * 2^2 = 16.
        float points = secondTile.number * Mathf.Pow(2, tileList.Count);
        updateScore((int)points);
        StartCoroutine(moveAndDestroy(tileList, secondTile, selectedTile));
        // One frame passes before the target is upgraded.
        yield return null;

        secondTile.upgrade(1);
        if (secondTile.number > curMaxNumber)
        {
            curMaxNumber = secondTile.number;
        }

        // WinDialog checks curMaxNumber, so it must run after the update above.
        WinDialog();

        if (secondTile.number > maxNumber)
        {
            maxNumber = secondTile.number;
            UpdatePlayMaxScore(highscore.ToString(), maxNumber.ToString());
        }

        // When the selected tile is below the target in the same column, the consumed cells lie
        // under the target. They get fresh tiles in place, so nothing drops.
        if (selectedTile.row > secondTile.row)
        {
            foreach (Tile t in tileList)
            {
                int i = t.column;
                int j = t.row;
                tileArray[i, j] = Instantiate(tile);
                tileArray[i, j].transform.parent = board.transform;
                tileArray[i, j].setNumber(UnityEngine.Random.Range(generation, generation + 3));
                tileArray[i, j].row = j;
                tileArray[i, j].column = i;
                tileArray[i, j].transform.localPosition = new Vector3(gap * i, -1f * gap * j, 0f);
            }
        }
        else
        {
            yield return null;
            int i;
            int j;
            // Otherwise each column settles from the bottom up. A null or consumed cell takes the
            // tile above it, and the top cell gets a new tile placed above the board at y =
            // numberInTop * gap, stacking upward from 2. Passes repeat, one per frame, until a
            // full pass finds no null or consumed cell.
            for (i = rows - 1; i >= 0; i--)
            {
                bool repeat = true;
                int numberInTop = 2;
                while (repeat)
                {
                    repeat = false;
                    for (j = rows - 1; j >= 0; j--)
                    {
                        // Example: with only row 4 consumed, one pass shifts rows 3 to 0 down by
                        // one and spawns a new row 0 tile; the next pass finds nothing and ends.
                        if (tileArray[i, j] == null || tileList.Contains(tileArray[i, j]))
                        {
                            repeat = true;
                            if (j == 0)
                            {
                                tileArray[i, j] = Instantiate(tile);
                                tileArray[i, j].transform.parent = board.transform;
                                tileArray[i, j].setNumber(UnityEngine.Random.Range(generation, generation + 3));

                                tileArray[i, j].row = j;
                                tileArray[i, j].column = i;
                                tileArray[i, j].transform.localPosition = new Vector3(gap * i, numberInTop * gap, 0f);
                                tileArray[i, j].GetComponent<Animator>().Play("idle");
                                numberInTop++;
                            }
                            else if (tileArray[i, j - 1] != null)
                            {
                                // The consumed tile's reference is overwritten here;
                                // moveAndDestroy destroys its GameObject.
                                tileArray[i, j] = tileArray[i, j - 1];
                                tileArray[i, j - 1] = null;
                                tileArray[i, j].row = j;
                            }
                        }
                    }

                    yield return null;
                }
            }

            yield return null;
            // Each tile away from its grid cell, new or shifted, gets its own drop coroutine and
            // is counted in movingCounter.
            foreach (Tile t in tileArray)
            {
                Vector3 destination = new Vector3(gap * t.column, -1f * gap * t.row, 0f);
                if (t.transform.localPosition != destination)
                {
                    movingCounter++;
                    StartCoroutine(dropTile(t, destination));
                }
            }
        }

        // Both refill branches join here; the in-place branch starts no drops, so this loop ends
        // at once.
        while (movingCounter > 0)
        {
            yield return null;
        }

        // Generation step. Example: with generation 1 and newGenerationAt 8, a merge producing 8
        // moves spawns to 3 to 5, sets the next step at 11 and upgrades each 1 or 2 on the board
        // by 2.
        if (secondTile.number == newGenerationAt)
        {
            generation += generationFloor;
            newGenerationAt += generationGap;
            foreach (Tile t in tileArray)
            {
                if (t.number < generation)
                {
                    t.upgrade(generationFloor);
                    t.GetComponent<Animator>().SetTrigger("RecomputeTile");
                }
            }
        }

        // Move state is cleared before checkCondition decides whether play continues.
        selectedTile = null;
        secondTile = null;
        fingeredTile = null;
        tileList.Clear();
        yield return null;
        StartCoroutine("checkCondition");
    }

    private IEnumerator checkCondition()
    {
        // Scans each 2×2 block for an orthogonally adjacent equal pair, which together covers
        // every adjacent pair on the board. A legal move needs the selected tile's neighbour
        // toward the target to match it, so such a pair exists exactly when a move is possible.
        for (int j = 0; j < rows - 1; j++)
        {
            for (int i = 0; i < rows - 1; i++)
            {
                if (tileArray[i, j].number == tileArray[i + 1, j].number ||
                    tileArray[i, j].number == tileArray[i, j + 1].number ||
                    tileArray[i + 1, j + 1].number == tileArray[i + 1, j].number ||
                    tileArray[i + 1, j + 1].number == tileArray[i, j + 1].number)
                {
                    // Play continues and the board is saved so it can be resumed.
                    canPlay = true;
                    Save();
                    ComputeHighScore();
                    SaveBoard();
                    yield break;
                }
            }
        }

        // No pair anywhere: after a 1 s pause the game is lost.
        yield return new WaitForSeconds(1f);
        lose();
    }

    private void lose()
    {
        // The next press of play builds a fresh board instead of loading this one; Save below
        // persists that.
        loadBoard = 0;

        foreach (Tile t in tileArray)
        {
            Destroy(t.gameObject);
        }

        ComputeHighScore();

        finalScore.text = score.ToString();

        loseHighscoreText.text = highscore.ToString();

        loseMaxNumberText.text = maxNumber.ToString();

        // The font shrinks with the digit count so long highscores fit: 5 digits give 80 and 9
        // give 46. Below 5 digits it is 90, and 10 digits keep the current size.
        if (highscore.ToString().Length >= 5)
        {
            switch (highscore.ToString().Length)
            {
                case 5:
                    loseHighscoreText.fontSize = 80;
                    break;
                case 6:
                    loseHighscoreText.fontSize = 70;
                    break;
                case 7:
                    loseHighscoreText.fontSize = 61;
                    break;
                case 8:
                    loseHighscoreText.fontSize = 52;
                    break;
                case 9:
                    loseHighscoreText.fontSize = 46;
                    break;
            }
        }
        else
        {
            loseHighscoreText.fontSize = 90;
        }

        loseWindow.SetActive(true);

        Save();
        // The capture waits for the end of the frame, so it reads the screen with the lose window
        // shown.
        StartCoroutine("TakeScreenshot");
    }

    private void WinDialog()
    {
        // Fires once per game, when the highest number reaches exactly 21. hasWon is persisted, so
        // a resumed board does not show the panel again.
        if (curMaxNumber == 21 && hasWon == 0)
        {
            canPlay = false;
            hasWon = 1;
            SaveWonInfo();
            WinPanelOn();
        }
    }

    private IEnumerator dropTile(Tile t, Vector3 destination)
    {
        while (t.transform.localPosition != destination)
        {
            t.transform.localPosition = Vector3.MoveTowards(t.transform.localPosition, destination, Time.deltaTime * dropSpeed);
            yield return null;
        }

        // Each finished drop decrements the counter that moveTiles waits on.
        movingCounter--;
    }

    private void unacceptableMove()
    {
        Debug.Log("unacceptableMove");
        // All move state is cleared so the next touch starts a new selection; clip 0 is the
        // rejection sound.
        selectedTile = null;
        secondTile = null;
        fingeredTile = null;
        tileList.Clear();
        sound.clip = soundArray[0];
        playSound();
    }

    private void playSound()
    {
        if (soundOn)
        {
            sound.Play();
        }
    }

    private void updateScore(int points)
    {
        score += points;
        // The highscore follows the score right away, so the play panel shows it live.
        ComputeHighScore();
        UpdatePlayMaxScore(highscore.ToString(), maxNumber.ToString());

        // Only lengths 5 to 9 change the size; other lengths keep the size currently set.
        switch (score.ToString().Length)
        {
            case 5:
                scoreBoard.fontSize = 100;
                break;
            case 6:
                scoreBoard.fontSize = 85;
                break;

            case 7:
                scoreBoard.fontSize = 73;
                break;
            case 8:
                scoreBoard.fontSize = 65;
                break;
            case 9:
                scoreBoard.fontSize = 55;
                break;
        }

        scoreBoard.text = score.ToString();
    }

    private void ComputeHighScore()
    {
        if (score > highscore)
        {
            highscore = score;
        }
    }

    private void WinPanelOn()
    {
        winPanel.SetActive(true);
        winPanel.GetComponent<Animator>().SetTrigger("Win");
    }

    private void WinPanelOff()
    {
        winPanel.GetComponent<Animator>().SetTrigger("WinOff");
    }

    private void Load()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key. A first run therefore starts with
        // loadBoard 0 and builds a new board, and buildLevel then sets the generation values.
        maxNumber = PlayerPrefs.GetInt("MaxNumber");
        highscore = PlayerPrefs.GetInt("MaxScore");
        loadBoard = PlayerPrefs.GetInt("LoadBoard");
        generation = PlayerPrefs.GetInt("Generation");
        newGenerationAt = PlayerPrefs.GetInt("GenerationAt");
        score = PlayerPrefs.GetInt("Score");
        adsPurchase = PlayerPrefs.GetInt("purchase");
        curMaxNumber = PlayerPrefs.GetInt("curMaxNumber");
        hasWon = PlayerPrefs.GetInt("hasWon");
    }

    private void Save()
    {
        // hasWon and the purchase flag are written separately, by SaveWonInfo and SavePurchaseAds.
        PlayerPrefs.SetInt("MaxNumber", maxNumber);
        PlayerPrefs.SetInt("MaxScore", highscore);
        PlayerPrefs.SetInt("LoadBoard", loadBoard);
        PlayerPrefs.SetInt("Generation", generation);
        PlayerPrefs.SetInt("GenerationAt", newGenerationAt);
        PlayerPrefs.SetInt("Score", score);
        PlayerPrefs.SetInt("curMaxNumber", curMaxNumber);
    }

    private void SaveSound()
    {
        BinarySaver.Save(soundInfo, saveSoundPath);
    }

    private void LoadSound()
    {
        try
        {
            SoundInfo savedSoundInfo = (SoundInfo)BinarySaver.Load(saveSoundPath);
            // The saved flag is inverted and then flipped back by switchSound, so soundOn ends at
            // the saved value and the button sprite matches it. If loading throws, the default of
            // sound on remains.
            soundOn = !savedSoundInfo.soundOn;
            switchSound();
        }
        catch
        {
        }
    }

    public void SavePurchaseAds()
    {
        // Once recorded, CreateBanner and ShowBanner skip the banner.
        adsPurchase = 1;
        PlayerPrefs.SetInt("purchase", 1);
    }

    private void SaveWonInfo()
    {
        PlayerPrefs.SetInt("hasWon", hasWon);
    }

    private void SaveBoard()
    {
        // SetTiles stores the grid in boardTiles, which is then written to savePath, the file
        // LoadBoard reads.
        boardTiles.SetTiles(tileArray);
        BinarySaver.Save(boardTiles, savePath);
    }

    private void LoadBoard()
    {
        boardTiles = (BoardTile)BinarySaver.Load(savePath);
        // A null result becomes an exception so the caller's catch resets loadBoard to 0.
        if (boardTiles == null)
        {
            throw new NullReferenceException();
        }
    }

    private void InitAdMob()
    {
        AdMobAndroid.init(AdMobId);
    }

    private void InitInApp()
    {
        GoogleIAB.init(InAppKey);
        GoogleIAB.queryInventory(new string[] { purchase });
    }

    private void PurchaseAds()
    {
        GoogleIAB.purchaseProduct(purchase);
    }

    private void CreateBanner()
    {
        // The banner is created hidden; ShowBanner reveals it when play starts, and the touch
        // pause button hides it.
        if (adsPurchase!=1)
        {
            AdMobAndroid.createBanner(AdMobAndroidAd.smartBanner, AdMobAdPlacement.BottomCenter);
            HideBanner();
        }
    }

    public void DestroyBanner()
    {
        AdMobAndroid.destroyBanner();
    }

    public void HideBanner()
    {
        AdMobAndroid.hideBanner(true);
    }

    private void ShowBanner()
    {
        if (adsPurchase != 1)
        {
            AdMobAndroid.hideBanner(false);
        }
    }

    private void FillMainMenu()
    {
        mainHighscoreText.text = highscore.ToString();
        mainMaxNumberText.text = maxNumber.ToString();

        // Highscores of 5 digits or fewer keep the size set in the scene.
        switch (highscore.ToString().Length)
        {
            case 6:
                mainHighscoreText.fontSize = 70;
                break;
            case 7:
                mainHighscoreText.fontSize = 60;
                break;
            case 8:
                mainHighscoreText.fontSize = 54;
                break;
            case 9:
                mainHighscoreText.fontSize = 47;
                break;
        }
    }

    private void UpdatePlayMaxScore(string highScore, string maxNumber)
    {
        highScorePlayPanel.text = highScore;
        maxNumberPlayPanel.text = maxNumber;

        // The size is taken from the highscore field's digit count; only 8 and 9 digits change it.
        switch (highscore.ToString().Length)
        {
            case 8:
                highScorePlayPanel.fontSize = 90;
                break;
            case 9:
                highScorePlayPanel.fontSize = 80;
                break;
        }

    }

    private void TweetIt(string text, string url, string related, string lang = "en")
    {
        Application.OpenURL(
            Address + "?text=" + WWW.EscapeURL(text) +
            "&url=" + WWW.EscapeURL(url) +
            "&related=" + WWW.EscapeURL(related) +
            "&lang=" + WWW.EscapeURL(lang));
    }

    // direct facebook share!
    public static void FacebookShare(string link, string pictureLink, string name, string caption, string description, string redirectUri)
    {
        Application.OpenURL(
            ShareUrl + "?app_id=" + AppId +
            "&link=" + WWW.EscapeURL(link) +
            "&picture=" + WWW.EscapeURL(pictureLink) +
            "&name=" + WWW.EscapeURL(name) +
            "&caption=" + WWW.EscapeURL(caption) +
            "&description=" + WWW.EscapeURL(description) +
            "&redirect_uri=" + WWW.EscapeURL(redirectUri));
    }

    private void facebookSDK()
    {
        // Init's callback uploads right away for a logged-in user or asks for login first;
        // OnHideUnity only logs.
        FB.Init(OnInitComplete, OnHideUnity);
    }

    private void OnInitComplete()
    {
        Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
        if (FB.IsLoggedIn)
        {
            uploadScreenshot();
        }
        else
        {
            CallFBLogin();
        }
    }

    private void CallFBLogin()
    {
        FB.Login("email,publish_actions", LoginCallback);
    }

    private void LoginCallback(FBResult result)
    {
        // An error or an unfinished login both end in logout; only a successful login goes on to
        // the upload.
        if (result.Error != null)
        {
            FB.Logout();
        }
        else if (!FB.IsLoggedIn)
        {
            FB.Logout();
        }
        else
        {
            uploadScreenshot();
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        Debug.Log("Is game showing? " + isGameShown);
    }

    private void CallFBFeed()
    {
        // Posts a feed story built from the Feed link fields and leaves every other field empty.
        FB.Feed(
            toId: string.Empty,
            link: FeedLink,
            linkName: FeedLinkName,
            linkCaption: FeedLinkCaption,
            linkDescription: FeedLinkDescription,
            picture: string.Empty,
            mediaSource: string.Empty,
            actionName: string.Empty,
            actionLink: string.Empty,
            reference: string.Empty,
            properties: null,
            callback: Callback);
    }

    protected void Callback(FBResult result)
    {
    }
    
    private IEnumerator TakeScreenshot()
    {
        // ReadPixels must run after rendering, hence the wait for the end of the frame.
        yield return new WaitForEndOfFrame();

        var width = Screen.width;
        var height = Screen.height;
        var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        screenshot = tex.EncodeToPNG();
        // The texture is released once its PNG bytes are kept.
        Destroy(tex);
    }

    /// <summary>
    /// Posts the PNG captured at the last loss. If no loss has happened yet in this session, the
    /// current screen is captured first.
    /// </summary>
    private void uploadScreenshot()
    {
        if (screenshot == null)
        {
            StartCoroutine(uploadAfterScreenshot());
            return;
        }

        var wwwForm = new WWWForm();
        wwwForm.AddBinaryData("image", screenshot, "InteractiveConsole.png");
        wwwForm.AddField("message", "Hey! Try to beat my highscore in OneTwoThree and visit our group! \n Visit our group to watch for updates! https://community.example/groups/game-group");

        FB.API("me/photos", HttpMethod.POST, Callback, wwwForm);
    }

    private IEnumerator uploadAfterScreenshot()
    {
        // TakeScreenshot is stepped inline and each of its yields is passed on, so the
        // end-of-frame wait still takes effect. Afterwards screenshot is set and uploadScreenshot
        // goes on to the upload.
        IEnumerator capture = TakeScreenshot();
        while (capture.MoveNext())
        {
            yield return capture.Current;
        }

        uploadScreenshot();
    }

    #endregion
}

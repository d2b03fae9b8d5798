/*
 * Runs one play session of a block-placing puzzle. It sets up the board and the block list, either
 * from saved progress or fresh. It moves single-touch drags of blocks onto the board or into a
 * magic hat, adds score, grants hats for each 1000 points and decides when the game is over. Start
 * picks per-mode resources and may resume progress. Update drives the countdown in Daily and Time
 * modes and the idle hint, and it hands each touch phase to TouchBegan, TouchMoved or TouchEnded.
 * A valid drop goes through Board.PlaceSelectedBlockInPosition and then SelectDragBlock, which
 * scores, saves progress and calls CheckGameOver. The static gameState and the two effect flags
 * gate Update, so pauses and animations freeze input and the timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Firebase.Analytics;

/// <summary>
/// Awake and OnEnable both store the running component in the static instance, so other classes
/// reach the live controller through it.
/// </summary>
public class GameController : MonoBehaviour
{
    /// <summary>
    /// None is -1, so CanRotate is 0, Classic 1 and Bomb 2; these integer values are part of the
    /// tutorial PlayerPrefs key built in Start.
    /// </summary>
    public enum GameMode
    {
        None = -1,
        CanRotate,
        Classic,
        Bomb,
        Hard,
        DoubleCross,
		DailyMode,
        TimeMode,
    }

    /// <summary>
    /// Update returns at once in Pause and in GameOver, so the timer, hints and touch input only
    /// run while Playing.
    /// </summary>
    public enum GameState
    {
        Playing,
        Pause,
        GameOver,
    }

    /// <summary>
    /// Static and read in Start, so it must be set before this scene starts; it picks the
    /// best-score field, the leaderboard key and the mode-specific setup.
    /// </summary>
    public static GameMode gameMode = GameMode.Classic;
    /// <summary>
    /// Set in Start from Board.matrixWidth minus VersionConfig.DELTA_SIZE and used to index the
    /// per-size leaderboard key arrays.
    /// </summary>
    public static int bestScoreIndex = 0;

    private GameData gameData;
    public static GameState gameState;
    private Bounds cameraBounds;
    private float admobHeight;
    public bool isTutorial;
    public int stepTutorial;
    public GameObject tutorialSquareBoard;
    /// <summary>
    /// The looping hand tween currently playing; it is killed before a new one starts and when the
    /// player grabs a block.
    /// </summary>
    private Sequence currentHandSequence;
    private GameObject tutorialBlock;

    /// <summary>
    /// Each continue offer works once per game: NoMovesAndAskToContinue checks these flags, and
    /// they are restored from saved progress and cleared by RestartGame.
    /// </summary>
    public bool didUseHat;
    public bool didWatchAd;

    public static GameController instance;
    public GameObject topPanel;
    public GameObject board;
    public GameObject boardUI;
    public GameObject blockList;
    public BlockList blockListMono;
    public GameObject blockPrefab;
    public GameObject magicHat;
    public GameObject hatBounds;
    public GameObject hatPosition;
    public GameObject magicWandParent;
    private Sequence seqMagicWand;

    public GameObject particleMagicHatApply;
    public GameObject particleMagicHatAdd;
    public Animator animationMagicHatHalo;
    public Animator animatorMagicHatUsed;

    public GameObject tutorialHand;
    public GameObject scoreboard;
    public Button[] buttonRotates;

    public Canvas canvasItems;
    private GameObject panelNumHatAdd;
    public Text textModeName;
    public Text textNumMagicHat;
    public Text textPointsAddPrefab;
    public Text textPointsAdd;
    public Text textPointsScored;
	private GameObject textPointsScoredParent;
    public ScoreLabel scoreLabel;
    public Text textBestScore;
	private GameObject textBestScoreParent;
    public ScoreLabel bestScoreLabel;

    public Canvas mainCanvas;
    public Canvas bombCanvas;

    public int pointsScored = 0;
    /// <summary>
    /// Score before the latest drop; it is the start value of the score counting animation.
    /// </summary>
    private int lastPointsScored;
    private int bestScore;
    private float pointsAnimDuration;
    /// <summary>
    /// How many 1000-point marks have already earned a hat. Start restores it as pointsScored /
    /// 1000, so a resumed game at 2350 points starts at 2 and does not re-award those hats.
    /// </summary>
    private int currentNumHatAdded = 0;
    private int numHatToAdd;

    /// <summary>
    /// Set by TouchBegan and cleared in TouchEnded; while it is non-null, PauseGame does nothing.
    /// </summary>
    public GameObject gameObjectToDrag = null;
    /// <summary>
    /// Becomes true only after the block moves more than 0.1 world units from where it was grabbed;
    /// a release while it is still false counts as a tap.
    /// </summary>
    private bool draggingMode = false;
    private Vector3 offset;
    /// <summary>
    /// Offset that lifts a dragged block above the finger; TouchBegan recomputes it from each
    /// block's height.
    /// </summary>
    private Vector3 deltaVector = new Vector3(0, 1, 0);
    private Vector3 v3Target;
    private Vector3 touchWorldPos;
    private Vector3 dragObjectOriginal;
    private Vector3 localScaleOriginal;
    private Vector3 posInBlockListOriginal;
    private Vector3 dragToPoint;
    /// <summary>
    /// (-1,-1,-1) means no board cell has been checked yet, so the first drag move always runs the
    /// placement check.
    /// </summary>
    private Vector3 currentTopLeftIndex = Vector3.one * -1;

    /// <summary>
    /// Seconds without a drag since the last touch; a hint appears once this reaches 1.
    /// </summary>
    private float hintTime;
    private GameObject blockHint;
    private Vector2 blockHintFillPos;
    /// <summary>
    /// Preview tiles from Board.RunHint; they are destroyed when the hint is dismissed or the game
    /// restarts.
    /// </summary>
    private List<GameObject> cloneTiles;
    private Vector3 blockHintScale = new Vector3(0, 0, 0);
    /// <summary>
    /// Rotation steps the hinted block needs to fit; a value above 0 also shows the rotate hint in
    /// the new rotate mode.
    /// </summary>
    private int nStepRotate;
    private bool isShowHint;

    private RaycastHit hit;

    public Board boardMono;

    public Button buttonChangeSkin;
    public GameObject canvasTutorialDoubleCrossPrefab;
    public GameObject canvasButtonDoubleCrossTutorial;
    public GameObject canvasPausePrefab;
    public GameObject canvasMagicHatShopPrefab;
    public GameObject canvasMagicHatTutorialPrefab;
    public GameObject canvasGameOverPrefab;
    public GameObject canvasGameOverUseHatPrefab;
    public GameObject canvasGameOverWatchVideoPrefab;
    public GameObject messageDailyModeRulePrefab;
    public GameObject messageDailyModeBeginPrefab;
    public GameObject messageDailyModeAllClearedPrefab;
    public GameObject messageDailyModeTimeUpPrefab;
    public GameObject messageDailyModeNoMovesPrefab;
    private GameObject canvasGameOver;
    public GameObject bombPrefab;

    public GameObject canvasTime;
    /// <summary>
    /// Seconds left in the timed modes; Update lowers it each frame while Playing.
    /// </summary>
    public float timeCountdown = 90;
    public Text textTime;

    public ParticleSystem particleSystemCombo;
    public Image comboMessage;
    public Sprite[] combo2Images;
    public Sprite[] combo3Images;
    public Sprite[] combo4Images;
    public Sprite[] combo5Images;
    private Sprite[][] comboImages;
    private AudioClip[][] comboSounds;

    public Text textTapRotate;
    public ParticleSystem particleClearBoard;
    public GameObject text1000;

    private GameProgress1010 currentProgress;
    public int duration;

    private Vector3 v3touch;

    /// <summary>
    /// Filled by the DoubleCross row and column checks during a drag and passed back to the block
    /// when its highlights are removed.
    /// </summary>
    private int[] rowsBlock;
    private int[] colsBlock;
    private bool canFill;
    public bool isRunningEffect;
    /// <summary>
    /// While true, Update skips hints and touches, so no block can be moved during the clear-board
    /// or hat-award animations.
    /// </summary>
    private bool isRunningAddMagicHatEffect;
    private Color currentBlockColor;
    private bool currentCanFill;
    private int numRows;
    private Tween moveTween;
    private GameObject selectedBlock;
    public int numCombo;
    private GameObject panelBoardCleared;
    /// <summary>
    /// Next whole second at which the clock tick plays; it starts at 10 and drops by one at each
    /// tick.
    /// </summary>
    private int tenCountdown = 10;

    void HandleTweenCallback()
    {

    }

    /// <summary>
    /// Daily and Time modes share the countdown, the ice tiles and the message flow, so most
    /// timed-mode branches go through this check.
    /// </summary>
    public static bool DailyOrTimeMode()
    {
        return gameMode == GameMode.TimeMode || gameMode == GameMode.DailyMode;
    }

    /// <summary>
    /// Caches the Board and BlockList components before Start, which uses them right away.
    /// </summary>
    void Awake()
    {
        instance = this;

        boardMono = board.GetComponent<Board>();
        blockListMono = blockList.GetComponent<BlockList>();
    }

    void OnEnable()
    {
        instance = this;
    }

    /// <summary>
    /// Order matters here. gameData and gameState must be set before the best score and texts are
    /// shown, and the board must exist before CheckGameOver or StartTimeMode run.
    /// </summary>
    void Start()
    {
        if (VersionConfig.USING_COLOR_BACKGROUND)
        {
            GameObject background = GameObject.Find("background");
            if (background)
            {
                background.SetActive(false);
            }

            // With coloured backgrounds the scene background object and the board UI are hidden,
            // and the theme comes from ThemeModeController.
            ThemeModeController.UpdateThemMode();
            boardUI.SetActive(false);
        }

		if (canvasPausePrefab == null)
		{
			canvasPausePrefab = Resources.Load<GameObject>("Prefab/CanvasPause");
		}

		if (canvasMagicHatShopPrefab == null)
		{
            // The hat shop falls back to the shared shop prefab held by GlobalServices, while the
            // other canvases load from Resources.
            canvasMagicHatShopPrefab = GlobalServices.shareInstance.canvasShopPrefab;
		}

		if (canvasGameOverPrefab == null)
		{
			canvasGameOverPrefab = Resources.Load<GameObject>("Prefab/CanvasGameOver");
		}

		if (canvasGameOverUseHatPrefab == null)
		{
			canvasGameOverUseHatPrefab = Resources.Load<GameObject>("Prefab/CanvasGameOverUseHat");
		}

		if (canvasGameOverWatchVideoPrefab == null)
		{
			canvasGameOverWatchVideoPrefab = Resources.Load<GameObject>("Prefab/CanvasGameOverWatchVideo");
		}

		if (canvasMagicHatTutorialPrefab == null)
		{
			canvasMagicHatTutorialPrefab = Resources.Load<GameObject>("Prefab/CanvasMagicHatTutorial");
		}

		// Parents are cached once here, before any mode-specific setup.
		textBestScoreParent = textBestScore.transform.parent.gameObject;
		textPointsScoredParent = textPointsScored.transform.parent.gameObject;

		// Timed modes load their own message prefabs from Resources and overwrite any that were
		// assigned in the inspector.
		if (DailyOrTimeMode())
		{
            messageDailyModeTimeUpPrefab = Resources.Load<GameObject>("Prefab/MessageDailyModeTimeUp");
            messageDailyModeNoMovesPrefab = Resources.Load<GameObject>("Prefab/MessageDailyModeNoMoves");
            messageDailyModeRulePrefab = Resources.Load<GameObject>("Prefab/MessageDailyModeRuleFW");
            messageDailyModeBeginPrefab = Resources.Load<GameObject>("Prefab/MessageDailyModeBeginFW");
            messageDailyModeAllClearedPrefab = Resources.Load<GameObject>("Prefab/MessageDailyModeAllClearedFW");
		} else if (gameMode == GameMode.DoubleCross)
		{
			if (buttonChangeSkin != null)
            {
				buttonChangeSkin.gameObject.SetActive(false);
            }

            magicHat.SetActive(false);
            canvasButtonDoubleCrossTutorial.SetActive(true);
			// With magicHat null, the later magicHat checks in the drag, drop and scoring code
			// skip hat drops and hat awards in this mode.
			magicHat = null;
		} else if (gameMode == GameMode.CanRotate)
        {
			if (textTapRotate)
			{
				textTapRotate.gameObject.SetActive(true);
			}
		}

        bestScoreIndex = Board.matrixWidth - VersionConfig.DELTA_SIZE;

        // The tutorial works on a fresh GameData with one hat, so it neither reads nor changes the
        // player's shared saved data.
        if (isTutorial)
        {
            gameData = new GameData();
            gameData.numMagicHat = 1;
        }
        else
        {
            gameData = GameData.GetSharedGamedata();
        }

        gameState = GameState.Playing;
        // The best score is cached once here and compared after each drop; SetBestScore only
        // raises the stored value.
        bestScore = GetBestScore();

        UpdateBestScoreText(bestScore);
        UpdateNumMagicHatText();

        boardMono.gameMode = gameMode;
        
        if(isTutorial)
        {
            InitTutorial();
            return;
        } else
        {
            // Progress saved for this mode restores board, bombs, blocks, score and the continue
            // flags. Without it a new game starts and is counted.
            GameProgress1010 progress = ProgressData.GetGameProgress1010(gameMode);
            if(progress != null)
            {
                boardMono.InitBoard(progress.matrix);
                boardMono.bombGenerateCount = progress.bombGenerateCount;
                blockListMono.RandomBlocks(progress.blockList);
                pointsScored = progress.pointsScored;
                currentNumHatAdded = pointsScored / 1000;

                didUseHat = progress.didUseHat;
                didWatchAd = progress.didWatchAd;

                UpdatePointsScoredText(false);
                // Runs right after a resume, in case the restored board and blocks already leave
                // no move.
                CheckGameOver();

                FirebaseTracker.ContinueGame(false, gameMode);
            }
            else
            {
                boardMono.InitBoard(null);
                blockListMono.RandomBlocks(null);

                GlobalServices.AddNumGames(1);
                FirebaseTracker.CountGamePlay();
                FirebaseTracker.NewGame(false, gameMode);
            }

            if (CanvasMainGame.instance != null)
            {
                CanvasMainGame.instance.InitProgressBarValue(pointsScored);
            }

            if(DailyOrTimeMode())
            {
                // The rule message and the random ices are only added for a new game; a resumed
                // timed game only shows the start message.
                StartTimeMode(progress == null);
            }
        }

        // For example, Bomb mode on a square board gives "ShowTutorial2False". The tutorial shows
        // only while the stored value is 1, and the key is then set to 0, so it appears once.
        string key = "ShowTutorial" + ((int)gameMode).ToString() + gameData.isHex.ToString();

        if (PlayerPrefs.GetInt(key) == 1)
        {
            if (gameMode == GameMode.DoubleCross)
            {
                ButtonTurorialDoubleCross();
            } else if (gameMode != GameMode.Classic && !DailyOrTimeMode())
            {
                Instantiate(GlobalServices.shareInstance.canvasTutorialPrefab);
            }
            PlayerPrefs.SetInt(key, 0);
        }

        // Tier 0 holds the sprites for a combo of 2 and tier 3 those for 5; ShowPointsScored
        // indexes it with numCombo - 2.
        if (comboMessage != null)
        {
            comboImages = new Sprite[][]
            {
                combo2Images, combo3Images, combo4Images, combo5Images
            };
        }

        if (VersionConfig.NEW_ROTATE && gameMode == GameMode.CanRotate)
        {
            blockListMono.ShowRotateHint(false);
            isShowHint = true;
        }

        if (textModeName != null)
        {
            textModeName.text = GetGameModeName(gameMode);
        }

        GlobalServices.shareInstance.ShowRateUs();

        // The wand tilts to 25 degrees and back over one second, then waits 10 seconds, and
        // repeats forever after a first 10-second delay. TouchMoved rewinds it while a block
        // hovers over the hat.
        seqMagicWand = DOTween.Sequence();
        seqMagicWand.Append(magicWandParent.transform.DORotate(new Vector3(0, 0, 25), 0.5f));
        seqMagicWand.Append(magicWandParent.transform.DORotate(new Vector3(0, 0, 0), 0.5f));
        seqMagicWand.AppendInterval(10);
        seqMagicWand.SetLoops(-1);
        seqMagicWand.SetDelay(10);
        seqMagicWand.Play();

        FirebaseAnalytics.SetCurrentScreen("Game", "");
        GlobalServices.shareInstance.LogPlayOneGame(gameData.isHex, gameMode);
    }

    /// <summary>
    /// Rounds to whole seconds and formats them as mm:ss; for example 75.6 seconds becomes 76 and
    /// shows "01:16".
    /// </summary>
    void UpdateTextTimeCountdown()
    {
        int intTime = Mathf.RoundToInt(timeCountdown);
        textTime.text = (intTime / 60).ToString().PadLeft(2, '0') + ":" + (intTime % 60).ToString().PadLeft(2, '0');
    }

    /// <summary>
    /// Builds four combo tiers of sprites and sounds from Resources, where both assets in each pair
    /// share a name under the same folder; tier i serves a combo of i + 2.
    /// </summary>
    void InitComboResourcesFTF()
    {
		var comboMessages = new string[][]{
			new string[]{ "yes", "aha", "cool", "good" },
			new string[]{ "wow", "great", "awesome" },
			new string[]{ "amazing", "perfect" },
			new string[]{ "excellent", "marvelous" }
		};
        
        var path = "Sprites/X Combo FTF";

		comboImages = new Sprite[comboMessages.Length][];
		comboSounds = new AudioClip[comboMessages.Length][];

		for (var i = 0; i < comboMessages.Length; i++)
		{
            var sprites = new List<Sprite>();
			var sounds = new List<AudioClip>();
			for (var j = 0; j < comboMessages[i].Length; j++)
			{
                sprites.Add(Resources.Load<Sprite>(string.Format("{0}/{1}", path, comboMessages[i][j])));
                sounds.Add(Resources.Load<AudioClip>(string.Format("{0}/{1}", path, comboMessages[i][j])));
			}

            comboImages[i] = sprites.ToArray();
            comboSounds[i] = sounds.ToArray();
		}
    }

    /// <summary>
    /// Pauses the game so Update does not count down while the messages play. The begin message's
    /// completion calls StartGameDailyMode, which sets Playing again.
    /// </summary>
    public void StartTimeMode(bool newGame = true)
    {
        gameState = GameState.Pause;
		if (scoreboard)
        {
			scoreboard.SetActive(false);
        }
		canvasTime.SetActive(true);

		var waitForRule = 0f;

		// For a new game the rule message appears at time 0 and returns 1.7. The begin message
		// then starts at 1.7 and the ices are placed at 2.2.
		if (newGame)
		{
            var rule = Instantiate(messageDailyModeRulePrefab);
            waitForRule = ShowMessageDailyMode(rule, 0, false);
		}

        var begin = Instantiate(messageDailyModeBeginPrefab);
        ShowMessageDailyMode(begin, waitForRule, true);

		if (newGame)
		{
            boardMono.RandomIces(waitForRule + 0.5f);
		}
    }

    /// <summary>
    /// None and Classic both fall through to the default name.
    /// </summary>
    public static string GetGameModeName(GameMode mode)
    {
        switch (mode)
        {
            case GameMode.Bomb:
                return "BOMB MODE";

            case GameMode.Hard:
                return "HARD MODE";

            case GameMode.CanRotate:
                return "ROTATE MODE";

            case GameMode.DailyMode:
				return "DAILY MODE";

            case GameMode.DoubleCross:
                return "DOUBLE CROSS MODE";

			case GameMode.TimeMode:
				return "TIME MODE";

            default:
                return "CLASSIC MODE";
        }
    }

    /// <summary>
    /// Step 0 deals three fixed blocks and points the hand from the middle block to board cell
    /// [5,4]. Step 1 deals only a 2x2 block in the middle slot, with empty shapes on both sides,
    /// and points the hand at the hat.
    /// </summary>
    void InitTutorial()
    {
        if(stepTutorial == 0)
        {
            boardMono.InitBoard(null);

            BlockData[] blockData = new BlockData[]
            {
                new BlockData(new int[,]{
                    {1, 1, 1, },
                }, 0),
                new BlockData(new int[,]{
                    {0, 0, 1, },
                    {0, 0, 1, },
                    {1, 1, 1, },
                }, 3),
                new BlockData(new int[,]{
                    {1, 1, },
                    {1, 0, },
                }, 1),
            };

            blockListMono.RandomBlocks(blockData);

            tutorialBlock = (GameObject)blockListMono.listBlocks[1];

            ShowTutorialHand(blockListMono.blockContainers[1].transform.position, boardMono.matrix[5, 4].transform.position);
        }
        else if(stepTutorial == 1)
        {
            boardMono.InitBoard(null);

            BlockData[] blockData = new BlockData[]
            {
                new BlockData(new int[0, 0], 0),
                new BlockData(new int[,]{
                    {1, 1, }, 
                    {1, 1, }, 
                }, 3),
                new BlockData(new int[0, 0], 0),
            };

            blockListMono. RandomBlocks(blockData);
            ShowTutorialHand(blockListMono.blockContainers[1].transform.position, magicHat.transform.position);
        }
    }

	/// <summary>
	/// Skip, Next and OK all end the current tutorial step through TutorialNewController, while
	/// BackTutorial returns to the first tutorial.
	/// </summary>
	public void SkipTutorial()
	{
        TutorialNewController.instance.FinishCurrentTutorial();
    }

    public void NextTutorial()
    {
        TutorialNewController.instance.FinishCurrentTutorial();
    }

    public void BackTutorial()
    {
        TutorialNewController.instance.BackToTutorial1();
    }

    public void OKTutorial()
    {
		TutorialNewController.instance.FinishCurrentTutorial();
    }

    /// <summary>
    /// Hides or shows the hat-buying canvas, this controller's object, the top panel, the board and
    /// the block list together.
    /// </summary>
    public void HideAll()
    {
        CanvasBuyMagicHat.instance.gameObject.SetActive(false);

        gameObject.SetActive(false);
        topPanel.SetActive(false);
        board.SetActive(false);
        blockList.SetActive(false);
    }

    public void ShowAll()
    {
        CanvasBuyMagicHat.instance.gameObject.SetActive(true);

        gameObject.SetActive(true);
        topPanel.SetActive(true);
        board.SetActive(true);
        blockList.SetActive(true);
    }

    /// <summary>
    /// Ends the start message of a timed game and starts play, which lets Update run the countdown.
    /// </summary>
    void StartGameDailyMode(GameObject messageObject)
    {
        gameState = GameState.Playing;
        Destroy(messageObject);
    }

    /// <summary>
    /// Places the message above the screen by half of the camera height plus half of its own
    /// height. It slides to the origin over 0.2s after delayTime and slides out downward 1s later.
    /// The return value, delayTime + 1.7, is when a following message may start; the exit ends at
    /// delayTime + 1.2, so a 0.5s gap remains.
    /// </summary>
    float ShowMessageDailyMode(GameObject messageObject, float delayTime, bool startGame)
    {
        Bounds cameraBounds = Utilities.OrthographicBounds();

        RectTransform rectTransform = messageObject.GetComponent<RectTransform>();
        Vector3 posDefault = messageObject.transform.position;
        Vector3 posOut = posDefault;
        posOut.y -= (cameraBounds.size.y + rectTransform.rect.size.y) * 0.5f;
        posDefault.y += (cameraBounds.size.y + rectTransform.rect.size.y) * 0.5f;

        messageObject.transform.position = posDefault;

        messageObject.transform.DOMove(Vector3.zero, 0.2f).SetDelay(delayTime);
        messageObject.transform.DOMove(posOut, 0.2f).SetDelay(delayTime + 1).OnComplete(() => {

            if (startGame)
            {
                StartGameDailyMode(messageObject);    
            } else
            {
                DestroyMessage(messageObject);
            }
        });

        return delayTime + 0.7f + 1f;
    }

    /// <summary>
    /// In Daily mode the message slides in and stays, and the win or game-over panel follows one
    /// second later. In Time mode it adds a time and board bonus, shows the message and then calls
    /// GameOver with isWin true.
    /// </summary>
    IEnumerator ShowMessageGameOverTimeMode(GameObject messagePrefab, bool isWin, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        if (gameMode == GameMode.DailyMode)
        {
            GameObject messageObject = Instantiate(messagePrefab);

            Bounds cameraBounds = Utilities.OrthographicBounds();

            RectTransform rectTransform = messageObject.GetComponent<RectTransform>();
            Vector3 posDefault = messageObject.transform.position;
            posDefault.y += (cameraBounds.size.y + rectTransform.rect.size.y) * 0.5f;
            messageObject.transform.position = posDefault;
            messageObject.transform.DOMove(Vector3.zero, 0.2f).OnComplete(() => {
                if (isWin)
                {
                    ShowPanelDailyModeWonDelay(messageObject);
                }
                else
                {
                    ShowPanelDailyModeGameOverDelay(messageObject);
                }
            });
        } else
        {
            numCombo = 0;

            // For example, 12.4 seconds left rounds to 12 and adds 120 points. Each filled cell
            // then adds 10 more and shows a floating "+10".
            pointsScored += Mathf.RoundToInt(timeCountdown) * 10;
            GameObject[,] matrixFill = boardMono.matrixFill;
            for (int i = 0; i < matrixFill.GetLength(0); i++)
            {
                for (int j = 0; j < matrixFill.GetLength(0); j++)
                {
                    if (matrixFill[i,j] != null)
                    {
                        ShowPointsScoredTimeUp(matrixFill[i, j].transform.position, 10, i);
                        pointsScored += 10;
                    }
                }
            }

			UpdatePointsScoredText(true);

			// The best score is updated before the message, so the game-over popup already sees
			// the new record.
			if (pointsScored > bestScore)
			{
				SetBestScore(pointsScored);
				UpdateBestScoreText(pointsScored);
            }

            yield return new WaitForSeconds(1f);     
            var message = Instantiate(messagePrefab);
			var delay = ShowMessageDailyMode(message, 0, false);
            yield return new WaitForSeconds(delay);

            GameOver(false, true, true, true);
        }

        // The win or out-of-moves sound plays only after the whole message sequence above has
        // finished.
        if (isWin)
        {
            AudioManager.PlaySound(AudioManager.Instance().iceClearedAll);
        } else
        {
			AudioManager.PlaySound(AudioManager.Instance().outOfMove2);
        }
    }

    void DestroyMessage(GameObject messageObject)
    {
        Destroy(messageObject);
    }

    /// <summary>
    /// Invoke looks the method up by name, so renaming ShowPanelDailyModeWon or
    /// ShowPanelDailyModeGameOver silently stops the panel from appearing.
    /// </summary>
    void ShowPanelDailyModeWonDelay(GameObject messageObject)
    {
        Invoke("ShowPanelDailyModeWon", 1f);
    }

    void ShowPanelDailyModeWon()
    {
        Instantiate(GlobalServices.shareInstance.canvasDailyWonPrefab);
    }

    void ShowPanelDailyModeGameOverDelay(GameObject messageObject)
    {
        Invoke("ShowPanelDailyModeGameOver", 1f);
    }

    /// <summary>
    /// Random.Range with integers excludes its upper bound, so it rolls 1 to 100; an
    /// intersEndPercent of 30 gives about a 30% chance of an interstitial. It only applies when ads
    /// are enabled and the player has no subscription.
    /// </summary>
    void ShowPanelDailyModeGameOver()
    {
        if (gameData.isAdmobEnable && gameData.isAdmobEnableTemp && !SubscriptionChecker.HasSupscription() && UnityEngine.Random.Range(1, 100 + 1) <= FirebaseRemoteConfig.intersEndPercent)
        {
            GlobalServices.shareInstance.admob.ShowInterstitial();
        }
        Instantiate(GlobalServices.shareInstance.canvasDailyGameOverPrefab);
    }

    void Layout()
    {
    }

    /// <summary>
    /// Saves progress that only holds the block list, built by GameProgress1010 from this
    /// controller.
    /// </summary>
    public void SaveBlockList()
    {
        ProgressData.SaveGameProgress1010(GameProgress1010.GetGameProgressBlockListOnly(this));
    }

    /// <summary>
    /// With hats in stock it only points the hand from the biggest block to the hat; with none it
    /// opens the shop.
    /// </summary>
    public void ButtonMagicHat()
    {
        if (gameData.numMagicHat > 0)
        {
            ShowHandMagicHatTutorial();
        }
        else
        {
            ShowCanvasBuyMagicHat();
        }
    }

    public void ShowHandMagicHatTutorial()
    {
        GameObject biggestBlock = blockListMono.GetBiggestBlock().gameObject;
        ShowTutorialHand(biggestBlock.transform.position, magicHat.transform.position);
    }

    /// <summary>
    /// Does nothing while the hand is already visible, so a running loop is not restarted. Each
    /// cycle lasts 3.5s: wait 0.5, fade in 0.5, move 1, wait 0.5, fade out 0.5 and wait 0.5.
    /// </summary>
    public void ShowTutorialHand(Vector3 from, Vector3 to)
    { if (tutorialHand.activeSelf)
        {
            return;
        }
        if (currentHandSequence != null)
        {
            currentHandSequence.Kill();
        }
        tutorialHand.SetActive(true);
        tutorialHand.transform.position = from;

        SpriteRenderer spriteRendererTutorialHand = tutorialHand.transform.GetChild(0).GetComponent<SpriteRenderer>();
        spriteRendererTutorialHand.color = new Color(1, 1, 1, 0);

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.5f);
        seq.Append(spriteRendererTutorialHand.DOFade(1, 0.5f));
        seq.Append(tutorialHand.transform.DOMove(to, 1f));
        seq.AppendInterval(0.5f);
        seq.Append(spriteRendererTutorialHand.DOFade(0, 0.5f));
        seq.AppendInterval(0.5f);
        seq.SetLoops(-1);
        seq.Play();

        currentHandSequence = seq;
    }

    public void ShowCanvasBuyMagicHat()
    {
        Instantiate(canvasMagicHatShopPrefab);
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "square_click_magic_hats_menu");
		FirebaseTracker.LogPressButton("square_hats_menu");
    }

	public void BuyMagicHat()
	{
        UpdateNumMagicHatText();
	}

    /// <summary>
    /// Clears saved progress first, so a relaunch after the restart cannot bring back the old
    /// board. Only Time mode gets its clock reset here; StartTimeMode then sets Pause again until
    /// the begin message ends.
    /// </summary>
    public void RestartGame()
    {
        isRunningEffect = false;
        isRunningAddMagicHatEffect = false;

		ProgressData.SaveGameProgress1010(null);

        currentNumHatAdded = 0;
        pointsScored = 0;

        didUseHat = false;
        didWatchAd = false;

        currentTopLeftIndex = Vector3.one * -1;

        if (gameMode == GameMode.TimeMode)
        {
            timeCountdown = 90;
            tenCountdown = 10;
            UpdateTextTimeCountdown();
        }

        UpdateNumMagicHatText();
        UpdatePointsScoredText(false);
        bestScore = GetBestScore();
        UpdateBestScoreText(bestScore);

		bombCanvas.gameObject.SetActive(true);

        boardMono.Reset();
        blockListMono.Reset();

        // Hint preview tiles belong to the board, so they are destroyed here rather than left over
        // the new game.
        if (cloneTiles != null)
        {
            foreach (GameObject clone in cloneTiles)
            {
                Destroy(clone);
            }
            cloneTiles = null;
        }

        gameState = GameState.Playing;

        if (DailyOrTimeMode())
        {
            StartTimeMode();
        }

        FirebaseTracker.NewGame(false, gameMode);
        FirebaseTracker.CountGamePlay();
        GlobalServices.AddNumGames(1);
    }

    /// <summary>
    /// Ignored while a block is held, so a drag is never frozen halfway.
    /// </summary>
    public void PauseGame()
    {
        if (gameObjectToDrag != null)
        {
            return;
        }

        gameState = GameState.Pause;
        Instantiate(canvasPausePrefab);
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "square_click_pause");
		FirebaseTracker.LogPressButton("square_pause");
    }

    public void UpdateNumMagicHatText()
    {
        textNumMagicHat.text = gameData.numMagicHat.ToString();
    }

    void UpdatePointsScoredText(bool animation)
    {
        UpdatePointsScoredTextNormal(animation);
    }

    /// <summary>
    /// With animation the label counts up from lastPointsScored to pointsScored over
    /// pointsAnimDuration; without it the final value is written at once.
    /// </summary>
    private void UpdatePointsScoredTextNormal(bool animation)
    {
        if (animation)
        {
            StartCoroutine(Utilities.CoroutineIncreasePoint(textPointsScored, pointsAnimDuration, lastPointsScored, pointsScored));
        }
        else
        {
            textPointsScored.text = pointsScored.ToString(VersionConfig.FORMAT_NUMBER);
        }
    }

    private void UpdateBestScoreText(int value)
    {
        textBestScore.text = value.ToString(VersionConfig.FORMAT_NUMBER);
    }

    /// <summary>
    /// Daily and Time modes have no field of their own and share the Classic best score.
    /// </summary>
    public int GetBestScore()
    {
		if (gameMode == GameMode.Hard)
		{
			return gameData.bestScoredHard;
		}
		else if (gameMode == GameMode.CanRotate)
		{
			return gameData.bestScoredRotate;
		} else if (gameMode == GameMode.Bomb)
        {
            return gameData.bestScoredBomb;
        } else if (gameMode == GameMode.DoubleCross)
        {
            return gameData.bestScoredDoubleCross;
        }

		return gameData.bestScored;
    }

    /// <summary>
    /// Stores the value only if it beats the current best of this mode, so a lower score never
    /// overwrites a record.
    /// </summary>
    private void SetBestScore(int value)
    {
		if (gameMode == GameMode.CanRotate)
		{
			if (value > gameData.bestScoredRotate)
			{
				gameData.bestScoredRotate = value;
			}
		}
		else if (gameMode == GameMode.Hard)
		{
			if (value > gameData.bestScoredHard)
			{
				gameData.bestScoredHard = value;
			}
		}
		else if (gameMode == GameMode.Bomb)
		{
			if (value > gameData.bestScoredBomb)
			{
				gameData.bestScoredBomb = value;
			}
		}
		else if (gameMode == GameMode.DoubleCross)
		{
			if (value > gameData.bestScoredDoubleCross)
			{
				gameData.bestScoredDoubleCross = value;
			}
		}
		else
		{
			if (value > gameData.bestScored)
			{
				gameData.bestScored = value;
			}
		}
    }

    /// <summary>
    /// DoubleCross and Time use a single key, while Rotate, Hard, Bomb and Classic index their
    /// arrays by board size; Daily mode falls through to Classic. The score is only sent when the
    /// platform user is signed in, and the result callback ignores success.
    /// </summary>
    private void PostScoreToLeaderboard(int score)
    {
        string key = "";
        if (gameMode == GameMode.CanRotate)
        {
            key = VersionConfig.KEYS_LEADERBOARD_1010_ROTATE[bestScoreIndex];
        }
        else if (gameMode == GameMode.Hard)
        {
            key = VersionConfig.KEYS_LEADERBOARD_1010_HARD[bestScoreIndex];
        }
        else if (gameMode == GameMode.Bomb)
        {
            key = VersionConfig.KEYS_LEADERBOARD_1010_BOMB[bestScoreIndex];
        } else if (gameMode == GameMode.DoubleCross)
        {
            key = VersionConfig.KEYS_LEADERBOARD_1010_DOUBLE_CROSS;
        } else if (gameMode == GameMode.TimeMode)
        {
            key = VersionConfig.KEYS_LEADERBOARD_1010_TIME;
        }  else
        {
            key = VersionConfig.KEYS_LEADERBOARD_1010_CLASSIC[bestScoreIndex];
        }

        if (Social.localUser.authenticated)
        {
            Social.ReportScore(score, key, (bool success) => { });
        }
    }

    /// <summary>
    /// Offers a hat continue first, then a rewarded-ad continue if an ad is loaded, and ends the
    /// game only when neither is possible. Both offers clear saved progress, so quitting from the
    /// offer does not resume a board with no moves.
    /// </summary>
    public void NoMovesAndAskToContinue()
    {
		if (gameData.numMagicHat > 0 && !didUseHat)
		{
            Instantiate(canvasGameOverUseHatPrefab);
            CanvasGameOverContinue.useHat = true;

            ProgressData.SaveGameProgress1010(null);
        }
		else if (GoogleMobileAdsDemoScript.instance.IsRewardAdsLoaded() && !didWatchAd)
		{
            Instantiate(canvasGameOverUseHatPrefab);
            CanvasGameOverContinue.useHat = false;

            ProgressData.SaveGameProgress1010(null);
        }
		else
		{
            GameOver(false, true, true);
        }
    }

    /// <summary>
    /// Daily mode reuses bombExploded as its time-up flag and only shows its own panel, skipping
    /// best score, leaderboard and analytics. The other modes clear progress, keep the best score
    /// and post it.
    /// </summary>
    public void GameOver(bool bombExploded, bool showAds = true, bool showPopup = true, bool isWin = false)
    {
        gameState = GameState.GameOver;
        duration = FirebaseTracker.GetCurrentDuration();

		if (gameMode == GameMode.DailyMode)
		{
            CanvasGameOverDailyMode.isTimeUp = bombExploded;
            ShowPanelDailyModeGameOver();
            return;
		}

        ProgressData.SaveGameProgress1010(null);
        SetBestScore(pointsScored);
        PostScoreToLeaderboard(GetBestScore());

		// All stored scores are posted once per install, the first time a signed-in user reaches a
		// game over.
		if (Social.localUser.authenticated && !PlayerPrefs.HasKey("PostedAllScores"))
		{
			GlobalServices.PostAllScoresToLeaderboard();
		    PlayerPrefs.SetInt("PostedAllScores", 1);
		}

        if (showPopup)
        {
            // The continue prefab is reused as the final popup, with canContinue false.
            canvasGameOver = Instantiate(canvasGameOverUseHatPrefab);
			var canvasGameOverMono = canvasGameOver.GetComponent<CanvasGameOverContinue>();
			canvasGameOverMono.canContinue = false;
			canvasGameOverMono.isBombExplode = gameMode == GameMode.Bomb & bombExploded;
			canvasGameOverMono.isWin = isWin;

			if (DailyOrTimeMode())
			{
				canvasGameOverMono.isBombExplode = bombExploded;
			}

            canvasGameOverMono.showAds = showAds;
        }

        FirebaseTracker.EndGame(false, gameMode, pointsScored);

        GlobalServices.shareInstance.LogFinishOneGame(gameData.isHex, gameMode);
        var scoresLayer = GlobalServices.shareInstance.GetScoresLayer(gameData.isHex, gameMode, pointsScored);
        // Logs every layer from 0 up to and including the reached one; a layer of 2 logs the
        // top_0, top_1 and top_2 events.
        for (int i = 0; i <= scoresLayer; i++)
        {
            FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "game_over_at_top_" + i);
        }
    }

    public void ChangeToNextSkin()
    {
        ThemeModeController.ToNextSkin();
        UpdateSkin();
    }

    public void UpdateSkin()
    {
        boardMono.UpdateSkin();
        blockListMono.UpdateSkin();
    }

    /// <summary>
    /// Each frame: stop when not Playing, run the timed-mode clock, stop while effects run, update
    /// the idle hint, then handle touches.
    /// </summary>
    void Update()
    {
        if (gameState == GameState.GameOver || gameState == GameState.Pause)
        {
            return;
        }

        if (DailyOrTimeMode())
        {
            // The clock keeps running during a drag; it stops only in Pause or GameOver, for
            // example while start messages play.
            timeCountdown -= Time.deltaTime;

            if (timeCountdown > 0)
            {
                UpdateTextTimeCountdown();

				// With tenCountdown at 10, the tick plays once the rounded time reaches 10. The
				// counter then drops to 9, so each remaining whole second ticks once.
				if (Mathf.RoundToInt(timeCountdown) == tenCountdown)
				{
                    tenCountdown--;
                    AudioManager.PlaySound(AudioManager.Instance().clockCountDown);
				}
            } else
            {
                // StartCoroutine runs up to the first yield at once, and the coroutine sets
                // GameOver first, so later frames return early and it starts only once.
                StartCoroutine(GameOverTimeUpDailyMode());
                return;
            }
        }

        if (isRunningEffect || isRunningAddMagicHatEffect)
        {
            return;
        }

        if (!draggingMode && !isShowHint)
        {
            hintTime += Time.deltaTime;
            // A hint shows only when exactly one listed block can be placed and it fits at just
            // one position; otherwise blockHint is cleared and waits for the next CheckGameOver to
            // set it.
            if (hintTime >= 1f && blockHint)
            {
                if (blockListMono.NumBlockCanFill() == 1 && !boardMono.CanFillMoreThanOnePos(blockHint))
                {
                    isShowHint = true;
                    blockHintScale = blockHint.transform.localScale;
                    blockHint.GetComponent<Block>().RunHintAnimation(blockHintScale);
                    cloneTiles = boardMono.RunHint(blockHint, blockHintFillPos, nStepRotate);
					if (VersionConfig.NEW_ROTATE && gameMode == GameMode.CanRotate && nStepRotate > 0)
					{
						blockListMono.ShowRotateHint(true);
					}

                } else
                {
                    blockHint = null;
                }
            }
        }

        // Any frame with two or more touches is ignored completely, so pinches never move blocks.
        if (Input.touches.Length > 1)
        {
            return;
        }

        foreach (Touch touch in Input.touches)
        {
            v3touch = touch.position;
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    TouchBegan();
                    break;

                case TouchPhase.Moved:
                    TouchMoved();
                    break;

                case TouchPhase.Ended:
                    TouchEnded();
                    break;
            }
        }
    }

    /// <summary>
    /// Picks the block under the finger with a 3D physics raycast and records its scale, list slot
    /// and position so a failed drop can restore them.
    /// </summary>
    void TouchBegan()
    {
        if (Physics.Raycast(Camera.main.ScreenPointToRay(v3touch), out hit))
        {
            gameObjectToDrag = hit.collider.gameObject;
            // In tutorial step 0 only the tutorial block responds to touches.
            if (isTutorial && stepTutorial == 0 && gameObjectToDrag != tutorialBlock)
            {
                return;
            }
            Block blockMono = gameObjectToDrag.GetComponent<Block>();

            if (!blockMono)
            {
                return;
            }

            DOTween.Kill(gameObjectToDrag.transform);
            DisableBlockHint();
            localScaleOriginal = gameObjectToDrag.transform.localScale;
            posInBlockListOriginal = blockMono.posInBlockList;
            dragObjectOriginal = gameObjectToDrag.transform.position;
            blockMono.SetChildDragState();

            touchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(v3touch.x, v3touch.y));
            touchWorldPos.z = 0f;
            // Keeps the grab point relative to the block, so TouchMoved can tell real movement
            // from a tap.
            offset = touchWorldPos - dragObjectOriginal;
            draggingMode = false;
            // Lifts the block half its height plus one unit above the finger, so the finger does
            // not cover it.
            deltaVector = new Vector3(0, blockMono.blockHeight * 0.5f + 1, 0);
            currentCanFill = blockMono.canFillStatus;

            if (tutorialHand)
            {
                tutorialHand.SetActive(false);
                if (!isTutorial)
                {
                    if (currentHandSequence != null)
                    {
                        currentHandSequence.Kill();
                    }
                }
            }
        }
    }

    void TouchMoved()
    {
        if (gameObjectToDrag)
        {
            if (isTutorial && stepTutorial == 0 && gameObjectToDrag != tutorialBlock)
            {
                return;
            }
            // Touch and block positions use the z = 0 plane.
            touchWorldPos = Camera.main.ScreenToWorldPoint(v3touch);
            touchWorldPos.z = 0f;
            v3Target = touchWorldPos;

            if (Vector3.Distance(dragObjectOriginal, touchWorldPos - offset) > 0.1f && !draggingMode)
            {
                draggingMode = true;
                gameObjectToDrag.transform.localScale = Vector3.one * 0.9f;
            }

            if (draggingMode)
            {
                if (moveTween != null)
                {
                    // The previous move tween is completed rather than dropped, so the block snaps
                    // to its last target before the next near-instant tween starts.
                    moveTween.Kill(true);
                }

                moveTween = gameObjectToDrag.transform.DOMove(v3Target + deltaVector, 0.0001f).SetRecyclable();

                Block blockMono = gameObjectToDrag.GetComponent<Block>();
                // The placement check and the DoubleCross highlights only run again when the
                // top-left board cell under the block changes, not on every frame.
                blockMono.topLeftIndex = boardMono.GetTopLeftIndexOfBlock(gameObjectToDrag);

                if (currentTopLeftIndex.x != blockMono.topLeftIndex.x || currentTopLeftIndex.y != blockMono.topLeftIndex.y)
                {
                    canFill = boardMono.CheckBlockIsValid(gameObjectToDrag, true);
                    

                    if (gameMode == GameMode.DoubleCross)
                    {
                        if (canFill)
                        {
                            int[] rows = boardMono.CheckBlockFillAnyRows2(gameObjectToDrag, out rowsBlock);
                            int[] cols = boardMono.CheckBlockFillAnyColumns2(gameObjectToDrag, out colsBlock);

                            boardMono.HighlightRowsAndColsCanClear(rows, cols);
                        }
                        else
                        {
                            boardMono.HideAllCanClearHighlights();
                        }
                    }
                }

                currentTopLeftIndex = blockMono.topLeftIndex;

                // Entering the hat's collider shrinks the block to 0.5 and holds the wand tilted;
                // leaving restores 0.9 and resumes the wand loop. insideMagicHat keeps this from
                // firing every frame.
                if (magicHat)
                {
                    BoxCollider2D boxCollider = hatBounds.GetComponent<BoxCollider2D>();

                    if (boxCollider.bounds.Contains(gameObjectToDrag.transform.position))
                    {
                        if (!insideMagicHat)
                        {
                            insideMagicHat = true;
                            gameObjectToDrag.transform.DOScale(Vector3.one * 0.5f, 0.2f);
                            seqMagicWand.Rewind(true);
                            magicWandParent.transform.DORotate(new Vector3(0, 0, 25), 0.5f);
                        }
                    }
                    else
                    {
                        if (insideMagicHat)
                        {
                            gameObjectToDrag.transform.DOScale(Vector3.one * 0.9f, 1f);
                            magicWandParent.transform.DORotate(Vector3.zero, 0.5f).OnComplete(() =>
                            {
                                seqMagicWand.Play();
                            });
                            insideMagicHat = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// True while the dragged block is over the hat's collider; TouchEnded clears it.
    /// </summary>
    bool insideMagicHat = false;

    /// <summary>
    /// A release without a drag rotates the block in the new rotate mode and does nothing in other
    /// modes. A release over the hat spends a hat, or opens the shop when none are left. Any other
    /// release places the block if canFill is true, or returns it to its slot.
    /// </summary>
    void TouchEnded()
    {
        if (gameObjectToDrag)
        {
            if (isTutorial && stepTutorial == 0 && gameObjectToDrag != tutorialBlock)
            {
                return;
            }
            Block blockMono = gameObjectToDrag.GetComponent<Block>();
            if (!draggingMode)
            {
                if (VersionConfig.NEW_ROTATE && gameMode == GameMode.CanRotate)
                {
                    blockListMono.RotateBlock(gameObjectToDrag);
                    CheckGameOver();
                }
            }
            else
            {
                bool droppedInMagicHat = false;
                if (magicHat)
                {
                    BoxCollider2D boxCollider = hatBounds.GetComponent<BoxCollider2D>();

                    if (boxCollider.bounds.Contains(gameObjectToDrag.transform.position))
                    {
                        droppedInMagicHat = true;
                        if (gameData.numMagicHat > 0)
                        {
                            UsingMagicHat(gameObjectToDrag);
                        }
                        else
                        {
                            gameObjectToDrag.transform.localScale = localScaleOriginal;
                            gameObjectToDrag.transform.DOMove(posInBlockListOriginal, 0.2f);
                            ShowCanvasBuyMagicHat();
                        }
                    }
                }

                if (!droppedInMagicHat)
                {
                    // In the tutorial canFill is replaced by a test on numRows: 3 in step 0, more
                    // than 0 in step 1.
                    if (isTutorial)
                    {
                        if (stepTutorial == 0)
                        {
                            canFill = numRows == 3;
                        }
                        if (stepTutorial == 1)
                        {
                            canFill = numRows > 0;
                        }
                    }

                    if (canFill) {
                        gameObjectToDrag.transform.localScale = Vector3.one;
                        boardMono.PlaceSelectedBlockInPosition(gameObjectToDrag);
                        selectedBlock = gameObjectToDrag;
                        SelectDragBlock();
                    }
                    else
                    {
                        // A failed drop snaps the block back at once and clears highlights.
                        // CheckGameOver runs again because the hint state was reset when the block
                        // was grabbed.
                        AudioManager.PlaySound(AudioManager.Instance().returned);

                        DOTween.Kill(gameObjectToDrag.transform);
                        blockMono.SetChildNormalState();
                        gameObjectToDrag.transform.localScale = localScaleOriginal;
                        gameObjectToDrag.transform.position = posInBlockListOriginal;
                        boardMono.ClearHighlightedTiles();
                        HideAllCanClearHighlights();
                        CheckGameOver();
                        if (isTutorial)
                        {
						    if (tutorialHand)
						    {
                                tutorialHand.SetActive(true);
						    }
					    }
                    }
                }
            }

            // Drag state is reset after every branch, so the next touch starts from a clean state.
            canFill = false;
            insideMagicHat = false;
            gameObjectToDrag = null;
            currentTopLeftIndex = Vector3.one * -1;
			if (magicWandParent)
			{
                magicWandParent.transform.DORotate(Vector3.zero, 0.5f).OnComplete(() =>
                {
                });
            }
            draggingMode = false;
        }
    }

	/// <summary>
	/// Flies the biggest block into the hat over one second and then spends a hat on it, as if the
	/// player had dropped it there.
	/// </summary>
	public void AutoUseOneMagicHat()
    {
        boardMono.FadeInAllBoard();
        Block biggestBlock = blockListMono.GetBiggestBlock();
        biggestBlock.UpdateCanFillStatus(true);
        biggestBlock.gameObject.transform.DOMove(magicHat.transform.position, 1f).OnComplete(() =>
        {
            UsingMagicHat(biggestBlock.gameObject);
        });

        magicWandParent.transform.DORotate(new Vector3(0, 0, 23), 0.5f);
    }

    /// <summary>
    /// Hat count is clamped at zero. The block is swapped for a small one, the game-over check runs
    /// again and, outside the tutorial, progress is saved locally and to the cloud.
    /// </summary>
    void UsingMagicHat(GameObject blockObj)
    {
        AudioManager.PlaySound(AudioManager.Instance().useMagicHat);
        gameData.numMagicHat--;
        if (gameData.numMagicHat < 0)
        {
            gameData.numMagicHat = 0;
        }
        UpdateNumMagicHatText();

        particleMagicHatApply.GetComponent<ParticleSystem>().Play();
        blockListMono.ReplaceBlockWithSmallBlock(blockObj);
        CheckGameOver();

        if (tutorialHand)
        {
            tutorialHand.SetActive(false);
            if (currentHandSequence != null)
            {
                currentHandSequence.Kill();
            }
        }

        if (!isTutorial)
        {
            ProgressData.SaveGameProgress1010(GameProgress1010.GetGameProgress(this));
            GPG_CloudSaveSystem.Instance.SaveToCloud();
        }

        if (magicWandParent)
        {
            magicWandParent.transform.DORotate(Vector3.zero, 0.5f);
        }

        // In tutorial step 1, using the hat moves on to placing the new small block: the hat is
        // disabled and the hand points at cell [4,2].
        if (isTutorial && stepTutorial == 1)
        {
            tutorialSquareBoard.SetActive(true);
            magicHat.GetComponent<MagicHat>().Disable();
            ShowTutorialHand(blockListMono.blockContainers[1].transform.position, boardMono.matrix[4, 2].transform.position);
        }
    }

    /// <summary>
    /// Highlights are hidden 0.3s before the board's wait time ends, or at once when there is none.
    /// </summary>
    void SelectDragBlock()
    {
        if (Board.waitTime > 0)
        {
            Invoke("HideAllCanClearHighlights", Board.waitTime - 0.3f);
        } else
        {
            HideAllCanClearHighlights();
        }

		int overlapValue = 0;
        var score = boardMono.SetSelectedBlock(selectedBlock, out overlapValue);

        lastPointsScored = pointsScored;
        float delayTime = 0;
		// A positive overlapValue together with an all-cleared board earns the clear-board bonus,
		// except in timed modes, DoubleCross and the tutorial. The 0.5s delay pushes any hat award
		// to after the bonus.
		if (overlapValue > 0 && !DailyOrTimeMode() && gameMode != GameMode.DoubleCross && !isTutorial)
		{
            if (boardMono.CheckIsAllCleared())
            {
                isRunningAddMagicHatEffect = true;
                delayTime = 0.5f;
                StartCoroutine(RunAnimationClearBoard());
            }
		}

		if (overlapValue == 0)
        {
            AudioManager.PlaySound(AudioManager.Instance().drop);
		}

        if(isTutorial)
        {
            tutorialSquareBoard.SetActive(false);
            TutorialNewController.instance.FinishCurrentTutorial();
        } else
        {
            // RunAnimationClearBoard already added its 1000 points when it started, so this sum
            // and the hat check below include the bonus.
            pointsScored += score;
            ShowPointsScored(score);
            if (CanvasMainGame.instance != null)
            {
                CanvasMainGame.instance.UpdateValueProgressBar(score);
            }

            if (pointsScored > bestScore)
            {
                SetBestScore(pointsScored);
                UpdateBestScoreText(pointsScored);
            }

            if (magicHat)
            {
                // For example, going from 980 to 1140 points gives topNum 1 and one hat; going
                // from 1950 to 3010 gives two. The hats are only added when the award animation
                // finishes.
                var topNum = pointsScored / 1000;
                if (topNum > 0 && topNum > currentNumHatAdded)
                {
                    isRunningAddMagicHatEffect = true;
                    var numHatAdd = topNum - currentNumHatAdded;
                    currentNumHatAdded = topNum;
                    PostScoreToLeaderboard(pointsScored);
                    StartCoroutine(RunAnimationAddMagicHat(numHatAdd, delayTime + 0.5f));
                }
            }

            if (VersionConfig.DAILY_MODE)
            {
                if (gameMode != GameMode.DoubleCross)
                {
                    // Reaching 1100 points in any mode except DoubleCross unlocks Daily mode when
                    // that feature is on.
                    if (pointsScored >= 1100)
                    {
                        DailyModeButton.UnlockDailyMode();
                    }
                }
            }

            // The block leaves the list before progress is saved and the game-over check runs, so
            // both see the remaining blocks.
            blockListMono.RemoveBlock(selectedBlock);

            if (gameMode == GameMode.DoubleCross)
            {
                CheckDoubleCrossDots();
            }

            ProgressData.SaveGameProgress1010(GameProgress1010.GetGameProgress(this));
            CheckGameOver();
        }
    }

    /// <summary>
    /// Adds the 1000 points before the first yield, so the caller sees them at once; the sound,
    /// particles and "+1000" follow half a second later and then input is allowed again.
    /// </summary>
    IEnumerator RunAnimationClearBoard()
    {
        pointsScored += 1000;
        yield return new WaitForSeconds(0.5f);
        AudioManager.PlaySound(AudioManager.Instance().useMagicHat);
        particleClearBoard.Play();
        ShowPointsScored(1000);
        isRunningAddMagicHatEffect = false;
        yield return null;
    }

    /// <summary>
    /// Takes a pooled label of type 2 and places it under the parent of the current textPointsAdd,
    /// which then points to it. Each label gets a random delay of 0.1 to 0.3s, since Random.Range
    /// with integers returns 1 to 3, so the bonuses do not appear all at once.
    /// </summary>
    void ShowPointsScoredTimeUp(Vector3 pos, int points, int order)
    {
        var trans = textPointsAdd.transform.parent;
        var obj = ObjectPooler.SharedInstance.GetPooledObject(2);
        obj.SetActive(true);
        textPointsAdd = obj.GetComponent<Text>();
        textPointsAdd.transform.SetParent(trans, false);
        var textDestroyed = textPointsAdd;
        textPointsAdd.text = "+" + points;
        textPointsAdd.gameObject.SetActive(true);
        textPointsAdd.transform.position = Camera.main.WorldToScreenPoint(pos);
        textPointsAdd.transform.localScale = Vector3.zero;

        textPointsAdd.DOFade(1, 0.2f);

        var seq = DOTween.Sequence();
        seq.Append(textPointsAdd.transform.DOScale(0.6f, 0.2f));
        seq.Append(textPointsAdd.transform.DOMove(textPointsAdd.transform.position + new Vector3(0, 100), 0.4f).SetEase(Ease.Linear));
        seq.Append(textPointsAdd.DOFade(0, 0.4f));
        seq.OnComplete(() => {
            textDestroyed.gameObject.SetActive(false);
        });

        seq.SetDelay(UnityEngine.Random.Range(1, 4) * 0.1f);
    }

    /// <summary>
    /// Shows a "+points" label. A combo of 2 or more also shows a combo image and particles, except
    /// for scores of 1000 or more outside DoubleCross. Daily mode shows nothing.
    /// </summary>
    void ShowPointsScored(int points)
    {
        if (gameMode == GameMode.DailyMode)
        {
            return;
        }

        var trans = textPointsAdd.transform.parent;
        var obj = ObjectPooler.SharedInstance.GetPooledObject(2);
        obj.SetActive(true);
        textPointsAdd = obj.GetComponent<Text>();
        textPointsAdd.transform.SetParent(trans, false);
        textPointsAdd.transform.localScale = Vector3.one;
        var textDestroyed = textPointsAdd;
        textPointsAdd.text = "+" + points;
        textPointsAdd.gameObject.SetActive(true);

        bool showedCombo = false;
        if (comboMessage != null && numCombo >= 2)
        {
            if (points < 1000 || gameMode == GameMode.DoubleCross)
            {
                comboMessage.gameObject.SetActive(true);
                // Combos above 5 use the top tier; for example, numCombo 7 becomes 5 and picks a
                // random sprite from tier 3.
                if (numCombo > 5)
				{
					numCombo = 5;
				}
                var randomIndex = UnityEngine.Random.Range(0, comboImages[numCombo - 2].Length);
                comboMessage.sprite = comboImages[numCombo - 2][randomIndex];
                comboMessage.transform.localScale = Vector3.zero;

                var posBlock = selectedBlock.transform.position;
                // Keeps the combo image at least 1.5 world units inside the left and right screen
                // edges.
                posBlock.x = Mathf.Max(posBlock.x, -(Utilities.OrthographicBounds().size.x * 0.5f - 1.5f));
                posBlock.x = Mathf.Min(posBlock.x, Utilities.OrthographicBounds().size.x * 0.5f - 1.5f);

                var newPosition = posBlock;
                newPosition.y += 0.5f;
                comboMessage.transform.position = Camera.main.WorldToScreenPoint(newPosition);

                comboMessage.DOFade(1, 0.2f);

                var seq3 = DOTween.Sequence();
                seq3.Append(comboMessage.transform.DOScale(1.5f, 0.15f).SetEase(Ease.OutBack));
                seq3.Append(comboMessage.transform.DOScale(1f, 0.15f).SetEase(Ease.OutBack));
                seq3.Append(comboMessage.transform.DOScale(1.2f, 0.1f).SetEase(Ease.OutBack));
                seq3.Append(comboMessage.transform.DOScale(1f, 0.1f).SetEase(Ease.OutBack));
                seq3.Append(comboMessage.transform.DOMove(comboMessage.transform.position, 0.4f).SetEase(Ease.InBack));
                seq3.Append(comboMessage.transform.DOMoveY(comboMessage.transform.position.y - 300, 0.3f).SetEase(Ease.Linear));
                seq3.AppendCallback(() => {
                    comboMessage.gameObject.SetActive(false);
                });
                seq3.Play();
                comboMessage.DOFade(0, 0.3f).SetDelay(seq3.Duration() - 0.3f);

                textPointsAdd.transform.position = Camera.main.WorldToScreenPoint(posBlock);
                textPointsAdd.transform.localScale = Vector3.zero;

                textPointsAdd.DOFade(1, 0.2f);

                var seq = DOTween.Sequence();
                seq.Append(textPointsAdd.transform.DOScale(1.5f, 0.15f).SetEase(Ease.OutBack));
                seq.Append(textPointsAdd.transform.DOScale(1f, 0.15f).SetEase(Ease.OutBack));
                seq.Append(textPointsAdd.transform.DOScale(1.2f, 0.1f).SetEase(Ease.OutBack));
                seq.Append(textPointsAdd.transform.DOScale(1f, 0.1f).SetEase(Ease.OutBack));
                seq.Append(textPointsAdd.transform.DOMove(textPointsAdd.transform.position, 0.4f).SetEase(Ease.InBack));
                seq.Append(textPointsAdd.transform.DOMoveY(textPointsAdd.transform.position.y - 300, 0.3f).SetEase(Ease.Linear));
                seq.AppendCallback(() => {
                    textDestroyed.gameObject.SetActive(false);
                });
                seq.Play();
                textPointsAdd.DOFade(0, 0.3f).SetDelay(seq.Duration() - 0.3f);

                particleSystemCombo.transform.position = newPosition;
                particleSystemCombo.Play();
                showedCombo = true;
            }
        }

        // Plain points rise 200 pixels over 0.4s and then return. They fade out from 0.6s to 1s,
        // after which the pooled label is turned off. Scores of 1000 or more appear over the board
        // centre.
        if (!showedCombo)
        {
            if (points >= 1000)
            {
                textPointsAdd.transform.position = Camera.main.WorldToScreenPoint(board.transform.position);
            }
            else if (selectedBlock)
            {
                textPointsAdd.transform.position = Camera.main.WorldToScreenPoint(selectedBlock.transform.position);
            }
            else
            {
                textPointsAdd.transform.position = Camera.main.WorldToScreenPoint(board.transform.position);
            }

            textPointsAdd.DOFade(1, 0.2f);
            textPointsAdd.transform.DOMove(textPointsAdd.transform.position + new Vector3(0, 200), 0.4f).SetEase(Ease.Linear);
            textPointsAdd.transform.DOMove(textPointsAdd.transform.position, 0.4f).SetEase(Ease.Linear).SetDelay(0.4f);

            textPointsAdd.DOFade(0, 0.4f).SetDelay(0.6f).OnComplete(() => {
                textDestroyed.gameObject.SetActive(false);
            });
        }

        // The score label counts up over half a second from lastPointsScored.
        pointsAnimDuration = 0.5f;
        UpdatePointsScoredText(true);
    }

    /// <summary>
    /// Runs only while Playing. In timed modes, no object tagged TileIce means the board is won.
    /// Otherwise the board returns a block that still fits, with its position and rotation steps,
    /// which also feeds the idle hint; none means no moves are left.
    /// </summary>
    void CheckGameOver()
    {
        if (gameState == GameState.Playing)
        {
            if (DailyOrTimeMode())
            {
                GameObject[] tiles = GameObject.FindGameObjectsWithTag("TileIce");
                if (tiles.Length == 0)
                {
                    gameState = GameState.GameOver;

                    StartCoroutine(ShowMessageGameOverTimeMode(messageDailyModeAllClearedPrefab, true, 1f));
                    return;
                }
            }

            blockHint = boardMono.CheckGameOver(out blockHintFillPos, out nStepRotate);

			if (!blockHint)
			{
                AudioManager.PlaySound(AudioManager.Instance().outOfMove2);
				StartCoroutine(GameOverEffect());
			}
		}
    }

    /// <summary>
    /// Sets GameOver at once so Update stops counting, fades out the board and then ends the game
    /// with the time-up flag set.
    /// </summary>
    IEnumerator GameOverTimeUpDailyMode()
    {
        gameState = GameState.GameOver;

        var am = AudioManager.Instance();

        var delay = boardMono.FadeOutAllBoard(true);

        yield return new WaitForSeconds(delay);
        GameOver(true, true, true);

        yield return null;
    }

    /// <summary>
    /// Fades out the board first. Then every mode except DoubleCross offers a continue, while
    /// DoubleCross ends at once.
    /// </summary>
    IEnumerator GameOverEffect()
    {
        gameState = GameState.GameOver;
        var delay = boardMono.FadeOutAllBoard(true);

        yield return new WaitForSeconds(delay);

		if (gameMode != GameMode.DoubleCross)
		{
            NoMovesAndAskToContinue();
        } else
        {
            GameOver(false);
        }

        yield return null;
    }

    /// <summary>
    /// Called directly and also by name through Invoke. The row and column arrays are cleared after
    /// use, so a later call does not reuse an old drag's data.
    /// </summary>
    void HideAllCanClearHighlights()
    {
        boardMono.HideAllCanClearHighlights();
        boardMono.RemoveSmileFacesInRowsAndCols();
        if (gameObjectToDrag)
        {
            gameObjectToDrag.GetComponent<Block>().RemoveSmileFacesInRowsAndCols(rowsBlock, colsBlock);
        }
        colsBlock = rowsBlock = null;
    }

    /// <summary>
    /// For each tag Tile0 to Tile2 with at least 10 tiles, every such tile gets count / 10 dots;
    /// for example, 23 tiles give 2 dots each.
    /// </summary>
    void CheckDoubleCrossDots()
    {
        if (gameMode == GameMode.DoubleCross)
        {
            for (int i = 0; i < 3; i++)
            {
                GameObject[] tiles = GameObject.FindGameObjectsWithTag("Tile" + i);
                if (tiles.Length >= 10)
                {
                    int num = tiles.Length / 10;
                    foreach (GameObject tile in tiles)
                    {
                        tile.GetComponent<Tile>().AddDots(num);
                    }
                }
            }
        }
    }

    private void HideTextPoint()
    {
        textPointsAdd.gameObject.SetActive(false);
    }

    /// <summary>
    /// Always resets the idle timer, so a hint needs another full second without a drag. It also
    /// stops the hint animation and removes the preview tiles.
    /// </summary>
    public void DisableBlockHint()
    {
        hintTime = 0;
        if (isShowHint)
        {
            isShowHint = false;
            if (blockHint != null && cloneTiles != null)
            {
                blockHint.GetComponent<Block>().StopRunHintAnimation(blockHintScale);
                foreach (GameObject clone in cloneTiles)
                {
                    GameObject.Destroy(clone);
                }
                cloneTiles = null;
            }

			if (VersionConfig.NEW_ROTATE && gameMode == GameMode.CanRotate)
			{
				blockListMono.HideRotateHint();
            }
        }
    }

    /// <summary>
    /// Keeps input blocked, shows the 1000 banner for a second, then opens the hat popup over the
    /// board. The hats are stored in numHatToAdd and only added when DidRunAnimationAddMagicHat
    /// finishes.
    /// </summary>
    IEnumerator RunAnimationAddMagicHat(int numHat, float delayTime, bool allCleared = false)
    {
		isRunningAddMagicHatEffect = true;
		yield return new WaitForSeconds(delayTime);

        this.text1000.SetActive(true);
        yield return new WaitForSeconds(1f);
        this.text1000.gameObject.transform.DOScale(0, 0.5f).OnComplete(() => {
            this.text1000.SetActive(false);
            this.text1000.transform.localScale = Vector3.one;
        });
        AudioManager.PlaySound(AudioManager.Instance().collapseLevel3_2[0]);

        panelNumHatAdd = Instantiate(Resources.Load<GameObject>("Prefab/PopupMagicHatAdd"));
        panelNumHatAdd.transform.position = board.transform.position;
        numHatToAdd = numHat;
    }

    /// <summary>
    /// Moves the popup onto the hat button over 0.7s while shrinking it. On arrival it adds the
    /// pending hats, plays the hat effect and allows input again.
    /// </summary>
    public void DidRunAnimationAddMagicHat()
    {
        AudioManager.PlaySound(AudioManager.Instance().newMagicHat);

        panelNumHatAdd.transform.DOMove(magicHat.transform.position, 0.7f).OnComplete(() => {
            Destroy(panelNumHatAdd);
            gameData.numMagicHat += numHatToAdd;
            UpdateNumMagicHatText();

            if (particleMagicHatAdd != null && animationMagicHatHalo != null)
            {
                particleMagicHatAdd.GetComponent<ParticleSystem>().Play();
                animationMagicHatHalo.Play("ShowHalo", -1, 0);
            } else
            {
                particleMagicHatApply.GetComponent<ParticleSystem>().Play();
            }

            isRunningAddMagicHatEffect = false;
        });

        panelNumHatAdd.transform.DOScale(Vector3.one * 0.1f, 0.4f).SetDelay(0.3f);
    }

    /// <summary>
    /// Blocks input while a board-cleared popup pops in over one second, then shrinks away from
    /// 1.6s to 2.1s before it is destroyed.
    /// </summary>
    IEnumerator RunAnimationAddBonusPoints(float delayTime)
    {
		isRunningAddMagicHatEffect = true;
		yield return new WaitForSeconds(delayTime);

        panelBoardCleared = Instantiate(Resources.Load<GameObject>("Prefab/PopupBoardClearedBonus"));
        var scale = panelBoardCleared.transform.localScale;
        panelBoardCleared.transform.localScale = Vector3.zero;

        panelBoardCleared.transform.DOScale(scale, 1f).SetEase(Ease.OutElastic);
        panelBoardCleared.transform.DOScale(Vector3.zero, 0.5f).SetDelay(1.6f).OnComplete(DidRunAnimationAddBonusPoints);
    }

    void DidRunAnimationAddBonusPoints()
    {
        isRunningAddMagicHatEffect = false;
        Destroy(panelBoardCleared);
    }

    public void CheckGameOVer()
    {
    }

    void OnApplicationQuit()
    {

    }

    /// <summary>
    /// When the app comes back while a block was being dragged, the block returns to its slot at
    /// its original scale. Otherwise it could be left floating with no touch to end the drag.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            if (draggingMode)
            {
                if (gameObjectToDrag)
                {
                    DOTween.Kill(gameObjectToDrag.transform);
                    gameObjectToDrag.transform.localScale = localScaleOriginal;
                    gameObjectToDrag.transform.position = posInBlockListOriginal;
                    draggingMode = false;
                }
            }
        }
    }

    void OnDestroy()
    {
		FirebaseTracker.PauseGame();
    }

	public void ButtonTurorialDoubleCross()
	{
        Instantiate(canvasTutorialDoubleCrossPrefab);
	}

    /// <summary>
    /// Posts the current score to the leaderboard and passes the cached best score through
    /// SetBestScore.
    /// </summary>
    public void SaveScores()
    {
        PostScoreToLeaderboard(pointsScored);
        SetBestScore(bestScore);
    }
}

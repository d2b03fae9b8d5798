/*
 * Runs one hexagon-board session. Start restores the saved progress slot for the static gameMode,
 * or starts a fresh board and block list. Update gates input on gameState and the hat-reward flag,
 * then turns single-finger touches into drag, drop, rotate and magic-hat actions. A successful
 * drop adds the board's points, may add the clear-board bonus and hat rewards, removes the block
 * and saves progress; every release ends in CheckGameOVer, whose result also feeds the idle hint.
 * When nothing fits, the board fades and the player is offered a hat or a rewarded ad, or else
 * GameOver erases the slot, records the best score and shows the end popup.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Start assigns the static instance, so other objects reach the running session through it until
/// OnDestroy clears it.
/// </summary>
public class GameControllerHex : MonoBehaviour {

    #region State
    /// <summary>
    /// Static, so a mode set before the scene loads is still in place when Start runs. It selects
    /// the progress slot, best-score field, leaderboard key and tutorial key, and defaults to Bomb.
    /// </summary>
    public static GameController.GameMode gameMode = GameController.GameMode.Bomb;
    /// <summary>
    /// Static as well. Update ignores all input while it is GameOver or Pause, and CheckGameOVer
    /// runs the no-move test only while it is Playing.
    /// </summary>
    public static GameController.GameState gameState;
    private GameData gameData;
    #endregion

    #region Private variables
    private float ADMobHeight;
    private Bounds cameraBounds;
    #endregion

    public static GameControllerHex instance;

    public GameObject board;
    public GameObject boardUI;
    public GameObject blockList;
    public GameObject blockPrefab;

    public GameObject magicHat;
    public GameObject hatBounds;
    public GameObject hatPosition;
    public GameObject magicWandParent;
    public GameObject particleMagicHatApply;
    public GameObject particleMagicHatAdd;
    public Animator animationMagicHatHalo;
    public Button[] buttonRotates;

    //For memory optimization
    [System.NonSerialized]
    public Canvas canvasItems;

    #region Hand Tutorial
    public GameObject tutorialHand;
    private Sequence currentHandSequence = null;
    #endregion

    #region Flag
    public bool didUseHat;
    public bool didWatchAd;
    /// <summary>
    /// While true, Update returns before the hint timer and touch handling, so no block can be
    /// picked up during the hat or bonus popups.
    /// </summary>
    private bool isRunningAddMagicHatEffect;
    #endregion
    #region Sprites
    private GameObject panelNumHatAdd;
    #endregion

    #region UITexts
    public Text textModeName;
    public Text textNumMagicHat;
    public Text textPointsAddPrefab;
    public Text textPointsAdd;
    public Text textPointsScored;
    public Text textBestScore;
    #endregion

    #region Points
    public int pointsScored;
    private int lastPointsScored;
    private int bestScore;
    private float pointsAnimDuration;
    /// <summary>
    /// Whole thousands of points already rewarded with hats this game. Start rebuilds it as
    /// pointsScored / 1000 from saved progress, so a resumed game does not pay again for thresholds
    /// passed before the save.
    /// </summary>
    private int currentNumHatAdded;
    /// <summary>
    /// Hats waiting for the popup flight; RunAnimationAddMagicHat writes it and
    /// DidRunAnimationAddMagicHat spends it.
    /// </summary>
    private int numHatToAdd;

    //Get touch position then convert to World
    private Vector3 v3Target, touchWorldPos;
    //The object we are dragging
    private GameObject gameObjectToDrag;
    /// <summary>
    /// True once a block follows the finger. In most modes this happens on touch; in CanRotate it
    /// happens only after a 0.1 unit move, so a plain tap can rotate instead.
    /// </summary>
    private bool draggingMode;
    //Offset between mouse click position when drag an object
    private Vector3 offset, dragObjectOriginal, localScaleOriginal, posInBlockListOriginal, dragToPoint;
    /// <summary>
    /// Lift between finger and block, so the block shows above the touch; TouchBegan recomputes it
    /// from each block's height.
    /// </summary>
    private Vector3 deltaVector = new Vector3(0, 1, 0);
    #endregion

    #region Hint
    /// <summary>
    /// Seconds of idle time since the last DisableBlockHint; Update considers a hint once this
    /// reaches one second.
    /// </summary>
    private float hintTime;
    /// <summary>
    /// Block that CheckGameOVer reports as placeable, or null when nothing fits. Update nulls it
    /// once it decides no hint applies, which stops the check until the next CheckGameOVer.
    /// </summary>
    private GameObject blockHint;
    private Hex hintHexFillPos;
    private List<GameObject> cloneTiles;
    private Vector3 blockHintScale = new Vector3(0, 0, 0);
    /// <summary>
    /// Rotation steps the board reports for the hint block; above zero, Update also shows the
    /// rotate hint in NEW_ROTATE CanRotate play.
    /// </summary>
    private int nStepRotate;
    private bool isShowHint;
    #endregion

    private RaycastHit hit;

    private BoardHex boardMono;
    private BlockListHex blockListMono;

    #region Popups
    public GameObject canvasPausePrefab, canvasMagicHatShopPrefab,
    canvasMagicHatTutorialPrefab, canvasGameOverPrefab, canvasGameOverUseHatPrefab, canvasGameOverWatchVideoPrefab;
    private GameObject canvasGameOver;
    public GameObject bombPrefab;

    public bool didViewRewardAd = false;
    #endregion

    public ParticleSystem particleSystemCombo;
    public Image comboMessage;
    public Sprite[] combo2Images, combo3Images, combo4Images, combo5Images;
    private Sprite[][] comboImages;

    public Text textTapRotate;
    public ParticleSystem particleClearBoard;
    public GameObject text1000;
    public int duration;

    /// <summary>
    /// Whether the dragged block was inside hatBounds on the previous move, so the shrink and wand
    /// tweens start only when the block crosses the edge.
    /// </summary>
    private bool insideMagicHat;
    private Vector3 v3touch;
    private bool currentCanFill;
    private Tween moveTween;
    /// <summary>
    /// Read by ShowPointsScored: two or more shows a combo message, and values above five are
    /// clamped to five in this field itself.
    /// </summary>
    public int numCombo;
    private GameObject panelBoardCleared;

    void Awake()
    {
        // Caches the board and block-list components; Start fetches boardMono again before it uses
        // it.
        boardMono = board.GetComponent<BoardHex>();
        blockListMono = blockList.GetComponent<BlockListHex>();
    }

    // Use this for initialization
    void Start()
    {
        // With a colour background, the scene object named "background" and boardUI are hidden and
        // the theme is applied instead.
        if (VersionConfig.USING_COLOR_BACKGROUND)
        {
            GameObject background = GameObject.Find("background");
            if (background)
            {
                background.SetActive(false);
            }
            ThemeModeController.UpdateThemMode();
            boardUI.SetActive(false);
        }
        // Each popup prefab left empty in the inspector is loaded from Resources or taken from
        // GlobalServices, so inspector values win when set.
        if (canvasPausePrefab == null)
        {
            canvasPausePrefab = Resources.Load("Prefab/CanvasPause") as GameObject;
        }
        if (canvasMagicHatShopPrefab == null)
        {
            canvasMagicHatShopPrefab = GlobalServices.shareInstance.canvasShopPrefab;
        }
        if (canvasGameOverPrefab == null)
        {
            canvasGameOverPrefab = Resources.Load("Prefab/CanvasGameOver") as GameObject;
        }
        if (canvasMagicHatTutorialPrefab == null)
        {
            canvasMagicHatTutorialPrefab = Resources.Load("Prefab/CanvasMagicHatTutorial") as GameObject;
        }
        if (canvasGameOverUseHatPrefab == null)
        {
            canvasGameOverUseHatPrefab = Resources.Load("Prefab/CanvasGameOverUseHat") as GameObject;
        }
        if (canvasGameOverWatchVideoPrefab == null)
        {
            canvasGameOverWatchVideoPrefab = Resources.Load("Prefab/CanvasGameOverWatchVideo") as GameObject;
        }
        HexBlockRandomData.RandomShapeColors();
        gameData = GameData.GetSharedGamedata();
        // Both are set before the saved game is checked, because CheckGameOVer below runs only
        // while gameState is Playing.
        gameState = GameController.GameState.Playing;
        instance = this;

        bestScore = gameData.GetBestScoreHex(gameMode);
        UpdateBestScoreText(bestScore);
        UpdateNumMagicHatText();

        boardMono = board.GetComponent<BoardHex>();
        boardMono.gameMode = gameMode;

        var padding = 0f;

        var savedProgress = GetGameProgress();
        // A non-null slot means the last game of this mode ended without GameOver or restart.
        // Board, bomb count, pending blocks, score and continue flags are restored, and the board
        // is checked at once in case it already has no move.
        if (savedProgress != null)
        {
            boardMono.InitBoard(padding, savedProgress.matrix);
            boardMono.bombGenerateCount = savedProgress.bombGenerateCount;
            blockListMono.RandomBlocks(savedProgress.blockList);
            pointsScored = savedProgress.pointsScored;
            // For 2350 saved points this is 2, so the next hat comes at 3000.
            currentNumHatAdded = pointsScored / 1000;
            didUseHat = savedProgress.didUseHat;
            didWatchAd = savedProgress.didWatchAd;
            UpdatePointsScoredText();
            CheckGameOVer();

            FirebaseTracker.ContinueGame(true, gameMode);
        }
        else
        {
            boardMono.InitBoard(padding, null);
            blockListMono.RandomBlocks(null);
            GlobalServices.AddNumGames(1);
            FirebaseTracker.CountGamePlay();
            FirebaseTracker.NewGame(true, gameMode);
        }

        // The tutorial shows only while this per-mode preference is 1 and is switched off right
        // after, so it appears once until the key is set back to 1.
        var showTutorialKey = "ShowTutorial" + (int)gameMode + gameData.isHex;
        if (PlayerPrefs.GetInt(showTutorialKey) == 1)
        {
            Instantiate(GlobalServices.shareInstance.canvasTutorialPrefab);
            PlayerPrefs.SetInt(showTutorialKey, 0);
        }

        if (comboMessage != null)
        {
            // ShowPointsScored indexes this array with numCombo - 2, so entry 0 must hold the
            // two-combo sprites and entry 3 the five-combo ones.
            comboImages = new Sprite[][] { combo2Images, combo3Images, combo4Images, combo5Images };
        }

        if (gameMode == GameController.GameMode.CanRotate && textTapRotate)
        {
            textTapRotate.gameObject.SetActive(true);
        }

        // In NEW_ROTATE CanRotate play the rotate hint starts visible. isShowHint is set so the
        // idle timer in Update starts no other hint until DisableBlockHint clears it.
        if (VersionConfig.NEW_ROTATE && gameMode == GameController.GameMode.CanRotate)
        {
            blockListMono.ShowRotateHint(false);
            isShowHint = true;
        }

        if (textModeName != null)
        {
            textModeName.text = GameController.GetGameModeName(gameMode);
        }

        //Check rate us
        GlobalServices.shareInstance.ShowRateUs();

        Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen("Game Hex", "");

        GlobalServices.shareInstance.LogPlayOneGame(gameData.isHex, gameMode);
    }

    //Get game progress
    public GameProgressHex GetGameProgress()
    {
        // Maps the mode to its saved slot; Classic and any mode not listed share the classic slot.
        // The result is null when that slot was erased.
        var progresDataHex = ProgressData.GetSharedProgressData();
        if (gameMode == GameController.GameMode.Bomb)
        {
            return progresDataHex.progressBombHex;
        }
        else if (gameMode == GameController.GameMode.Hard)
        {
            return progresDataHex.progressHardHex;
        }
        else if (gameMode == GameController.GameMode.CanRotate)
        {
            return progresDataHex.progressRotateHex;
        }
        return progresDataHex.progressClassicHex;
    }

    //Save current game progress
    private void SaveGameProgress(GameProgressHex savedProgress)
    {
        // Writes the slot GetGameProgress reads, then persists the whole progress data. Passing
        // null erases the resumable game, which GameOver, RestartGame and NoMovesAndAskToContinue
        // rely on.
        var progresDataHex = ProgressData.GetSharedProgressData();
        if (gameMode == GameController.GameMode.Bomb)
        {
            progresDataHex.progressBombHex = savedProgress;
        }
        else if (gameMode == GameController.GameMode.Hard)
        {
            progresDataHex.progressHardHex = savedProgress;
        }
        else if (gameMode == GameController.GameMode.CanRotate)
        {
            progresDataHex.progressRotateHex = savedProgress;
        }
        else
        {
            progresDataHex.progressClassicHex = savedProgress;
        }
        SaveLoadProgress.SaveGame();
    }

    //When magic hat was clicked
    public void ButtonMagicHat()
    {
        // With hats in stock, a hand shows how to drag the biggest listed block onto the hat; with
        // none, the shop opens.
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
        GameObject blockBiggest = blockListMono.GetBiggestBlock().gameObject;

        ShowTutorialHand(blockBiggest.transform.position, magicHat.transform.position);
    }

    //Show canvas buy magic hat
    public void ShowCanvasBuyMagicHat()
    {
        Instantiate(canvasMagicHatShopPrefab);

        FirebaseTracker.LogEvent(VersionConfig.PREFIX + "hex_click_buy_magic_hats");
        FirebaseTracker.LogPressButton("hex_hats_menu");
    }

    public void ShowTutorialHand(Vector3 from, Vector3 to)
    {
        // Returns at once while the hand is shown, so repeated calls do not restart the loop.
        if (tutorialHand.activeSelf) return;
        if (currentHandSequence != null)
        {
            currentHandSequence.Kill(false);
        }

        tutorialHand.SetActive(true);
        tutorialHand.transform.position = from;

        // The sprite starts fully transparent so the first fade-in is visible.
        SpriteRenderer handSprite = tutorialHand.transform.GetChild(0).GetComponent<SpriteRenderer>();
        handSprite.color = new Color(1f, 1f, 1f, 0f);

        // Steps of 0.5 s wait, 0.5 s fade-in, 1 s move, 0.5 s hold, 0.5 s fade-out and 0.5 s pause
        // give a 3.5 s loop. It repeats forever until TouchBegan hides the hand and kills the
        // sequence.
        Sequence mySequence = DOTween.Sequence();
        mySequence.AppendInterval(0.5f);
        mySequence.Append(handSprite.DOFade(1f, 0.5f));
        mySequence.Append(tutorialHand.transform.DOMove(to, 1f));
        mySequence.AppendInterval(0.5f);
        mySequence.Append(handSprite.DOFade(0f, 0.5f));
        mySequence.AppendInterval(0.5f);
        mySequence.SetLoops(-1);
        mySequence.Play();

        currentHandSequence = mySequence;
    }

    //Continue after watch ads
    public void BuyMagicHat()
    {
        // Only refreshes the counter from gameData, so the hat count must already be updated when
        // this is called.
        UpdateNumMagicHatText();
    }

    //Restart game
    public void RestartGame()
    {
        // Clears the hat-popup flag so input works again even if a reward popup was mid-flight,
        // then erases the saved slot before resetting score, hat thresholds, continue flags,
        // board, block list and any hint clone tiles.
        isRunningAddMagicHatEffect = false;
        SaveGameProgress(null);
        currentNumHatAdded = 0;
        pointsScored = 0;
        didUseHat = false; //Restart, reset flag use hat
        didWatchAd = false;
        UpdateNumMagicHatText();
        UpdatePointsScoredText();
        UpdateBestScoreText(bestScore);
        board.GetComponent<BoardHex>().Reset();
        blockListMono.Reset();
        gameState = GameController.GameState.Playing;
        if (cloneTiles != null)
        {
            foreach (GameObject obj in cloneTiles)
            {
                Destroy(obj);
            }
            cloneTiles = null;
        }

        FirebaseTracker.NewGame(true, gameMode);
        FirebaseTracker.CountGamePlay();
        GlobalServices.AddNumGames(1);
    }

    //Pause game
    public void PauseGame()
    {
        // Ignored while gameObjectToDrag is set, that is, between a touch on an object and its
        // release.
        if (gameObjectToDrag != null) return;
        gameState = GameController.GameState.Pause;
        Instantiate(canvasPausePrefab);

        FirebaseTracker.LogEvent(VersionConfig.PREFIX + "hex_click_pause");
        FirebaseTracker.LogPressButton("hex_pause");
    }

    #region UIText management
    //Update the number of magich hat, coint text
    public void UpdateNumMagicHatText()
    {
        textNumMagicHat.text = gameData.numMagicHat.ToString();
    }

    private void UpdatePointsScoredText()
    {
        textPointsScored.text = pointsScored.ToString();
    }

    private void UpdateBestScoreText(int value)
    {
        textBestScore.text = value.ToString();
    }
    #endregion

    public int GetBestScore()
    {
        return gameData.GetBestScoreHex(gameMode);
    }

    private void SetBestScore(int value)
    {
        // Raises the mode's stored best only when value is higher, so a lower or equal score
        // changes nothing.
        if (gameMode == GameController.GameMode.Bomb)
        {
            if (value > gameData.bestScoredBombHex)
            {
                gameData.bestScoredBombHex = value;
            }
        }
        else if (gameMode == GameController.GameMode.CanRotate)
        {
            if (value > gameData.bestScoredRotateHex)
            {
                gameData.bestScoredRotateHex = value;
            }
        }
        else if (gameMode == GameController.GameMode.Hard)
        {
            if (value > gameData.bestScoredHardHex)
            {
                gameData.bestScoredHardHex = value;
            }
        }
        else
        {
            if (value > gameData.bestScoredHex)
            {
                gameData.bestScoredHex = value;
            }
        }
    }

    private void PostScoreToLeaderboard(int score)
    {
        // The key is replaced in every branch. The score is reported only when the local user is
        // signed in; a failed report is ignored and success is only logged.
        string key = "";
        if (gameMode == GameController.GameMode.Bomb)
        {
            key = VersionConfig.KEYS_LEADERBOARD_HEX_BOMB;
        }
        else if (gameMode == GameController.GameMode.CanRotate)
        {
            key = VersionConfig.KEYS_LEADERBOARD_HEX_ROTATE;
        }
        else if (gameMode == GameController.GameMode.Hard)
        {
            key = VersionConfig.KEYS_LEADERBOARD_HEX_HARD;
        }
        else
        {
            key = VersionConfig.KEYS_LEADERBOARD_HEX_CLASSIC;
        }

        if (Social.localUser.authenticated)
        {
            Social.ReportScore(score, key, (bool success) =>
            {
                if (success)
                {
                    Utilities.Log("Success");
                }
            });
        }
    }

    //End game
    public void GameOver(bool bombExploded, bool showAds = true, bool showPopUp = true)
    {
        // State comes first so Update stops handling input. The saved slot is then erased and the
        // best score raised before the mode's best is posted.
        gameState = GameController.GameState.GameOver;
        duration = FirebaseTracker.GetCurrentDuration();
        //Save game progress
        SaveGameProgress(null);
        SetBestScore(pointsScored);

        Utilities.Log("best " + gameData.GetBestScoreHex(gameMode));
        PostScoreToLeaderboard(gameData.GetBestScoreHex(gameMode));

        // One-time upload of every mode's score, guarded by a preference flag that nothing here
        // clears.
        if (!PlayerPrefs.HasKey("PostedAllScores"))
        {
            GlobalServices.PostAllScoresToLeaderboard();
            PlayerPrefs.SetInt("PostedAllScores", 1);
        }

        //Show popup game over

        if (showPopUp)
        {
            canvasGameOver = Instantiate(canvasGameOverUseHatPrefab);
            CanvasGameOverContinue gameOverContinue = canvasGameOver.GetComponent<CanvasGameOverContinue>();
            gameOverContinue.canContinue = false;
            // bombExploded counts only in Bomb mode; in other modes the popup never shows an
            // explosion.
            gameOverContinue.isBombExplode = (gameMode == GameController.GameMode.Bomb) && bombExploded;
            gameOverContinue.showAds = showAds;
        }
        FirebaseTracker.EndGame(true, gameMode, pointsScored);

        int top = GlobalServices.shareInstance.GetScoresLayer(gameData.isHex, gameMode, pointsScored);
        // Logs one event per layer from 0 up to and including top; for top 2 that is three events,
        // and a negative top logs none.
        for (int i = 0; i <= top; i++)
        {
            FirebaseTracker.LogEvent(VersionConfig.PREFIX + "game_over_at_top_" + i);
        }
    }

    public void ChangeToNextSkin()
    {
        ThemeModeController.ToNextSkin();
        UpdateSkin();
    }

    public void UpdateSkin()
    {
        board.GetComponent<BoardHex>().UpdateSkin();
        blockListMono.UpdateSkin();
    }

    //Update the game
    void Update()
    {
        if (gameState == GameController.GameState.GameOver || gameState == GameController.GameState.Pause)
        {
            return;
        }

        // The hint timer and touches are both skipped while a reward popup runs.
        if (isRunningAddMagicHatEffect) return;
        //Handle show hint
        if (!draggingMode && !isShowHint)
        {
            hintTime += Time.deltaTime;
            if (hintTime >= 1f)
            {
                if (blockHint)
                {
                    // The hint is shown only when exactly one listed block fits and the board
                    // offers it a single position. Otherwise blockHint is dropped, so this test is
                    // not repeated every frame.
                    if (blockListMono.NumBlockCanFill() == 1 && !boardMono.CanFillMoreThanOnePos(blockHint))
                    {
                        isShowHint = true;
                        blockHintScale = blockHint.transform.localScale;

                        blockHint.GetComponent<BlockHex>().RunHintAnimation(blockHintScale);
                        // The returned clone tiles are kept so DisableBlockHint and RestartGame
                        // can destroy them.
                        cloneTiles = boardMono.RunHint(blockHint, hintHexFillPos, nStepRotate);
                        if (VersionConfig.NEW_ROTATE && gameMode == GameController.GameMode.CanRotate)
                        {
                            if (nStepRotate > 0)
                            {
                                blockListMono.ShowRotateHint(true);
                            }
                        }
                    }
                    else
                    {
                        blockHint = null;
                    }
                }
            }
        }

        // Frames with two or more touches are skipped whole, so no phase of either finger is
        // handled in them.
        if (Input.touches.Length > 1)
        {
            return;
        }

        // Only Began, Moved and Ended reach the handlers; Stationary and Canceled phases do
        // nothing.
        foreach (Touch touch in Input.touches)
        {
            v3touch = (Vector3)touch.position;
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

    void TouchBegan()
    {
        //Check to see if we are touch the block
        if (Physics.Raycast(Camera.main.ScreenPointToRay(v3touch), out hit))
        {
            // Whatever the ray hits is kept as gameObjectToDrag, even if it is not a block. Only a
            // BlockHex starts a drag, and its scale and list slot are recorded so TouchEnded and
            // OnApplicationPause can put it back.
            gameObjectToDrag = hit.collider.gameObject;
            //Check if we are dragging a block
            BlockHex blockMono = gameObjectToDrag.GetComponent<BlockHex>();

            if (blockMono)
            {
                DisableBlockHint();
                localScaleOriginal = gameObjectToDrag.transform.localScale;
                posInBlockListOriginal = blockMono.posInBlockList;

                blockMono.SetChildDragState();

                touchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(v3touch.x, v3touch.y));
                // z is forced to 0 so the offset and distances are measured in the play plane.
                touchWorldPos.z = 0f;

                offset = touchWorldPos - gameObjectToDrag.transform.position;
                currentCanFill = blockMono.canFillStatus;
                draggingMode = false;
                dragObjectOriginal = gameObjectToDrag.transform.position;
                // For realBlockHeight 2 the block is lifted 2 units, half its height plus one,
                // above the touch.
                deltaVector = new Vector3(0, blockMono.realBlockHeight * 0.5f + 1, 0);

                // Outside CanRotate the block jumps above the finger at 0.9 scale at once. In
                // CanRotate it stays in place so that a tap can become a rotation.
                if (gameMode != GameController.GameMode.CanRotate)
                {
                    //Set scale to small size
                    dragToPoint = touchWorldPos + deltaVector;
                    gameObjectToDrag.transform.localScale = Vector3.one * 0.9f;
                    gameObjectToDrag.transform.position = dragToPoint;
                    draggingMode = true;
                }

                if (tutorialHand)
                {
                    tutorialHand.SetActive(false);
                    if (currentHandSequence != null)
                    {
                        currentHandSequence.Kill(false);
                    }
                }
            }
        }
    }

    void TouchMoved()
    {
        //If we are dragging
        //Handle dragging block with mouse
        if (gameObjectToDrag)
        {
            touchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(v3touch.x, v3touch.y));
            touchWorldPos.z = 0f;
            v3Target = touchWorldPos;

            if (gameMode == GameController.GameMode.CanRotate)
            {
                // touchWorldPos - offset is where the block would sit if it followed the grab
                // point. A distance above 0.1 units from its start turns the touch into a drag.
                if (Vector3.Distance(dragObjectOriginal, touchWorldPos - offset) > 0.1f)
                {
                    if (!draggingMode)
                    {
                        draggingMode = true;
                        gameObjectToDrag.transform.localScale = Vector3.one * 0.9f;
                    }
                }
            }

            if (gameObjectToDrag.GetComponent<BlockHex>() != null && draggingMode)
            {
                v3Target = touchWorldPos;
                if (moveTween != null)
                {
                    // Completing the previous near-instant tween before starting the next keeps
                    // the block from trailing behind the finger.
                    moveTween.Kill(true);
                }
                moveTween = gameObjectToDrag.transform.DOMove(v3Target + deltaVector, 0.0001f).SetRecyclable(true);
                boardMono.CheckBlockIsValid(gameObjectToDrag, true);

                // Entering the hat area shrinks the block to half size and tilts the wand 25
                // degrees; leaving restores 0.9 scale and the wand.
                if (hatBounds.GetComponent<BoxCollider2D>().bounds.Contains(gameObjectToDrag.transform.position))
                {
                    if (!insideMagicHat)
                    {
                        gameObjectToDrag.transform.DOScale(Vector3.one * 0.5f, 0.2f);
                        magicWandParent.transform.DORotate(new Vector3(0, 0, 25), 0.5f);
                        insideMagicHat = true;
                    }
                }
                else
                {
                    if (insideMagicHat)
                    {
                        gameObjectToDrag.transform.DOScale(Vector3.one * 0.9f, 1);
                        magicWandParent.transform.DORotate(Vector3.zero, 0.5f);
                        insideMagicHat = false;
                    }
                }
            }
        }
    }

    void TouchEnded()
    {
        //If we were dragging
        if (gameObjectToDrag)
        {
            //Let go of the block
            if (gameObjectToDrag.GetComponent<BlockHex>() != null)
            {
                Bounds bound = hatBounds.GetComponent<BoxCollider2D>().bounds;

                // A release without a drag in NEW_ROTATE CanRotate play is a tap, and the block is
                // rotated in the list instead of dropped.
                if (VersionConfig.NEW_ROTATE && gameMode == GameController.GameMode.CanRotate && !draggingMode)
                {
                    blockListMono.RotateBlock(gameObjectToDrag);
                }
                else
                {
                    // Dropped in the hat: one hat is spent when any are owned. Otherwise the block
                    // tweens back to its slot at its original scale and the shop opens.
                    if (bound.Contains(gameObjectToDrag.transform.position))
                    {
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
                    else
                    {
                        var currentBlockId = 0;
                        // Returns the points earned by placing the block, or 0 when it could not
                        // be placed; currentBlockId is read here only for the clear-board test.
                        int pointAdded = board.GetComponent<BoardHex>().SetSelectedBlock(gameObjectToDrag, out currentBlockId);
                        if (pointAdded == 0)
                        {
                            //Return
                            AudioManager.PlaySound(AudioManager.Instance().returned);
                            DOTween.Kill(gameObjectToDrag.transform);
                            gameObjectToDrag.transform.localScale = localScaleOriginal;
                            gameObjectToDrag.transform.position = posInBlockListOriginal;
                        }
                        else
                        {
                            AudioManager.PlaySound(AudioManager.Instance().drop);
                            lastPointsScored = pointsScored;
                            float extraTime = 0;
                            // The clear-board coroutine adds its 1000 points before its first
                            // wait, so pointsScored already holds the bonus when pointAdded is
                            // added: from 500 points, a clear worth 40 gives 1540. extraTime
                            // delays the hat popup 0.5 s more to follow the bonus.
                            if (currentBlockId > 0 && boardMono.CheckIsAllCleared())
                            {
                                extraTime = 0.5f;
                                StartCoroutine(RunAnimationClearBoard());
                            }
                            pointsScored += pointAdded;

                            //Show dimension point added
                            ShowPointsScored(pointAdded);

                            // bestScore keeps the value loaded in Start, so every drop past it
                            // calls SetBestScore, which keeps the stored maximum.
                            if (pointsScored > bestScore)
                            {
                                SetBestScore(pointsScored);
                                UpdateBestScoreText(pointsScored);
                            }

                            int numHatAdd = pointsScored / 1000;
                            // Going from 950 to 2010 points gives numHatAdd 2 against
                            // currentNumHatAdded 0, so two hats are awarded through one popup and
                            // the new score is posted.
                            if (numHatAdd > 0 && numHatAdd > currentNumHatAdded)
                            {
                                int numHat = numHatAdd - currentNumHatAdded;
                                currentNumHatAdded = numHatAdd;
                                PostScoreToLeaderboard(pointsScored);

                                StartCoroutine(RunAnimationAddMagicHat(numHat, extraTime + 0.5f));
                            }

                            if (VersionConfig.DAILY_MODE)
                            {
                                // Daily mode is unlocked once a score of 1100 is reached.
                                if (pointsScored >= 1100)
                                {
                                    DailyModeButton.UnlockDailyMode();
                                }
                            }
                            //Remove block from blockList
                            blockListMono.RemoveBlock(gameObjectToDrag);

                            //Save progress
                            SaveGameProgress(GameProgressHex.GetGameProgress(this));
                        }
                    }
                }
                // Drag state is cleared on every block release, whatever the outcome, and the wand
                // returns upright.
                insideMagicHat = false;
                gameObjectToDrag = null;
                magicWandParent.transform.DORotate(Vector3.zero, 0.5f);
                draggingMode = false;
            }

            // Runs after any release, even one that hit no block, refreshing blockHint and
            // starting the no-move sequence if nothing fits.
            CheckGameOVer();
        }
    }

    IEnumerator RunAnimationClearBoard()
    {
        // The bonus is added before the first wait, so the caller sees it at once. The sound,
        // particles and +1000 popup follow after 0.5 s.
        pointsScored += 1000;
        yield return new WaitForSeconds(0.5f);
        AudioManager.PlaySound(AudioManager.Instance().useMagicHat);
        particleClearBoard.Play();
        ShowPointsScored(1000);
        yield return null;
    }

    private void ShowPointsScored(int points)
    {
        // Daily mode skips both the popup and the counter animation below.
        if (gameMode == GameController.GameMode.DailyMode) return;

        // On first use the scene text is cloned into a template under the same parent. Each popup
        // is then a fresh copy of that template, and textDestroyed keeps the copy this animation
        // must destroy after a later popup reassigns textPointsAdd.
        if (textPointsAddPrefab == null)
        {
            textPointsAddPrefab = Instantiate(textPointsAdd);
            textPointsAddPrefab.transform.SetParent(textPointsAdd.transform.parent);
        }
        textPointsAdd = Instantiate(textPointsAddPrefab);
        textPointsAdd.transform.SetParent(textPointsAddPrefab.transform.parent);
        textPointsAdd.transform.localScale = Vector3.one;

        Text textDestroyed = textPointsAdd;
        textPointsAdd.text = "+" + points;
        textPointsAdd.gameObject.SetActive(true);

        // The clear-board bonus comes after the drag has ended, so it takes the plain popup over
        // the board.
        if (comboMessage != null && numCombo >= 2 && points < 1000)
        {
            comboMessage.gameObject.SetActive(true);

            if (numCombo > 5)
            {
                numCombo = 5;
            }

            // numCombo 3 picks comboImages[1], the three-combo set. Random.Range with integer
            // bounds returns 0 or 1, so each set needs at least two sprites.
            comboMessage.sprite = comboImages[numCombo - 2][Random.Range(0, 2)];

            comboMessage.transform.localScale = Vector3.zero;

            // gameObjectToDrag is still set here: TouchEnded clears it only after the score is
            // shown.
            Vector3 messagePosInWorld = gameObjectToDrag.transform.position;

            // Keeps the message at least 1.5 units inside the visible width: with a view 10 units
            // wide, x ends between -3.5 and 3.5.
            messagePosInWorld.x = Mathf.Max(messagePosInWorld.x, -(Utilities.OrthographicBounds().size.x / 2 - 1.5f));
            messagePosInWorld.x = Mathf.Min(messagePosInWorld.x, Utilities.OrthographicBounds().size.x / 2 - 1.5f);

            Vector3 messagePosInWorldUp = messagePosInWorld;
            messagePosInWorldUp.y += 0.5f;
            comboMessage.transform.position = Camera.main.WorldToScreenPoint(messagePosInWorldUp);

            comboMessage.DOFade(1f, 0.2f);

            Sequence seq = DOTween.Sequence();
            seq.Append(comboMessage.transform.DOScale(1.5f, 0.15f).SetEase(Ease.OutBack));
            seq.Append(comboMessage.transform.DOScale(1f, 0.15f).SetEase(Ease.OutBack));
            seq.Append(comboMessage.transform.DOScale(1.2f, 0.1f).SetEase(Ease.OutBack));
            seq.Append(comboMessage.transform.DOScale(1f, 0.1f).SetEase(Ease.OutBack));
            // Moving to its current position for 0.4 s holds the message still before it drops 300
            // pixels.
            seq.Append(comboMessage.transform.DOMove(comboMessage.transform.position, 0.4f).SetEase(Ease.InBack));
            seq.Append(comboMessage.transform.DOMoveY(comboMessage.transform.position.y - 300, 0.3f).SetEase(Ease.Linear));
            seq.AppendCallback(() =>
            {
                comboMessage.gameObject.SetActive(false);
            });
            seq.Play();
            // The six steps last 1.2 s, so the fade-out starts at 0.9 s and ends with the
            // sequence.
            comboMessage.DOFade(0f, 0.3f).SetDelay(seq.Duration() - 0.3f);

            textPointsAdd.transform.position = Camera.main.WorldToScreenPoint(messagePosInWorld);
            textPointsAdd.transform.localScale = Vector3.zero;
            textPointsAdd.DOFade(1f, 0.2f);
            Sequence seq2 = DOTween.Sequence();
            seq2.Append(textPointsAdd.transform.DOScale(1.5f, 0.15f).SetEase(Ease.OutBack));
            seq2.Append(textPointsAdd.transform.DOScale(1f, 0.15f).SetEase(Ease.OutBack));
            seq2.Append(textPointsAdd.transform.DOScale(1.2f, 0.1f).SetEase(Ease.OutBack));
            seq2.Append(textPointsAdd.transform.DOScale(1f, 0.1f).SetEase(Ease.OutBack));
            seq2.Append(textPointsAdd.transform.DOMove(textPointsAdd.transform.position, 0.4f).SetEase(Ease.InBack));
            seq2.Append(textPointsAdd.transform.DOMoveY(textPointsAdd.transform.position.y - 300, 0.3f).SetEase(Ease.Linear));
            seq2.AppendCallback(() =>
            {
                Destroy(textDestroyed.gameObject);
            });
            seq2.Play();
            textPointsAdd.DOFade(0f, 0.3f).SetDelay(seq2.Duration() - 0.3f);
            particleSystemCombo.transform.position = messagePosInWorldUp;
            particleSystemCombo.Play();
        }
        else
        {
            // Without a combo, the popup rises 200 pixels over 0.4 s and returns to its start over
            // the next 0.4 s. It fades out from 0.6 s to 1.0 s and is then destroyed.
            if (points >= 1000)
            {
                textPointsAdd.transform.position = Camera.main.WorldToScreenPoint(board.transform.position);
            }
            else
            {
                textPointsAdd.transform.position = Camera.main.WorldToScreenPoint(gameObjectToDrag.transform.position);
            }

            textPointsAdd.DOFade(1f, 0.2f);
            textPointsAdd.transform.DOMove(textPointsAdd.transform.position + new Vector3(0, 200f), 0.4f).SetEase(Ease.Linear);
            textPointsAdd.transform.DOMove(textPointsAdd.transform.position, 0.4f).SetEase(Ease.Linear).SetDelay(0.4f);
            textPointsAdd.DOFade(0f, 0.4f).SetDelay(0.6f).onComplete = () =>
            {
                Destroy(textDestroyed.gameObject);
            };
        }

        // The score text counts from lastPointsScored, taken just before the drop, to the current
        // total over 0.5 s.
        pointsAnimDuration = 0.5f;
        StartCoroutine(
            Utilities.CoroutineIncreasePoint(textPointsScored, pointsAnimDuration, lastPointsScored, pointsScored)
            );
    }

    public void NoMovesAndAskToContinue()
    {
        //Check if have magic hat
        if ((gameData.numMagicHat > 0) && !didUseHat)
        {
            Instantiate(canvasGameOverUseHatPrefab);
            CanvasGameOverContinue.useHat = true;
            SaveGameProgress(null);
        }
        else if (GoogleMobileAdsDemoScript.instance.IsRewardAdsLoaded() && !didWatchAd)
        {
            Instantiate(canvasGameOverUseHatPrefab);
            CanvasGameOverContinue.useHat = false;
            SaveGameProgress(null);
        }
        else
        {
            GameOver(false);
        }
    }

    public void AutoUseOneMagicHat()
    {
        // Flies the biggest listed block to the hat over 1 s and spends a hat on arrival. The
        // block's can-fill status is refreshed first, and the wand tilts as in a manual drop.
        BlockHex blockMono = blockListMono.GetBiggestBlock();

        //Update all can fill state
        blockMono.UpdateCanFillStatus(true);

        blockMono.gameObject.transform.DOMove(magicHat.transform.position, 1.0f).OnComplete(() =>
        {
            UsingMagicHat(blockMono.gameObject);
        });

        magicWandParent.transform.DORotate(new Vector3(0, 0, 25), 0.5f);
    }

    private void UsingMagicHat(GameObject blockObj)
    {
        AudioManager.PlaySound(AudioManager.Instance().useMagicHat);
        // The count is floored at zero. The block is then swapped for a small one and moves are
        // rechecked before progress is saved locally and to the cloud.
        gameData.numMagicHat--;

        if (gameData.numMagicHat < 0)
        {
            gameData.numMagicHat = 0;
        }

        UpdateNumMagicHatText();
        particleMagicHatApply.GetComponent<ParticleSystem>().Play();
        blockListMono.ReplaceBlockWithSmallBlock(blockObj);
        CheckGameOVer();

        //Save progress
        SaveGameProgress(GameProgressHex.GetGameProgress(this));

        GPG_CloudSaveSystem.Instance.SaveToCloud();

        if (magicWandParent)
        {
            magicWandParent.transform.DORotate(Vector3.zero, 0.5f);
        }
    }

    void HideTextPoint()
    {
        textPointsAdd.gameObject.SetActive(false);
    }

    public void DisableBlockHint()
    {
        // Resets the idle timer on every call. The hint animation, clone tiles and rotate hint are
        // removed only while a hint is showing.
        hintTime = 0;
        if (isShowHint)
        {
            isShowHint = false;
            if (blockHint != null && cloneTiles != null)
            {
                blockHint.GetComponent<BlockHex>().StopRunHintAnimation(blockHintScale);
                foreach (GameObject obj in cloneTiles)
                {
                    Destroy(obj);
                }
                cloneTiles = null;
            }
            if (VersionConfig.NEW_ROTATE && gameMode == GameController.GameMode.CanRotate)
            {
                blockListMono.HideRotateHint();
            }
        }
    }

    IEnumerator RunAnimationAddMagicHat(int numHat, float delayTime, bool allCleared = false)
    {
        // Shows the 1000 banner after delayTime and shrinks it away after 1 s. Input is then
        // blocked and the hat popup appears over the board; DidRunAnimationAddMagicHat releases
        // the block when its flight ends.
        yield return new WaitForSeconds(delayTime);
        text1000.SetActive(true);
        yield return new WaitForSeconds(1);
        text1000.gameObject.transform.DOScale(0, 0.5f).OnComplete(() =>
        {
            text1000.SetActive(false);
            text1000.transform.localScale = Vector3.one;
        });
        isRunningAddMagicHatEffect = true;
        AudioManager.PlaySound(AudioManager.Instance().collapseLevel3_2[0]);
        panelNumHatAdd = Instantiate(Resources.Load("Prefab/PopupMagicHatAdd") as GameObject);
        panelNumHatAdd.transform.position = board.transform.position;
        numHatToAdd = numHat;
    }

    public void DidRunAnimationAddMagicHat()
    {
        AudioManager.PlaySound(AudioManager.Instance().newMagicHat);
        // Needs the panelNumHatAdd that RunAnimationAddMagicHat created. The popup flies to the
        // hat over 0.7 s while shrinking to a tenth from 0.3 s. On arrival it plays the halo when
        // both effects are assigned, or the apply particles otherwise, and releases input.
        panelNumHatAdd.transform.DOMove(magicHat.transform.position, 0.7f).OnComplete(() =>
        {
            Destroy(panelNumHatAdd);
            // Every hat owed by the score, numHat of RunAnimationAddMagicHat, is added at once.
            gameData.numMagicHat += numHatToAdd;
            UpdateNumMagicHatText();
            if (particleMagicHatAdd != null && animationMagicHatHalo != null)
            {
                particleMagicHatAdd.GetComponent<ParticleSystem>().Play();
                animationMagicHatHalo.Play("ShowHalo", -1, 0);
            }
            else
            {
                particleMagicHatApply.GetComponent<ParticleSystem>().Play();
            }
            isRunningAddMagicHatEffect = false;
        });
        panelNumHatAdd.transform.DOScale(Vector3.one * 0.1f, 0.4f).SetDelay(0.3f);
    }

    IEnumerator RunAnimationAddBonusPoints(float delayTime)
    {
        // Blocks input through the delay and the board-cleared popup. The popup grows elastically
        // over 1 s and shrinks over 0.5 s from 1.6 s; DidRunAnimationAddBonusPoints then releases
        // input and destroys it.
        isRunningAddMagicHatEffect = true;
        yield return new WaitForSeconds(delayTime);
        panelBoardCleared = Instantiate(Resources.Load("Prefab/PopupBoardClearedBonus") as GameObject);
        var originScale = panelBoardCleared.transform.localScale;
        panelBoardCleared.transform.localScale = Vector3.zero;
        panelBoardCleared.transform.DOScale(originScale, 1f).SetEase(Ease.OutElastic);
        panelBoardCleared.transform.DOScale(Vector3.zero, 0.5f).SetDelay(1.6f).OnComplete(DidRunAnimationAddBonusPoints);
    }

    void DidRunAnimationAddBonusPoints()
    {
        isRunningAddMagicHatEffect = false;
        Destroy(panelBoardCleared);
    }

    //Check if no more move can fill
    public void CheckGameOVer()
    {
        if (gameState == GameController.GameState.Playing)
        {
            // The board returns a placeable block plus the cell and rotation steps the hint uses.
            // A null result, tested through Unity's object-to-bool conversion, starts the no-move
            // sequence.
            blockHint = board.GetComponent<BoardHex>().CheckGameOver(out hintHexFillPos, out nStepRotate);
            if (blockHint == false)
            {
                AudioManager.PlaySound(AudioManager.Instance().outOfMove2);
                StartCoroutine(GameOverEffect());
            }
        }
    }

    IEnumerator GameOverEffect()
    {
        // GameOver during the fade stops input and further CheckGameOVer calls. State returns to
        // Playing before NoMovesAndAskToContinue, which may call GameOver and set it back; the
        // board fades in 0.5 s later either way.
        gameState = GameController.GameState.GameOver;
        float totalTime = boardMono.FadeOutAllBoard();
        yield return new WaitForSeconds(totalTime);
        gameState = GameController.GameState.Playing;

        NoMovesAndAskToContinue();
        yield return new WaitForSeconds(0.5f);
        boardMono.FadeInAllBoard();
        yield return null;
    }

    void OnApplicationQuit()
    {
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)//Focus
        {
            // On resume, a block that was being dragged is snapped back to its list slot and
            // original scale.
            if (draggingMode)
            {
                DOTween.Kill(gameObjectToDrag.transform);
                gameObjectToDrag.transform.localScale = localScaleOriginal;
                gameObjectToDrag.transform.position = posInBlockListOriginal;
                draggingMode = false;
            }
        }
    }

    void OnDestroy()
    {
        // Clears the static reference so nothing reaches a destroyed session through instance.
        instance = null;
        FirebaseTracker.PauseGame();
    }

    public void SaveScores()
    {
        // Posts the current score, then passes the best score cached in Start to SetBestScore,
        // which keeps the stored maximum.
        PostScoreToLeaderboard(pointsScored);
        SetBestScore(bestScore);
    }
}

/*
 * Keeps the state of a grid board that blocks of tiles are dropped onto. Two grids of the same
 * size, indexed [x, y], run in parallel: matrix holds the background cells and matrixFill the
 * placed tiles, where null marks an empty cell. InitBoard allocates and fills both, so most other
 * methods need it to have run first. While a block is dragged, GetTopLeftIndexOfBlock maps it to a
 * cell, and CheckBlockIsValid tests the fit and paints a preview on the background cells. On drop,
 * PlaceSelectedBlockInPosition writes the tiles into matrixFill, and SetSelectedBlock scores the
 * move through CheckFillRowsAndColumns, which animates the full lines away, frees their cells and
 * sets waitTime. CheckGameOver and CanFillMoreThanOnePos scan every cell, and in CanRotate every
 * rotation, to see where the remaining blocks still fit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using DG.Tweening;
using MoreMountains.NiceVibrations;

public class Board : MonoBehaviour {
	/// <summary>
	/// Static, so every board shares them; the tutorial layouts in InitBoard overwrite them, and
	/// the new sizes stay for any later InitBoard call.
	/// </summary>
	public static int matrixWidth = 10, matrixHeight = 10;
    /// <summary>
    /// Scoring reads this instance field for the DoubleCross and Bomb rules, while the TimeMode and
    /// CanRotate checks read the static GameController.gameMode, so both must be set to the same
    /// mode.
    /// </summary>
    public GameController.GameMode gameMode;

	/// <summary>
	/// Background cell objects indexed [x, y], with x running left to right and y top to bottom.
	/// They are used for cell positions and for the drag preview, and they are never emptied during
	/// play.
	/// </summary>
	public GameObject[,] matrix = null;
	/// <summary>
	/// Placed tiles in the same [x, y] layout as matrix; a non-null entry means the cell is
	/// occupied, and every fit test reads it through CheckTileIsEmpty.
	/// </summary>
	public GameObject[,] matrixFill = null;

	public float boardWidth, boardHeight;
    public RectTransform rectBoardBgr;

	private Bounds cameraBounds;
	/// <summary>
	/// Counts block placements in Bomb mode; on the fifth one SetSelectedBlock resets it to 0 and
	/// puts a bomb on a random tile. Reset also zeroes it.
	/// </summary>
	public int bombGenerateCount = 0;

	/// <summary>
	/// Both are derived from the board width in InitBoard and are always equal, because the board
	/// is square.
	/// </summary>
	public static float tileWidth, tileHeight;
	public static float padding;

	public GameObject tilePrefab;
	public GameObject tileIcePrefab;
	public GameObject testTile;

	/// <summary>
	/// Background cells that are currently repainted as a drop preview; ClearHighlightedTiles
	/// restores their design and empties the list.
	/// </summary>
	public ArrayList highlightedTiles;
	public Sprite spriteHint;

	private AudioSource audioSourceFill1;
	private AudioSource audioSourceFill2;

	public GameObject lineHozPrefab;
	public GameObject lineVerPrefab;

	/// <summary>
	/// One line object per grid index, null while no line is shown for that index. The "Ver" array
	/// is indexed by the first-dimension values that CheckBlockFillAnyRows returns, and the "Hoz"
	/// array by the second-dimension values that CheckBlockFillAnyColumns returns.
	/// </summary>
	private GameObject[] listLineVerFlag;
	private GameObject[] listLineHozFlag;

	public GameObject multilinesNotificationsPrefab;

	public static float tileScale;

	/// <summary>
	/// Per-step removal delay set in InitBoard as 0.7 seconds divided by the board width;
	/// CheckFillRowsAndColumns multiplies it by the largest step to get waitTime.
	/// </summary>
	float deltaTime = 0f;

	GameObject tileBgrParent;

	bool isTutorial = false;
	int stepTutorial = 0;

	GameObject particleIceExplosionPrefab;
	AudioClip clipWoodFall;

	void Awake () {
	}

	protected virtual void Start () {
		// Two separate sources are added so that two sounds could play at once without cutting
		// each other off; playOnAwake is cleared so neither one sounds on creation.
		audioSourceFill1 = gameObject.AddComponent<AudioSource> ();
		audioSourceFill1.playOnAwake = false;

		audioSourceFill2 = gameObject.AddComponent<AudioSource> ();
		audioSourceFill2.playOnAwake = false;
	}

	/// <summary>
	/// Rebuilds both grids. initMatrix is only used when its dimensions equal the board's;
	/// otherwise the board starts empty. In the tutorial the argument is replaced by a fixed
	/// layout.
	/// </summary>
	public void InitBoard (TileData[,] initMatrix) {
        if (GameController.DailyOrTimeMode())
        {
            // The ice explosion prefab is loaded only in these modes, and only the ice removal
            // coroutines, which also check these modes, instantiate it.
            particleIceExplosionPrefab = Resources.Load<GameObject>("Prefab/Particle System Ice Explosion");
		}

		isTutorial = GameController.instance.isTutorial;
		stepTutorial = GameController.instance.stepTutorial;
		// Tutorial step 0 uses an 8x7 board: rows y = 2..4 are filled across every x except x = 5,
		// and cells (3,4) and (4,4) are left open. Any later step uses an 8x5 board with a column
		// at x = 4 and a row at y = 2 that cross at the empty cell (4,2).
		if (isTutorial) {
			if (stepTutorial == 0) {
				matrixWidth = 8;
				matrixHeight = 7;
				initMatrix = new TileData[matrixWidth, matrixHeight];
				for (int j = 2; j < 5; j++) {
					for (int i = 0; i < initMatrix.GetLength (0); i++) {
						if (i != 5) {
							if (i == 4 && j == 4) {
								continue;
							}

							if (i == 3 && j == 4) {
								continue;
							}

							if (j == 2) {
								initMatrix [i, j] = new TileData (1);
							}

							if (j == 3) {
								initMatrix [i, j] = new TileData (0);
							}
							if (j == 4) {
								initMatrix [i, j] = new TileData (7);
							}
						}
					}
				}
			} else {
				matrixWidth = 8;
				matrixHeight = 5;
				initMatrix = new TileData[matrixWidth, matrixHeight];
				for (int i = 0; i < initMatrix.GetLength (1); i++) {
					if (i < 2) {
						initMatrix [4, i] = new TileData (1);
					} else {
						initMatrix [4, i] = new TileData (0);
					}
				}
				for (int i = 0; i < initMatrix.GetLength (0); i++) {
					initMatrix [i, 2] = new TileData (9);
				}
				// Column 4 first wrote (4,2), and the row loop then overwrote it; clearing it last
				// leaves the crossing cell empty.
				initMatrix [4, 2] = null;
			}
		}

        // The line flag arrays are sized here, after any tutorial resize, so their lengths always
        // match the current grid.
        listLineVerFlag = new GameObject[matrixWidth];
		listLineHozFlag = new GameObject[matrixHeight];

        matrix = new GameObject[matrixWidth, matrixHeight];
		matrixFill = new GameObject[matrixWidth, matrixHeight];
		// With the default 10-wide board this gives 0.07 seconds per delay step; an 8-wide
		// tutorial board gives 0.0875.
		deltaTime = 0.7f / matrixFill.GetLength (0);

        highlightedTiles = new ArrayList();

		// Only the width of the background rect is read, and the height is set equal to it, so the
		// grid is laid out in a square.
		boardWidth = boardHeight = rectBoardBgr.rect.size.x;
		// For example, a 600-unit wide rect with 10 columns gives tiles 60 units across; an 8x7
		// tutorial board keeps 8 equal columns and leaves the bottom of the square unused.
		tileWidth = tileHeight = boardWidth / (matrixWidth * 1.0f);
		// Scale that makes the prefab's rendered width equal one cell. The same factor is reused
		// for every tile, line and drop animation.
		tileScale = (tileWidth / tilePrefab.GetComponent<Renderer> ().bounds.size.x) * 1.0f;

		tileBgrParent = new GameObject ("T Bgr Parent");
		tileBgrParent.transform.SetParent (this.gameObject.transform);
		// The background cells sit under their own child object that is placed on the background
		// rect. Because it is a separate child, CheckIsAllCleared, which only looks at direct
		// children of this board, never counts them.
		tileBgrParent.transform.localPosition = rectBoardBgr.transform.localPosition;

		// Rows are laid out from the top edge down, so y index 0 is the top row.
		float startY = boardHeight / 2.0f;

		//init matrix tile bgr
        for (int j = 0; j < matrixHeight; j++) {
            float startX = - boardWidth / 2.0f;
            for (int i = 0; i < matrixWidth; i++) {
                // Cell centres sit half a tile in from the running corner; with width 600 and 10
                // columns, cell (0, 0) is at (-270, 270).
                Vector3 tilePoint = new Vector3(startX + tileWidth / 2f, startY - tileHeight / 2f);

                // Background cells come from the shared pool rather than being instantiated, so
                // they must be set active and restyled every time.
                GameObject tempTile = ObjectPooler.SharedInstance.GetPooledObject(ObjectPooler.OBJ_ID.TILE);

				tempTile.SetActive (true);
                SpriteRenderer tempRenderer = tempTile.GetComponent<SpriteRenderer>();

				tempTile.name = "Tile Bgr " + i + " - " + j;
                tempRenderer.sortingLayerName = "Board";
                ThemeModeController.SetTileBgrDesign (tempTile);

				tempTile.transform.parent = tileBgrParent.transform;
                tempTile.transform.localPosition = tilePoint;
				tempTile.transform.localScale = Vector3.one * tileScale;

                matrix[i, j] = tempTile;

                //init tiles
                if (initMatrix != null && initMatrix.GetLength(0) == matrix.GetLength(0) && initMatrix.GetLength(1) == matrix.GetLength(1)) {
                    TileData tileData = initMatrix[i, j];
                    if (tileData != null) {
                        // Ice data only produces an ice tile in TimeMode; in every other mode the
                        // same data becomes a plain coloured tile. The colour of an ice tile goes
                        // on its first child, not on the ice itself.
                        if (GameController.gameMode == GameController.GameMode.TimeMode && tileData.IsIce ()) {
							tempTile = ObjectPooler.SharedInstance.GetPooledObject(ObjectPooler.OBJ_ID.TILE_ICE);
							tempTile.SetActive (true);
							ThemeModeController.SetTileDesign (tempTile.transform.GetChild(0).gameObject, tileData.shapeColorName);
							tempTile.name = "Tile Ice " + i + " - " + j;
							tempTile.tag = "TileIce";
						} else {
							tempTile = ObjectPooler.SharedInstance.GetPooledObject(ObjectPooler.OBJ_ID.TILE);
							tempTile.SetActive (true);
							ThemeModeController.SetTileDesign (tempTile, tileData.shapeColorName);
							tempTile.name = "Tile Fill " + i + " - " + j;
							// A tag that starts with "Tile" marks a live fill tile;
							// CheckIsAllCleared relies on this prefix.
							tempTile.tag = "Tile" + tileData.shapeColorName;
						}
						tempTile.transform.parent = this.gameObject.transform;
						tempTile.transform.localPosition = tilePoint;
						tempTile.transform.localScale = Vector3.one * tileScale;

                        tempRenderer = tempTile.GetComponent<SpriteRenderer>();
                        tempRenderer.sortingLayerName = "BoardFill";

                        Tile tile = tempTile.GetComponent<Tile>();
                        tile.AddDots (tileData.dotCount);
                        tile.shapeIndex = tileData.shapeColorName;

                        // Bomb counts from the seed data are applied only in Bomb mode.
                        if (GameController.gameMode == GameController.GameMode.Bomb) {
                            tile.SetHaveBomb (tileData.bombCount);
                        }

                        matrixFill[i, j] = tempTile;
                    }
                }

                startX += tileWidth;
            }
            startY -= tileHeight;
        }
	}

	/// <summary>
	/// Places 17 ice tiles on random empty cells. The retry loop only stops on an empty cell, so
	/// the board needs at least as many empty cells as ice tiles.
	/// </summary>
	public void RandomIces (float delayTime) {
		int numIces = 17;
		for (int i = 0; i < numIces; i++) {
			int rndX = -1;
			int rndY = -1;
			do {
				rndX = Random.Range (0, matrixWidth);
				rndY = Random.Range (0, matrixHeight);
			} while (matrixFill [rndX, rndY] != null);
			GameObject iceTile = ObjectPooler.SharedInstance.GetPooledObject (ObjectPooler.OBJ_ID.TILE_ICE);
			iceTile.SetActive (true);
			GameObject shape = iceTile.transform.GetChild (0).gameObject;
			int rndIndex = Random.Range (0, ThemeModeController.tileColors.Length);
			Tile iceComponent = iceTile.GetComponent<Tile> ();
			// A pooled ice tile may come from a clear in an earlier game: reset it and show again
			// what the ice explosion hid.
			iceComponent.Reset ();
			iceComponent.sp.sprite = tileIcePrefab.GetComponent<SpriteRenderer> ().sprite;
			shape.SetActive (true);
			iceComponent.shapeIndex = rndIndex;
			ThemeModeController.SetTileDesign (shape, rndIndex);
			iceTile.name = "Tile Ice " + rndX + " - " + rndY;
			iceTile.tag = "TileIce";
			iceTile.transform.parent = this.gameObject.transform;
			iceTile.transform.localPosition = matrix [rndX, rndY].transform.localPosition;
			// Starting at zero scale lets the tween pop each tile in; with this stagger the 17th
			// ice starts 16 × 0.09375 = 1.5 seconds after delayTime.
			iceTile.transform.localScale = new Vector3 (0, 0, 0);
			iceTile.transform.DOScale (Vector3.one * tileScale, 0.125f).SetDelay(delayTime + i * 0.09375f).OnStart(() => PlaySoundIceAppear (iceTile));
			// The cell counts as occupied at once, even while the tile is still hidden at zero
			// scale, so fit checks made during the intro already see it.
			matrixFill [rndX, rndY] = iceTile;
		}
	}

	void PlaySoundIceAppear (GameObject obj) {
		// The sound comes from the AudioSource on the ice tile itself, not from the board's own
		// sources.
		if (!GameData.GetSharedGamedata ().isSoundOff) {
			obj.GetComponent<AudioSource> ().Play ();
		}
	}

	/// <summary>
	/// Tiles are only deactivated, which returns them to the pool, and their cells are nulled;
	/// background cells and line flags are left as they are.
	/// </summary>
	public void Reset () {
		for (int i = 0; i < matrixFill.GetLength (0); i++) {
			for (int j = 0; j < matrixFill.GetLength (1); j++) {
				GameObject tileObj = matrixFill [i, j];
				if (tileObj) {
					tileObj.SetActive (false);
				}
				matrixFill [i, j] = null;
			}
		}

		highlightedTiles.Clear ();
        bombGenerateCount = 0;
	}

	//UPDATE TILE'S SKIN

    public void UpdateSkin() {
        // Re-applies the current theme to every background cell and placed tile; ice tiles carry
        // their colour on their first child, so the child is restyled instead.
        for (int i = 0; i < matrix.GetLength(0); i++) {
            for (int j = 0; j < matrix.GetLength(1); j++) {
    			GameObject t = matrix [i, j];
				if (t) {
					ThemeModeController.SetTileBgrDesign (t);
				}
            }
        }

        for (int i = 0; i < matrixFill.GetLength(0); i++) {
            for (int j = 0; j < matrixFill.GetLength(1); j++) {
    			GameObject t = matrixFill [i, j];
				if (t) {
					Tile ts = t.GetComponent<Tile> ();
					ts.UpdateSkinDots ();
					if (t.tag == "TileIce") {
						ThemeModeController.SetTileDesign (t.transform.GetChild (0).gameObject, ts.shapeIndex);	
					} else {
						ThemeModeController.SetTileDesign (t, ts.shapeIndex);	
					}
				}
            }
        }
    }

    /// <summary>
    /// An index outside the grid reports "not empty", so any block cell that overhangs an edge
    /// makes a fit test fail.
    /// </summary>
    public bool CheckTileIsEmpty(int i, int j) {
        if (i >= 0 && i < matrixFill.GetLength(0) && j >= 0 && j < matrixFill.GetLength(1)) {
            if (matrixFill[i, j] == null) {
                return true;
            } else {
                return false;
            }
        } else {
            return false;
        }
    }

    /// <summary>
    /// Indices outside the grid are ignored silently, and the tile is neither stored nor moved.
    /// </summary>
    public void SetTileSelected(GameObject tile, int i, int j) {
        if (i >= 0 && i < matrixFill.GetLength(0) && j >= 0 && j < matrixFill.GetLength(1)) {
            matrixFill[i, j] = tile;
            GameObject matrixTile = matrix[i, j];
			tile.transform.parent = this.transform;
			Tile tileComponent = tile.GetComponent <Tile> ();
			tileComponent.UpdateSortingLayerName ("BoardFill");
			tileComponent.UpdateSortingOrder (0);
            tile.name = "Tile Fill " + i + " - " + j;
            // The tile snaps to the world position of the background cell and then scales to one
            // cell size over 0.2 seconds.
            tile.transform.position = matrixTile.transform.position;
            tile.transform.DOScale(Vector3.one * tileScale, 0.2f);
        }
    }

    /// <summary>
    /// Converts the centre of the block's top-left tile into grid indices relative to the top-left
    /// corner of cell (0, 0). testTile is moved to that centre as a visible marker.
    /// </summary>
    public Vector2 GetTopLeftIndexOfBlock(GameObject block) {
        Rect r = block.GetComponent<Block>().getTopLeftTileRect();
        testTile.transform.position = r.center;
        Vector3 topLeftTileCenter = r.center;
        GameObject matrixTile = matrix[0, 0];
        Vector3 originalTopLeftMatrix = new Vector3(matrixTile.transform.position.x - tileWidth / 2.0f, matrixTile.transform.position.y + tileWidth / 2.0f);
        Vector3 vectorDist = topLeftTileCenter - originalTopLeftMatrix;
        // Floor keeps positions left of or above the grid negative. For example, with tileWidth 1
        // and an offset of (2.5, -1.5) the result is (2, 1).
        int i = Mathf.FloorToInt(vectorDist.x / tileWidth);
        int j = Mathf.FloorToInt(-vectorDist.y / tileHeight);
        return new Vector2(i, j);
    }

    /// <summary>
    /// Stale highlights are cleared on every call, so a block that moves away from a valid spot
    /// loses its preview.
    /// </summary>
    public bool CheckBlockIsValid(GameObject block, bool highlight) {
        bool isValid = CheckBlockCanFillInBoard(block);
        if (highlight) {
            ClearHighlightedTiles();
            if (isValid) {
                HighlightForSelectedBlock(block);
            }
        }
        return isValid;
    }

    /// <summary>
    /// Tries every cell as the top-left anchor and stops at the first fit. Non-zero entries in the
    /// int matrix mark the cells the shape occupies.
    /// </summary>
    public bool CheckMatrixCanFillInBoard(int[,] matrix) {
        for (int i = 0; i < matrixFill.GetLength(0); i++) {
            for (int j = 0; j < matrixFill.GetLength(1); j++) {
                if (CheckMatrixCanFillInBoardWithIndex(matrix, new Vector2(i, j))) {
                    return true;
                }
            }
        }
        return false;
    }

    public bool CheckMatrixCanFillInBoardWithIndex(int[,] matrix, Vector2 topLeftIndex) {
        int i = (int) topLeftIndex.x, j = (int) topLeftIndex.y;

        if (i >= 0 && i < matrixFill.GetLength(0) && j >= 0 && j < matrixFill.GetLength(1)) {
            // Rejects shapes that would run off the right or bottom edge; on a 10-wide board a
            // 3-wide shape at x = 8 reaches 8 + 3 - 1 = 10 and fails.
            if (i + matrix.GetLength(0) - 1 < matrixFill.GetLength(0) && j + matrix.GetLength(1) - 1 < matrixFill.GetLength(1)) {
                bool canFillIn = true;
                // The loops reuse i and j as offsets inside the shape, so the anchor is read again
                // from topLeftIndex.
                for(i= 0; i < matrix.GetLength(0); i++) {
                    for (j = 0; j < matrix.GetLength(1); j++) {
                        if (matrix[i, j] != 0) {
							int xIndex = (int) topLeftIndex.x + i;
							int yIndex = (int) topLeftIndex.y + j;
                            if (!CheckTileIsEmpty(xIndex, yIndex)) {
                                canFillIn = false;
                                // The break only leaves the inner loop, but canFillIn stays false,
                                // so the result is still a rejection.
                                break;
                            }
                        }
                    }
                }
                return canFillIn;
            } else {
                return false;
            }
        } else {
            return false;
        }
    }

    public bool CheckBlockCanFillInBoard(GameObject block) {
        if (block == null) {
            return false;
        }
        return CheckBlockCanFillInBoardWithIndex(block, block.GetComponent<Block>().topLeftIndex);
    }

    public bool CheckBlockCanFillInBoardWithIndex(GameObject block, Vector2 topLeftIndex) {
        Block blockComponent = block.GetComponent<Block>();
        return CheckBlockCanFillInBoardWithIndex(blockComponent.matrix, topLeftIndex);
    }

    /// <summary>
    /// Same test as the int version, with non-null GameObjects marking the occupied cells.
    /// CanFillMoreThanOnePos and CheckGameOver call it with rotated copies of the block matrix.
    /// </summary>
    public bool CheckBlockCanFillInBoardWithIndex(GameObject[,] blockMatrix, Vector2 topLeftIndex) {
        int i = (int) topLeftIndex.x, j = (int) topLeftIndex.y;

        if (i >= 0 && i < matrixFill.GetLength(0) && j >= 0 && j < matrixFill.GetLength(1)) {
            if (i + blockMatrix.GetLength(0) - 1 < matrixFill.GetLength(0) && j + blockMatrix.GetLength(1) - 1 < matrixFill.GetLength(1)) {
                bool canFillIn = true;
                for(i= 0; i < blockMatrix.GetLength(0); i++) {
                    for (j = 0; j < blockMatrix.GetLength(1); j++) {
                        if (blockMatrix[i, j] != null) {
							int xIndex = (int) topLeftIndex.x + i;
							int yIndex = (int) topLeftIndex.y + j;
                            if (!CheckTileIsEmpty(xIndex, yIndex)) {
                                canFillIn = false;
                                break;
                            }
                        }
                    }
                }
                return canFillIn;
            } else {
                return false;
            }
        } else {
            return false;
        }
    }

    /// <summary>
    /// Assumes the block's topLeftIndex has already been checked as a fit. Cells that fall outside
    /// the grid are skipped by SetTileSelected rather than raising an error.
    /// </summary>
    public void PlaceSelectedBlockInPosition(GameObject block) {
        ClearHighlightedTiles();
        Block b = block.GetComponent<Block>();
        Vector2 topLeftIndex = b.topLeftIndex;
        for (int j = 0; j < b.matrix.GetLength(0); j++) {
            for (int k = 0; k < b.matrix.GetLength(1); k++) {
                GameObject t = b.matrix[j, k];
                if (t) {
					int i = (int) topLeftIndex.x + j;
					int l = (int) topLeftIndex.y + k;
                    SetTileSelected(t, i, l);
					// Gives placed tiles the same "Tile" + index tag that InitBoard uses, so they
					// count as live tiles.
					t.tag = "Tile" + b.shapeIndex;
                }
            }
        }
    }

    /// <summary>
    /// Returns the block's own points plus any line-clear points; clearedPoints reports the clear
    /// part on its own. The block must already be placed, because the line checks read matrixFill.
    /// </summary>
    public int SetSelectedBlock(GameObject block, out int clearedPoints) {
        int points = 0;
        clearedPoints = 0;

        // The combo is reset first, so a move that clears nothing leaves numCombo at 0;
        // CalculatePointsAndPlaySound sets it when lines are scored.
        GameController.instance.numCombo = 0;
        Block blockComponent = block.GetComponent<Block>();
        points += blockComponent.GetPointScrored();

        clearedPoints = CheckFillRowsAndColumns(block);
		int totalScored = points + clearedPoints;

		if (gameMode == GameController.GameMode.Bomb) {
			NotificationCenter.DefaultCenter.PostNotification(this, "DecreaseBombCount");
		}

		if (gameMode == GameController.GameMode.Bomb) {
			bombGenerateCount++;
			// On the fifth placement in Bomb mode, a random placed tile without a bomb gets one.
			// When every tile already has a bomb, nothing is added, but the counter still resets.
			if (bombGenerateCount == 5) {
				bombGenerateCount = 0;
				GameObject tileBomb = RandomOneFilledTile();
				if (tileBomb) tileBomb.GetComponent<Tile>().SetHaveBomb();
			}
		}

		return totalScored;
    }

    /// <summary>
    /// Loops until it finds a filled tile without a bomb; null when none exists (e.g. a board
    /// just cleared).
    /// </summary>
    public GameObject RandomOneFilledTile() {
        int rndX = 0, rndY = 0;
        GameObject tileRnd = null;
        bool anyFree = false;
        // This pre-scan guarantees that the random retry loop below has at least one target.
        foreach (GameObject t in matrixFill) if (t && !t.GetComponent<Tile>().isHaveBomb) anyFree = true;
        if (!anyFree) return null;

        do {
            rndX = Random.Range(0, matrixFill.GetLength(0));
            rndY = Random.Range(0, matrixFill.GetLength(1));
            tileRnd = matrixFill[rndX, rndY];
            if (tileRnd && tileRnd.GetComponent<Tile>().isHaveBomb) {
                tileRnd = null;
            }
        } while (tileRnd == null);

        return tileRnd;
    }

    /// <summary>
    /// Returns true once the block fits in at least two spots, which means at least two top-left
    /// cells, or in the rotate mode two spots or turns. TimeMode always returns true first.
    /// </summary>
    public bool CanFillMoreThanOnePos(GameObject block) {
        if (GameController.gameMode == GameController.GameMode.TimeMode) {
            return true;
        }
        int count = 0;
        // Rotation steps 1 to 3 are tried on top of the unrotated shape. Each step rotates the
        // previous result, so k turns equal k × 90 degrees.
        int angleRotate = GameController.gameMode == GameController.GameMode.CanRotate ? 3 : 0;
        Block blockComponent = block.GetComponent<Block>();
        for (int i = 0; i < matrixFill.GetLength(0); i++) {
            for (int j = 0; j < matrixFill.GetLength(1); j++) {
                Vector2 topLeftIndex = new Vector2(i, j);
                GameObject[,] blockMatrix = blockComponent.matrix;
                for (int k = 0; k <= angleRotate; k++) {
                    if (k > 0) {
                        blockMatrix = Block.GetRotateBy90Matrix(blockMatrix);
                    }

                    if (CheckBlockCanFillInBoardWithIndex(blockMatrix, topLeftIndex)) {
                        count++;
                        if (count == 2) {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    public GameObject CheckGameOver() {
        Vector2 vec2;
		int nStepRotate = 0;
        return CheckGameOver(out vec2, out nStepRotate);
    }

    /// <summary>
    /// Reports, for each block in the list, whether it fits anywhere, and returns the last block
    /// that fits, with the first spot found for it. A null result means no block fits. In CanRotate
    /// each of the four rotations is tried, and nStepRotate records how many 90-degree turns the
    /// fit needed.
    /// </summary>
    public GameObject CheckGameOver(out Vector2 blockFillPos, out int nStepRotate) {
        // Reads the blocks currently on offer from the GameController's BlockList. Null slots are
        // skipped and do not get their fit status updated.
        ArrayList blocks = GameController.instance.blockList.GetComponent<BlockList>().listBlocks;
        GameObject result = null;
        blockFillPos = new Vector2(-1, -1);
		nStepRotate = 0;

        foreach (GameObject b in blocks) {
            if (b) {
                Block blockComponent = b.GetComponent<Block>();
                bool canFillIn = false;
                // The !canFillIn conditions stop the scan at the first fitting cell for the
                // current block.
                for (int i = 0; i < matrixFill.GetLength(0) && !canFillIn; i++) {
                    for (int j = 0; j < matrixFill.GetLength(1) && !canFillIn; j++) {
                        Vector2 topLeftIndex = new Vector2(i, j);
                        if (GameController.gameMode == GameController.GameMode.CanRotate) {
                            GameObject[,] blockMatrix = blockComponent.matrix;
                            for (int k = 0; k <= 3; k++) {
                                // The fit is tested before the rotation, so k is the number of
                                // turns applied, which is what RunHint replays.
                                if (CheckBlockCanFillInBoardWithIndex(blockMatrix, new Vector2(i, j))) {
                                    canFillIn = true;
                                    result = b;
                                    blockFillPos = topLeftIndex;
                                    nStepRotate = k;
                                    break;
                                }
                                blockMatrix = Block.GetRotateBy90Matrix(blockMatrix);
                            }
                        } else if (CheckBlockCanFillInBoardWithIndex(b, new Vector2(i, j))) {
                            canFillIn = true;
                            result = b;
                            blockFillPos = topLeftIndex;
                        }
                    }
                }
                blockComponent.UpdateCanFillStatus(canFillIn);
            }
        }

        return result;
    }
		
	/// <summary>
	/// Groups the tiles by anti-diagonal x + y and dims each group with a delay of its index × 0.07
	/// seconds, so the fade sweeps from the top-left corner to the bottom-right.
	/// </summary>
	public float FadeOutAllBoard (bool anim = true) {
		// A width + height array covers every diagonal index, up to (w-1) + (h-1).
		List<GameObject>[] fillTileList = new List<GameObject>[matrixFill.GetLength (0) + matrixFill.GetLength (1)];
		for (int i = 0; i < matrixFill.GetLength (0); i++) {
			for (int j = 0; j < matrixFill.GetLength (1); j++) {
				GameObject t = matrixFill [i, j];
				if (t) {
					int indexList = i + j;
					if (fillTileList [indexList] == null) {
						fillTileList [indexList] = new List<GameObject>();
					}
					fillTileList [indexList].Add(t);
				}
			}
		}

		for (int i = fillTileList.Length - 1; i >= 0; i--) {
			List<GameObject> tileList = fillTileList [i];
			if (tileList != null) {
				foreach (GameObject tileObj in tileList) {
					// Tiles are dimmed to an alpha of 150/255, not hidden.
					tileObj.GetComponent<SpriteRenderer> ().DOFade (150.0f / 255.0f, 0.1f).SetDelay(i * 0.07f);
				}
			}
		}

		// The return value is the total sweep time; for a 10x10 board, 20 × 0.07 = 1.4 seconds.
		return fillTileList.Length * 0.07f;
	}

	/// <summary>
	/// Undoes FadeOutAllBoard immediately by setting the colour back to opaque white.
	/// </summary>
	public void FadeInAllBoard () {
        for (int i = 0; i < matrixFill.GetLength (0); i++) {
            for (int j = 0; j < matrixFill.GetLength (1); j++) {
                GameObject t = matrixFill [i, j];
                if (t) {
                    t.GetComponent<SpriteRenderer> ().color = Color.white;
                }
            }
        }
    }

    /// <summary>
    /// Runs after a block is placed. It removes every full line that the block touches, adds up the
    /// dots and bomb counts of the removed tiles, and returns the line score.
    /// </summary>
    public int CheckFillRowsAndColumns (GameObject block) {
		// waitTime stays 0 in the wood-fall style, because the assignments that raise it only run
		// without WOOD_FALL.
		waitTime = 0;
        int points = 0;
        int totalNumDots = 0;
        int totalBombCounter = 0;

        // Only lines that pass through the block's own extent are checked; other full lines stay
        // on the board.
        int[] rows = CheckBlockFillAnyRows (block);
        int[] cols = CheckBlockFillAnyColumns (block);
        Vector2 topLeftIndex = block.GetComponent <Block> ().topLeftIndex;

        bool isHaveBomb = false;

        // In DoubleCross, finishing at least one row and one column in the same move clears the
        // whole board, and every remaining tile is scored.
        if (gameMode == GameController.GameMode.DoubleCross && rows.Length != 0 && cols.Length != 0) {
            //clearAllTiles
            for (int i = 0; i < matrixFill.GetLength (0); i++) {
                for (int j = 0; j < matrixFill.GetLength (1); j++) {
                    GameObject tileObj = matrixFill [i, j];
                    if (tileObj != null) {
						Tile tile = tileObj.GetComponent <Tile> ();
						totalBombCounter += tile.bombCount;
                        // Each removed tile counts its dots plus one, so a tile without dots still
                        // adds 1.
                        totalNumDots += tile.myNumDots + 1;
						if (!VersionConfig.WOOD_FALL) {
							RunRemoveTileEffect (i, j, 7);
							waitTime = 7 * deltaTime;
						} else {
							RunRemoveTileEffect2 (i, j);
						}
						matrixFill [i, j] = null;
					}
                }
            }
            points += CalculatePointsAndPlaySound (rows.Length, cols.Length, totalNumDots, totalBombCounter);
            return points;
        }

        int maxDelay = 0;
        foreach (int row in rows) {
            // The delay step is the distance from the block's anchor along the line, plus one.
            // With an anchor at y = 3, the cell at y = 0 gets step 4, which on a 10-wide board
            // means a 4 × 0.5 / 10 = 0.2 second shrink.
            int z = (int) topLeftIndex.y;
            for (int j = 0; j < matrixFill.GetLength (1); j++) {
                GameObject tileObj = matrixFill [row, j];
                int delayOrder = 0;
                if (j >= z) {
                    delayOrder = j - z;
                } else {
                    delayOrder = z - j;
                }
				// Every cell of a full line is occupied, which is what made it qualify, so tileObj
				// is not null here.
				Tile tile = tileObj.GetComponent <Tile> ();
                if (tile.isHaveBomb) {
					isHaveBomb = true;
                    GlobalServices.AddParticleSmoke(tileObj.transform.position);
                }
                totalBombCounter += tile.bombCount;
                totalNumDots += tile.myNumDots + 1;
				if (!VersionConfig.WOOD_FALL) {
					RunRemoveTileEffect (row, j, (delayOrder + 1));
				} else {
					RunRemoveTileEffect2 (row, j);
				}

                if (delayOrder + 1 > maxDelay) {
                    maxDelay = delayOrder + 1;
                }
            }
        }

        foreach (int col in cols) {
            int z = (int) topLeftIndex.x;
            for (int i = 0; i < matrixFill.GetLength (0); i++) {
                GameObject tileObj = matrixFill [i, col];
                int delayOrder = 0;
                if (i >= z) {
                    delayOrder = i - z;
                } else {
                    delayOrder = z - i;
                }
				Tile tile = tileObj.GetComponent <Tile> ();
                if (tile.isHaveBomb) {
					isHaveBomb = true;
                    GlobalServices.AddParticleSmoke(tileObj.transform.position);
               }
                totalBombCounter += tile.bombCount;
                totalNumDots += tile.myNumDots + 1;
				if (!VersionConfig.WOOD_FALL) {
					RunRemoveTileEffect (i, col, (delayOrder + 1));
				} else {
					RunRemoveTileEffect2 (i, col);
				}
                // Column cells are freed at once, but row cells are only freed after this pass.
                // Cells where a row and a column cross are then still present when the column loop
                // reads them.
                matrixFill [i, col] = null;

                if (delayOrder + 1 > maxDelay) {
                    maxDelay = delayOrder + 1;
                }
            }
        }

        foreach (int row in rows) {
            for (int j = 0; j < matrixFill.GetLength (1); j++) {
                matrixFill [row, j] = null;
            }
        }

		if (isHaveBomb) {
			AudioManager.PlaySound (AudioManager.Instance ().bombCancel);
		}

        points += CalculatePointsAndPlaySound (rows.Length, cols.Length, totalNumDots, totalBombCounter);

		if (!VersionConfig.WOOD_FALL) {
			// waitTime covers the slowest step; for example, a max step of 5 on a 10-wide board
			// gives 5 × 0.07 = 0.35 seconds.
			waitTime = maxDelay * deltaTime;
		}
        return points;
    }

	AudioClip RandomClipWoodFallen () {
		int index = Random.Range (0, AudioManager.Instance ().woodFallen.Length);
		return AudioManager.Instance ().woodFallen [index];
	}
	/// <summary>
	/// Animates the removal of one cell without freeing it in matrixFill; the caller nulls the
	/// cell. Ice tiles in Daily or Time mode burst into particles, and every other tile shrinks to
	/// zero and is deactivated.
	/// </summary>
	void RunRemoveTileEffect(int i, int j, int delayOrder) {
		GameObject tile = matrixFill [i, j];
		DOTween.Kill (tile.transform);
		if (tile == null) {
			return;
		}

		if (GameController.DailyOrTimeMode () && tile.tag == "TileIce") {
			StartCoroutine (RunParticleIceExplosion2(tile,  (float) delayOrder * 0.5f / (float) matrixFill.GetLength (0)));
		} else {
			tile.transform.DOScale (Vector3.zero, (float) delayOrder * 0.5f / (float) matrixFill.GetLength (0)).SetEase (Ease.InOutBounce).OnComplete(() => {
				tile.SetActive(false);
			});
		}

		Tile comp = tile.GetComponent <Tile> ();
		// The "Destroyed" tag drops the tile from the "Tile" prefix check in CheckIsAllCleared at
		// once, even while its animation still runs.
		tile.tag = "Destroyed";
		comp.SetRemoved ();
	}

	/// <summary>
	/// The wood-fall removal. The tile is handed to 2D physics with an upward kick and deactivated
	/// a second later. The isRemoved check makes a second call for a cell where a row and a column
	/// cross do nothing.
	/// </summary>
	void RunRemoveTileEffect2(int i, int j) {
		GameObject tile = matrixFill [i, j];
		if (tile == null) {
			return;
		}

		Tile comp = tile.GetComponent <Tile> ();
		if (comp.isRemoved) {
			return;
		}

		DOTween.Kill (tile.transform);
		comp.SetRemoved ();
		comp.UpdateSortingLayerName ("TopMost");
		// Moving the tile to the top sorting layer draws falling tiles above the board; the order
		// 99 + x × 10 + y gives each cell its own order on a 10-high board.
		comp.UpdateSortingOrder (99 + i * 10 + j);
		tile.transform.localScale = Vector3.one * tileScale;
		Rigidbody2D rigidbody = tile.GetComponent<Rigidbody2D>();
		if (!rigidbody.simulated) {
			rigidbody.simulated = true;
			// Random.Range with int arguments excludes its upper bound, so the kick is x in [-100,
			// 99] and y in [300, 399], scaled by 12.
			rigidbody.AddForce (new Vector2 (Random.Range (-100, 100), Random.Range (300, 400)) * 12f);
			rigidbody.AddTorque (Random.Range (150, 200));
            if (GameController.DailyOrTimeMode () && tile.tag == "TileIce")
            {
                StartCoroutine (RunParticleIceExplosion (tile, 0.2f));
            }
		}
		// Deactivation returns the tile to the pool. Its Rigidbody2D stays simulated, which is why
		// RandomIces resets pooled ice tiles before use.
		StartCoroutine (DestroyTileObj (tile, 1.0f));
		
		tile.tag = "Destroyed";
	}

	IEnumerator DestroyTileObj(GameObject tileObj, float delayTime) {
		yield return new WaitForSeconds (delayTime);
		tileObj.SetActive (false);
	}

    /// <summary>
    /// Plays the ice-break burst as a child of the falling tile. In the wood-fall style the ice
    /// sprite and the shape child are hidden instead of destroying the object, because
    /// DestroyTileObj still deactivates it later.
    /// </summary>
    IEnumerator RunParticleIceExplosion (GameObject tile, float delayTime) {
        yield return new WaitForSeconds (delayTime);
        AudioManager.PlaySound(AudioManager.Instance().iceBroken);
        GameObject particleObj = Instantiate(particleIceExplosionPrefab);
        particleObj.transform.SetParent (tile.transform);
		particleObj.transform.localPosition = Vector3.zero;
		if (VersionConfig.WOOD_FALL) {
			tile.GetComponent<SpriteRenderer> ().sprite = null;
			tile.transform.GetChild (0).gameObject.SetActive (false);
		} else {
			Destroy (tile);
		}
    }

	/// <summary>
	/// Places the burst at the tile's world position, not as its child, and hides the tile, so the
	/// particles stay behind while the tile is gone.
	/// </summary>
	IEnumerator RunParticleIceExplosion2 (GameObject tile, float delayTime) {
		yield return new WaitForSeconds (delayTime - .5f);
		AudioManager.PlaySound(AudioManager.Instance().iceBroken);
		GameObject particleObj = Instantiate(particleIceExplosionPrefab);
		particleObj.transform.position = tile.transform.position;
		tile.SetActive (false);
	}

	/// <summary>
	/// Predicts the lines a block would complete before it is placed. Empty board cells covered by
	/// the block count as filled. Returns the board x indices and, through rowsBlock, the matching
	/// x offsets inside the block.
	/// </summary>
	public int[] CheckBlockFillAnyRows2(GameObject block, out int[] rowsBlock) {
		List<int> listRows = new List<int> ();
		List<int> listRowsBlock = new List<int> ();
		Block b = block.GetComponent<Block>();
		Vector2 topLeftIndex = b.topLeftIndex;
		for (int x = 0; x < b.matrix.GetLength(0); x++) {
			bool isRowFill = true;
			int i = (int) topLeftIndex.x + x;
			for (int j = 0; j < matrixFill.GetLength(1); j++) {

				int y = j - (int) topLeftIndex.y;
				if (CheckTileIsEmpty(i, j)) {
					// An empty cell only breaks the line when the block has no tile there,
					// including cells outside the block's y extent.
					if (y < 0 || y >= b.matrix.GetLength(1) || b.matrix[x, y] == null) {
						isRowFill = false;
						break;
					}
				}
			}
			if (isRowFill) {
				listRows.Add(i);
				listRowsBlock.Add(x);
			}
		}
		rowsBlock = listRowsBlock.ToArray ();
        return listRows.ToArray();
	}

	/// <summary>
	/// Same prediction along the second dimension: returns the board y indices and, through
	/// colsBlock, the matching y offsets inside the block.
	/// </summary>
	public int[] CheckBlockFillAnyColumns2(GameObject block, out int[] colsBlock) {
		List<int> listCols = new List<int>();
		List<int> listColsBlock = new List<int>();
		Block b = block.GetComponent<Block>();
		Vector2 topLeftIndex = b.topLeftIndex;
		for (int y = 0; y < b.matrix.GetLength(1); y++) {
			bool isColFill = true;
			int j = (int) topLeftIndex.y + y;
			for (int i = 0; i < matrixFill.GetLength(0); i++) {
				int x = i - (int) topLeftIndex.x;
				if (CheckTileIsEmpty(i, j)) {
					if (x < 0 || x >= b.matrix.GetLength(0) || b.matrix[x, y] == null) {
						isColFill = false;
						break;
					}
				}
			}
			if (isColFill) {
				listCols.Add(j);
				listColsBlock.Add(y);
			}
		}
		colsBlock = listColsBlock.ToArray ();
        return listCols.ToArray();
    }

    /// <summary>
    /// Checks after placement: returns the x indices inside the block's extent whose every y cell
    /// is occupied. HighlightRowsAndColsCanClear draws these as vertical lines.
    /// </summary>
    public int[] CheckBlockFillAnyRows(GameObject block) {
        List<int> result = new List<int>();
        Block b = block.GetComponent<Block>();
        Vector2 topLeftIndex = b.topLeftIndex;
        for (int x = 0; x < b.matrix.GetLength(0); x++) {
            bool isRowFill = true;
            int i = (int) topLeftIndex.x + x;
            for (int j = 0; j < matrixFill.GetLength(1); j++) {
                if (CheckTileIsEmpty(i, j)) {
                    isRowFill = false;
                    break;
                }
            }
            if (isRowFill) {
                result.Add(i);
            }
        }
        return result.ToArray();
    }

	/// <summary>
	/// Returns the y indices inside the block's extent whose every x cell is occupied, which are
	/// drawn as horizontal lines.
	/// </summary>
	public int[] CheckBlockFillAnyColumns(GameObject block) {
        List<int> result = new List<int>();
        Block b = block.GetComponent<Block>();
        Vector2 topLeftIndex = b.topLeftIndex;
        for (int y = 0; y < b.matrix.GetLength(1); y++) {
            bool isColFill = true;
            int j = (int) topLeftIndex.y + y;
            for (int i = 0; i < matrixFill.GetLength(0); i++) {
                if (CheckTileIsEmpty(i, j)) {
                    isColFill = false;
                    break;
                }
            }
            if (isColFill) {
                result.Add(j);
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// Stores numRows + numCols as the combo on GameController, returns the points, and plays
    /// feedback.
    /// </summary>
    int CalculatePointsAndPlaySound(int numRows, int numCols, int totalNumDots, int totalBombCounter) {
        int points = 0;
        int numCombo = numRows + numCols;
        GameController.instance.numCombo = numCombo;

        if (gameMode == GameController.GameMode.DoubleCross) {
            if (numCols + numRows == 0) {
                points = points;
            }
            else if ((numCols == 0 && numRows == 1) || (numCols == 1 && numRows == 0)) {
                points += 10 + 25 * totalNumDots;
            }
            else if ((numCols == 0 && numRows == 2) || (numCols == 2 && numRows == 0)) {
                points += 10 + 75 * totalNumDots;
            }
            else if ((numCols == 0 && numRows == 3) || (numCols == 3 && numRows == 0) || (numCols == 1 && numRows == 1)) {
                points += 10 + 125 * totalNumDots;
            }
            else if ((numCols == 2 && numRows == 1) || (numCols == 1 && numRows == 2)) {
                points += 10 + 200 * totalNumDots;
            }
            else if ((numCols == 0 && numRows == 4) || (numCols == 4 && numRows == 0) || (numCols == 2 && numRows == 2)) {
                points += 10 + 250 * totalNumDots;
            }
            else if ((numCols == 1 && numRows == 3) || (numCols == 3 && numRows == 1)) {
                points += 10 + 375 * totalNumDots;
            }
            else if ((numCols == 2 && numRows == 3) || (numCols == 3 && numRows == 2)) {
                points += 10 + 500 * totalNumDots;
            }
            else if ((numCols == 1 && numRows == 4) || (numCols == 4 && numRows == 1)) {
                points += 10 + 625 * totalNumDots;
            } else {
                points += 10 + 1250 * totalNumDots;
            }
        } else {
			// The other modes use a fixed table by the number of lines, plus 10 per bomb count
			// removed. For example, 2 lines holding a bomb count of 3 give 30 + 30 = 60.
			switch (numCombo) {
				case 0:
					points = 0;
					break;
				case 1:
					points = 10;
					break;
				case 2:
					points = 30;
					break;
				case 3:
					points = 60;
					break;
				case 4:
					points = 100;
					break;
				case 5:
					points = 150;
					break;
				default:
					points = 210;
					break;
            }
            points += totalBombCounter * 10;
        }
        // Combos of two or more vibrate and shake the board harder as they grow: 2 gives a light
        // impact with strength 0.3, 3 gives medium with 0.4, and 4 or more gives heavy with 0.5.
        // The shake still runs when vibration is turned off.
        if (numCombo >= 2 && VersionConfig.VIBRATE) {
            bool isVibrationOff = GameData.GetSharedGamedata().isVibrationOff;
            int index = 0;
            if (numCombo == 2) {
                index = 1;
                if (!isVibrationOff) {
                    MMVibrationManager.Haptic(HapticTypes.LightImpact, false);
                }
            } else if (numCombo == 3) {
                index = 2;
                if (!isVibrationOff) {
                    MMVibrationManager.Haptic(HapticTypes.MediumImpact, false);
                }
            } else {
                index = 3;
                if (!isVibrationOff) {
                    MMVibrationManager.Haptic(HapticTypes.HeavyImpact, false);
                }
            }
			gameObject.transform.DOShakePosition(0.4f, .2f + index * .1f, 8, 45, false, true);
        }
        PlayFillLineSoundWithNumLines(numCombo);
        return points;
    }
	/// <summary>
	/// Copies of the last lines given to AddSmileFacesToRowsAndCols, so that
	/// RemoveSmileFacesInRowsAndCols can undo them later.
	/// </summary>
	private int[] clearedRows = new int[0];
	private int[] clearedCols = new int[0];

    void PlayFillLineSoundWithNumLines(int numLines) {
        if (GameData.GetSharedGamedata().isSoundOff) {
            return;
        }
        if (numLines <= 0) {
            return;
        }

        AudioClip[] listSound = null;
        AudioClip[] sound = null;

        // A single line selects no collapse sound. In the wood-fall style one random wood clip
        // plays for any positive count instead of the collapse sounds.
        switch (numLines) {
            case 1:
                break;
            case 2:
                sound = AudioManager.Instance().collapseLevel1_1;
                listSound = AudioManager.Instance().collapseLevel1_2;
                break;
            case 3:
                sound = AudioManager.Instance().collapseLevel2_1;
                listSound = AudioManager.Instance().collapseLevel2_2;
                break;
            default:
                sound = AudioManager.Instance().collapseLevel3_1;
                listSound = AudioManager.Instance().collapseLevel3_2;
                break;
        }
		if (listSound != null && !VersionConfig.WOOD_FALL) {
			AudioManager.PlaySound( listSound [Random.Range (0, listSound.Length)]);
		}

		if (VersionConfig.WOOD_FALL) {
			clipWoodFall = RandomClipWoodFallen ();
			AudioManager.PlaySound (clipWoodFall);
		}
    }

	void TileScaleToComplete(Hashtable param) {
		((GameObject) param ["Tile"]).SetActive (false);
	}

	/// <summary>
	/// Static duration of the last line-removal animation, written by CheckFillRowsAndColumns.
	/// </summary>
	public static float waitTime = 0;
	/// <summary>
	/// Paints the background cells under the block as a preview. Every cell copies the sprite of
	/// its block tile, but all of them take one colour, a lighter version of the first tile found.
	/// Cells outside the grid are skipped.
	/// </summary>
	public void HighlightForSelectedBlock(GameObject block) {
		Block b = block.GetComponent<Block> ();
		Vector2 topLeftIndex = b.topLeftIndex;
		Color color = Color.white;
		bool hasFirstColor = false;
		for (int j = 0; j < b.matrix.GetLength(0); j++) {
			for (int k = 0; k < b.matrix.GetLength(1); k++) {
				if (b.matrix[j, k] != null) {
					int i = (int) topLeftIndex.x + j;
					int l = (int) topLeftIndex.y + k;
					if (i < 0 || i >= matrix.GetLength(0)) {
						continue;
					}
					if (l < 0 || l >= matrix.GetLength(1)) {
						continue;
					}
					GameObject tile = matrix[i, l];
					SpriteRenderer tileSp = tile.GetComponent<SpriteRenderer>();
					SpriteRenderer blockSp = b.matrix[j,k].GetComponent<SpriteRenderer>();
					if (!hasFirstColor) {
						color = Utilities.getLighterColor(blockSp.color);
						hasFirstColor = true;
					}
					tileSp.color = color;
					tileSp.sprite = blockSp.sprite;
					highlightedTiles.Add (tile);
				}
			}
		}

	}

	/// <summary>
	/// Restores every previewed cell to the theme's background design.
	/// </summary>
	public void ClearHighlightedTiles () {
		foreach (GameObject tileObj in highlightedTiles) {
			ThemeModeController.SetTileBgrDesign (tileObj);
		}
		highlightedTiles.Clear ();
	}

    /// <summary>
    /// The board waits 0.7 seconds, then shakes for 0.7 seconds, and the game-over call follows
    /// once the shake is done.
    /// </summary>
    public void Explose () {
		AudioManager.PlaySound (AudioManager.Instance().bombExploded);
        GameController.instance.bombCanvas.gameObject.SetActive (false);
        gameObject.transform.DOShakePosition (0.7f, 1f, 33, 33, false, true).OnComplete (GameOverByBombExplode).SetDelay(0.7f).SetEase(Ease.Linear);
    }

    public void GameOverByBombExplode () {
        GameController.instance.GameOver (true, true, true, false);
    }

    // Update is called once per frame
    void Update () {
    }

	/// <summary>
	/// Indexes are used as [row, y] for rows and [x, col] for columns, the same layout the line
	/// checks return. Empty cells are skipped, so predicted lines that are not yet filled only mark
	/// their occupied tiles.
	/// </summary>
	public void AddSmileFacesToRowsAndCols(int[] rows, int[] cols) {
		clearedRows = new int[rows.Length];
		System.Array.Copy (rows, clearedRows, rows.Length); 
		foreach (int y in rows) {
			for (int x = 0; x < matrixFill.GetLength(1); x++) {
				GameObject tileObj = matrixFill [y, x];
				if (tileObj != null) {
					tileObj.GetComponent<Tile> ().AddSmileFace ();
				}
			}
		}
		clearedCols = new int[cols.Length];
		System.Array.Copy (cols, clearedCols, cols.Length); 
		foreach (int x in cols) {
			for (int y = 0; y < matrixFill.GetLength(0); y++) {
				GameObject tileObj = matrixFill [y, x];
				if (tileObj != null) {
					tileObj.GetComponent<Tile> ().AddSmileFace ();
				}
			}
		}
	}

	public void RemoveSmileFacesInRowsAndCols() {
		foreach (int y in clearedRows) {
			for (int x = 0; x < matrixFill.GetLength(1); x++) {
				GameObject tileObj = matrixFill [y, x];
				if (tileObj != null) {
					tileObj.GetComponent<Tile> ().RemoveSmileFace ();
				}
			}
		}
		foreach (int x in clearedCols) {
			for (int y = 0; y < matrixFill.GetLength(0); y++) {
				GameObject tileObj = matrixFill [y, x];
				if (tileObj != null) {
					tileObj.GetComponent<Tile> ().RemoveSmileFace ();
				}
			}
		}
	}

	/// <summary>
	/// Syncs the line markers with the given lists. A line object is created only when an index
	/// first appears and is destroyed when the index is gone, so repeated calls during a drag keep
	/// the existing objects.
	/// </summary>
	public void HighlightRowsAndColsCanClear(int[] rows, int[] cols) {
		for (int i = 0; i < listLineVerFlag.Length; i++) {
			bool hasRow = false;
			foreach (int y in rows) {
				if (i == y) {
					hasRow = true;
					break;
				}
			}
			if (hasRow) {
				if (listLineVerFlag [i] == null) {
					GameObject lineObj = Instantiate(lineVerPrefab);
					// Vertical markers appear at once, at alpha 100/255 in both themes.
					if (ThemeModeController.IsDayMode ()) {
						lineObj.GetComponent<SpriteRenderer> ().color = new Color (200.0f / 255.0f, 200.0f / 255.0f, 200.0f / 255.0f, 100.0f / 255.0f);
					} else {
						lineObj.GetComponent<SpriteRenderer> ().color = new Color (1.0f, 1.0f, 1.0f, 100.0f / 255.0f);
					}
					Vector3 scaleVector = lineObj.transform.localScale;
					lineObj.transform.localScale = new Vector3 (tileScale, scaleVector.y, scaleVector.z);
					// Markers take the world x of the cell column and sit at world y = 0;
					// horizontal markers below use the cell's y and world x = 0.
					lineObj.transform.position = new Vector3 (matrix [i, 0].transform.position.x, 0);
					listLineVerFlag [i] = lineObj;
				}
			} else {
				if (listLineVerFlag [i] != null) {
					RemoveLine (listLineVerFlag [i]);
					listLineVerFlag [i] = null;
				}
			}
		}

		for (int i = 0; i < listLineHozFlag.Length; i++) {
			bool hasCol = false;
			foreach (int y in cols) {
				if (i == y) {
					hasCol = true;
					break;
				}
			}
			if (hasCol) {
				if (listLineHozFlag [i] == null) {
					GameObject lineObj = Instantiate(lineHozPrefab);
					SpriteRenderer sr = lineObj.GetComponent<SpriteRenderer> ();
					// Horizontal markers fade in over 0.2 seconds to full alpha in day mode or
					// 100/255 otherwise.
					Color targetColor = ThemeModeController.IsDayMode () ? new Color (200.0f / 255.0f, 200.0f / 255.0f, 200.0f / 255.0f, 1.0f) : new Color (1.0f, 1.0f, 1.0f, 100.0f / 255.0f);
					Vector3 scaleVector = lineObj.transform.localScale;
					lineObj.transform.localScale = new Vector3 (scaleVector.x, tileScale, scaleVector.z);
					lineObj.transform.position = new Vector3 (0, matrix [0, i].transform.position.y); 
					float toAlpha = targetColor.a;
					Color clear = targetColor;
					clear.a = 0;
					sr.color = clear;
					sr.DOFade (toAlpha, 0.2f).SetEase (Ease.Linear);
					listLineHozFlag [i] = lineObj;
				}
			} else {
				if (listLineHozFlag [i] != null) {
					RemoveLine (listLineHozFlag [i]);
					listLineHozFlag [i] = null;
				}
			}
		}
	}

	/// <summary>
	/// Destroys every marker and nulls its slot, so the next HighlightRowsAndColsCanClear builds
	/// new ones.
	/// </summary>
	public void HideAllCanClearHighlights() {
		for (int i = 0; i < listLineVerFlag.Length; i++) {
			if (listLineVerFlag [i] != null) {
				RemoveLine (listLineVerFlag [i]);
				listLineVerFlag [i] = null;
			}
		}
		for (int i = 0; i < listLineHozFlag.Length; i++) {
			if (listLineHozFlag [i] != null) {
				RemoveLine (listLineHozFlag [i]);
				listLineHozFlag [i] = null;
			}
		}
	}

	void RemoveLine(GameObject lineObj) {
		Destroy(lineObj);
	}

    /// <summary>
    /// Only direct children are checked. Removed tiles are tagged "Destroyed" and the background
    /// cells sit under their own parent, so neither counts; any "Tile"-prefixed child, such as
    /// "TileIce", does.
    /// </summary>
    public bool CheckIsAllCleared() {
        foreach (Transform child in this.transform) {
			if (child.gameObject.tag.StartsWith("Tile")) {
                return false;
            }
        }
        return true;
    }

	/// <summary>
	/// Builds hint copies of the block tiles at fillPos, rotated nStepRotate times to match
	/// CheckGameOver. The caller owns the returned objects and is responsible for removing them.
	/// </summary>
	public List<GameObject> RunHint(GameObject blockHint, Vector2 fillPos, int nStepRotate) {
		List<GameObject> leaveMark = new List<GameObject>();
		GameObject[,] copyMatrix = blockHint.GetComponent<Block>().matrix;
		if (nStepRotate > 0) {
			for (int i = 1; i <= nStepRotate; i++) {
				copyMatrix = Block.GetRotateBy90Matrix (copyMatrix);
			}
		}
		for (int i = 0; i < copyMatrix.GetLength(0); i++) {
			for (int j = 0; j < copyMatrix.GetLength(1); j++) {
				GameObject t = copyMatrix [i, j];
				if (t != null) {
					GameObject leaveMarkTile = Instantiate(t);
					leaveMarkTile.transform.SetParent (this.transform);
					// fillPos and the rotated extent must lie inside the grid, because matrix is
					// indexed here without a bounds check.
					GameObject matrixTile = matrix [(int)fillPos.x + i, (int)fillPos.y + j];
					leaveMarkTile.transform.position = matrixTile.transform.position;
					Tile tileComponent = leaveMarkTile.GetComponent<Tile> ();
					tileComponent.sp.sprite = spriteHint;
					tileComponent.UpdateSortingLayerName ("BoardFill");
					// Order -1 on the fill layer draws the hint marks beneath the placed tiles.
					tileComponent.UpdateSortingOrder (-1);
					tileComponent.RunHintEffect ();
					leaveMark.Add(leaveMarkTile);
				}
			}
		}
		return leaveMark;
	}
}

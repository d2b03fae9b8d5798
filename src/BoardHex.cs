/*
 * Runs a hexagonal puzzle board in cube coordinates, keeping background tiles and placed tiles in
 * two parallel arrays indexed by cell. InitBoard must run first: it sizes tiles from the
 * RectTransform height, builds the hex layout, and creates background tiles plus any saved fill
 * tiles. A dragged block is mapped through the layout to a centre cell, tested against board
 * bounds and occupancy, previewed by recolouring background tiles, then placed by moving its own
 * tiles into the board. Full lines along the q, r or s axis through the placed cells are then
 * cleared with an animation, scored and voiced. CheckGameOver searches every listed block, with
 * rotations in rotate mode, for a fitting spot whose result RunHint can show, and bomb mode plants
 * bombs every fifth placement and ends the game through Explose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BoardHex : MonoBehaviour
{
    #region Variable Init

    /// <summary>
    /// Mode of this board; it gates bomb handling in InitBoard and SetSelectedBlock and the
    /// rotation reset in SetTileSelected, while the rotation searches in CanFillMoreThanOnePos and
    /// CheckGameOver read the static GameControllerHex.gameMode instead.
    /// </summary>
    public GameController.GameMode gameMode = GameController.GameMode.Classic;
    public float boardWidth;
    public float boardHeight;
    Bounds cameraBounds;
    public int bombGenerateCount;
    /// <summary>
    /// Board radius in cube coordinates: a cell exists where |q|, |r| and |s| are all at most N, so
    /// N = 4 gives 9 columns of 5 to 9 cells, 61 in all, held in 9 by 9 arrays.
    /// </summary>
    int N = 4; //máy Bgr
    /// <summary>
    /// Shared by every board and set by InitBoard from the board's height, so they hold the size of
    /// the board initialised last.
    /// </summary>
    public static float tileWidth;    //máy Bgr
    public static float tileHeight;   //máy Bgr
    public static float padding;
    public GameObject tilePrefab;
    public GameObject testTile;
    /// <summary>
    /// Background tiles currently recoloured as a placement preview; it is created in InitBoard, so
    /// highlighting or Reset before InitBoard would hit a null list.
    /// </summary>
    public ArrayList highlightedTiles;
    //Sprite
    public Sprite spriteHint;
    //RectTransform
    public RectTransform rtBgr; //Máy Bgr
                                // Sound
    AudioSource audioSourceFill1;
    AudioSource audioSourceFill2;

    /// <summary>
    /// Removal time is split into steps of timeScale / 6, about 0.133 s; RemoveTile shrinks a tile
    /// k cells from the placed cell over k + 1 steps.
    /// </summary>
    public static float timeScale = 0.8f;
    public static float colorScale = 1.15f;

    // Hex
    public Layout hexLayout;
    /// <summary>
    /// Background tiles by cell, set for all 61 board cells by InitBoard; the array corners outside
    /// the hexagon stay null.
    /// </summary>
    public GameObject[,] hexMatrix = null;      // true map
    /// <summary>
    /// Placed tiles by cell; a null entry means the cell is empty, which every fit check, line
    /// check and bomb pick relies on.
    /// </summary>
    public GameObject[,] hexMatrixFill = null;  // true fill
    /// <summary>
    /// Factor that makes the prefab render exactly tileWidth wide; placed tiles are tweened to it.
    /// </summary>
    public static float tileScale;
    /// <summary>
    /// Line count from the latest CheckFillRowsAndColumns call, read afterwards by
    /// PlayFillLineSoundWithNumLines.
    /// </summary>
    int numLines = 0;   //số lines
    /// <summary>
    /// Set when a removed tile carried a bomb and reset at the start of each line check; it selects
    /// the bomb-cancel sound.
    /// </summary>
    bool isHaveBomb = false;
    AudioClip clipWoodFall;
    #endregion

    #region Main Process
    /// <summary>
    /// Adds two audio sources to the board object, both set not to play on awake.
    /// </summary>
    void Start () {
        audioSourceFill1 = gameObject.AddComponent<AudioSource>();
        audioSourceFill1.playOnAwake = false;
        audioSourceFill2 = gameObject.AddComponent<AudioSource>();
        audioSourceFill2.playOnAwake = false;
    }

	public void InitBoard(float expectedBoardHeight, TileData[,] initMatrix) {
	    Utilities.Log("width height :" + Screen.width + " " + Screen.height);

	    highlightedTiles = new ArrayList();
	    RectTransform rectTransform = GetComponent<RectTransform>();

        cameraBounds = Utilities.OrthographicBounds();

        boardHeight = rectTransform.rect.size.y;
        // Pointy hexes stack at three quarters of their height, so the 9 rows are sized as 6.75
        // tile heights: a board 675 units tall gives tileHeight 100 and tileWidth sqrt(3) * 100 /
        // 2, about 86.6.
        tileHeight = boardHeight / ((2 * N + 1) * 0.75f);
        tileWidth = Mathf.Sqrt(3f) * tileHeight / 2;
        // Half the tile width goes to the layout as hex size, with the origin at the board's local
        // centre.
        float radius = tileWidth * 0.5f;

        tileScale = tileWidth / tilePrefab.GetComponent<Renderer>().bounds.size.x;

        hexMatrix = new GameObject[2 * N + 1, 2 * N + 1];
        hexMatrixFill = new GameObject[2 * N + 1, 2 * N + 1];

        hexLayout = new Layout(Layout.pointy, new Vector3(radius, radius), new Vector3(0, 0));

        // Because background tiles end up under this child, CheckIsAllCleared, which looks only at
        // direct children of the board, never meets them.
        GameObject tileParent = new GameObject("T Bgr Parent");
        tileParent.transform.SetParent(gameObject.transform);
        tileParent.transform.localPosition = Vector3.zero;

        // For each column q, r runs over the cells whose s = -q - r also stays within ±N; for q =
        // 2, r goes from -4 to 2 and s from 2 to -4, seven cells.
        for (int q = -N; q <= N; q++)
        {
            int r1 = Mathf.Max(-N, -q - N);
            int r2 = Mathf.Min(N, -q + N);
            for (int r = r1; r <= r2; r++)
            {
                int s = -q - r;
                Hex hex = new Hex(q, r, s);

                Vector3 pos = Layout.HexToPixel(hexLayout, hex);

                //Init map
                GameObject tileBgr = Instantiate(tilePrefab);
                // localPosition is applied while the parent is the board, so pos is in board
                // space; assigning parent later keeps the world position, and tileParent sits at
                // the board's local origin.
                tileBgr.transform.SetParent(transform);
                tileBgr.transform.localPosition = pos;
                tileBgr.name = "Tile Bgr " + hex.q + "\t" + hex.r + "\t" + hex.s;
                tileBgr.GetComponent<SpriteRenderer>().sortingLayerName = "Board";

                ThemeModeController.SetTileBgrDesign(tileBgr);

                tileBgr.transform.parent = tileParent.transform;
                // Scale is set after the last reparenting because localScale is relative to the
                // current parent.
                tileBgr.transform.localScale = Vector3.one * tileScale;
                Utilities.SetHexMatrixValue(hexMatrix, N, hex, tileBgr);

                //Init fill
                if (initMatrix != null)
                {
                    // Saved fill data uses the same cell indexing; a null entry leaves the cell
                    // empty.
                    TileData tileData = Utilities.GetHexMatrixValue(initMatrix, N, hex);
                    if (tileData != null)
                    {
                        GameObject tile = Instantiate(tilePrefab);
                        //
                        ThemeModeController.SetTileDesign(tile, tileData.shapeColorName);
                        //
                        tile.transform.SetParent(transform);
                        tile.transform.localPosition = pos;
                        tile.name = "Tile Fill " + hex.q + "\t" + hex.r + "\t" + hex.s;

                        // The "Tile" prefix marks a live fill tile; CheckIsAllCleared looks for it
                        // and removal renames the tag to "Destroyed".
                        tile.tag = "Tile" + tileData.shapeColorName;
                        //
                        tile.GetComponent<SpriteRenderer>().sortingLayerName = "BoardFill";
                        tile.transform.parent = gameObject.transform;
                        tile.transform.localScale = Vector3.one * tileScale;

                        TileHex tileHex = tile.GetComponent<TileHex>();
                        //get shape index
                        tileHex.shapeIndex = tileData.shapeColorName;
                        //
                        if (gameMode == GameController.GameMode.Bomb)
                        {
                            // In bomb mode each restored tile gets the bomb count saved with it.
                            int bombCount = 0;
                            if (tileData != null)
                            {
                                bombCount = tileData.bombCount;
                            }
                            //
                            tileHex.SetHaveBomb(bombCount, false);
                        }

                        // Only tiles registered here count as occupied for fit checks and line
                        // clears.
                        Utilities.SetHexMatrixValue(hexMatrixFill, N, hex, tile);
                    }
                }
            }
        }
    }

    // Reset
    public void Reset()
    {
        // Because the value is forced to false below, Reset destroys every fill tile at once and
        // never plays the wood-fall sound.
        bool isUsingWoodFallEffect = VersionConfig.WOOD_FALL;
        //block bị rụng Effect sẽ bay mờ khi có tham số isUsingWoodFallEffect là false
        isUsingWoodFallEffect = false;

        //Init fill
        for (int q = -N; q <= N; q++)
        {
            int r1 = Mathf.Max(-N, -q - N);
            int r2 = Mathf.Min(N, -q + N);
            for (int r = r1; r <= r2; r++)
            {
                int s = -q - r;
                Hex hex = new Hex(q, r, s);
                GameObject tile = Utilities.GetHexMatrixValue(hexMatrixFill, N, hex);
                if (tile != null)
                {
                    // The cell is emptied before the tile goes, since Destroy only takes effect at
                    // frame end and later lookups must not find the object.
                    Utilities.SetHexMatrixValue(hexMatrixFill, N, hex, null);
                    if(isUsingWoodFallEffect) {
                        RemoveTile2(tile, 0);
                    }
                    else {
                        Destroy(tile);
                    }
                }
            }
        }

        if(isUsingWoodFallEffect) {
            AudioManager.PlaySound(RandomClipWoodFallen());
        }

        // Prepares a fresh game: new shape colour pairing, and the bomb counter restarts so the
        // first bomb again comes on the fifth placement.
        highlightedTiles.Clear();
        HexBlockRandomData.RandomShapeColors();
        bombGenerateCount = 0;
    }
    // UpdateSkin
    public void UpdateSkin()
    {
        //Init fill
        for (int q = -N; q <= N; q++)
        {
            // Reapplies the current theme to every background and fill tile; fill tiles use the
            // shape index stored on them, so their look follows the shape after a theme change.
            int r1 = Mathf.Max(-N, -q - N);
            int r2 = Mathf.Min(N, -q + N);
            for (int r = r1; r <= r2; r++)
            {
                int s = -q - r;
                Hex hex = new Hex(q, r, s);
                GameObject tileBgr = Utilities.GetHexMatrixValue(hexMatrix, N, hex);
                if (tileBgr)
                {
                    ThemeModeController.SetTileBgrDesign(tileBgr);
                }

                GameObject tile = Utilities.GetHexMatrixValue(hexMatrixFill, N, hex);
                if (tile)
                {
                    ThemeModeController.SetTileDesign(tile, tile.GetComponent<TileHex>().shapeIndex);
                }
            }
        }
    }
    // Add block vào Board
    public void SetTileSelected(GameObject tile, Hex hex)
    {
        // Precondition: hex must be a board cell, since its background tile gives the position
        // below; callers check fit first. Registering here makes the cell occupied at once.
        Utilities.SetHexMatrixValue(hexMatrixFill, N, hex, tile);
        // Reparenting moves the tile out of its block object, so removing the block afterwards
        // does not take the tile with it.
        tile.transform.parent = transform;

        SpriteRenderer sp = tile.GetComponent<SpriteRenderer>();
        sp.sortingLayerName = "BoardFill";
        sp.sortingOrder = 0;
        tile.name = "Tile Fill " + hex.q + " - " + hex.r + " - " + hex.s;

        GameObject tileBgr = Utilities.GetHexMatrixValue(hexMatrix, N, hex);

        // Snapping to the background tile's world position removes any drop offset; in Classic
        // mode any rotation is cleared too.
        tile.transform.position = tileBgr.transform.position;
        if (gameMode == GameController.GameMode.Classic)
        {
            tile.transform.rotation = Quaternion.Euler(Vector3.zero);
        }
        // The tween starts from whatever scale the tile had in the block; RemoveTile2 stops it
        // with DOKill if the tile is removed mid-tween.
        tile.transform.DOScale(Vector3.one * tileScale, 0.2f);
    }

    // Lấy tâm của block
    public Hex GetCenterHexOfBlock(GameObject block)
    {
        // The block's world centre goes into board-local space, through the layout to fractional
        // cube coordinates, and is rounded to the nearest cell; the result can lie outside the
        // board when the block is held off it.
        BlockHex blockHex = block.GetComponent<BlockHex>();
        Vector3 centerPos = blockHex.getCenter();

        Vector3 localPos = transform.InverseTransformPoint(centerPos);
        return FractionalHex.HexRound(Layout.PixelToHex(hexLayout, localPos));
    }

    // Kiểm tra block có thể đặt lên Board được không
    // highlight: so màu
    public bool CheckBlockIsValid(GameObject block, bool highlight)
    {
        bool isValid = CheckBlockCanFillInBoard(block);

        // Old highlights are cleared on every call with highlight set, so a preview vanishes as
        // soon as the block moves to a spot that does not fit.
        if (highlight == true)
        {
            ClearHighlightedTiles();

            if (isValid)
            {
                HighlightForSelectedBlock(block);
            }
        }

        return isValid;
    }
    public bool CheckBlockCanFillInBoard(GameObject block)
    {
        if (block == null)
        {
            return false;
        }
        Hex hexCenter = GetCenterHexOfBlock(block);
        BlockHex blockHex = block.GetComponent<BlockHex>();

        // Uses the block's offsets unrotated.
        return CheckBlockCanFillInBoardWithIndex(blockHex.blockInfo.points, hexCenter);
    }
    public bool CheckBlockCanFillInBoardWithIndex(Hex[] points, Hex hexCenter)
    {
        // Check vị trí có được phép
        foreach (Hex hexOffset in points)
        {
            // Each offset is added to the centre: centre (3, 0, -3) with offset (2, -1, -1) gives
            // (5, -1, -4), which fails because q exceeds N = 4. The bounds test runs first so the
            // array lookup only sees board cells. An empty offset list fits anywhere.
            Hex hexPos = Hex.Add(hexCenter, hexOffset);

            // nếu không nằm trong Board thì return false
            if (hexPos.q < -N ||
               hexPos.q > N ||
               hexPos.r < -N ||
               hexPos.r > N ||
               hexPos.s < -N ||
               hexPos.s > N)
            {
                return false;
            }

            // nếu vị trí có Tile rồi thì return false
            if (Utilities.GetHexMatrixValue(hexMatrixFill, N, hexPos))
            {
                return false;
            }
        }

        return true;
    }
    //
    public void PlaceSelectedBlockInPosition(GameObject block)
    {
        // No fit check here; SetSelectedBlock runs one first. Each offset takes the block's own
        // tile from the block's matrix, sized by the block's N, and moves it to the matching board
        // cell, tagging it with the block's shape index; offsets without a tile are skipped.
        BlockHex blockHex = block.GetComponent<BlockHex>();
        Hex hexCenter = GetCenterHexOfBlock(block);

        int blockN = blockHex.blockInfo.N;
        foreach (Hex hexOffset in blockHex.blockInfo.points)
        {
            Hex hexPos = Hex.Add(hexCenter, hexOffset);
            //tìm ra vị trí tile để đặt block vào
            GameObject tile = Utilities.GetHexMatrixValue(blockHex.hexMatrix, blockN, hexOffset);
            if (tile)
            {
                SetTileSelected(tile, hexPos);
                //
                tile.tag = "Tile" + blockHex.shapeIndex;
            }
        }
    }
    //
    public int SetSelectedBlock(GameObject block, out int clearedPoints)
    {
        // Any preview is cleared first. The return is placement score plus line-clear score, while
        // clearedPoints reports the line-clear part alone; a block that does not fit places
        // nothing and yields 0 for both.
        ClearHighlightedTiles();
        int pointScrored = 0;
        clearedPoints = 0;
        // Place block
        if (CheckBlockCanFillInBoard(block))
        {
            PlaceSelectedBlockInPosition(block);
            // points
            BlockHex blockHex = block.GetComponent<BlockHex>();
            pointScrored += blockHex.getPointScrored();
            //
            clearedPoints = CheckFillRowsAndColumns(block);
            pointScrored += clearedPoints;
            //
            if (gameMode == GameController.GameMode.Bomb)
            {
                // Bomb mode sends one DecreaseBombCount notice per placement.
                NotificationCenter.DefaultCenter.PostNotification(this, "DecreaseBombCount");
            }
            //
            if (gameMode == GameController.GameMode.Bomb)
            {
                // Counts placements 1 to 5; on the fifth a bomb goes on a random filled tile that
                // has none, and the count restarts. The pick runs after line clearing has emptied
                // its cells in the fill array, so a tile being removed cannot be chosen.
                bombGenerateCount++;
                if (bombGenerateCount == 5)
                {
                    bombGenerateCount = 0;
                    GameObject tileBomb = RandomOneFilledTile();
                    if (tileBomb) tileBomb.GetComponent<TileHex>().SetHaveBomb();
                }
            }
        }

        return pointScrored;
    }
    //
    public GameObject RandomOneFilledTile()
    {
        GameObject tile = null;
        bool anyFree = false;
        // This scan guards the loop below: without at least one filled, bombless tile the random
        // search would never end, so null is returned instead. It also visits the 20 unused array
        // corners, which are null.
        foreach (GameObject t in hexMatrixFill) if (t && !t.GetComponent<TileHex>().isHaveBomb) anyFree = true;
        if (!anyFree) return null;
        do
        {
            // Integer Random.Range excludes its upper bound, so q covers -N..N and r covers that
            // column. Choosing the column first makes cells in short columns likelier: each of the
            // 5 cells at q = 4 has chance 1/45 per try, each of the 9 at q = 0 only 1/81.
            int q = Random.Range(-N, N + 1);
            int r1 = Mathf.Max(-N, -q - N);
            int r2 = Mathf.Min(N, -q + N);
            int r = Random.Range(r1, r2 + 1);
            int s = -q - r;
            Hex hex = new Hex(q, r, s);
            tile = Utilities.GetHexMatrixValue(hexMatrixFill, N, hex);
            if (tile)
            {
                // A bombed tile is rejected; continue in a do-while jumps to the condition, which
                // sees null and tries again.
                if (tile.GetComponent<TileHex>().isHaveBomb)
                {
                    tile = null;
                    continue;
                }
            }
        } while (tile == null);

        return tile;
    }
    //
    public bool CanFillMoreThanOnePos(GameObject block)
    {
        // Counts fitting (centre, rotation) pairs over the board's own cells and stops at two;
        // rotations count separately, so one centre with two fitting rotations already returns
        // true. Centres are not extended past the board as in CheckGameOver.
        int fillCount = 0;
        BlockHex blockHex = block.GetComponent<BlockHex>();
        // The rotate mode tries rotations 0 to 5, i.e. all six 60-degree turns. Other modes only try
        // the block as shown.
        int nRotate = (GameControllerHex.gameMode == GameController.GameMode.CanRotate) ? 5 : 0;
        for (int q = -N; q <= N; q++)
        {
            int r1 = Mathf.Max(-N, -q - N);
            int r2 = Mathf.Min(N, -q + N);
            for (int r = r1; r <= r2; r++)
            {
                int s = -q - r;
                Hex hexCenter = new Hex(q, r, s);

                Hex[] rotatePoints = blockHex.blockInfo.points;
                for (int i = 0; i <= nRotate; i++)
                {
                    if (i > 0)
                    {
                        // Each pass rotates the previous result, so pass i holds the offsets
                        // turned i times by 60 degrees.
                        rotatePoints = BlockInfo.GetRotate60Points(rotatePoints);
                    }

                    if (CheckBlockCanFillInBoardWithIndex(rotatePoints, hexCenter))
                    {
                        fillCount++;
                        if (fillCount == 2)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
    // kiểm tra có thể đặt block lên Board không
    // nếu được trả về tham trị gameObject, và các tham số out hexCenter, numStepRotate
    // Trả về null nếu không được
    public GameObject CheckGameOver()
    {
        // The out values are discarded; a null return still means no listed block fits anywhere.
        Hex fillHex;
         int nStepRotate;
        return CheckGameOver(out fillHex, out nStepRotate);
    }
    public GameObject CheckGameOver(out Hex fillHex, out int nStepRotate)
    {
        GameObject retBlock = null;
        fillHex = new Hex(0, 0, 0);
        nStepRotate = 0;

        // Every block in the controller's tray is checked, so each one's can-fill state gets
        // refreshed.
        ArrayList listBlock = GameControllerHex.instance.blockList.GetComponent<BlockListHex>().listBlocks;

        foreach (GameObject block in listBlock)
        {
            BlockHex blockHex = block.GetComponent<BlockHex>();
            // Centres are searched in a hexagon grown by half the block's size (integer division),
            // so a block whose offsets reach back onto the board can fit with its centre off it; a
            // block of N 3 gives n = 5.
            int n = N + blockHex.blockInfo.N / 2;
            bool tmpBlockIsOK = true;
            bool blockFound = false;
            for (int q = -n; q <= n && !blockFound; q++)
            {
                int r1 = Mathf.Max(-n, -q - n);
                int r2 = Mathf.Min(n, -q + n);
                for (int r = r1; r <= r2 && !blockFound; r++)
                {
                    int s = -q - r;
                    Hex hexCenter = new Hex(q, r, s);

                    Hex[] rotatePoints = blockHex.blockInfo.points;
                    int nRotate = (GameControllerHex.gameMode == GameController.GameMode.CanRotate) ? 5 : 0;
                    for (int i = 0; i <= nRotate; i++)
                    {
                        if (i > 0)
                        {
                            rotatePoints = BlockInfo.GetRotate60Points(rotatePoints);
                        }

                        // Same bounds-then-occupancy test as CheckBlockCanFillInBoardWithIndex,
                        // inlined so a failure just breaks to the next rotation.
                        tmpBlockIsOK = true;
                        foreach (Hex offsetHex in rotatePoints)
                        {
                            Hex hexPos = Hex.Add(hexCenter, offsetHex);

                            // nếu không nằm trong Board thì return false
                            if (hexPos.q < -N ||
                                hexPos.q > N ||
                                hexPos.r < -N ||
                                hexPos.r > N ||
                                hexPos.s < -N ||
                                hexPos.s > N)
                            {
                                tmpBlockIsOK = false;
                                break;
                            }

                            // nếu vị trí có Tile rồi thì return false
                            if (Utilities.GetHexMatrixValue(hexMatrixFill, N, hexPos))
                            {
                                tmpBlockIsOK = false;
                                break;
                            }
                        }

                        if (tmpBlockIsOK)
                        {
                            // The first fit stops this block's search, but the outer loop goes on,
                            // so a later fitting block overwrites these; the returned block, cell
                            // and turn count belong to the last fitting block in tray order, and
                            // the turn count is what RunHint replays.
                            retBlock = block;
                            fillHex = hexCenter;
                            nStepRotate = i;
                            blockFound = true;
                            break;
                        }
                    }
                }
            }

            // After the search tmpBlockIsOK is true only if a fit was found, since every failed
            // test leaves it false.
            blockHex.UpdateCanFillStatus(tmpBlockIsOK);
        }
        //
        return retBlock;
    }
    #endregion

    #region Check - Remove

    /// <summary>
    /// kiểm tra đủ điều kiện xóa băng
    /// </summary>
    public int CheckFillRowsAndColumns(GameObject block)
    {
        // For each cell of the placed block, the three lines through it (constant q, r and s) are
        // checked end to end; a full line is counted, its tiles start their removal effect and
        // their bomb counts are summed. listQ, listR and listS stop a line already cleared from
        // counting again via another block cell on it.
        BlockHex blockHex = block.GetComponent<BlockHex>();
        int removedPoint = 0;
        int point = 0;
        numLines = 0;
        isHaveBomb = false;
        Hex hexCenter = GetCenterHexOfBlock(block);

        // Full lines are kept as cell lists so their fill entries can be emptied only after every
        // line is found.
        ArrayList listQHex = new ArrayList();
        ArrayList listRHex = new ArrayList();
        ArrayList listSHex = new ArrayList();
        List<int> listQ = new List<int>();
        List<int> listR = new List<int>();
        List<int> listS = new List<int>();

        foreach (Hex hexOffset in blockHex.blockInfo.points)
        {
            Hex hexPos = Hex.Add(hexCenter, hexOffset);

            bool xCheck = true;
            bool yCheck = true;
            bool zCheck = true;
            // isFullBgr turns true only if the line's range holds at least one cell; a full line
            // needs both it and the check flag.
            bool isFullBgr = false;

            ArrayList listXHex = new ArrayList();
            ArrayList listYHex = new ArrayList();
            ArrayList listZHex = new ArrayList();

            if (!listQ.Contains(hexPos.q))
            {
                // The line of constant q uses the same r range as InitBoard; the first empty cell
                // ends the scan.
                int r1 = Mathf.Max(-N, -hexPos.q - N);
                int r2 = Mathf.Min(N, -hexPos.q + N);
                for (int r = r1; r <= r2; r++)
                {
                    isFullBgr = true;
                    int s = -hexPos.q - r;

                    Hex hexCheck = new Hex(hexPos.q, r, s);

                    if (Utilities.GetHexMatrixValue(hexMatrixFill, N, hexCheck))
                    {
                        listXHex.Add(hexCheck);
                    }
                    else
                    {
                        xCheck = false;
                        break;
                    }
                }

                if (xCheck && isFullBgr)
                {
                    listQ.Add(hexPos.q);
                    numLines++;
                    listQHex.Add(listXHex);

                    foreach (Hex lineHex in listXHex)
                    {
                        // Distance along the line from the placed cell becomes the effect delay,
                        // so tiles vanish outward from it: a tile 3 cells away gets delayIndex 3
                        // and in RemoveTile shrinks over 4 × 0.8 / 6, about 0.53 s. Both effects
                        // return the tile's bomb count.
                        int simulatePointDistance = Mathf.Abs(hexPos.r - lineHex.r);
                        GameObject tileDestroy = Utilities.GetHexMatrixValue(hexMatrixFill, N, lineHex); // Lấy tile
                        removedPoint += (VersionConfig.WOOD_FALL) ? RemoveTile2(tileDestroy, simulatePointDistance) : RemoveTile(tileDestroy, simulatePointDistance);
                    }
                }
            }

            isFullBgr = false;

            if (!listR.Contains(hexPos.r))
            {
                int q1 = Mathf.Max(-N, -hexPos.r - N);
                int q2 = Mathf.Min(N, -hexPos.r + N);
                for (int q = q1; q <= q2; q++)
                {
                    isFullBgr = true;
                    int s = -q - hexPos.r;

                    Hex hexCheck = new Hex(q, hexPos.r, s);

                    if (Utilities.GetHexMatrixValue(hexMatrixFill, N, hexCheck))
                    {
                        listYHex.Add(hexCheck);
                    }
                    else
                    {
                        yCheck = false;
                        break;
                    }
                }
                if (yCheck && isFullBgr)
                {
                    listR.Add(hexPos.r);
                    numLines++;
                    listRHex.Add(listYHex);

                    foreach (Hex lineHex in listYHex)
                    {
                        // Along a line of constant r the cells differ in q and s, so distance is
                        // measured in q.
                        int simulatePointDistance = Mathf.Abs(hexPos.q - lineHex.q);
                        GameObject tileDestroy = Utilities.GetHexMatrixValue(hexMatrixFill, N, lineHex); // Lấy tile
                        removedPoint += (VersionConfig.WOOD_FALL) ? RemoveTile2(tileDestroy, simulatePointDistance) : RemoveTile(tileDestroy, simulatePointDistance);
                    }

                }
            }

            isFullBgr = false;
            if (!listS.Contains(hexPos.s))
            {
                int q1 = Mathf.Max(-N, -hexPos.s - N);
                int q2 = Mathf.Min(N, -hexPos.s + N);
                for (int q = q1; q <= q2; q++)
                {
                    isFullBgr = true;
                    int r = -q - hexPos.s;

                    Hex hexCheck = new Hex(q, r, hexPos.s);

                    if (Utilities.GetHexMatrixValue(hexMatrixFill, N, hexCheck))
                    {
                        listZHex.Add(hexCheck);
                    }
                    else
                    {
                        zCheck = false;
                        break;
                    }
                }
                if (zCheck && isFullBgr)
                {
                    listS.Add(hexPos.s);
                    numLines++;
                    listSHex.Add(listZHex);

                    foreach (Hex lineHex in listZHex)
                    {
                        // Along a line of constant s both q and r change; r gives the distance.
                        int simulatePointDistance = Mathf.Abs(hexPos.r - lineHex.r);
                        GameObject tileDestroy = Utilities.GetHexMatrixValue(hexMatrixFill, N, lineHex); // Lấy tile
                        removedPoint += (VersionConfig.WOOD_FALL) ? RemoveTile2(tileDestroy, simulatePointDistance) : RemoveTile(tileDestroy, simulatePointDistance);
                    }
                }
            }
        }

        // RemoveTile
        foreach (ArrayList xHex in listQHex)
        {
            // Cells are emptied only now, after all passes, so two lines crossing at a cell still
            // both test as full and both count; emptying them also frees the space for the next
            // fit check.
            foreach (Hex hex in xHex)
            {
                //Bỏ giá trị trong hexTilesPos (true map đã add 1 block) khi đủ điều kiện xóa
                Utilities.SetHexMatrixValue(hexMatrixFill, N, hex, null);
            }
        }

        foreach (ArrayList yHex in listRHex)
        {
            foreach (Hex hex in yHex)
            {
                Utilities.SetHexMatrixValue(hexMatrixFill, N, hex, null);
            }
        }

        foreach (ArrayList zHex in listSHex)
        {
            foreach (Hex hex in zHex)
            {
                Utilities.SetHexMatrixValue(hexMatrixFill, N, hex, null);
            }
        }
        // The line count is handed to the controller as the combo number.
        GameControllerHex.instance.numCombo = numLines;
        switch (numLines)
        {
            // Line score by count: 1 gives 10, 2 give 30, 3 give 60, 4 give 100, 5 give 150, six
            // or more 210.
            case 0: // không có line nào
                point = 0;
                break;
            case 1: // 1 line
                point = 10;
                break;
            case 2: // 2 line
                point = 30;
                break;
            case 3: // 3 line
                point = 60;
                break;
            case 4: // 4 line
                point = 100;
                break;
            case 5: // 5 line
                point = 150;
                break;
            default:
                point = 210;
                break;
        }
        // Clears of two or more lines shake the board harder with each line: strength 0.3 for 2,
        // 0.4 for 3, 0.5 for 4 or more. The player's vibration setting only silences the haptic
        // pulse, not the shake.
        if(numLines >= 2 && VersionConfig.VIBRATE)
        {
            bool infoIsVibrationOff = GameData.GetSharedGamedata().isVibrationOff;
            int vibrateNumLine = 0;
            if(numLines == 2) { vibrateNumLine = 1; if(!infoIsVibrationOff) MoreMountains.NiceVibrations.MMVibrationManager.Haptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact); }
            else if(numLines == 3) { vibrateNumLine = 2; if (!infoIsVibrationOff) MoreMountains.NiceVibrations.MMVibrationManager.Haptic(MoreMountains.NiceVibrations.HapticTypes.MediumImpact); }
            else { vibrateNumLine = 3; if (!infoIsVibrationOff) MoreMountains.NiceVibrations.MMVibrationManager.Haptic(MoreMountains.NiceVibrations.HapticTypes.HeavyImpact); }
            transform.DOShakePosition(0.4f, 0.2f + vibrateNumLine * 0.1f, 8, 45f);
        }
        //point
        point += removedPoint * 10;

        //sound
        PlayFillLineSoundWithNumLines();

        // The result is the line score plus ten per summed bomb count: two lines whose removed
        // tiles' bomb counts add to 3 give 30 + 30 = 60. Sound is chosen only after the loop, once
        // numLines and isHaveBomb are final.
        return point;
    }

    /// <summary>
    /// Retagging to "Destroyed" takes the tile out of CheckIsAllCleared's count at once, though the
    /// object lives until its shrink tween ends. Returns the tile's bomb count and marks the board
    /// if the tile had a bomb.
    /// </summary>
    public int RemoveTile(GameObject tile, int delayIndex)
    {
        int point = 0;
        
        Hashtable newHashtable = new Hashtable();
        newHashtable.Add("Tile", tile);
        tile.tag = "Destroyed";
        TileHex tileHex = tile.GetComponent<TileHex>();
        point += tileHex.bombCount;
        tileHex.SetRemoved();

        if (tileHex.isHaveBomb)
            isHaveBomb = true;
        float timeDelay = timeScale / 6f;

        tile.transform.DOScale(Vector3.zero, (delayIndex + 1) * timeDelay)
        .OnComplete(() => {
            Destroy(tile);
        });

        return point;
    }

    /// <summary>
    /// Physics removal: delayIndex is not used, so every tile launches at once. Running tweens are
    /// stopped, the tile moves to the TopMost layer to fall over everything, and a bomb tile also
    /// spawns smoke.
    /// </summary>
    public int RemoveTile2(GameObject tile, int delayIndex)
    {
        int point = 0;
        Hashtable newHashtable = new Hashtable();
        newHashtable.Add("Tile", tile);
        tile.tag = "Destroyed";

        // Points + Destroy
        TileHex tileHex = tile.GetComponent<TileHex>();
        point += tileHex.bombCount;
        //
        tile.transform.DOKill();
        // Remove sprite fill
        tileHex.SetRemoved();

        // sorting layer
        tileHex.UpdateSortingLayerName("TopMost");
        tileHex.UpdateSortingOrder(99);

        if (tileHex.isHaveBomb)
        {
            this.isHaveBomb = true;
            GlobalServices.AddParticleSmoke(tile.transform.position);
        }
        //
        Rigidbody2D rb = tile.GetComponent<Rigidbody2D>();
        // The simulated check makes a repeat call for a tile already falling, as where two cleared
        // lines cross, add no second push or destroy. The prefab needs a Rigidbody2D; the push is
        // -50..49 sideways and 150..249 up, times 12, with spin 150..199, and the tile is
        // destroyed a second later.
        if (!rb.simulated) {
            rb.simulated = true;

            rb.AddForce(new Vector2(Random.Range(-50, 50), Random.Range(150, 250)) * 12f);
            rb.AddTorque(Random.Range(150, 200));

            StartCoroutine(DestroyTileObj(tile, 1f));
        }

        return point;
    }

    //
    IEnumerator DestroyTileObj(GameObject tileObj, float delayTime)
    {
        // WaitForSeconds runs on scaled time, so a paused time scale delays the destroy.
        yield return new WaitForSeconds(delayTime);
        //
        Destroy(tileObj);
    }

    private void DestroyAllDestroyedTiles()
    {
        // Finds active objects tagged "Destroyed" anywhere in the scene, not only on this board,
        // and destroys them.
        GameObject[] destryoedTiles = GameObject.FindGameObjectsWithTag("Destroyed");
        foreach (GameObject tile in destryoedTiles)
        {
            Destroy(tile);
        }
    }
    //
    private void PlayFillLineSoundWithNumLines()
    {
        // The sound-off setting silences everything here; the bomb sound plays before the
        // line-count check.
        if (GameData.GetSharedGamedata().isSoundOff)
            return;
        //
        if (isHaveBomb)
        {
            AudioManager.PlaySound(AudioManager.Instance().bombCancel);
        }

        // This return also keeps the switch below from leaving the clip arrays null, which
        // indexing them would throw on.
        if (numLines == 0)
            return;
        // Wood-fall config plays one random falling clip whatever the line count.
        if (VersionConfig.WOOD_FALL)
        {
            clipWoodFall = RandomClipWoodFallen();
            AudioManager.PlaySound(clipWoodFall);
            //
            return;
        }
        AudioClip[] listClip = null;
        AudioClip[] listClip2 = null;

        // Two clips play together, one from each paired array, chosen by tier: 1 line, 2 lines, 3
        // or more.
        switch (numLines)
        {
            case 1:
                listClip = AudioManager.Instance().collapseLevel1_1;
                listClip2 = AudioManager.Instance().collapseLevel1_2;
                break;
            case 2:
                listClip = AudioManager.Instance().collapseLevel2_1;
                listClip2 = AudioManager.Instance().collapseLevel2_2;
                break;
            case 0:
                break;
            default:
                listClip = AudioManager.Instance().collapseLevel3_1;
                listClip2 = AudioManager.Instance().collapseLevel3_2;
                break;
        }

        // Integer Random.Range excludes its upper bound, so each index stays inside its array; an
        // empty array would throw.
        AudioClip clip = listClip[Random.Range(0, listClip.Length)];
        AudioClip clip2 = listClip2[Random.Range(0, listClip2.Length)];
        //
        AudioManager.PlaySound(clip);
        AudioManager.PlaySound(clip2);
    }
    //
    private AudioClip RandomClipWoodFallen()
    {
        // woodFallen must not be empty, or index 0 is out of range.
        int indexClip = Random.Range(0, AudioManager.Instance().woodFallen.Length);
        return AudioManager.Instance().woodFallen[indexClip];
    }
    //
    void TileScaleToComplete(Hashtable param)
    {
        // Expects a Hashtable holding the tile under "Tile", the shape RemoveTile and RemoveTile2
        // build.
        Destroy((GameObject)param["Tile"]);
    }
    #endregion

    #region Hint
    public List<GameObject> RunHint(GameObject blockHint, Hex fillHex, int nStepRotate)
    {
        // Shows where a block fits by putting a hint copy of the background tile on each covered
        // cell; fillHex and nStepRotate should come from CheckGameOver so every cell lies on the
        // board. The board keeps no reference to the copies, so the caller removes them through
        // the returned list.
        List<GameObject> listGo = new List<GameObject>();
        //

        Hex[] rotatePoints = blockHint.GetComponent<BlockHex>().blockInfo.points;
        // Turning nStepRotate times by 60 degrees reproduces pass i of the search; 2 gives 120
        // degrees.
        if (nStepRotate > 0)
        {
            for (int i = 1; i <= nStepRotate; i++)
            {
                rotatePoints = BlockInfo.GetRotate60Points(rotatePoints);
            }
        }

        foreach (Hex hexOffset in rotatePoints)
        {
            Hex hexPos = Hex.Add(fillHex, hexOffset);
            //
            GameObject tileBgr = Utilities.GetHexMatrixValue(hexMatrix, N, hexPos);
            GameObject tileHintObj = Instantiate(tileBgr);
            tileHintObj.transform.SetParent(transform);
            tileHintObj.transform.position = tileBgr.transform.position;
            TileHex tileHexHint = tileHintObj.GetComponent<TileHex>();
            //
            tileHexHint.sp.sprite = spriteHint;
            tileHexHint.UpdateSortingLayerName("BoardFill");
            // Order -1 on the BoardFill layer draws the hint behind fill tiles at order 0, such as
            // those SetTileSelected places.
            tileHexHint.UpdateSortingOrder(-1);
            //
            tileHexHint.RunHintEffect();
            //
            listGo.Add(tileHintObj);
        }
        return listGo;
    }
    #endregion

    #region Highlight Shape Position
    /// <summary>
    /// Called once the block fits, as CheckBlockIsValid does. Each covered background cell takes
    /// the sprite of the block tile at that offset, and all take one colour, a lighter version of
    /// the first tile's colour; the block needs a tile at every offset.
    /// </summary>
    public void HighlightForSelectedBlock(GameObject block)
    {
        Hex hexCenter = GetCenterHexOfBlock(block);
        BlockHex blockHex = block.GetComponent<BlockHex>();

        Color firstColor = Color.white;
        bool found = false;

        foreach (Hex hexOffset in blockHex.blockInfo.points)
        {
            Hex hexPos = Hex.Add(hexCenter, hexOffset);

            GameObject tileHighlight = Utilities.GetHexMatrixValue(hexMatrix, N, hexPos);

            if (tileHighlight)
            {
                SpriteRenderer spTile = tileHighlight.GetComponent<SpriteRenderer>();
                SpriteRenderer spBlockHex = Utilities.GetHexMatrixValue(blockHex.hexMatrix, blockHex.blockInfo.N, hexOffset).GetComponent<SpriteRenderer>();
                //
                if (!found)
                {
                    firstColor = Utilities.getLighterColor(spBlockHex.color);
                    found = true;
                }
                spTile.color = firstColor;
                spTile.sprite = spBlockHex.sprite;
                //
                highlightedTiles.Add(tileHighlight);
            }
        }
    }

    public void ClearHighlightedTiles()
    {
        // Restoring through the theme puts back the current look rather than a stored copy.
        foreach (GameObject obj in highlightedTiles)
        {
            ThemeModeController.SetTileBgrDesign(obj);
        }
        highlightedTiles.Clear();
    }
    #endregion

    #region Bomb
    public void Explose()
    {
        // The explosion sound plays now; after 0.7 s the board shakes for 0.7 s, and game over
        // follows, about 1.4 s in all.
        AudioManager.PlaySound(AudioManager.Instance().bombExploded);
        transform.DOShakePosition(0.7f, 1f, 33, 33f).SetDelay(0.7f).SetEase(Ease.Linear).OnComplete(GameOverByBombExplode);
    }
    //
    public void GameOverByBombExplode()
    {
        GameControllerHex.instance.GameOver(true, true, true);
    }
    #endregion

    #region Check Boom
    // Update is called once per frame
    void Update () {
    }
    //
    public bool CheckIsAllCleared()
    {
        // Only direct children are checked: live fill tiles carry the "Tile" prefix, removed ones
        // "Destroyed", and background tiles sit under their own parent, so any live fill tile
        // means the board is not cleared.
        foreach (Transform child in this.transform) {
            if (child.gameObject.tag.StartsWith("Tile")) {
                return false;
            }
        }
        return true;
    }
    //
    public float FadeOutAllBoard()
    {
        for (int q = -N; q <= N; q++)
        {
            int r1 = Mathf.Max(-N, -q - N);
            int r2 = Mathf.Min(N, -q + N);
            for (int r = r1; r <= r2; r++)
            {
                int s = -q - r;

                Hex hexCheck = new Hex(q, r, s);
                GameObject tileOpacity = Utilities.GetHexMatrixValue(hexMatrixFill, N, hexCheck);
                if (tileOpacity)
                {
                    // Fill tiles fade to alpha 150/255, about 0.59, over 0.1 s, column by column:
                    // q = -4 starts at once, q = 4 after 0.56 s.
                    tileOpacity.GetComponent<SpriteRenderer>().DOFade(150f/255f, 0.1f).SetDelay((q + N) * 0.07f);
                }
            }
        }
        // Returns the start delay of the last column, 2 × 4 × 0.07 = 0.56 s; its fade runs 0.1 s
        // beyond that.
        return 2 * N * 0.07f;
    }
    //
    public void FadeInAllBoard()
    {
        for (int q = -N; q <= N; q++)
        {
            int r1 = Mathf.Max(-N, -q - N);
            int r2 = Mathf.Min(N, -q + N);
            for (int r = r1; r <= r2; r++)
            {
                int s = -q - r;

                Hex hexCheck = new Hex(q, r, s);
                GameObject tileOpacity = Utilities.GetHexMatrixValue(hexMatrixFill, N, hexCheck);
                if (tileOpacity)
                {
                    // Setting white restores full alpha at once and also drops any tint on the
                    // sprite.
                    tileOpacity.GetComponent<SpriteRenderer>().color = Color.white;
                }
            }
        }
    }
    #endregion
}

/*
 * Builds one draggable puzzle piece from pooled tile objects laid out by an integer shape grid,
 * and keeps that shape grid and the tile grid in step as the piece rotates. RandomBlock must run
 * first, because it creates matrix and renderMatrix, which every other method reads. Tiles are
 * children of the block and are centered on its origin. Rotation turns the parent transform,
 * RotateBy90 rearranges both grids, and ResetRotationChilds sets each tile upright again. Tint,
 * sorting order, smile faces and skin are applied by walking the tile grid, and OnDestroy detaches
 * the tiles still attached.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Block : MonoBehaviour {
    /// <summary>
    /// Starts true and is set to true again in Awake. UpdateCanFillStatus repaints only when the
    /// value changes, so a first call with true does nothing.
    /// </summary>
    public bool canFillStatus = true;
    public Color color;
    public int shapeIndex;
    /// <summary>
    /// Shape grid parallel to matrix, where a cell value of 1 or more means a tile. It keeps the
    /// same size and orientation as matrix through every rotation.
    /// </summary>
    public int[,] renderMatrix;
    /// <summary>
    /// Tile objects indexed [column, row], with the row index growing downward. Cells whose shape
    /// value is below 1 stay null.
    /// </summary>
    public GameObject[,] matrix;
    public float blockWidth;
    public float blockHeight;
    public Vector3 posInBlockList;
    public Vector3 topLeftIndex;
    public Button rotateButtonPrefab;
    public Button rotateButton;
    public UnityEngine.Events.UnityAction rotateButtonAction;
    public GameObject tilePrefab;
    /// <summary>
    /// Total clockwise turn in degrees. RotateBy90 keeps it to 0, 90, 180 or 270.
    /// </summary>
    public int rotateDegree = 0;

    public Vector2 getMatrixSize(){
        return new Vector2(matrix.GetLength(0), matrix.GetLength(1));
    }

    void Awake(){
        canFillStatus = true;
    }

	void Start () {
		
	}

    public void UpdateCanFillStatus(bool canFill){
        if (canFill == canFillStatus){
            return;
        }

        canFillStatus = canFill;

        for (int i = 0; i < matrix.GetLength(0); i++){
            for (int j = 0; j < matrix.GetLength(1); j++){
                if (matrix[i, j] != null){
                    // Blocks that cannot be placed are dimmed to 60 percent gray. White leaves the
                    // sprite's own colors.
                    matrix[i, j].GetComponent<SpriteRenderer>().color = canFill ? Color.white : new Color(0.6f, 0.6f, 0.6f);
                }
            }
        }

    }

    /// <summary>
    /// A non-null shapeMatrix is used as given, with shapeIdx as its index. With null,
    /// BlockRandomData picks a shape, a small one when isSmall is true, and writes shapeIndex
    /// through the out parameter.
    /// </summary>
    public void RandomBlock(bool isSmall, int[,] shapeMatrix, int shapeIdx)
    {
        int[,] shape = null;
        if (shapeMatrix != null)
        {
            this.shapeIndex = shapeIdx;
            shape = shapeMatrix;
        }
        else
        {
            shape = BlockRandomData.GetRandomShapeData(isSmall, out this.shapeIndex);
        }
        this.renderMatrix = shape;

        this.matrix = new GameObject[shape.GetLength(0), shape.GetLength(1)];
        this.blockWidth = this.matrix.GetLength(0) * Board.tileWidth;
        this.blockHeight = this.matrix.GetLength(1) * Board.tileHeight;

        // Tiles are centered on the block origin. With 3 columns of width 1, initX is -1.5 and
        // tile centers fall at x = -1, 0 and 1. Rows step downward from the top edge.
        float initX = -this.blockWidth / 2;
        float initY = this.blockHeight / 2;
        for (int i = 0; i < this.matrix.GetLength(0); i++)
        {
            for (int j = 0; j < this.matrix.GetLength(1); j++)
            {
                if (shape[i, j] >= 1)
                {
                    Vector3 pos = new Vector3(initX + Board.tileWidth / 2 + Board.tileWidth * i, initY - Board.tileHeight / 2 - Board.tileWidth * j);
                    GameObject tile = ObjectPooler.SharedInstance.GetPooledObject(ObjectPooler.OBJ_ID.TILE);
                    tile.GetComponent<Tile>().Reset();
                    tile.SetActive(true);
                    ThemeModeController.SetTileDesign(tile, this.shapeIndex);
                    tile.name = "Block Tile " + i + " - " + j;
                    tile.transform.parent = this.gameObject.transform;
                    tile.transform.localPosition = pos;
                    tile.transform.localScale = Vector3.one * Board.tileScale;
                    tile.GetComponent<Tile>().shapeIndex = this.shapeIndex;
                    this.matrix[i, j] = tile;
                }
            }
        }
        // The collider is at least six tiles on each side, so even a small block offers a large
        // area to grab.
        this.GetComponent<BoxCollider>().size = new Vector3(Mathf.Max(blockWidth, Board.tileWidth * 6), Mathf.Max(blockHeight, Board.tileWidth * 6), 0);
    }

    /// <summary>
    /// Rotates the shape clockwise and returns the new total angle, which the caller tweens the
    /// transform to. Tile local positions are not touched, so the parent's rotation places them.
    /// </summary>
    public float RotateBy90(){
        this.rotateDegree += 90;
        if (this.rotateDegree == 360){
            this.rotateDegree = 0;
        }
        int a = matrix.GetLength(0);
        int b = matrix.GetLength(1);
        GameObject[,] rotateBy90 = new GameObject[b, a];
        int[,] rotateRender = new int[b, a];
        this.blockWidth = rotateBy90.GetLength(0) * Board.tileWidth;
        this.blockHeight = rotateBy90.GetLength(1) * Board.tileHeight;

        for (int i = 0; i < rotateBy90.GetLength(0); i++)
        {
            for (int j = 0; j < rotateBy90.GetLength(1); j++)
            {
                // A grid of a columns by b rows becomes b by a, and new cell (i, j) takes old cell
                // (j, b-1-i). For a 3x2 shape, new [0,0] is old [0,1]: the bottom-left cell
                // becomes the top-left one, which is a clockwise turn.
                rotateBy90[i, j] = matrix[j, b - 1 - i];
                rotateRender[i, j] = renderMatrix[j, b - 1 - i];
            }
        }
        this.matrix = rotateBy90;
        this.renderMatrix = rotateRender;
        this.GetComponent<BoxCollider>().size = new Vector3(Mathf.Max(blockWidth, Board.tileWidth * 5), Mathf.Max(blockHeight, Board.tileWidth * 5), 0);
        return this.rotateDegree;
    }

    /// <summary>
    /// Sets each tile's world rotation to identity, so its sprite stays upright while the parent
    /// block stays rotated.
    /// </summary>
    public void ResetRotationChilds(float rotateDegree){
        for (int i = 0; i < matrix.GetLength(0); i++){
            for (int j = 0; j < matrix.GetLength(1); j++){
                if (matrix[i, j]){
                    matrix[i, j].transform.rotation = Quaternion.Euler(Vector3.zero);
                }
            }
        }
    }

    public static GameObject[,] GetRotateBy90Matrix(GameObject[,] currentMatrix){
        int a = currentMatrix.GetLength(0);
        int b = currentMatrix.GetLength(1);
        GameObject[,] rotateBy90 = new GameObject[b, a];

        for (int i = 0; i < rotateBy90.GetLength(0); i++){
            for (int j = 0; j < rotateBy90.GetLength(1); j++){
                rotateBy90[i, j] = currentMatrix[j, b - 1 - i];
            }
        }
        return rotateBy90;
    }

    /// <summary>
    /// Counts the tiles, that is, the shape cells with value 1 or more. An L of four cells scores
    /// 4.
    /// </summary>
    public int GetPointScrored()
    {
        int curPoint = 0;

        for (int i = 0; i < matrix.GetLength(0); i++)
        {
            for (int j = 0; j < matrix.GetLength(1); j++)
            {
                if (matrix[i, j]) curPoint++;
            }
        }

        return curPoint;
    }

    public void UpdateSkin()
    {
        for (int i = 0; i < matrix.GetLength(0); i++)
        {
            for (int j = 0; j < matrix.GetLength(1); j++)
            {
                GameObject tile = matrix[i, j];
                if (tile)
                {
                    Tile tileScript = tile.GetComponent<Tile>();
                    ThemeModeController.SetTileDesign(tile, tileScript.shapeIndex);
                }
            }
        }
    }

    /// <summary>
    /// Pulses the scale to 10 percent above blockHintScale and back, twice (0.8 s in all), rests
    /// 0.5 s and repeats forever.
    /// </summary>
    public void RunHintAnimation(Vector3 blockHintScale)
    {
        Sequence hb = DOTween.Sequence();
        hb.Append(this.gameObject.transform.DOScale(blockHintScale * 1.1f, 0.2f).SetEase(Ease.Linear));
        hb.Append(this.gameObject.transform.DOScale(blockHintScale, 0.2f).SetEase(Ease.Linear));
        hb.Append(this.gameObject.transform.DOScale(blockHintScale * 1.1f, 0.2f).SetEase(Ease.Linear));
        hb.Append(this.gameObject.transform.DOScale(blockHintScale, 0.2f).SetEase(Ease.Linear));
        hb.AppendInterval(0.5f);
        hb.SetLoops(-1);

        // The id lets StopRunHintAnimation kill the loop. That kill stops every tween tagged
        // HintScale, not only this block's.
        hb.stringId = "HintScale";

        hb.Play();
    }

    public void StopRunHintAnimation(Vector3 blockHintScale)
    {
        DOTween.Kill("HintScale");
        this.gameObject.transform.localScale = blockHintScale;
    }

    /// <summary>
    /// World rectangle of the top-left cell, taking the transform position as the block center. A
    /// block at (0,0) with 3x2 tiles of size 1 gives x = -1.5 and y = 1 - 1 = 0, so Rect(-1.5, 0,
    /// 1, 1).
    /// </summary>
    public Rect getTopLeftTileRect()
    {
        return new Rect(this.transform.position.x - this.blockWidth / 2, this.transform.position.y + this.blockHeight / 2 - Board.tileHeight, Board.tileWidth, Board.tileHeight);
    }

    /// <summary>
    /// Every child must carry a SpriteRenderer. Order 99 draws the dragged tiles above lower orders
    /// on the same sorting layer.
    /// </summary>
    public void SetChildDragState()
    {
        //to dragging state
        foreach (Transform child in this.transform)
        {
            child.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 99;
        }
    }

    public void SetChildNormalState()
    {
        //to normal state
        foreach (Transform trans in this.transform)
        {
            trans.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 0;
        }
    }
	
	void Update () {
    }

    /// <summary>
    /// Returns false only for a completely filled square, since turning it changes nothing. Any
    /// non-square shape, or a square with an empty cell, counts as rotatable.
    /// </summary>
    public bool CheckBlockCanRotate()
    {
        if (matrix.GetLength(0) != matrix.GetLength(1)) return true;
        for (int i = 0; i < matrix.GetLength(0); i++)
        {
            for (int j = 0; j < matrix.GetLength(1); j++)
            {
                if (matrix[i, j] == null) return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Each entry of rows picks a first index of matrix and marks every tile along the second
    /// index; cols does the reverse. Both arrays must be non-null here, and their indices must lie
    /// inside the grid.
    /// </summary>
    public void AddSmileFacesToRowsAndCols(int[] rows, int[] cols)
    {
        foreach (int r in rows)
        {
            for (int j = 0; j < matrix.GetLength(1); j++)
            {
                GameObject tile = matrix[r, j];
                if (tile == null) continue;
                Tile mTile = tile.GetComponent<Tile>();
                mTile.AddSmileFace();
            }
        }
        foreach (int c in cols)
        {
            for (int i = 0; i < matrix.GetLength(0); i++)
            {
                GameObject tile = matrix[i, c];
                if (tile == null) continue;
                Tile mTile = tile.GetComponent<Tile>();
                mTile.AddSmileFace();
            }
        }
    }

    /// <summary>
    /// Walks the grid the same way as AddSmileFacesToRowsAndCols, but either array may be null and
    /// is then skipped.
    /// </summary>
    public void RemoveSmileFacesInRowsAndCols(int[] rows, int[] cols)
    {
        if (rows != null)
        {
            foreach (int r in rows)
            {
                for (int j = 0; j < matrix.GetLength(1); j++)
                {
                    GameObject tile = matrix[r, j];
                    if (tile == null) continue;
                    Tile mTile = tile.GetComponent<Tile>();
                    mTile.RemoveSmileFace();
                }
            }
        }

        if (cols != null)
        {
            foreach (int c in cols)
            {
                for (int i = 0; i < matrix.GetLength(0); i++)
                {
                    GameObject tile = matrix[i, c];
                    if (tile == null) continue;
                    Tile mTile = tile.GetComponent<Tile>();
                    mTile.RemoveSmileFace();
                }
            }
        }
    }

    /// <summary>
    /// Tiles still parented to this block are detached and deactivated so they are not destroyed
    /// along with it. Tiles already moved under another parent are left alone.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < matrix.GetLength(0); i++)
        {
            for (int j = 0; j < matrix.GetLength(1); j++)
            {
                if (matrix[i, j] != null)
                {
                    if (matrix[i, j].transform.parent == this.transform)
                    {
                        matrix[i,j].transform.SetParent(null);
                        matrix[i, j].SetActive(false);
                    }
                    
                }
            }
        }
    }
}

/*
 * Keeps a 5 by 5 grid of placed tiles for one tutorial step. A block may only be dropped so that
 * its top row sits on the middle row, or, when checkRow is false, so that its left column sits on
 * the middle column. The drop cell is worked out from the world position of the block's first tile
 * relative to the top-left background tile. The checks then test bounds and empty cells.
 * SetSelectedBlock writes the tiles in, IsCleared reports when the middle line is full, and
 * ClearBoard animates the placed tiles away.
 */
using UnityEngine;
using DG.Tweening;

public class TutorialBoard : MonoBehaviour {

    private int matrixWidth = 5;
    private int matrixHeight = 5;
    public bool checkRow = true;

    private int midIndex = 2;
    public static float tileSize = 0.648f;
    /// <summary>
    /// Indexed as [row, column] and created in Start, so the checks below need Start to have run
    /// first.
    /// </summary>
    public GameObject[,] matrixFill;

    public GameObject border;
    public GameObject topLeftBgrTile;

    void Start() {
        matrixFill = new GameObject[matrixWidth, matrixHeight];
    }

    void Update() {

    }

    /// <summary>
    /// Returns false for any index off the grid, so callers need no separate bounds check.
    /// </summary>
    public bool CheckTileIsEmpty(int i, int j) {
        return i >= 0 && i < matrixFill.GetLength(0)
            && j >= 0 && j < matrixFill.GetLength(1)
            && matrixFill[i, j] == null;
    }

    public bool CheckBlockIsValid(GameObject block, bool highlight) {
        return CheckBlockCanFillInBoard(block);
    }

    public bool CheckBlockCanFillInBoard(GameObject block) {
        if (block == null) { return false; }
        Vector2 topLeftIndex = GetTopLeftIndexOfBlock(block);

        return CheckBlockCanFillInBoardWithIndex(block, topLeftIndex);
    }

    public bool CheckBlockCanFillInBoardWithIndex(GameObject block, Vector2 topLeftIndex) {
        if (block == null) { return false; }
        TutorialBlock blockComponent = block.GetComponent<TutorialBlock>();
        return CheckBlockCanFillInBoardWithIndex(blockComponent.matrix, topLeftIndex);
    }

    /// <summary>
    /// The index vector holds the row in x and the column in y, matching how GetTopLeftIndexOfBlock
    /// builds it.
    /// </summary>
    public bool CheckBlockCanFillInBoardWithIndex(GameObject[,] blockMatrix, Vector2 topLeftIndex) {

        if (checkRow) {
            if (topLeftIndex.x != midIndex) { return false; }
        } else {
            if (topLeftIndex.y != midIndex) { return false; }
        }

        int I = (int)topLeftIndex.x;
        int J = (int)topLeftIndex.y;

        // Rejects drops whose top-left cell is off the grid or whose block would run past the
        // right or bottom edge. For example, a 1 by 3 block at row 2, column 3 would end at column
        // 5 and fail.
        if (I < 0 || I >= matrixFill.GetLength(0) || J < 0 || J >= matrixFill.GetLength(1)
            || I + blockMatrix.GetLength(0) - 1 >= matrixFill.GetLength(0)
            || J + blockMatrix.GetLength(1) - 1 >= matrixFill.GetLength(1)) {
            return false;
        }

        bool matrixValid = true;
        for (int i = 0; i < blockMatrix.GetLength(0); i++) {
            for (int j = 0; j < blockMatrix.GetLength(1); j++) {

                // Empty cells of the block matrix are null and need no room on the board.
                if (blockMatrix[i, j]) {

                    int _i = (int)topLeftIndex.x + i;
                    int _j = (int)topLeftIndex.y + j;

                    if (CheckTileIsEmpty(_i, _j) == false) {
                        matrixValid = false;
                        // break leaves only the inner loop, but matrixValid is already false, so
                        // the result stands.
                        break;
                    }
                }
            }
        }

        return matrixValid;
    }

    public int SetSelectedBlock(GameObject block) {
        int score = 0;

        // Tiles are placed only if the same check used while dragging still passes; the returned
        // score is 0 in both cases.
        if (CheckBlockCanFillInBoard(block)) {

            TutorialBlock blockComponent = block.GetComponent<TutorialBlock>();

            Vector2 topLeftIndex = GetTopLeftIndexOfBlock(block);
            for (int i = 0; i < blockComponent.matrix.GetLength(0); i++) {
                for (int j = 0; j < blockComponent.matrix.GetLength(1); j++) {

                    GameObject tile = blockComponent.matrix[i, j];

                    if (tile) {

                        int _i = (int)topLeftIndex.x + i;
                        int _j = (int)topLeftIndex.y + j;

                        SetTileSelected(tile, _i, _j);

                    }
                }
            }

            
        }

        return score;
    }

    public void SetTileSelected(GameObject tile, int i, int j) {

        if (i >= 0 && i < matrixFill.GetLength(0)
            && j >= 0 && j < matrixFill.GetLength(1)) {

            // Records the tile, moves it under the board and snaps it to the cell centre, so later
            // empty checks see the cell as occupied.
            matrixFill[i, j] = tile;
            //Set Block at index (i, j)
            tile.transform.parent = gameObject.transform;
            tile.transform.position = GetPosition(i, j);

            Utilities.Log(i + "-" + j);
        }

    }

    public Vector3 GetPosition(int i, int j) {
        // Columns grow to the right and rows grow downward from the top-left background tile, one
        // tileSize apart.
        Vector3 deltaVect = new Vector3(j * tileSize, -i * tileSize);
        GameObject topLeftTileBgr = topLeftBgrTile;
        Vector3 vect = new Vector3(topLeftTileBgr.transform.position.x, topLeftTileBgr.transform.position.y);

        return deltaVect + vect;
    }

    public Vector2 GetTopLeftIndexOfBlock(GameObject block) {
        // matrix[0,0] must hold a tile, because its position marks where the block is.
        Vector3 blockDefaultTilepos = block.GetComponent<TutorialBlock>().matrix[0, 0].transform.position;

        GameObject topLeftBgr = topLeftBgrTile;
        // topLeftBgrTile is treated as the centre of cell (0,0), so half a tile is taken off to
        // reach its top-left corner.
        Vector3 topLeftBgrTilePos = new Vector3(topLeftBgr.transform.position.x - tileSize / 2, topLeftBgr.transform.position.y + tileSize / 2);
        Vector3 deltaVect = blockDefaultTilepos - topLeftBgrTilePos;

        // For example, a first tile 1.0 to the right of that corner and 1.4 below it gives J =
        // floor(1.0 / 0.648) = 1 and I = floor(1.4 / 0.648) = 2.
        int J = Mathf.FloorToInt(deltaVect.x / tileSize);
        int I = Mathf.FloorToInt(-deltaVect.y / tileSize);

        return new Vector2(I, J);  
    }

    //Check if board is full and need to clean
    public bool IsCleared() {

        // Only the middle row or the middle column is tested, which matches the line that
        // placement is restricted to.
        if (checkRow) {
            for (int i = 0; i < matrixFill.GetLength(1); i++) {
                if (matrixFill[midIndex, i] == null) {
                    return false;
                }
            }
        } else {
            for (int i = 0; i < matrixFill.GetLength(0); i++) {
                if (matrixFill[i, midIndex] == null) {
                    return false;
                }
            }
        }
        

        return true;
    }

    public void ClearBoard()
    {
        AudioManager.PlaySound(AudioManager.Instance().collapseLevel1_2[0]);
        for (int i = 0; i < matrixFill.GetLength(0); i++) {
            for (int j = 0; j < matrixFill.GetLength(1); j++) {

                //move to clear effect
                if (matrixFill[i, j]) {

                    if (VersionConfig.WOOD_FALL) {
                        //Go to FALL effect
                        Rigidbody2D body = matrixFill[i, j].GetComponent<Rigidbody2D>();
                        // Only tiles that are not yet simulated get the impulse, so a tile is
                        // launched once even if clearing runs again.
                        if (body.simulated == false) {
                            body.simulated = true;
                            // Each tile gets a random sideways push from -100 to 99 and an upward
                            // push from 300 to 399, both multiplied by 12, plus a random spin from
                            // 150 to 199.
                            body.AddForce(new Vector2(Random.Range(-100, 100), Random.Range(300, 400)) * 12);
                            body.AddTorque(Random.Range(150, 200));
                        }
                    } else {

                        //Go to scale by
                        matrixFill[i, j].transform.DOScale(Vector3.zero, 0.3f);
                    }
                }
            }
        }
    }
}

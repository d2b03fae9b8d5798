/*
 * Holds a tutorial piece's cells as a grid and switches their draw order by setting every child's
 * sprite sorting order: 99 while dragged, 0 normally and -1 once placed on the board.
 */
using UnityEngine;

public class TutorialBlock : MonoBehaviour
{
    public int nRow = 1;
    public int nCol = 1;
    public GameObject[,] matrix;
    public GameObject[] row0;
    public GameObject[] row1;
    public GameObject[] row2;

	// Use this for initialization
	void Start () 
    {
        // Start copies the first nCol items of each of the first nRow row arrays, so nRow may be
        // at most 3 and nCol at most each used row's length; with nRow 2 and nCol 3, row0 and row1
        // give three items each and row2 is ignored.
        GameObject[][] arrayObject = new GameObject[][] { row0, row1, row2 };
        matrix = new GameObject[nRow, nCol];
        for (int i = 0; i < matrix.GetLength(0); i++)
        {
            for (int j = 0; j < matrix.GetLength(1); j++)
            {
                matrix[i, j] = arrayObject[i][j];
            }
        }
	}

    public void SetChildDragState()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 99;
        }
    }

    public void SetChildNormalState()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 0;
        }
    }

    public void SetChildOnBoardState()
    {
        foreach (Transform child in transform)
        {
            child.gameObject.GetComponent<SpriteRenderer>().sortingOrder = -1;
        }
    }

	// Update is called once per frame
	void Update () 
    {
	    
	}
}

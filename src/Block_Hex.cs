/*
 * Builds one hex piece from a BlockInfo. It spawns a tile for each hex point, centres the tiles on
 * the piece's origin, sizes a collider around them and stores each tile in hexMatrix under its hex
 * coordinate. RotateBy60 rotates the BlockInfo points and re-keys the same tile objects while the
 * whole transform turns, so hexMatrix keeps matching the current points. BlockInfo and its
 * subclasses hold the shape data: N sets the coordinate range, and each constructor applies a
 * random number of 60-degree turns. RandomBlock must run before the other methods, since they read
 * blockInfo, hexMatrix or tileCenter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BlockHex : MonoBehaviour
{
    public Color color;

    public int[,] renderMatrix;
    /// <summary>
    /// Square grid with side 2N+1 that holds the tile object at each hex point, filled through
    /// Utilities.SetHexMatrixValue.
    /// </summary>
    public GameObject[,] hexMatrix;

    /// <summary>
    /// Nominal size derived from N alone; realBlockWidth and realBlockHeight hold the measured size
    /// of the tiles actually present.
    /// </summary>
    public float blockWidth;
    public float blockHeight;
    public float realBlockWidth;
    public float realBlockHeight;


    public Vector3 posInBlockList;
    public GameObject tilePrefab;
    public bool canFillStatus = true;

    public BlockInfo blockInfo; //luu shape co the random
    Layout hexLayout;

    public GameObject testTile;
    GameObject tileCenter;

    public int shapeIndex;


    /// <summary>
    /// Angle applied to the transform so far, kept between 0 and 300 in steps of 60.
    /// </summary>
    int rotateDegree;

    public Button rotateButtonPrefab;
    public Button rotateButton;
    public UnityEngine.Events.UnityAction rotateButtonAction;

    /// <summary>
    /// Midpoint of the tiles' bounding box before centring; every tile and the centre marker are
    /// shifted back by it.
    /// </summary>
    float xDiv2;
    float yDiv2;
    public Vector2 getMatrixSize()
    {
        return Vector2.zero;
    }

    void Awake()
    {
        canFillStatus = true;
    }

    void Start()
    {
    }

    /// <summary>
    /// Uses info as given when it is not null, otherwise a random one, drawn from the small set
    /// when isSmall is set. Tiles are built first and then centred.
    /// </summary>
    public void RandomBlock(bool isSmall, BlockInfo info)
    {
        if (info != null)
        {
            this.blockInfo = info;
        }
        else
        {
            this.blockInfo = HexBlockRandomData.GetRandomBlockInfo(isSmall);
        }
        this.shapeIndex = this.blockInfo.shapeIndex;

        int N = blockInfo.N;
        hexMatrix = new GameObject[2 * N + 1, 2 * N + 1];
        float scale = BoardHex.tileHeight/2.3f;
        Vector3 size = new Vector3(scale, scale);
        hexLayout = new Layout(Layout.pointy, size, new Vector3(0f, 0f, 0));

        float tileHeight = BoardHex.tileHeight;
        // A pointy-top hex is sqrt(3)/2 as wide as it is tall, so tileHeight 1 gives tileWidth
        // about 0.866.
        float tileWidth = tileHeight * Mathf.Sqrt(3) / 2;

        // With N=1 the nominal block is 3 tile heights tall and 3 tile widths wide.
        this.blockHeight = (2 * N + 1) * tileHeight;
        this.blockWidth = (2 * N + 1) * tileWidth;

        float maxX = float.MinValue;
        float maxY = float.MinValue;
        float minX = float.MaxValue;
        float minY = float.MaxValue;



        foreach (Hex h in blockInfo.points)
        {
            Vector3 posPoint = Layout.HexToPixel(hexLayout, h);
            GameObject tile = Instantiate(tilePrefab, posPoint, gameObject.transform.rotation);
            tile.name="Block Tile "+ h.q+"\t"+h.r+"\t"+h.s;
            ThemeModeController.SetTileDesign(tile, blockInfo.shapeIndex);
            tile.GetComponent<TileHex>().shapeIndex = this.blockInfo.shapeIndex;
            tile.transform.parent = gameObject.transform;
            tile.transform.localScale = Vector3.one * BoardHex.tileScale;
            tile.transform.localPosition = posPoint;
            Utilities.SetHexMatrixValue(hexMatrix, N, h, tile);

            // Each tile counts as a tileWidth by tileHeight box around its centre, and the min and
            // max over all tiles give the piece's bounds. A single tile at the origin with
            // tileHeight 1 spans x from -0.433 to 0.433 and y from -0.5 to 0.5.
            Vector3 topLeft = new Vector3(posPoint.x - tileWidth / 2, posPoint.y - tileHeight / 2);
            Vector3 bottomRight = new Vector3(posPoint.x + tileWidth / 2, posPoint.y + tileHeight / 2);
            if (topLeft.x < minX)
            {
                minX = topLeft.x;
            }
            if (topLeft.y < minY)
            {
                minY = topLeft.y;
            }

            if (bottomRight.x > maxX)
            {
                maxX = bottomRight.x;
            }
            if (bottomRight.y > maxY)
            {
                maxY = bottomRight.y;
            }
        }
        
        // Box midpoint: x running from -1 to 2 gives xDiv2 = 0.5.
        xDiv2 = minX + Mathf.Abs(minX - maxX) / 2;
        yDiv2 = minY + Mathf.Abs(minY - maxY) / 2;
        this.realBlockWidth = Mathf.Abs(maxX - minX);
        this.realBlockHeight = Mathf.Abs(maxY - minY);

        foreach (Hex h in blockInfo.points)
        {
            GameObject tile = Utilities.GetHexMatrixValue(hexMatrix, N, h);
            tile.transform.position -= new Vector3(xDiv2, yDiv2);
        }

        // Invisible marker at the same offset as the tiles; getCenter reads its position after the
        // piece has moved or turned.
        GameObject centerTile = Instantiate(tilePrefab, Vector3.zero, gameObject.transform.rotation);
        centerTile.GetComponent<SpriteRenderer>().sortingOrder = 99;
        ThemeModeController.SetTileDesign(centerTile, 0);
        centerTile.transform.parent = gameObject.transform;
        centerTile.transform.position -= new Vector3(xDiv2, yDiv2);
        centerTile.GetComponent<SpriteRenderer>().color = Color.clear;
        centerTile.transform.localScale = Vector3.one * BoardHex.tileScale;
        tileCenter = centerTile;
        float pointLine = 1;
        // Minimum collider size equals a one-ring piece. With tileHeight 1 the length is
        // 3*0.75+0.25 = 2.5 and the width 3*0.866, about 2.6, so smaller pieces still get a
        // collider that large.
        float itemLength = (2 * pointLine + 1) * tileHeight * 0.75f + tileHeight*0.25f;
        float itemWidth = (2 * pointLine + 1) * tileWidth;
        GetComponent<BoxCollider>().size = new Vector3(Mathf.Max(realBlockWidth, itemWidth), Mathf.Max(realBlockHeight, itemLength), 0);



    }

    /// <summary>
    /// Each call turns the piece 60 degrees; the returned angle cycles 60, 120 ... 300, 0.
    /// </summary>
    public int RotateBy60()
    {
        rotateDegree += 60;
        if (rotateDegree == 360)
        {
            rotateDegree = 0;
        }

        int N =  blockInfo.N;
        // Tiles are collected in point order, then the points rotate in place index for index, so
        // tile k is re-keyed to the rotated coordinate of point k without moving any GameObject.
        ArrayList listTmp = new ArrayList();
        foreach(Hex h in blockInfo.points)
        {
            listTmp.Add(Utilities.GetHexMatrixValue(hexMatrix, N, h));
            Utilities.SetHexMatrixValue(hexMatrix, N, h, null);
        }

        blockInfo.Rotate60();
        int count = 0;
        foreach (Hex h in blockInfo.points)
        {
            GameObject t = (GameObject)listTmp[count];
            Utilities.SetHexMatrixValue(hexMatrix, N, h, t);
            count++;
        }

        // The visible turn comes from rotating the whole transform by the negated angle over 0.1
        // seconds; the tiles keep their local positions.
        gameObject.transform.DORotate(new Vector3(0, 0, -rotateDegree), 0.1f);
		return rotateDegree;
    }

    public Vector3 getCenter()
    {
        return tileCenter.transform.position;  
    }

    /// <summary>
    /// The score is the tile count, which BlockListHex.GetBiggestBlock uses to pick the largest
    /// piece.
    /// </summary>
    public int getPointScrored()
    {
        return blockInfo.points.Length;
    }

    public void UpdateSkin()
    {

        int N = blockInfo.N;
        foreach (Hex h in blockInfo.points)
        {
            GameObject tile = Utilities.GetHexMatrixValue(hexMatrix, N, h);
            if (tile)
            {
                // Each tile keeps its own shapeIndex, so the design is reapplied tile by tile.
                ThemeModeController.SetTileDesign(tile, tile.GetComponent<TileHex>().shapeIndex);
            }
        }
    }

    public void RunHintAnimation(Vector3 blockHintScale)
    {

        // Pulses to 110% and back twice, 0.2 seconds per step, then waits 0.5 seconds; one
        // 1.3-second cycle repeats until stopped.
        Sequence sequence = DOTween.Sequence();
        sequence.Append(gameObject.transform.DOScale(blockHintScale*1.1f,0.2f).SetEase(Ease.Linear));
        sequence.Append(gameObject.transform.DOScale(blockHintScale,0.2f).SetEase(Ease.Linear));

        sequence.Append(gameObject.transform.DOScale(blockHintScale*1.1f,0.2f).SetEase(Ease.Linear));
        sequence.Append(gameObject.transform.DOScale(blockHintScale,0.2f).SetEase(Ease.Linear));

        sequence.AppendInterval(0.5f);

        sequence.SetLoops(-1);
        sequence.stringId = "HintScale";
        sequence.Play();
    }

    public void StopRunHintAnimation(Vector3 blockHintScale)
    {
        // Kills every tween tagged HintScale, not only this piece's, then restores the given
        // scale.
        DOTween.Kill("HintScale");
        gameObject.transform.localScale = blockHintScale;
    }
	public void SetChildDragState()
	{
		// Every child, the invisible centre marker included, needs a SpriteRenderer or this
		// throws.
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

    public Rect getTopLeftTileRect()
    {
        // Rect for the top-left cell of the nominal box. With position (0,0), N 1 and tileHeight
        // 1, x is -1.299 and y is 0.5, and the rect is one tile wide and one tile tall.
        return new Rect(transform.position.x - blockWidth / 2, transform.position.y + blockHeight / 2 - (BoardHex.tileHeight), BoardHex.tileWidth, BoardHex.tileHeight);
    }


    public bool CheckBlockCanRotate()
    {
        // Only a single-tile piece in a one-ring grid counts as non-rotatable, since turning it
        // changes nothing.
        if(blockInfo.N == 1 && blockInfo.points.Length == 1)
        {
            return false;
        }
        return true;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateCanFillStatus(bool canFill)
    {
        // An unchanged status returns early, so tiles are not recoloured on every call.
        if (canFill == canFillStatus)
        {
            return;
        }


        canFillStatus = canFill;
        int N = this.blockInfo.N;
		foreach (Hex h in blockInfo.points)
		{
			GameObject tile = Utilities.GetHexMatrixValue(hexMatrix, N, h);
			if (tile != null)
			{
				// Fillable pieces show their tiles in white, the others in 60% grey; the centre
				// marker is not touched and stays clear.
				tile.GetComponent<SpriteRenderer>().color = canFill ? Color.white : new Color(0.6f, 0.6f, 0.6f);
			}
		}


 
    }
}

/// <summary>
/// Four tiles around the origin with the origin itself empty; every coordinate stays within one
/// ring.
/// </summary>
public class BlockC : BlockInfo
{
    public BlockC()
    {
        N = 1;
        points = new Hex[]
        {
            new Hex(0,1,-1),
            new Hex(-1,0,1),
            new Hex(-1,1,0),
            new Hex(1,0,-1)
        };

        RandomRotation();
    }
}

public class BlockI : BlockInfo
{
    public BlockI()
    {
        // N is 2 because this straight piece reaches two steps from the origin, as in (1,-2,1).
        N = 2;
        points = new Hex[]
        {
            new Hex(1,-2,1),
            new Hex(0,-1,1),
            new Hex(-1,0,1),
            new Hex(-2,1,1)
        };

        RandomRotation();
    }
}

/// <summary>
/// Shape data: hex points in cube coordinates whose q+r+s is 0, with N setting the ring size that
/// hexMatrix must cover.
/// </summary>
public class BlockInfo
{
    public int N;
    public Hex[] points;

    public int shapeIndex; //index in color list

    public BlockInfo()
    {
    }

    public void RandomRotation()
    {
        // Random.Range with ints excludes the upper bound, so a piece gets 0 to 5 turns and any of
        // the six orientations is possible.
        int numRotation = Random.Range(0, 6);
        for (int i = 1; i <= numRotation; i++)
        {
            this.Rotate60();
        }
    }

    public void Rotate60()
    {
        points = GetRotate60Points(points);
    }

    public static Hex[] GetRotate60Points(Hex[] listPoints)
    {
        List<Hex> newList = new List<Hex>();
        foreach (Hex h in listPoints)
        {
            // (q,r,s) becomes (-s,-q,-r), so (0,1,-1) maps to (1,0,-1); order and count are kept
            // and the sum stays zero.
            newList.Add(new Hex(-h.s, -h.q, -h.r));
        }
        return newList.ToArray();
    }

}

public class BlockL : BlockInfo
{
    public BlockL()
    {
        N = 1;
        points = new Hex[]
        {
            new Hex(0,0,0),
            new Hex(0,1,-1),
            new Hex(-1,1,0),
            new Hex(0,-1,1)
        };

        RandomRotation();
    }
}

public class BlockLF : BlockInfo
{
    public BlockLF()
    {
        N = 1;
        points = new Hex[]
        {
            new Hex(0,0,0),
            new Hex(0,1,-1),
            new Hex(-1,0,1),
            new Hex(0,-1,1)
        };

        RandomRotation();
    }
}

public class BlockOne : BlockInfo
{
    /// <summary>
    /// Rotating (0,0,0) yields itself, so the random turn leaves this piece unchanged.
    /// </summary>
    public BlockOne()
    {
        N = 1;
        points = new Hex[]
        {
            new Hex(0,0,0)
        };

        RandomRotation();
    }
}

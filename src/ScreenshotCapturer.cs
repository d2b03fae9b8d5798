/*
 * Builds a share image of the current game: it lays the score, mode badge, duration, pending
 * blocks and board out in front of a capture camera, renders them, saves a centred crop as a PNG
 * and then puts the blocks and board back. LayoutAndCapture picks the square or hex variant by
 * which game controller exists. Both variants run the same sequence: fill the text fields, move
 * and shrink the pieces, call Capture, then restore the positions and scales. Capture renders the
 * camera, copies pixels out of the RawImage's render texture, writes the PNG and returns its path.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ScreenshotCapturer : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance, so other code can reach the capturer
    /// without a reference.
    /// </summary>
    public static ScreenshotCapturer instance;

    // Camera used to capture image
    public Camera myCamera;
    
    public RawImage rawImage;
    
    /// <summary>
    /// Size in pixels of the crop taken from the centre of the render texture, which is also the
    /// size of the saved PNG.
    /// </summary>
    public int width = 800;
    public int height = 418;

    /// <summary>
    /// Target slots for the pending blocks, indexed in the same order as the controller's block
    /// list.
    /// </summary>
    public GameObject[] posBlocks;
    public GameObject posBoard;

    public Text textScore;
    public Text textHashtag;
    public SpriteRenderer spModeName;
    public Text textDuration;

    /// <summary>
    /// Indexed by the game mode's integer value, so its order must follow the mode enum.
    /// </summary>
    public Sprite[] modeNameSprites;

    private void Awake()
    {
        ScreenshotCapturer.instance = this;
    }

    void Start()
    {
    }

    public string LayoutAndCapture()
    {
        // A square GameController takes priority; otherwise the hex controller is assumed to
        // exist.
        if (GameController.instance)
        {
            return LayoutAndCaptureSquare();
        }
        
        return LayoutAndCaptureHex();
    }

    public string LayoutAndCaptureSquare()
    {
        GameController gameController = GameController.instance;

        textScore.text = gameController.pointsScored.ToString();

        if (spModeName)
        {
            // Hidden first so that the DoubleCross mode, which has no badge sprite, leaves it
            // hidden.
            spModeName.gameObject.SetActive(false);
            if (GameController.gameMode != GameController.GameMode.DoubleCross) //in doublecross share social is disabled so no need to worry
            {
                spModeName.gameObject.SetActive(true);
                spModeName.sprite = modeNameSprites[(int)GameController.gameMode];
            }
        }

        if (textDuration)
        {
            int timeInSeconds = gameController.duration;
            // Minutes and seconds, each padded to two digits; for example 125 seconds gives
            // "02:05".
            textDuration.text = String.Format("{0:D2}:{1:D2}", timeInSeconds / 60, timeInSeconds % 60);
        }

        // Build Blocks
        System.Collections.ArrayList blockList;
        blockList = gameController.blockListMono.listBlocks;

        // The counter advances even for null entries, so each block keeps the slot matching its
        // list index.
        int i = 0;
        Vector3 originalScaleBlock = Vector3.one;
        foreach (GameObject blockObj in blockList)
        {
            if (blockObj)
            {
                GameObject parentBlock = blockObj;
                Block block = parentBlock.GetComponent<Block>();

                // Draws every block as placeable so the image does not show greyed-out pieces.
                block.UpdateCanFillStatus(true);

                parentBlock.transform.position = posBlocks[i].transform.position;
                // Only one scale value is kept, the last non-null block's, and it is the value
                // applied to every block on restore.
                originalScaleBlock = parentBlock.transform.localScale;
                parentBlock.transform.localScale = Vector3.one * 0.35f;
            }
            i++;
        }

        //Build Board
        gameController.boardMono.FadeInAllBoard();


        Vector3 originalPosBoard = gameController.board.transform.position;
        Vector3 originalScaleBoard = gameController.board.transform.localScale;

        // The board is shrunk and moved onto the posBoard anchor only while the capture runs; its
        // original transform is saved above.
        float boardScale = 0.72f;
        gameController.board.transform.localScale = Vector3.one * boardScale;
        gameController.board.transform.position = posBoard.transform.position;

        // Must run after all layout changes and before the restore below, or the image would show
        // the in-game positions.
        string str = Capture();
        
        // rest 
        blockList = gameController.blockListMono.listBlocks;
        for (int k = 0; k < blockList.Count; k++)
        {
            GameObject parentBlock = (GameObject)blockList[k];
            if (parentBlock)
            {
                Block block = parentBlock.GetComponent<Block>();
                // Each block returns to the position it holds in the block list.
                parentBlock.transform.position = block.posInBlockList;
                parentBlock.transform.localScale = originalScaleBlock;
            }
        }

        gameController.board.transform.position = originalPosBoard;
        gameController.board.transform.localScale = originalScaleBoard;

        return str;
    }

    public string LayoutAndCaptureHex()
    {
        GameControllerHex gameController = GameControllerHex.instance;

        textScore.text = gameController.pointsScored.ToString();

        // Unlike the square variant, this assumes the badge and duration fields are assigned and
        // every mode has a sprite.
        spModeName.sprite = modeNameSprites[(int) GameControllerHex.gameMode];

        int timeInSeconds = gameController.duration;
        textDuration.text = String.Format("{0:D2}:{1:D2}", timeInSeconds / 60, timeInSeconds % 60);

        // Build Blocks
        System.Collections.ArrayList blockList;
        blockList = gameController.blockList.GetComponent<BlockListHex>().listBlocks;

        int i = 0;
        Vector3 originalScaleBlock = Vector3.one;
        foreach (GameObject blockObj in blockList)
        {
            if (blockObj)
            {
                GameObject parentBlock = blockObj;
                BlockHex block = parentBlock.GetComponent<BlockHex>();

                block.UpdateCanFillStatus(true);

                parentBlock.transform.position = posBlocks[i].transform.position;
                originalScaleBlock = parentBlock.transform.localScale;
                // Hex blocks are drawn at 0.45 instead of the 0.35 used for square blocks.
                parentBlock.transform.localScale = Vector3.one * 0.45f;
            }
            i++;
        }


        Vector3 originalPosBoard = gameController.board.transform.position;
        Vector3 originalScaleBoard = gameController.board.transform.localScale;

        float boardScale = 0.72f;
        gameController.board.transform.localScale = Vector3.one * boardScale;
        gameController.board.transform.position = posBoard.transform.position;

        string str = Capture();
        
        Debug.Log(str);

        // rest 
        blockList = gameController.blockList.GetComponent<BlockListHex>().listBlocks;
        for (int k = 0; k < blockList.Count; k++)
        {
            GameObject parentBlock = (GameObject)blockList[k];
            if (parentBlock)
            {
                BlockHex block = parentBlock.GetComponent<BlockHex>();
                parentBlock.transform.position = block.posInBlockList;
                parentBlock.transform.localScale = originalScaleBlock;
            }
        }

        gameController.board.transform.position = originalPosBoard;
        gameController.board.transform.localScale = originalScaleBoard;

        return str;
    }

    public void SaveTextureAsPNG(Texture2D _texture, string _fullPath)
    {
        byte[] _bytes = _texture.EncodeToPNG();
        File.WriteAllBytes(_fullPath, _bytes);
        // Size is reported in whole kilobytes through integer division; for example 5000 bytes
        // logs as 4Kb.
        Utilities.Log(_bytes.Length / 1024 + "Kb was saved as: " + _fullPath);
    }

    public string Capture()
    {
        // Forces the camera to render now, so the capture reflects the layout made in the same
        // frame.
        myCamera.Render();
        // The RawImage texture is expected to be a RenderTexture; the "as" cast yields null for
        // any other texture type.
        RenderTexture rt = rawImage.texture as RenderTexture;
        Texture2D result = Texture2DGetRenderTexture(rt);
        // Always the same file name, so each capture overwrites the previous screenshot.
        string str = Path.Combine(Application.persistentDataPath, string.Format("{0}{1}", "screenshot", ".png"));
        SaveTextureAsPNG(result, str);
        // The CPU-side copy is only needed until the PNG is written, so it is released right away.
        Destroy(result);

        return str;
    }

    private Texture2D Texture2DGetRenderTexture(RenderTexture rt)
    {
        // ReadPixels reads from the active render texture, so this must be set first.
        RenderTexture.active = rt;
        Texture2D texture2D = new Texture2D(width, height);
        // Reads a width by height rectangle centred in the render texture; for a 1024x600 texture
        // and an 800x418 crop, the origin is (112, 91).
        texture2D.ReadPixels(new Rect((rt.width - width) * 1f / 2f, (rt.height - height) * 1f / 2f, width, height), 0, 0);
        // Apply uploads the read pixels to the texture before it is encoded.
        texture2D.Apply();
        return texture2D;
    }
}

/*
 * Keeps the row of pieces the player picks from. It tops the row up to numRandomBlocks, spaces the
 * pieces evenly across the camera width and refills whenever a piece is removed, reset or swapped.
 * RandomBlocks does the layout: RemoveBlock and Reset take entries out of listBlocks and then call
 * it, and it re-places every piece, not just the new ones. In CanRotate mode each slot gets a
 * rotate button, taken by slot index from GameControllerHex.instance.buttonRotates. Each BlockHex
 * keeps that button and its click listener so later calls can unhook it, and hint tweens are found
 * again by their string ids.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class BlockListHex : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can reach the row; the last instance to wake replaces any
    /// earlier one.
    /// </summary>
    public static BlockListHex instance;
    /// <summary>
    /// Holds the piece GameObjects in slot order; a piece's index decides both its screen slot and
    /// which rotate button it gets.
    /// </summary>
    public ArrayList listBlocks;
    private float maxHeight;
    private float scale;
    private float blockListHeight;
    public GameObject blockPrefab;
    public GameObject tilePrefab;
    public Button[] buttonRotates;
    bool renderedButton;
    /// <summary>
    /// RandomBlocks relies on Start having run, because listBlocks, blockListHeight and the
    /// Hard-mode count of 2 are all set there.
    /// </summary>
    private int numRandomBlocks = 3;
    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (GameControllerHex.gameMode == GameController.GameMode.Hard)
        {
            numRandomBlocks = 2;
        }
        if (listBlocks == null)
        {
            listBlocks = new ArrayList();
        }

        RectTransform rt = GetComponent<RectTransform>();
        blockListHeight = rt.rect.size.y;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Returns the piece with the most tiles; on a tie the earlier piece is kept, and an empty list
    /// gives null.
    /// </summary>
    public BlockHex GetBiggestBlock()
    {
        int maxPointScored = 0;
        BlockHex maxBlock = null;
        foreach (GameObject block in listBlocks)
        {
            BlockHex b = block.GetComponent<BlockHex>();
            int pointScored = b.getPointScrored();
            if (pointScored > maxPointScored)
            {
                maxBlock = b;
                maxPointScored = pointScored;
            }
        }
        return maxBlock;
    }

    public void UpdateSkin()
    {
        foreach (GameObject go in listBlocks)
        {
            // Skips entries whose objects have already been destroyed.
            if (go)
            {
                BlockHex c = go.GetComponent<BlockHex>();
                c.UpdateSkin();
            }

        }
    }

    /// <summary>
    /// With listBlockData, every entry is built as given, even if that overfills the row; with
    /// null, only enough random pieces are made to reach numRandomBlocks. A full row returns at
    /// once, without the sound.
    /// </summary>
    public void RandomBlocks(BlockDataHex[] listBlockData)
    {
        if (listBlocks.Count == numRandomBlocks)
        {
            return;
        }

        // sound new block
        AudioManager.PlaySound(AudioManager.Instance().newBlocks);


        // Fits a piece five tiles tall into the panel height; a 200-unit panel with tileHeight 50
        // gives maxHeight 250 and scale 0.8.
        maxHeight = BoardHex.tileHeight * 5;
        scale = blockListHeight / maxHeight;

        Bounds cameraSize = Utilities.OrthographicBounds();
        float width = cameraSize.size.x;

        // Width of one slot; a camera 6 units wide with 3 pieces gives 2-unit slots.
        float changeX = width / (numRandomBlocks * 1.0f);

        int numBlockAdded = numRandomBlocks - listBlocks.Count;
        if(listBlockData != null)
        {
            for (int i = 0; i < listBlockData.Length; i++)
            {
                Vector3 newBlockPos = new Vector3();


                // New pieces start one and a half camera widths to the right in local space, and
                // the move tween below slides them into place.
                newBlockPos.x = width*1.5f;

                newBlockPos.y = 0;

                GameObject newBlock = Instantiate(blockPrefab);

                BlockHex bl = newBlock.GetComponent<BlockHex>();

                BlockInfo bi = new BlockInfo();
                bi.N = listBlockData[i].N;
                bi.points = listBlockData[i].points;
                bi.shapeIndex = listBlockData[i].blockColor;

                bl.RandomBlock(false,bi);

                newBlock.transform.parent = gameObject.transform;
                newBlock.transform.position = transform.TransformPoint(newBlockPos);

                listBlocks.Add(newBlock);
    
            }

        }
        else
        {

            for (int i = 0; i < numBlockAdded; i++)
            {
                Vector3 newBlockPos = new Vector3();
                newBlockPos.x = width * 1.5f;

                newBlockPos.y = 0;

                GameObject newBlock = Instantiate(blockPrefab);

                newBlock.GetComponent<BlockHex>().RandomBlock(false,null);

                newBlock.transform.parent = gameObject.transform;
                newBlock.transform.position = transform.TransformPoint(newBlockPos);

                listBlocks.Add(newBlock);
            }


        }



        // Every piece, old or new, is re-placed here, so removing one shifts the rest into lower
        // slots.
        int count = 0;

        foreach (GameObject newBlock in listBlocks)
        {
            BlockHex bl = newBlock.GetComponent<BlockHex>();

            var newBlockPos = new Vector3();
            // Slot centres are measured from the left edge: with width 6 and changeX 2, counts 0,
            // 1 and 2 give x = -2, 0 and 2.
            newBlockPos.x = changeX * (count+0.5f) - width / 2;

            newBlockPos.y = 0;
            // add button

            if (GameControllerHex.gameMode == GameController.GameMode.CanRotate)
            {
                Vector3 localButtonPos = newBlockPos;
                localButtonPos.y = 0;
                if(!VersionConfig.NEW_ROTATE)
                {
                    localButtonPos.y = -blockListHeight/2;
                }
                // The button is a UI element, so the local slot point is turned into world space
                // and then into screen space.
                Vector3 buttonPos = Camera.main.WorldToScreenPoint(transform.TransformPoint(localButtonPos));
                Button button = GameControllerHex.instance.buttonRotates[count];
                button.enabled = true;
                button.transform.position = buttonPos;
                if(!VersionConfig.NEW_ROTATE)
                {
                    button.gameObject.SetActive(true);
                    // The old listener hangs on the piece's previous button, which after a shift
                    // belongs to another slot, so it is removed before the new one is added.
                    if(bl.rotateButtonAction != null)
                    {
                        bl.rotateButton.onClick.RemoveListener(bl.rotateButtonAction);
                        bl.rotateButtonAction = null;
                    }
                    GameObject blockParam = newBlock;
                    // The delegate is stored in rotateButtonAction because RemoveListener needs
                    // the same instance to unhook it.
                    UnityEngine.Events.UnityAction ua = () => { RotateBlock(blockParam); };
                    button.onClick.AddListener(ua);
                    bl.rotateButtonAction = ua;
                }
              
                bl.rotateButton = button;
            }

            bl.posInBlockList = transform.TransformPoint(newBlockPos);
            // Scale changes at once, while the position tweens over 0.3 seconds to posInBlockList,
            // the slot in world space.
            newBlock.transform.localScale = Vector3.one * scale;
            newBlock.transform.DOMove(bl.posInBlockList, 0.3f);
            count++;
        }

		if (!renderedButton)
		{
			renderedButton = true;
        }
    }

    /// <summary>
    /// Single-tile pieces are ignored; for others the hint is turned off before the piece turns.
    /// </summary>
    public void RotateBlock(GameObject block)
    {
        BlockHex bl = block.GetComponent<BlockHex>();
        if (bl.CheckBlockCanRotate())
        {
            AudioManager.PlaySound(AudioManager.Instance().buttonClicked);
            GameControllerHex.instance.DisableBlockHint();
            bl.RotateBy60();
        }
    }

    public void RemoveBlock(GameObject block)
    {
        // The piece leaves the list before Destroy and the refill, so the relayout in RandomBlocks
        // never sees it.
        listBlocks.Remove(block);

        //remove button
        if (!VersionConfig.NEW_ROTATE && GameControllerHex.gameMode == GameController.GameMode.CanRotate)
        {
            BlockHex bl = block.GetComponent<BlockHex>();
            if (bl.rotateButton)
            {
                bl.rotateButton.enabled = false;
                bl.rotateButton.onClick.RemoveListener(bl.rotateButtonAction);
                bl.rotateButtonAction = null;
            }


        }

        // RandomBlocks(null) tops the row back up and slides the remaining pieces into their
        // slots.
        Destroy(block);
        RandomBlocks(null);
    }

    /// <summary>
    /// The block must be in listBlocks, because IndexOf gives -1 otherwise and the indexed
    /// assignment throws. The small piece appears where the old one sits and takes over its slot,
    /// target position and rotate button.
    /// </summary>
    public void ReplaceBlockWithSmallBlock(GameObject block)
    {
        var blockPos = block.transform.position;
        var blockIndex = listBlocks.IndexOf(block);


        GameObject newBlock = Instantiate(blockPrefab);

        newBlock.GetComponent<BlockHex>().RandomBlock(true,null);

        newBlock.transform.parent = gameObject.transform;
        newBlock.transform.position = blockPos;
        newBlock.transform.localScale = Vector3.one * scale;

        BlockHex oldBlock = block.GetComponent<BlockHex>();

        listBlocks[blockIndex] = newBlock;

        Vector3 posMove = block.GetComponent<BlockHex>().posInBlockList;

        Destroy(block);

        BlockHex newBlockScript = newBlock.GetComponent<BlockHex>();
        newBlockScript.posInBlockList = posMove;
        newBlockScript.rotateButton = oldBlock.rotateButton;
        // The listener is rebuilt because the old one was bound to the piece being destroyed.
        if(!VersionConfig.NEW_ROTATE && oldBlock.rotateButtonAction != null)
        {
            oldBlock.rotateButton.onClick.RemoveListener(oldBlock.rotateButtonAction);
            UnityEngine.Events.UnityAction ua = () => { RotateBlock(newBlock); };
            newBlockScript.rotateButtonAction = ua;
            newBlockScript.rotateButton.onClick.AddListener(ua);
            oldBlock.rotateButtonAction = null;
        }

        // This move takes a full second, unlike the 0.3 seconds in RandomBlocks.
        newBlock.transform.DOMove(posMove, 1);
    }

    public void ShowRotateHintDelay(float delay)
    {
        // Invoke calls only methods without parameters.
        Invoke("ShowRotateHintCanFill", delay);
    }

    /// <summary>
    /// Lets Invoke reach ShowRotateHint with its default of only fillable pieces.
    /// </summary>
    void ShowRotateHintCanFill()
    {
        ShowRotateHint();
    }
    public void ShowRotateHint(bool onlyCanFill = true)
    {
        foreach (GameObject block in listBlocks)
        {
            BlockHex bl = block.GetComponent<BlockHex>();
            if (bl.CheckBlockCanRotate())
            {
                if (!onlyCanFill || bl.canFillStatus)
                {
                    Button button = bl.rotateButton;
                    // A button that is already spinning ends the whole method, so pieces later in
                    // the list get no hint on this call.
                    if(DOTween.IsTweening(button.transform))
                    {
                        return;
                    }
                    button.gameObject.SetActive(true);
                    // Alpha starts at zero so the fade sequence begins from invisible.
                    button.image.color = new Color(1, 1, 1, 0);
                    button.transform.DORotate(-new Vector3(0, 0, 360), 3, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1).stringId = "HintRotate";


                    // One fade cycle lasts 5 seconds (0.5 in, 2 shown, 0.5 out, 2 hidden) and
                    // repeats forever.
                    Sequence sequence = DOTween.Sequence();
                    sequence.Append(button.image.DOFade(1, 0.5f));
                    sequence.AppendInterval(2);
                    sequence.Append(button.image.DOFade(0, 0.5f));
                    sequence.AppendInterval(2);
                    sequence.SetLoops(-1);
                    sequence.stringId = "HintFade";
                    sequence.Play();
                }
            }
        }
    }

    public void HideRotateHint()
    {
        // Killing by id stops these tweens on every button that carries them at once.
        DOTween.Kill("HintRotate");
        DOTween.Kill("HintFade");
        foreach (GameObject block in listBlocks)
        {
            BlockHex bl = block.GetComponent<BlockHex>();
            if(bl.CheckBlockCanRotate())
            {
                Button button = bl.rotateButton;
                // Only rotatable pieces are touched, the same ones that could have shown a hint.
                button.gameObject.SetActive(false);
            }
        }
    }

    //reset, restart
    public void Reset()
    {

        //remove listener
        for (int i = 0; i < listBlocks.Count; i++)
        {
            GameObject block = (GameObject)listBlocks[i];
            BlockHex bl = block.GetComponent<BlockHex>();
            // Both checks are needed: outside CanRotate mode no button is stored, and with
            // NEW_ROTATE no listener is stored.
            if(bl.rotateButton != null && bl.rotateButtonAction != null)
             {
                bl.rotateButton.onClick.RemoveListener(bl.rotateButtonAction);
             }
            Destroy(block);
        }
        // After clearing, RandomBlocks builds a complete fresh row.
        listBlocks.Clear();
        RandomBlocks(null);

    }

    /// <summary>
    /// Counts pieces whose canFillStatus is set, as last passed to UpdateCanFillStatus.
    /// </summary>
    public int NumBlockCanFill()
    {
        int res = 0;
        foreach(object o in listBlocks)
        {
            if(((GameObject)o).GetComponent<BlockHex>().canFillStatus)
            {
                res++;
            }
        }

        return res;
    }
}

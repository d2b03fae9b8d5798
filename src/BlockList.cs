/*
 * Keeps the tray of up to three pieces the player picks from. RandomBlocks creates Block objects
 * from saved data or random shapes, parents them to the tray and scales them to its height. It
 * then tweens every piece, old and new, into an equal-width slot by its position in listBlocks, so
 * list order is slot order. In CanRotate mode it also gives each block the rotate button of its
 * slot, and in the old rotate layout a click listener. RemoveBlock, ReplaceBlockWithSmallBlock and
 * Reset update the list and move or drop listeners before destroying blocks. The hint methods
 * animate those buttons through shared DOTween string ids.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BlockList : MonoBehaviour {
    /// <summary>
    /// Block GameObjects in slot order. Every loop casts the entries to GameObject.
    /// </summary>
    public ArrayList listBlocks;
    /// <summary>
    /// Piece height, in world units, that exactly fills the tray height. scale is tray height
    /// divided by this.
    /// </summary>
    private float maxHeight;
    private float scale;
    private float blockListHeight;
    public GameObject blockPrefab;
    private int numRandomBlocks = 3;
    public GameObject tilePrefab;
    private bool renderedButton = false;
    public Button[] buttonRotates;
    private string hintRotateID = "HintRotate";
    private string hintFadeID = "HintFade";
    public GameObject[] blockContainers;

    void Awake()
    {
        if (listBlocks == null)
        {
            listBlocks = new ArrayList();
        }
        RectTransform rectTransform = this.GetComponent<RectTransform>();
        this.blockListHeight = rectTransform.rect.size.y;

        Utilities.OrthographicBounds();
        float blockListWidth = rectTransform.rect.size.x;

        float slotWidth = blockListWidth / (numRandomBlocks * 1.0f);

        if (blockContainers != null){
            for (int i = 0; i < blockContainers.Length; i++){
                if (blockContainers[i] != null){
                    // Containers sit at slot centers. With a tray 3 wide, slotWidth is 1, and i =
                    // 0, 1, 2 gives x = -1, 0 and 1.
                    blockContainers[i].transform.localPosition = new Vector3(slotWidth * (i + 0.5f) - blockListWidth / 2, -0.05f, 0);
                }
            }
        }
    }

    void Start () {
	}
	
	void Update () {
		
	}

    /// <summary>
    /// A strictly greater count is needed to win, so the earliest block wins ties. Returns null
    /// when the list is empty.
    /// </summary>
    public Block GetBiggestBlock()
    {
        int curScored = 0;
        Block returnBlock = null;
        foreach (GameObject block in this.listBlocks)
        {
            Block blockMono = block.GetComponent<Block>();
            int tmpScored = blockMono.GetPointScrored();
            if (tmpScored > curScored)
            {
                returnBlock = blockMono;
                curScored = tmpScored;
            }
        }
        return returnBlock;
    }

    public void UpdateSkin()
    {
        foreach (GameObject block in this.listBlocks)
        {
            if (block)
            {
                Block blockMono = block.GetComponent<Block>();
                blockMono.UpdateSkin();
            }
        }
    }

    /// <summary>
    /// Returns false when no refill happens. Normal modes refill only once the tray is empty, while
    /// Hard and DoubleCross top it up whenever fewer than three remain.
    /// </summary>
    public bool RandomBlocks(BlockData[] listBlockData){
        if (GameController.gameMode != GameController.GameMode.Hard && GameController.gameMode != GameController.GameMode.DoubleCross)
        {
            if (this.listBlocks.Count > 0) return false;
        }
        else
        {
            if (this.listBlocks.Count == numRandomBlocks) return false;
        }

        AudioManager.PlaySound(AudioManager.Instance().newBlocks);

        if (GameController.gameMode == GameController.GameMode.DoubleCross){
            this.maxHeight = Board.tileHeight * 5.5f;
        }
        else{
            this.maxHeight = Board.tileHeight * 6.5f;
        }
        // With tiles 0.5 high and a tray 3.25 high outside DoubleCross, maxHeight is 3.25 and
        // scale is 1.
        this.scale = this.blockListHeight / this.maxHeight;
        float blockListWidth = this.GetComponent<RectTransform>().rect.size.x;
        float slotWidth = blockListWidth / (numRandomBlocks * 1.0f);
        Board boardScript = GameController.instance.board.GetComponent<Board>();
        // In normal modes the list is empty at this point, so numberRandom is 3 and the slot
        // picked by specialBlock is always created.
        int numberRandom = numRandomBlocks - listBlocks.Count;
        int specialBlock = UnityEngine.Random.Range(0, numRandomBlocks);
        if (listBlockData != null){
            // Saved data makes one block per entry, however many the tray holds. Each entry's
            // blockColor is passed as the shape index.
            for (int i = 0; i < listBlockData.Length; i++){
                Vector3 pos = new Vector3();
                // New blocks start one and a half tray widths to the right in local space and
                // slide in during the layout loop below.
                pos.x = blockListWidth * 1.5f;
                GameObject block = Instantiate(blockPrefab);
                Block blockScript = block.GetComponent<Block>();
                blockScript.RandomBlock(false, listBlockData[i].matrix, listBlockData[i].blockColor);
                // In the first tutorial step every block except the second is dimmed.
                if (GameController.instance.isTutorial && GameController.instance.stepTutorial == 0 && i != 1){
                    blockScript.UpdateCanFillStatus(false);
                }
                block.transform.parent = this.gameObject.transform;
                pos.y = 0;
                block.transform.localPosition = pos;
                this.listBlocks.Add(block);
            }
        }
        else{
            for (int i = 0; i < numberRandom; i++){
                Vector3 pos = new Vector3();
                pos.x = blockListWidth * 1.5f;
                GameObject block = Instantiate(blockPrefab);
                Block blockScript = block.GetComponent<Block>();
                // In normal modes, and when CheckGameOver returns null, the special slot tries up
                // to ten random normal shapes for one that CheckMatrixCanFillInBoard accepts. On
                // the eleventh pass it takes a small shape without checking.
                if (GameController.gameMode != GameController.GameMode.Hard && GameController.gameMode != GameController.GameMode.DoubleCross && i == specialBlock && boardScript.CheckGameOver() == null){
                    int tryCount = 0;
                    int[,] tmpMatrix = null;
                    int shapeIdx;
                    while (true){
                        if (tryCount == 10){
                            tmpMatrix = BlockRandomData.GetRandomShapeData(true, out shapeIdx);
                            blockScript.RandomBlock(false, tmpMatrix, shapeIdx);
                            break;
                        }
                        tmpMatrix = BlockRandomData.GetRandomShapeData(false, out shapeIdx);
                        if (boardScript.CheckMatrixCanFillInBoard(tmpMatrix)){
                            blockScript.RandomBlock(false, tmpMatrix, shapeIdx);
                            break;
                        }
                        tryCount++;
                    }
                    
                }
                else{
                    blockScript.RandomBlock(false, null, 0);
                }
                
                block.transform.parent = this.gameObject.transform;
                pos.y = 0;
                block.transform.localPosition = pos;
                this.listBlocks.Add(block);
            }
        }
        
        //per Block
        int blockIndex = 0;
        // Lays out all blocks, not only the new ones, so blocks left after a removal are
        // re-slotted by list order.
        foreach (GameObject block in this.listBlocks)
        {
            Block blockSript = block.GetComponent<Block>();
            Vector3 pos = new Vector3();
            pos.x = slotWidth * (blockIndex + 0.5f) - blockListWidth / 2;
            pos.y = 0;

            if (GameController.gameMode == GameController.GameMode.CanRotate)
            {
                Vector3 buttonPosLocal = pos;
                buttonPosLocal.y = 0;
                if (!VersionConfig.NEW_ROTATE)
                {
                    buttonPosLocal.y = -blockListHeight / 2;
                }
                
                // The button is a UI element, so the slot's world point goes through the main
                // camera into screen coordinates. In the old layout it sits at the tray's bottom
                // edge.
                buttonPosLocal = Camera.main.WorldToScreenPoint(this.transform.TransformPoint(buttonPosLocal));
                Button buttonRotate = GameController.instance.buttonRotates[blockIndex];
                buttonRotate.enabled = true;
                buttonRotate.transform.position = buttonPosLocal;
                if (!VersionConfig.NEW_ROTATE){
                    buttonRotate.gameObject.SetActive(true);
                    // The listener comes off the block's previous button before the block gets
                    // this slot's button. Otherwise the old slot's button would still rotate this
                    // block.
                    if (blockSript.rotateButtonAction != null){
                        blockSript.rotateButton.onClick.RemoveListener(blockSript.rotateButtonAction);
                        blockSript.rotateButtonAction = null;
                    }
                    GameObject blockParam = block;
                    UnityEngine.Events.UnityAction newAction = delegate
                    {
                        RotateBlock(blockParam);
                    };
                    buttonRotate.onClick.AddListener(newAction);
                    blockSript.rotateButtonAction = newAction;
                    // A completely filled square cannot rotate, so its button is disabled.
                    buttonRotate.interactable = blockSript.CheckBlockCanRotate();
                }
                blockSript.rotateButton = buttonRotate;
            }
            blockSript.posInBlockList = this.transform.TransformPoint(pos);
            block.transform.localScale = Vector3.one * scale;
            block.transform.DOMove(blockSript.posInBlockList, 0.3f);
            blockIndex++;
        }
        if (!this.renderedButton)
        {
            this.renderedButton = !this.renderedButton;
        }
        return true;
    }

    /// <summary>
    /// Does nothing for blocks that cannot rotate. isRunningEffect stays true through the 0.1 s
    /// tween and is cleared in its completion callback.
    /// </summary>
    public void RotateBlock(GameObject block){
        Block blockMono = block.GetComponent<Block>();
        if (blockMono.CheckBlockCanRotate())
        {
            GameController.instance.isRunningEffect = true;
            AudioManager.PlaySound(AudioManager.Instance().buttonClicked);

            GameController.instance.DisableBlockHint();

            // The grids are rotated before the tween starts, so shape checks already see the new
            // orientation while the block is still turning.
            float degree = blockMono.RotateBy90();

            // DORotate aims at an absolute angle: after three clicks degree is 270 and z goes to
            // -270, and after a fourth click it goes back to 0.
            block.transform.DORotate(new Vector3(0,0, -degree), 0.1f).OnComplete(delegate
            {
                blockMono.ResetRotationChilds(degree);
                GameController.instance.isRunningEffect = false;
            });
        }
    }

    private void RotateBlockReal(GameObject block){
        GameController.instance.isRunningEffect = false;
    }

    /// <summary>
    /// Returns what RandomBlocks returns: true only when this removal set off a refill. In normal
    /// modes that happens after the third block is taken.
    /// </summary>
    public bool RemoveBlock(GameObject block)
    {
        this.listBlocks.Remove(block);
        Block blockScript = block.GetComponent<Block>();
        if (!VersionConfig.NEW_ROTATE && GameController.gameMode == GameController.GameMode.CanRotate && blockScript.rotateButton)
        {
            blockScript.rotateButton.enabled = false;
            blockScript.rotateButton.onClick.RemoveListener(blockScript.rotateButtonAction);
            blockScript.rotateButtonAction = null;
        }
        // Destroy takes effect at the end of the frame, and Block.OnDestroy then detaches any
        // tiles still attached.
        Destroy(block);
        return RandomBlocks(null);
    }

    /// <summary>
    /// The block must be in listBlocks, or IndexOf gives -1 and the indexer throws. The new small
    /// block takes the same list index and slot, starts from the old block's world position and
    /// moves to the slot over 0.7 s.
    /// </summary>
    public void ReplaceBlockWithSmallBlock(GameObject block)
    {
        Vector3 blockPos = block.transform.position;
        int index = listBlocks.IndexOf(block);
        GameObject newBlock = Instantiate(blockPrefab, blockPos, this.gameObject.transform.rotation);
        Block newBlockScript = newBlock.GetComponent<Block>();
        
        newBlockScript.RandomBlock(true, null, 0);

        newBlock.transform.parent = this.gameObject.transform;
        newBlock.transform.localScale = Vector3.one * this.scale;

        listBlocks[index] = newBlock;

        Block oldBlockScript = block.GetComponent<Block>();
        Vector3 posInBlockList = oldBlockScript.posInBlockList;
        Destroy(block);
        newBlockScript.posInBlockList = posInBlockList;

        newBlockScript.rotateButton = oldBlockScript.rotateButton;
        // A listener moves from the old block to the new one only in the old rotate layout. The
        // new delegate targets newBlock.
        if (!VersionConfig.NEW_ROTATE && oldBlockScript.rotateButtonAction != null)
        {
            oldBlockScript.rotateButton.onClick.RemoveListener(oldBlockScript.rotateButtonAction);
            UnityEngine.Events.UnityAction newAction = delegate
            {
                RotateBlock(newBlock);
            };
            newBlockScript.rotateButtonAction = newAction;
            newBlockScript.rotateButton.onClick.AddListener(newAction);
            oldBlockScript.rotateButtonAction = null;
        }
        
        
        newBlock.transform.DOMove(posInBlockList, 0.7f);

    }

    public void ShowRotateHintDelay(float delay)
    {
        // Invoke calls only methods without parameters, so the delayed hint goes through
        // ShowRotateHintCanFill: only blocks that can be filled are hinted.
        this.Invoke("ShowRotateHintCanFill", delay);
    }

    void ShowRotateHintCanFill()
    {
        ShowRotateHint();
    }

    /// <summary>
    /// For each rotatable block, and only fillable ones when onlyCanFill is true, the button spins
    /// one turn every 3 s. It also loops a 5 s fade: 0.5 s in, 2 s shown, 0.5 s out, 2 s hidden.
    /// </summary>
    public void ShowRotateHint(bool onlyCanFill = true){
        foreach (GameObject block in this.listBlocks){
            Block blockScript = block.GetComponent<Block>();
            if (blockScript.CheckBlockCanRotate()){
                if (onlyCanFill){
                    if (!blockScript.canFillStatus){
                        continue;
                    }
                }
                Button rotateButton = blockScript.rotateButton;
                // A button that is already tweening means hints are running. The method then
                // returns without touching the remaining blocks, so repeated calls do not stack
                // tweens.
                if (DOTween.IsTweening(rotateButton.transform)){
                    return;
                }
                rotateButton.gameObject.SetActive(true);
                // The button starts fully transparent so the first fade brings it in.
                rotateButton.image.color = new Color(1, 1, 1, 0);
                rotateButton.transform.DORotate(-new Vector3(0, 0, 360), 3, RotateMode.LocalAxisAdd)
                    .SetEase(Ease.Linear)
                    .SetLoops(-1)
                    .stringId = hintRotateID;
                Sequence hb = DOTween.Sequence();
                hb.Append(rotateButton.image.DOFade(1, 0.5f));
                hb.AppendInterval(2f);
                hb.Append(rotateButton.image.DOFade(0, 0.5f));
                hb.AppendInterval(2f);
                hb.SetLoops(-1);
                hb.stringId = hintFadeID;

                hb.Play();

            }
        }
    }

    /// <summary>
    /// Kills the spin and fade of every hinted button by id, then hides the buttons of rotatable
    /// blocks. Each spin angle stays wherever it stopped.
    /// </summary>
    public void HideRotateHint()
    {
        DOTween.Kill(hintRotateID);
        DOTween.Kill(hintFadeID);
        foreach (GameObject block in this.listBlocks)
        {
            Block blockScript = block.GetComponent<Block>();
            if (blockScript.CheckBlockCanRotate())
            {
                blockScript.rotateButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Listeners come off before the blocks are destroyed. With the list cleared, RandomBlocks
    /// refills all three slots in every mode.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < listBlocks.Count; i++)
        {
            GameObject block = (GameObject)listBlocks[i];
            Block blockScript = block.GetComponent<Block>();
            if (blockScript.rotateButton != null && blockScript.rotateButtonAction != null)
            {
                blockScript.rotateButton.onClick.RemoveListener(blockScript.rotateButtonAction);
            }
            Destroy(block);
        }
        listBlocks.Clear();
        RandomBlocks(null);
    }

    /// <summary>
    /// Counts the blocks whose canFillStatus is true.
    /// </summary>
    public int NumBlockCanFill(){
        int count = 0;
        foreach (GameObject block in this.listBlocks){
            Block blockScript = block.GetComponent<Block>();
            if (blockScript.canFillStatus){
                count++;
            }
        }
        return count;
    }
}

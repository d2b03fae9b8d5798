/*
 * A hex board tile that can be turned into a bomb with a countdown. SetHaveBomb hides the tile's
 * sprite, adds the bomb prefab as a child, shows the count on its Text and subscribes the tile to
 * the "DecreaseBombCount" notification. Each notification lowers the count unless SetRemoved was
 * called. At three the count turns red with a warning, and at zero the game ends and the board
 * explodes. OnDestroy stops tweens and unsubscribes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TileHex : MonoBehaviour
{
    public int shapeIndex;
    public bool isSelected;
    public bool isHaveBomb = false;
    public int bombCount = 0;
    bool isRemoved = false;

    Text textBomb;
    GameObject bombObject;

    public SpriteRenderer sp;

    private void Awake()
    {
        sp = GetComponent<SpriteRenderer>();
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void SetHaveBomb() {
        // Default bomb: a count of 9, with sound and the rotate-in effect.
        SetHaveBomb(9, true);
    }

    public void SetHaveBomb(int bombCountVal, bool effect)
    {
        // A zero count leaves a plain tile, with no bomb object and no subscription.
        if (bombCountVal == 0) {
            return;
        }
        isHaveBomb = true;
        bombCount = bombCountVal;

        // Hides the tile's own sprite so only the bomb shows.
        GetComponent<SpriteRenderer>().enabled = false;

        bombObject = Instantiate(GameControllerHex.instance.bombPrefab);
        bombObject.transform.parent = transform;
        bombObject.transform.localScale = Vector3.one;
        bombObject.transform.localPosition = new Vector3(0, 0);
        textBomb = bombObject.GetComponent<Bomb>().textBombCount;

        textBomb.text = bombCount.ToString();

        if (effect) {
            AudioManager.PlaySound(AudioManager.Instance().bombOpen);
            bombObject.transform.DORotate(Vector3.zero, 1);
        }
        else {
            bombObject.transform.Rotate(new Vector3(0, -90, 0));
        }
        

        // A bomb placed with three or fewer starts already in warning.
        if (bombCount <= 3) {
            ShowWarning();
        }

        NotificationCenter.DefaultCenter.AddObserver(this, "DecreaseBombCount");
    }
    public void SetRemoved() { 
        isRemoved = true; 
    }
    public void DecreaseBombCount() {

        // A removed tile ignores later notifications, so its count stops changing.
        if (isRemoved) {
            return;
        }

        bombCount--;

        textBomb.text = bombCount.ToString();

        // Exact matches, so stepping from 4 to 3 shows the warning once, and game over fires only
        // when the count reaches exactly 0.
        if (bombCount == 3) {
            ShowWarning();
        }
        else if (bombCount == 0) {
            GameControllerHex.gameState = GameController.GameState.GameOver;
            // Needs a "BombWarning" child with an Animator on the bomb prefab.
            bombObject.transform.Find("BombWarning").gameObject.GetComponent<Animator>().SetBool("isExploded", true);
            GameControllerHex.instance.board.GetComponent<BoardHex>().Explose();
        }
    }
    void ShowWarning() {
        textBomb.color = Color.red;
        bombObject.transform.Find("BombWarning").gameObject.SetActive(true);
    }

    public void UpdateSortingOrder(int order)
    {
        sp.sortingOrder = order;
    }
    public void UpdateSortingLayerName(string layerName)
    {
        sp.sortingLayerName = layerName;
    }

    public void RunHintEffect()
    {
        sp.color = new Color(1f, 1f, 1f, 0.7f);
        // Loops forever between 0.7 and 0.3 alpha, until OnDestroy kills it.
        sp.DOFade(0.3f, 1f).SetLoops(-1, LoopType.Yoyo);

    }
    
    private void OnDestroy()
    {
        // Stops the endless hint fade of RunHintEffect.
        sp.DOKill();
        // Only bomb tiles subscribed, so only they unsubscribe.
        if (isHaveBomb) {

            if (NotificationCenter.DefaultCenter) {
                NotificationCenter.DefaultCenter.RemoveObserver(this, "DecreaseBombCount");
            }

            if (textBomb) {
                Destroy(textBomb);
            }
        }
        
    }
}

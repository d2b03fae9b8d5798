/*
 * Drives one board tile: its sprite and physics body cached in Awake, an optional bomb countdown,
 * a smile-face overlay, dot markers and a hint fade. A bomb tile subscribes to the
 * "DecreaseBombCount" notification; when its count reaches 0, it ends the game and triggers the
 * board explosion. Reset returns a tile to a blank state for reuse, and OnDestroy unsubscribes it
 * and stops its sprite tweens.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Tile : MonoBehaviour
{
	public Color color;
	public SmileFace smileFace;
	public GameObject smileFacePrefab;
	public int shapeIndex;
	public bool isSelected;
	public bool isHaveBomb;
	public int bombCount;
	public bool isRemoved;
	private Text textBomb;
	private GameObject bombObject;
	public int myNumDots = 0;
	private GameObject tileDots;
	public SpriteRenderer sp;
	public Rigidbody2D rb;

	/// <summary>
	/// sp and rb are cached here, before Start, because the sorting, hint and reset methods use
	/// them directly.
	/// </summary>
	private void Awake() {
		this.sp = GetComponent<SpriteRenderer>();
		this.rb = GetComponent<Rigidbody2D>();
	}

	void Start() {
	}

	// Update is called once per frame
	void Update()
	{
		
	}

	public void SetHaveBomb() {
		SetHaveBomb(9);
	}

	/// <summary>
	/// A count of 0 is ignored and leaves a plain block. Otherwise the tile's sprite is hidden and
	/// a bomb prefab is parented at its centre showing the count, already red with the warning
	/// active at 3 or less. The subscription at the end is undone by Reset and OnDestroy.
	/// </summary>
	public void SetHaveBomb(int bombCountVal, bool effect = true) {
		if (bombCountVal == 0) {
			return;
		}
		this.isHaveBomb = true;
		this.bombCount = bombCountVal;
		GetComponent<SpriteRenderer>().enabled = false;
		this.bombObject = Instantiate(GameController.instance.bombPrefab);
		GameObject bomb = this.bombObject.transform.Find("Bomb").gameObject;
		this.bombObject.transform.parent = this.transform;
		this.bombObject.transform.localScale = Vector3.one;
		this.bombObject.transform.localPosition = new Vector3(0, 0);
		this.textBomb = this.bombObject.transform.Find("Canvas").GetChild(0).GetComponent<UnityEngine.UI.Text>();
		this.textBomb.text = this.bombCount.ToString();
		// With effect, a sound plays and the bomb tweens to zero rotation over 1 second; without
		// it, a -90 degree turn about Y is applied at once.
		if (effect) {
			AudioManager.PlaySound(AudioManager.Instance().bombOpen);
			this.bombObject.transform.DORotate(Vector3.zero, 1, RotateMode.Fast);
		} else {
			this.bombObject.transform.Rotate(new Vector3(0, -90, 0));
		}
		if (this.bombCount <= 3) {
			this.textBomb.color = Color.red;
			this.bombObject.transform.Find("BombWarning").gameObject.SetActive(true);
		}
		NotificationCenter.DefaultCenter.AddObserver(this, "DecreaseBombCount");
	}

	/// <summary>
	/// The overlay is created once and then reused, sorted one above the tile so it draws on top.
	/// </summary>
	public void AddSmileFace() {
		if (this.smileFace == null) {
			GameObject smileFaceObject = Instantiate(smileFacePrefab);
			this.smileFace = smileFaceObject.GetComponent<SmileFace>();
			SpriteRenderer smileFaceSR = smileFace.GetComponent<SpriteRenderer>();
			smileFaceSR.sortingLayerName = this.sp.sortingLayerName;
			smileFaceSR.sortingOrder = this.sp.sortingOrder + 1;
			smileFace.transform.SetParent(this.transform);
			smileFace.transform.localPosition = Vector3.zero;
		}
		smileFace.StartAnimate();
		smileFace.gameObject.SetActive(true);
	}

	public void RemoveSmileFace() {
		if (smileFace) {
			smileFace.StopAnimate();
			smileFace.gameObject.SetActive(false);
		}
	}

	public void UpdateSortingOrder(int order) {
		this.sp.sortingOrder = order;
		if (this.smileFace) {
			this.smileFace.sp.sortingOrder = this.sp.sortingOrder + 1;
		}
	}

	public void UpdateSortingLayerName(string layerName) {
		this.sp.sortingLayerName = layerName;

		if (this.smileFace) {
			this.smileFace.sp.sortingLayerName = this.sp.sortingLayerName;
		}
	}

	public void SetRemoved() {
		isRemoved = true;
		if (this.smileFace) {
			this.smileFace.StopAnimate();
		}
	}

	/// <summary>
	/// Removed tiles ignore the notification. Red text and the warning switch on only when the
	/// count reaches exactly 3, e.g. going from 4 to 3. Reaching 0 sets GameOver, plays the explode
	/// animation and calls Board.Explose.
	/// </summary>
	public void DecreaseBombCount() {
		if (this.isRemoved) {
			return;
		}
		bombCount--;
		this.textBomb.text = bombCount.ToString();
		if (bombCount == 3) {
			this.textBomb.color = Color.red;
			this.bombObject.transform.Find("BombWarning").gameObject.SetActive(true);
		} else if (bombCount == 0) {
			GameController.gameState = GameController.GameState.GameOver;
			this.bombObject.transform.Find("BombWarning").gameObject.GetComponent<Animator>().SetBool("isExploded", true);
			GameController.instance.board.GetComponent<Board>().Explose();
		}
	}

	private void OnDestroy()
	{
		// Stops the endless hint fade of RunHintEffect.
		this.sp.DOKill();
		// Only bomb tiles subscribed. The DefaultCenter check covers the case where the center has
		// already been destroyed during teardown.
		if (this.isHaveBomb) {
			if (NotificationCenter.DefaultCenter)
				NotificationCenter.DefaultCenter.RemoveObserver(this, "DecreaseBombCount");
		}
	}

	public void UpdateSkinDots() {
		if (this.tileDots == null) {
			return;
		}
		for (int i = 0; i < 3; i++) {
			GameObject dot = this.tileDots.transform.GetChild(i).gameObject;
			if (dot != null) {
				UpdateSkinDot(dot);
			}
		}
	}

	private void UpdateSkinDot(GameObject dot) {
		if (VersionConfig.CHANGE_SKIN) {
			dot.GetComponent<SpriteRenderer>().color = ThemeModeController.IsDayMode() ? Color.white : Color.black;
		}
	}

	/// <summary>
	/// Dots only grow: a count at or below myNumDots just shows the container. isHex ends up true,
	/// so TileDots2 is used and only the last dot stays visible, e.g. going to 2 hides child 0 and
	/// shows child 1. A tile that is not removed then pulses to 1.05 times Board.tileScale and back
	/// over 0.2 seconds.
	/// </summary>
	public void AddDots(int numDots) {
		if (numDots == 0) {
			return;
		}

		bool isHex = false;
		isHex = true;
		if (this.tileDots == null) {
			GameObject prefab = isHex ? Resources.Load<GameObject>("Prefab/TileDots2") : Resources.Load<GameObject>("Prefab/TileDots");
			this.tileDots = GameObject.Instantiate(prefab);
			this.tileDots.transform.SetParent(this.gameObject.transform);
			this.tileDots.transform.localPosition = Vector3.zero;
			this.tileDots.transform.localScale = Vector3.one;
		}
		
		this.tileDots.gameObject.SetActive(true);
		if (numDots > myNumDots) {
			myNumDots = numDots;
			for (int i = 0; i < numDots; i++) {
				GameObject dot = this.tileDots.transform.GetChild(i).gameObject;
				dot.SetActive(false);
				if (isHex) {
					if (i == myNumDots - 1){
						dot.SetActive(true);
					}
				} else {
					UpdateSkinDot(dot);
					dot.SetActive(true);
				}
			}
			if (!this.isRemoved) {
				Vector3 scale = Vector3.one * Board.tileScale;
				this.gameObject.transform.DOScale(scale * 1.05f, 0.1f);
				this.gameObject.transform.DOScale(scale, 0.1f).SetDelay(0.1f);
			}
		}
	}

	public void RunHintEffect() {
		this.sp.color = new Color(1f, 1f, 1f, 0.7f);
		// Loops forever between 0.7 and 0.3 alpha, until OnDestroy kills it.
		this.sp.DOFade(0.3f, 1).SetLoops(-1, LoopType.Yoyo);
	}

	private void OnDisable() {
	}
	
	/// <summary>
	/// Destroys the bomb visual, stops physics, clears rotation, hides all dots, tags the tile
	/// "Destroyed" and resets its sorting to layer "Block", order 0. A bomb tile also gets its
	/// sprite back and leaves the notification list.
	/// </summary>
	public void Reset() {
		if (this.bombObject) {
			Destroy(bombObject);
		}
		if (this.rb) {
			this.rb.simulated = false;
			this.transform.rotation = Quaternion.identity;
		}

		if (this.tileDots) {
			this.tileDots.SetActive(false);
			for (int i = 0; i < myNumDots; i++) {
				this.tileDots.transform.GetChild(i).gameObject.SetActive(false);
			}
		}

		this.tag = "Destroyed";
		this.myNumDots = 0;
		this.sp.sortingLayerName = "Block";
		this.sp.sortingOrder = 0;
		if (this.isHaveBomb) {
			this.sp.enabled = true;
			if (NotificationCenter.DefaultCenter) {
				NotificationCenter.DefaultCenter.RemoveObserver(this, "DecreaseBombCount");
			}
			this.bombCount = 0;
			this.isHaveBomb = false;
		}

		this.isRemoved = false;
	}
}

/*
 * Gives a mode-select button a pressed look and fills in its score labels. Awake stores the
 * original mode-name and play-button sprites. A pointer down on an interactable button shows the
 * border and swaps in the hover sprites, and pointer up or exit puts the stored sprites back.
 * LoadData reads the best score and any saved progress for one mode from either the hex store or
 * the 1010 store.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent (typeof(Button))]
public class ButtonSelectMode : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {

    public Image imageHoverBorder;
    public Image imageModeName;
    public Sprite spriteModeNameHover;

    public Image imageButtonPlay;
    public Sprite spriteButtonPlayHover;

    public Text textScore;
    public Text textHighscore;


    private Button button;
    private Sprite spriteModeNameNormal;
    private Sprite spriteButtonPlayNormal;

    public GameController.GameMode gameMode;

    private void Awake()
    {
        // These are stored before any hover swap, so BackToNormalState always has the untouched
        // sprites to restore.
        spriteModeNameNormal = imageModeName.sprite;
        spriteButtonPlayNormal = imageButtonPlay.sprite;

        button = GetComponent<Button>();
    }

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    public void LoadData(GameController.GameMode gameMode, bool isHex)
    {

        if (isHex)
        {
            textHighscore.text = (GameData.GetSharedGamedata().GetBestScoreHex(gameMode)).ToString();

            // A null progress means there is no saved game for this mode, and then the
            // current-score label is hidden instead of showing a score.
            GameProgressHex gameProgressHex = ProgressData.GetGameProgressHex(gameMode);
            if (gameProgressHex != null)
            {
                textScore.text = "\tScore: " + gameProgressHex.pointsScored.ToString();
            } else
            {
                textScore.gameObject.SetActive(false);
            }

        }
        else
        {
            textHighscore.text = (GameData.GetSharedGamedata().GetBestScore1010(gameMode)).ToString();


            GameProgress1010 gameProgress1010 = ProgressData.GetGameProgress1010(gameMode);
            if (gameProgress1010 != null)
            {
                textScore.text = "Score: " + gameProgress1010.pointsScored.ToString();
            }
            else
            {
                textScore.gameObject.SetActive(false);
            }

        }
    }

    public void BackToNormalState() {
        imageHoverBorder.gameObject.SetActive(false);
        imageModeName.sprite = spriteModeNameNormal;
        imageButtonPlay.sprite = spriteButtonPlayNormal;
    }

    public void OnPointerDown(PointerEventData eventData)
    {

        // A non-interactable button keeps its normal look when pressed, but pointer up or exit
        // still resets it.
        if (button.interactable)
        {
            imageHoverBorder.gameObject.SetActive(true);
            imageModeName.sprite = spriteModeNameHover;
            imageButtonPlay.sprite = spriteButtonPlayHover;
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        BackToNormalState();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        BackToNormalState();
    }

    public void DisableButton() {
        // DisableButton can run before Awake has set button, so the component is looked up here
        // when it is missing.
        if (!button)
        {
            button = GetComponent<Button>();
        }

        button.interactable = false;
        // With the ColorTint transition, the Button shows its disabled tint now that it is not
        // interactable.
        button.transition = Selectable.Transition.ColorTint;
    }

}

/*
 * Runs a side panel that slides between a shown and a hidden local position when its button is
 * clicked. The choice is kept in a static flag, so every instance and later scene loads start in
 * the same state. Start applies that state without animation. The new-game variant switches itself
 * off when offline or when its first button fails to load the remote config entry. The other
 * variant continues with the base class's Start.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MoreGamesContainerFW : MoreGamesContainer
{
    /// <summary>
    /// Static, so it outlasts this object and is shared by all instances.
    /// </summary>
    public static bool isShow = true;
    public bool isNewGame = false;

    public Button buttonShowHide;
    private GameObject iconShowHide;
    public GameObject panelMain;
    /// <summary>
    /// Local x where the panel rests: 437 when shown in the new-game variant, 154 when shown
    /// otherwise, and 541 when hidden.
    /// </summary>
    private Vector3 posShowNew = new Vector3(437, 0, 0);
    private Vector3 posShowMore = new Vector3(154f, 0, 0);
    private Vector3 posHide = new Vector3(541, 0, 0);

    protected override void Start()
    {
        iconShowHide = buttonShowHide.transform.GetChild(0).gameObject;
        buttonShowHide.onClick.AddListener(ToggleShow);
        if (isShow)
        {
            Show(false);
        }
        else
        {
            Hide(false);
        }
        if (isNewGame)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                gameObject.SetActive(false);
                return;
            }
            if (!buttons[0].LoadData(FirebaseRemoteConfig.newGame))
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            base.Start();
        }
    }

    void Update()
    {

    }

    private void ToggleShow()
    {
        isShow = !isShow;
        if (isShow)
        {
            Show(true);
        }
        else
        {
            Hide(true);
        }
    }

    private void Show(bool anim)
    {
        if (anim)
        {
            if (isNewGame)
            {
                panelMain.transform.DOLocalMove(posShowNew, 0.2f).SetEase(Ease.OutSine);
            }
            else
            {
                panelMain.transform.DOLocalMove(posShowMore, 0.2f).SetEase(Ease.OutSine);
            }
            iconShowHide.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.25f).SetEase(Ease.Linear);
        }
        else
        {
            if (isNewGame)
            {
                panelMain.transform.localPosition = posShowNew;
            }
            else
            {
                panelMain.transform.localPosition = posShowMore;
            }
            iconShowHide.transform.localRotation = Quaternion.identity;
        }
    }

    private void Hide(bool anim)
    {
        if (anim)
        {
            panelMain.transform.DOLocalMove(posHide, 0.2f).SetEase(Ease.OutSine);
            // The icon turns 180 degrees when the panel hides and back to 0 when it shows.
            iconShowHide.transform.DOLocalRotate(new Vector3(0, 0, 180), 0.25f).SetEase(Ease.Linear);
        }
        else
        {
            panelMain.transform.localPosition = posHide;
            iconShowHide.transform.localRotation = new Quaternion(0, 0, 180, 0);
        }
    }
}

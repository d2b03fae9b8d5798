/*
 * Base for popup canvases that slide a main panel in from one screen edge and out to another with
 * DOTween, or fade the scene instead. Awake may bind the main camera. When fading is set up with a
 * None anchor, Awake also hides the panel and starts the fade. Start picks the rest position and
 * calls ShowPanelMain. The show tween ends in DidShowPanelMain and the hide tween in
 * DidHidePanelMain, which destroys the popup; subclasses override these hooks. PauseGame and
 * ResumeGame set the static state of whichever game controller exists.
 */
using UnityEngine;

using UnityEngine.UI;




using DG.Tweening;

using UnityEngine.Events;



public class CanvasGame : MonoBehaviour{

	public enum PopUpAnchor

	{

		None,

		Top,

		Bottom,

		Left,

		Right

	}

	

	/// <summary>
	/// Edge the panel slides in from. None, with VersionConfig.FADE_IN_OUT on, switches both
	/// showing and hiding to the scene fade.
	/// </summary>
	public PopUpAnchor showAnchor = PopUpAnchor.Top;

	public PopUpAnchor hideAnchor = PopUpAnchor.Top;

	

	public GameObject panelBgr;

	public GameObject panelMain;

	public bool cameraCanvas;


	/// <summary>
	/// Rest position of the panel, set in Start: the world origin on a camera canvas, otherwise the
	/// screen center in pixels.
	/// </summary>
	protected Vector3 originalPos;

	private Vector3 hidePos;



	/// <summary>
	/// Tween length in seconds and the eases shared by show and hide; subclasses may change them in
	/// Start before the panel moves.
	/// </summary>
	protected float time = 0.3f;

	protected Ease easeInType = Ease.InBack;

	protected Ease easeOutType = Ease.OutBack;
	public bool IsCameraCanvas()
    {
		// Counts as a camera canvas whenever a world camera is assigned, whether by the
		// cameraCanvas flag in Awake or by a subclass.
		return GetComponent<Canvas>().worldCamera != null;
    }
	protected virtual void Awake ()
    {
		if (cameraCanvas)
		{
			GetComponent<Canvas>().worldCamera = Camera.main;
		}
		if (VersionConfig.FADE_IN_OUT)
        {
			if (showAnchor == PopUpAnchor.None || hideAnchor == PopUpAnchor.None)
            {
				panelMain.SetActive(false);
				// The panel stays hidden until FadeInShowPanelMain, passed as the fade callback,
				// turns it back on and reports it shown.
				FadeScene.instance.FadeOut(FadeInShowPanelMain);
            }
        }
	}
	public void FadeInShowPanelMain()
    {
		FadeIn();
		DidShowPanelMain();
    }
	/// <summary>
	/// Fade path of hiding; it ends in DidHidePanelMain, which by default destroys the popup.
	/// </summary>
	public void FadeInHidePanelMain()
	{
		panelMain.SetActive(false);
		FadeIn();
		DidHidePanelMain();
	}
	public void FadeIn()
    {
		panelMain.SetActive(true);
		FadeScene.instance.FadeIn(null);
	}
	
	// Use this for initialization
	public virtual void Start ()
	{
		if (IsCameraCanvas())
        {
			originalPos = Vector3.zero;
        }
        else
        {
			originalPos = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);
		}

		if (panelBgr)
		{
			panelBgr.GetComponent<Image>().color = new Color (0, 0, 0, 0.9f);
		}
		
		// With fading set up this returns at once, since Awake already started the fade.
		ShowPanelMain ();
	}

	


	/// <summary>
	/// Whichever controller exists gets the state. The square one is checked first, and neither is
	/// required.
	/// </summary>
	protected void PauseGame()
	{

		if (GameController.instance != null)
		{
			GameController.gameState = GameController.GameState.Pause;
		}
		else
		{
			if (GameControllerHex.instance != null)
			{
				GameControllerHex.gameState = GameController.GameState.Pause;
			}
		}

	}



	protected void ResumeGame()
	{
		if (GameController.instance != null)
		{
			GameController.gameState = GameController.GameState.Playing;
		}
		else
		{
			if (GameControllerHex.instance != null)
			{
				GameControllerHex.gameState = GameController.GameState.Playing;
			}
		}
	}

	



	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Gives the off-screen start or end point of a slide. On a camera canvas it is one full view
	/// size from the origin, taken from Utilities.OrthographicBounds. Otherwise it is in pixels
	/// from the screen center: a 1080x1920 screen and an 800-high panel give Right at (1620, 960)
	/// and Top at (540, 2720), 960+800 above center. None leaves the center.
	/// </summary>
	protected Vector3 GetAnchorPos(PopUpAnchor anchor)
	{
		Vector3 pos;
		if (IsCameraCanvas())
		{
			pos = Vector3.zero;
			Bounds b = Utilities.OrthographicBounds();
			if (anchor == PopUpAnchor.Right)
			{
				float xOffset = b.size.x;
				pos += new Vector3(xOffset, 0);
			}
			else
			{
				if (anchor == PopUpAnchor.Left)
				{
					float xOffset = b.size.x;
					pos -= new Vector3(xOffset, 0);
				}
				else
				{
					if (anchor == PopUpAnchor.Top)
					{
						float yOffset = b.size.y;
						pos += new Vector3(0, yOffset);
					}
					else
					{
						if (anchor == PopUpAnchor.Bottom)
						{
							float yOffset = b.size.y;
							pos -= new Vector3(0, yOffset);
						}
					}
				}
			}
		}
		else
        {
			pos = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);

			if (anchor == PopUpAnchor.Right)
			{
				float xOffset = Screen.width;
				pos += new Vector3(xOffset, 0);
			}
			else
			{
				if (anchor == PopUpAnchor.Left)
				{
					float xOffset = Screen.width;
					pos -= new Vector3(xOffset, 0);
				}
				else
				{
					if (anchor == PopUpAnchor.Top)
					{
						float yOffset = Screen.height * 0.5f + panelMain.GetComponent<RectTransform>().rect.height;
						pos += new Vector3(0, yOffset);
					}
					else
					{
						if (anchor == PopUpAnchor.Bottom)
						{
							float yOffset = Screen.height * 0.5f + panelMain.GetComponent<RectTransform>().rect.height;
							pos -= new Vector3(0, yOffset);
						}
					}
				}
			}
		}

		return pos;
	}

	

	public virtual void ShowPanelMain()
	{
		if (VersionConfig.FADE_IN_OUT)
        {
			// Fading popups are shown by the fade callback from Awake, not by a slide.
			if (showAnchor == PopUpAnchor.None || hideAnchor == PopUpAnchor.None)
            {
				return;
            }
        }
		panelMain.transform.position = GetAnchorPos(showAnchor);

		Sequence play = DOTween.Sequence();
		// Tweens from the show anchor to originalPos; DidShowPanelMain runs once it ends.
		play.Append(panelMain.transform.DOMove(originalPos, time).SetEase(easeOutType));
		play.AppendCallback(delegate{
			DidShowPanelMain();
		});
		play.Play();
	}

	

	public virtual void DidShowPanelMain()
	{

	}

	

	public virtual void HidePanelMain()
	{
		if (VersionConfig.FADE_IN_OUT)
        {
			if (showAnchor == PopUpAnchor.None || hideAnchor == PopUpAnchor.None)
            {
				// Fading replaces the slide-out; FadeInHidePanelMain runs as the fade callback.
				FadeScene.instance.FadeOut(FadeInHidePanelMain);
				return;
            }
        }
		Sequence play = DOTween.Sequence();
		play.Append(panelMain.transform.DOMove(GetAnchorPos(hideAnchor), time).SetEase(easeInType));
		play.AppendCallback(delegate{
			DidHidePanelMain();
		});		
	}

	public virtual void DidHidePanelMain()
	{
		// Default end of hiding: the whole popup object is removed.
		Destroy(gameObject);
	}
	
}

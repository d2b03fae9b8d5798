/*
 * A shop panel that loads four product buttons from a key list, plus a remove-ads button, and
 * pauses the game while shown. Subclasses swap the products by overriding SetKeys, which Awake
 * calls before Start reads the keys. From Awake until OnDestroy it listens to the purchaser's
 * remove-ads delegate, which switches the button to an "ads removed" text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasShop : CanvasGame {
	protected string[] keys;
	public ButtonShop[] buyHatButtons;
	public ButtonShop removeAdsButton;
	public Text textAdsRemoved;
	public static CanvasShop instance;

	protected virtual void SetKeys() {
		// Key order matches buyHatButtons: entry 0 loads into button 0, and so on for all four.
		keys = new string[] { VersionConfig.KEY_IP_3_MAGIC_HATS,  VersionConfig.KEY_IP_15_MAGIC_HATS, VersionConfig.KEY_IP_30_MAGIC_HATS, VersionConfig.KEY_IP_50_MAGIC_HATS};
	}

	
	protected override void Awake ()
	{
		base.Awake ();
		instance = this;

		SetKeys ();
		GlobalServices.shareInstance.inAppPurchaser.myDidRemoveAdsDelegate += UpdateUIRemoveAds;
	}

	// Use this for initialization
	public override void Start () {
		base.Start ();

		buyHatButtons [0].LoadData (keys [0]);
		buyHatButtons [1].LoadData (keys [1]);
		buyHatButtons [2].LoadData (keys [2]);
		buyHatButtons [3].LoadData (keys [3]);

		if (GameData.GetSharedGamedata ().isAdmobEnable) {
			removeAdsButton.LoadData (VersionConfig.KEY_IP_REMOVE_ADS);
		} else {
			textAdsRemoved.gameObject.SetActive (true);
			removeAdsButton.gameObject.SetActive (false);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public override void DidShowPanelMain ()
	{
		base.DidShowPanelMain ();

		PauseGame ();
	}

	public override void DidHidePanelMain ()
	{
		ResumeGame ();
		base.DidHidePanelMain ();
	}

	/// <summary>
	/// Also disables the temporary remove-ads panel, if one exists.
	/// </summary>
	public void UpdateUIRemoveAds() {
		if (removeAdsButton) {
			textAdsRemoved.gameObject.SetActive (true);
			removeAdsButton.gameObject.SetActive (false);
		}

		if (PanelRemoveAdsTemp.instance) {
			PanelRemoveAdsTemp.instance.DisablePanel();
		}
	}

	public void ButtonSubcriptionDetails() {
		Instantiate (GlobalServices.shareInstance.canvasShopSubscriptionPrefab);
	}
	
	void OnDestroy ()
	{
		GlobalServices.shareInstance.inAppPurchaser.myDidRemoveAdsDelegate -= UpdateUIRemoveAds;
	}
}

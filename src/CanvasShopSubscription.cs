/*
 * A subscription shop that reuses the shop layout with subscription and remove-ads keys. It
 * neither pauses on show nor resumes on hide, and it destroys itself when hidden.
 */
using UnityEngine;

public class CanvasShopSubscription : CanvasShop {

	protected override void SetKeys() {
		keys = new string[] {VersionConfig.KEY_IP_SUBS_1_MONTH,  VersionConfig.KEY_IP_SUBS_1_YEAR, VersionConfig.KEY_IP_SUBS_3_MONTHS, VersionConfig.KEY_IP_REMOVE_ADS};
	}

	// Update is called once per frame
	void Update () {
	
	}

	public override void DidShowPanelMain ()
	{
	}

	public override void DidHidePanelMain ()
	{
		Destroy(gameObject);
	}
}

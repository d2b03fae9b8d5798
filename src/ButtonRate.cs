using UnityEngine;

public class ButtonRate : ButtonFunction
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public override void OnClick()
    {
		// The market scheme opens the Play Store listing for this app's own package id.
		Application.OpenURL ("market://details?id=" + Application.identifier);
        
        // rate us done(could be successed or nah)
        PlayerPrefs.SetInt(GlobalServices.KEY_DID_RATE_US, 1);

        base.OnClick();
    }
}

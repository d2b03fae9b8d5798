using UnityEngine;
using UnityEngine.UI;

public class ButtonShareFacebook : ButtonFunction
{
    public Text textNumHats;

    // Start is called before the first frame update
    protected override void Start()
    {
        // Shows the Remote Config share reward as "+N"; does not call base.Start.
        textNumHats.text = "+" + FirebaseRemoteConfig.shareSocialReward;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public override void OnClick()
    {
        base.OnClick();

        // Sets the flag before ShareSocial runs.
        SoundMusicToogle.didShareSocial = true;
        SoundMusicToogle.ShareSocial(true, VersionConfig.SHARE_SOCIAL_HASHTAG);
    }
}

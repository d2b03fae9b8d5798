/*
 * Opens the leaderboard UI when clicked, then lets the base button log the press to analytics.
 */
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.UI;

public class ButtonLeaderboard : ButtonFunction
{
    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public override void OnClick()
    {
        GlobalServices.shareInstance.ShowLeaderboardUI();
        
        base.OnClick();
    }
}

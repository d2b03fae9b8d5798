/*
 * Gives the inherited share button its own time and share key strings, assigned right after
 * base.Awake runs.
 */
using TheNextFlow.UnityPlugins.ShareText;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class ButtonShareFB : ButtonShareSocial
{
	protected override void Awake()
	{
		base.Awake();
		keyTime = "share_fb_time";
		key = "share_fb_1";
	}

	protected override void Start()
	{
		base.Start();
	}

	void Update()
	{
	}
}

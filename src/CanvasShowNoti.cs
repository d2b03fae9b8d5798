/*
 * Game-over notice panel that plays the game-over sound when shown. After it hides, through
 * ButtonCheckItNow or otherwise, it spawns the your-ranking panel with a medal index taken from
 * the saved best score, parsing the ranking table the same way as CanvasMainGame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;

public class CanvasShowNoti : CanvasGame 
{
    public Text txtDescription;
    public Text txtThanks;
    public Text txtTeamName;
    string strDescription;
    public List<Sprite> listMedalEnable;
    public List<Sprite> listMedalDisable;

    public GameObject prefabPanelYourRanking;

    public List<List<string>> GetRankingsInfo()
    {
        // Split
        List<List<string>> all_config = new List<List<string>>();
        for (int i = 0; i < FirebaseRemoteConfig.rankingsInfo.Split('|').ToList().Count; i++)
        {
            List<string> list_temp = new List<string>();
            foreach (var item in FirebaseRemoteConfig.rankingsInfo.Split('|')[i].Split(','))
            {
                list_temp.Add(item);
            }
            all_config.Add(list_temp);
        }

        return all_config;
    }

    public override void Start () 
    {
        base.Start();	
    }
	
    // Update is called once per frame
    void Update () 
    {
		
	}

    public void ButtonCheckItNow()
    {
        HidePanelMain();
    }

    public int GetCurrentMedal()
    {
        // Tier index from 0 to 6 of the saved best score rather than this run's points, with the
        // same inclusive thresholds as CanvasMainGame.GetCurrentMedal.
        List<List<string>> lists = GetRankingsInfo();
        int scores = GameData.GetSharedGamedata().bestScored;
        if (scores <= int.Parse(lists[0][1]))
        {
            return 0;
        }
        else if (scores > int.Parse(lists[0][1]) && scores <= int.Parse(lists[1][1]))
        {
            return 1;
        }
        else if (scores > int.Parse(lists[1][1]) && scores <= int.Parse(lists[2][1]))
        {
            return 2;
        }
        else if (scores > int.Parse(lists[2][1]) && scores <= int.Parse(lists[3][1]))
        {
            return 3;
        }
        else if (scores > int.Parse(lists[3][1]) && scores <= int.Parse(lists[4][1]))
        {
            return 4;
        }
        else if (scores > int.Parse(lists[4][1]) && scores <= int.Parse(lists[5][1]))
        {
            return 5;
        }
        return 6;
    }

	public override void DidShowPanelMain()
	{
        base.DidShowPanelMain();
        AudioManager.PlaySound(AudioManager.Instance().gameOver);
    }

    public override void DidHidePanelMain()
    {
        base.DidHidePanelMain();
        // A new ranking panel is instantiated on every hide and given the best-score medal index.
        CanvasYourRanking scripts = Instantiate(prefabPanelYourRanking).GetComponent<CanvasYourRanking>();
        scripts.SetImage(GetCurrentMedal());
    }
}

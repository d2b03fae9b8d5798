/*
 * Congratulations panel for a newly reached medal. CanvasMainGame instantiates it and calls
 * SetImage, which fills the previous, current and next medal images from that canvas's sprite
 * lists. Start, which runs afterwards, writes the texts and schedules ShowIconAnimation to pop the
 * current medal with a light effect 0.3 seconds later. The top-percentage text comes from field 0
 * of the ranking group whose threshold the score has passed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CanvasShowRanking : CanvasGame
{
	public static CanvasShowRanking instance;
	public Text txtDescription;
    public Image imgPreviousMedal;
    public Image imgCurrentMedal;
    public Image imgNextMedal;
    public Text txtCongrat;
    public Text txtBastOnBest;
	public GameObject lightEffectPrefab;

    string strDescription;
    public string StrDescription
    {
        get
        {
            // Recomputed on every read; a value of 5.5 reads "You are in top 5.5%".
            float percent = GetCurrentTopUser();
            strDescription = string.Format("You are in top {0}%", percent);
            string keyDescription = string.Format("ranking_top_{0}", percent);
            keyDescription = keyDescription.Replace('.', '_');
			return strDescription;
        }
    }

    public float GetCurrentTopUser()
    {
        List<List<string>> lists = GetRankingsInfo();
        int scores = 0;
        // Uses this run's points while a GameController exists, and otherwise the saved best score
        // for the current game mode.
        if (GameController.instance)
        {
            scores = GameController.instance.pointsScored;
        }
        else
        {
            scores = GameData.GetSharedGamedata().GetBestScore1010(GameController.gameMode);
        }
        // Returns 100 inside the first tier; past a threshold it returns field 0 of the group
        // whose threshold was passed, and field 0 of group 5 above the top one.
        if (scores <= int.Parse(lists[0][1]))
        {
            return 100;
        }
        else if (scores > int.Parse(lists[0][1]) && scores <= int.Parse(lists[1][1]))
        {
            return float.Parse(lists[0][0]);
        }
        else if (scores > int.Parse(lists[1][1]) && scores <= int.Parse(lists[2][1]))
        {
            return float.Parse(lists[1][0]);
        }
        else if (scores > int.Parse(lists[2][1]) && scores <= int.Parse(lists[3][1]))
        {
            return float.Parse(lists[2][0]);
        }
        else if (scores > int.Parse(lists[3][1]) && scores <= int.Parse(lists[4][1]))
        {
            return float.Parse(lists[3][0]);
        }
        else if (scores > int.Parse(lists[4][1]) && scores <= int.Parse(lists[5][1]))
        {
            return float.Parse(lists[4][0]);
        }
        return float.Parse(lists[5][0]);
    }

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

	void Awake()
	{
		// Awake runs during Instantiate, so instance is already set when the creator calls
		// SetImage.
		instance = this;
	}
	// Use this for initialization
	public override void Start()
	{
		base.Start();
        txtCongrat.text = "Congratulations!";
        txtBastOnBest.text = "Based on your best score";
        txtDescription.text = StrDescription;
        // Invoke waits in scaled time, so the animation is held back while Time.timeScale is zero.
        Invoke("ShowIconAnimation", 0.3f);
	}

    public void ShowIconAnimation()
    {
		AudioManager.PlaySound(AudioManager.Instance().bigBonus);
		GameObject lightEffect = Instantiate(lightEffectPrefab, imgCurrentMedal.transform.position, Quaternion.identity, imgCurrentMedal.transform.parent);
		lightEffect.transform.localScale = Vector3.one * 1.3f;
		// Sibling index 1 places the effect just after the first child, so later siblings,
		// including the medal, draw over it.
		lightEffect.transform.SetSiblingIndex(1);
		imgCurrentMedal.transform.DOScale(1.6f, 0.3f).SetEase(Ease.OutElastic);
    }

	public void SetImage()
	{
        int currentMedal = CanvasMainGame.instance.GetCurrentMedal();
        Debug.Log("Set image: " + currentMedal);
        // Needs currentMedal of at least 1 for the previous sprite, and the next sprite at
        // currentMedal + 1 must exist in listMedalDisable unless the score is past the top
        // threshold.
        imgPreviousMedal.sprite = CanvasMainGame.instance.listMedalEnable[currentMedal - 1];
        imgCurrentMedal.sprite = CanvasMainGame.instance.listMedalEnable[currentMedal];
        
        List<List<string>> lists = GetRankingsInfo();

        if (GameController.instance.pointsScored > int.Parse(lists[5][1]))
        {
            imgNextMedal.gameObject.SetActive(false);
        }
        else
        {
            imgNextMedal.sprite = CanvasMainGame.instance.listMedalDisable[currentMedal + 1];
        }
    }

    public void ButtonOk()
    {
        HidePanelMain();
    }

    public override void ShowPanelMain()
    {
        base.ShowPanelMain();
        AudioManager.PlaySound(AudioManager.Instance().newBlocks);
        // Makes the background catch pointer raycasts, so taps while the panel is open do not
        // reach UI behind it.
        panelBgr.GetComponent<Image>().raycastTarget = true;
    }

    void Update()
    {
    }
}

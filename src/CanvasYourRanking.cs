/*
 * Tells the player which top-percent band their best score falls in, using a ranking string from
 * remote config, and then walks a medal scroll view through the earned medals. SetImage must run
 * before Start, because it stores the reached index and builds the sprite list that Start hands to
 * the scroll view. 0.7 seconds after Start, a coroutine moves to each medal in turn up to that
 * index and highlights the last one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CanvasYourRanking : CanvasGame
{
    /// <summary>
    /// Each Awake replaces the static instance, so it refers to the most recently awakened panel.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    public string StrDescription
    {
        get
        {
            float topUser = GetCurrentTopUser();

            // The band value goes straight into the text, so 10 gives "You are in top 10%".
            strDescription = string.Format("You are in top {0}%",topUser);
            string firebase = string.Format("ranking_top_{0}",topUser);

            firebase = firebase.Replace('.', '_');
            return strDescription;
        }
    }

    /// <summary>
    /// Reads the ranking string as at least six "percent,score" entries. A best score at or below
    /// the first entry's score gives 100. Otherwise it returns the percent of the last entry whose
    /// score is below the best. With entries 50,100 and 30,200, a best score of 150 returns 50.
    /// Missing entries or non-numeric fields make the parsing throw.
    /// </summary>
    public float GetCurrentTopUser()
    {
        var currentInfo = GetRankingsInfo();

        var bestScore = GameData.GetSharedGamedata().bestScored;

        if (bestScore <= int.Parse(currentInfo[0][1]))
            return 100;


        if (bestScore > int.Parse(currentInfo[0][1]) && bestScore <= int.Parse(currentInfo[1][1]))
        {
            return float.Parse(currentInfo[0][0]);
        }
        else if (bestScore > int.Parse(currentInfo[1][1]) && bestScore <= int.Parse(currentInfo[2][1]))
        {
            return float.Parse(currentInfo[1][0]);
        }
        else if (bestScore > int.Parse(currentInfo[2][1]) && bestScore <= int.Parse(currentInfo[3][1]))
        {
            return float.Parse(currentInfo[2][0]);
        }
        else if (bestScore > int.Parse(currentInfo[3][1]) && bestScore <= int.Parse(currentInfo[4][1]))
        {
            return float.Parse(currentInfo[3][0]);
         }
        else if (bestScore > int.Parse(currentInfo[4][1]) && bestScore <= int.Parse(currentInfo[5][1]))
        {
            return float.Parse(currentInfo[4][0]);
         }
        else
        {
            // Scores above the sixth entry's score also get the sixth entry's percent.
            return float.Parse(currentInfo[5][0]);
        }

    }

    /// <summary>
    /// Splits the string on '|' into entries and each entry on ',' into fields, keeping every field
    /// as a string, empty ones included.
    /// </summary>
    public List<List<string>> GetRankingsInfo()
    {
        List<List<string>> rankingsRes = new List<List<string>>();
        var rankingsFull = FirebaseRemoteConfig.rankingsInfo.Split(new char[] { '|' }).ToList();
        foreach (var rankingsItem in rankingsFull)
        {
            List<string> rankingsItemInfo = new List<string>();
            var rankingItem = rankingsItem.Split(new char[] { ',' });
            foreach (var itemInfo in rankingItem)
            {
                rankingsItemInfo.Add(itemInfo);
            }
            rankingsRes.Add(rankingsItemInfo);

        }

        return rankingsRes;
    }



    public override void Start()
    {
        base.Start();
        txtCongrat.text = "Congratulations!";
        txtBastOnBest.text = "Based on your best score";
        txtDescription.text = StrDescription;

        scrollView.SetListItem(sprites);
        Invoke(methodName: nameof(ShowIconAnimation),
            time: 0.7f);
    }

    public ScrollViewController scrollView;
    public Text txtDescription;
    public List<Sprite> listMedalEnable;
    public List<Sprite> listMedalDisable;
    public Text txtCongrat;
    public Text txtBastOnBest;
    private List<Sprite> sprites;
    private string strDescription;
    private int _mainIndex;
    public GameObject lightEffectPrefab;
    public static CanvasYourRanking instance;

    #region Animation Icon Mdedal
    int idx;
    public void ShowIconAnimation()
    {
        idx = 0;
        StartCoroutine(CallGoToItemOfScrollView());

    }

    /// <summary>
    /// GotoItem takes a 1-based index, so i + 1 targets image i. The real-time wait keeps stepping
    /// even when the time scale is zero.
    /// </summary>
    public IEnumerator CallGoToItemOfScrollView()
    {
        for (int i = 0; i <= _mainIndex; i++)
        {
            scrollView.GotoItem(i + 1);
            yield return new WaitForSecondsRealtime(0.2f);
            AudioManager.PlaySound(AudioManager.Instance().newBlocks);
            if (i == _mainIndex)
            {
                AudioManager.PlaySound(AudioManager.Instance().bigBonus);
                var imgCurrentMedal = scrollView.imgs[_mainIndex];
                imgCurrentMedal.transform.DOPunchScale(Vector3.one * 1.2f, 0.5f, 10, 0.5f).OnComplete(delegate
                {
                    imgCurrentMedal.transform.DOScale(1.2f, 0.1f);
                });
                var lightEffect = Instantiate(lightEffectPrefab, scrollView.center.transform.position, Quaternion.identity, scrollView.center.transform.parent);
                lightEffect.transform.localScale = Vector3.one * 1.3f;
                // Being the first sibling under the centre's parent draws the light behind the
                // medals.
                lightEffect.transform.SetAsFirstSibling();
            }
        }
    }

    #endregion

    #region Set Up Image

    public void SetImage(int mainIndex)
    {
        _mainIndex = mainIndex;
        sprites = new List<Sprite>();
        // Medals up to and including mainIndex get the enabled sprite and later ones the disabled
        // sprite, so listMedalDisable needs at least as many entries as listMedalEnable.
        for (int i = 0; i < listMedalEnable.Count; i++)
        {
            if (i <= mainIndex)
            {
                sprites.Add(listMedalEnable[i]);
            }
            else
            {
                sprites.Add(listMedalDisable[i]);

            }
        }
    }

    #endregion

    public void ButtonOk()
    {
        HidePanelMain();
    }

    public override void ShowPanelMain()
    {
        base.ShowPanelMain();
        AudioManager.PlaySound(AudioManager.Instance().newBlocks);
        // As a raycast target, the background catches pointer events, so controls behind the panel
        // do not get clicked.
        panelBgr.GetComponent<Image>().raycastTarget = true;
    }

    // Update is called once per frame
    void Update()
    {

    }

}

/*
 * Drives the in-game medal progress bar from a remote ranking table in which each group of
 * FirebaseRemoteConfig.rankingsInfo gives a score threshold, and the tier a score falls in picks
 * the current, next and highest medal sprites. InitProgressBarValue sets the bar, the high-score
 * marker and the tier fields currentLevel and currentLevelThreshold. UpdateValueProgressBar then
 * moves the bar on each new score. When the score passes the tier's upper threshold it starts
 * WaitForProgressBarPaused, which plays the medal effect, may open the congratulations canvas and
 * recomputes the tier fields. The Get* helpers parse the table again on every call.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ProgressBar;
using DG.Tweening;

public class CanvasMainGame: CanvasGame
{
	/// <summary>
	/// Last enabled instance, set in both Awake and OnEnable so it points at this canvas again
	/// after it is re-enabled; CanvasShowRanking reads the medal sprite lists through it.
	/// </summary>
	public static CanvasMainGame instance;

    public CanvasPause panelPause;
    public Button buttonMagicHat;
    public Button buttonPause;

    public ScoreLabel labelScore;
    public ScoreLabel labelBestScore;
    public Text txtMagicHatQuantity;
    public GameObject prefabPanelGift;

    public ProgressBarBehaviour progressBar;

    public GameObject lighEffectPrefab;

    public GameObject canvasCongratulationsPrefab;
    public Image medalCurrent;
    public Image medalNext;
    public Image medalHighest;

    /// <summary>
    /// Set per tier: currentLevel is the tier's width and currentLevelThreshold its upper
    /// threshold. Both are scaled by 1.25 while the next medal is shown and unscaled otherwise.
    /// </summary>
    public float currentLevel;
    public float currentLevelThreshold;

    public List<Sprite> listMedalEnable;
    public List<Sprite> listMedalDisable;

    public Image textImg;
    public Image imgTopPanel;

    public static  string key_reopen_panel = "KEY_REOPEN_PANEL";
    GameObject hand;
    /// <summary>
    /// Set while WaitForProgressBarPaused plays its effect and cleared at its end, so a call that
    /// overlaps a running effect does nothing.
    /// </summary>
    bool isMedalEffectRunning;

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
		instance = this;
    }

    void OnEnable()
    {
		instance = this;
    }

    public override void Start()
    {
	}

    /// <summary>
    /// Actions after progressbar complete.
    /// </summary>
	public void UpdateValueProgressBar(int _score)
	{
        GetRankingsInfo();
		float surplus = 0;
        float percent = 0;
        // Share of the tier this score adds; _score * 100 is done in integers before the float
        // divide, so with currentLevel 250 a score of 50 gives 20.
        percent = (_score * 100) / currentLevel;

        // A visible next medal means the tier fields are scaled by 1.25, so the raw upper
        // threshold is currentLevelThreshold / 1.25 and the bar stops at 75%; otherwise the fields
        // are raw and the bar fills to 100%.
        if (medalNext.gameObject.activeSelf)
        {
            if (GameController.instance.pointsScored > currentLevelThreshold / 1.25f)
            {
                // Points already past the threshold, measured from the new tier's floor by
                // GetScore, carried into the coroutine to start the next bar.
                surplus = GetScore(GameController.instance.pointsScored);
                progressBar.SetFillerSizeAsPercentage(75f);
                // The medal effect starts only while the current medal sprite is not the last
                // enabled one; IndexOf gives -1 for a sprite not in the list, which also passes.
                if (listMedalEnable.IndexOf(medalCurrent.sprite) < listMedalEnable.Count - 1)
                    StartCoroutine(WaitForProgressBarPaused(surplus));
            }
            else
            {
				progressBar.IncrementValue(percent);
            }
        }
        else
        {
            if (GameController.instance.pointsScored > currentLevelThreshold)
            {
                surplus = GetScore(GameController.instance.pointsScored);
                progressBar.SetFillerSizeAsPercentage(100);
                if (listMedalEnable.IndexOf(medalCurrent.sprite) < listMedalEnable.Count - 1)
                    StartCoroutine(WaitForProgressBarPaused(surplus));
            }
            else
            {
				progressBar.IncrementValue(percent);
            }
        }
        
	}

	/// <summary>
	/// Plays the tier-up effect, then rebuilds the bar for the tier the score is in now; its waits
	/// use real time, so they still finish while Time.timeScale is zero.
	/// </summary>
	IEnumerator WaitForProgressBarPaused(float surplus)
	{
        // A move made during the effect passes the same stale mark; only the first run goes on.
        if (isMedalEffectRunning)
            yield break;
        isMedalEffectRunning = true;
        AudioManager.PlaySound(AudioManager.Instance().newBonus);
        // With the next medal on screen that medal is lit; otherwise the highest medal slot was
        // reached, so its sprite switches to the enabled one and the congratulations canvas opens.
        if (medalNext.gameObject.activeSelf)
        {
            medalNext.transform.DOPunchScale(Vector3.one * 1.1f, 0.5f, 10, 0.5f).OnComplete(() => 
            {
                medalNext.transform.DOScale(1f, 0.1f);
            });
            medalNext.color = Color.white;
            GameObject lightEffect = Instantiate(lighEffectPrefab, medalNext.transform.position, Quaternion.identity, medalNext.transform.parent);
            lightEffect.transform.SetAsFirstSibling();
            yield return new WaitForSecondsRealtime(1.5f);
            Destroy(lightEffect);
        }
        else
        {
            medalHighest.transform.DOPunchScale(Vector3.one * 1.1f, 0.5f, 10, 0.5f).OnComplete(() =>
            {
                medalHighest.transform.DOScale(1f, 0.1f);
            });
            // Maps the disabled sprite to the enabled one at the same index, so the two lists must
            // be parallel and the current sprite must be in listMedalDisable, or IndexOf gives -1
            // and the indexer throws.
            medalHighest.sprite = listMedalEnable[listMedalDisable.IndexOf(medalHighest.sprite)];
            GameObject lightEffect = Instantiate(lighEffectPrefab, medalHighest.transform.position, Quaternion.identity, medalNext.transform.parent);
            yield return new WaitForSecondsRealtime(1f);
            ShowCanvasRankingCongratulations();
            // The effect is created as the last sibling and so draws over the medal; after the
            // one-second wait it is moved behind the other siblings.
            lightEffect.transform.SetAsFirstSibling();
            yield return new WaitForSecondsRealtime(1.5f);
            Destroy(lightEffect);
        }

        if (GameController.instance.pointsScored >= GameController.instance.GetBestScore())
        {
            progressBar.HideHighScoreProgressbar();
        }
        else
        {
            progressBar.ShowHighScoreProgressbar();
        }
        // The bar restarts empty for the new tier before the carried surplus is added below.
        progressBar.SetFillerSizeAsPercentage(0);
        medalCurrent.sprite = listMedalEnable[GetCurrentMedal()];

        List<List<string>> lists = GetRankingsInfo();

        // The next medal is hidden when the best score is still inside the first tier or this run
        // has set the best; otherwise it is shown greyed, unless it is the same medal as the
        // highest one.
        if (GameController.instance.GetBestScore() <= int.Parse(lists[0][1]) || GameController.instance.GetBestScore() == GameController.instance.pointsScored)
		{
            medalNext.gameObject.SetActive(false);
        }
        else
        {
			if (GetNextMedal() == GetHighestMedal())
			{
                medalNext.gameObject.SetActive(false);
            }
			else
			{
				{
                    medalNext.gameObject.SetActive(true);
                    medalNext.color = new Color(0.75f, 0.75f, 0.75f);
                }
            }

            // Set even when the medal ends up hidden, so it holds the sprite of the tier after the
            // current one.
            medalNext.sprite = listMedalEnable[GetNextMedal()];
		}

        // Refreshed for the new tier, scaled by 1.25 while the next medal is shown and raw
        // otherwise. With thresholds 100 and 300 and 150 points, GetCurrentLevel gives 250 and
        // GetCurrentLevelThreshold 375; with the next medal hidden they become 200 and 300.
        currentLevel = GetCurrentLevel(GameController.instance.pointsScored) / ((medalNext.gameObject.activeSelf) ? 1f : 1.25f);
        currentLevelThreshold = GetCurrentLevelThreshold(GameController.instance.pointsScored) / ((medalNext.gameObject.activeSelf) ? 1f : 1.25f);

        // Beyond the top threshold there is no further tier: the bar stays full, the highest medal
        // shrinks to nothing and its sprite becomes the current one.
        if (GameController.instance.pointsScored > int.Parse(lists[5][1]))
        {
            progressBar.SetFillerSizeAsPercentage(100f);
            medalHighest.transform.DOScale(0f, 0.4f);
            medalCurrent.sprite = medalHighest.sprite;
        }
        else
        {
            // Carries the surplus into the new bar; with surplus 50 and currentLevel 250 the bar
            // gains 20.
            progressBar.IncrementValue(surplus * 100 / currentLevel);
            // The high-score marker goes into the top quarter when the best score lies past the
            // tier's raw upper threshold, at 75 plus 25 times the best score over its own tier's
            // raw threshold. With the next medal hidden, percent stays 0 and the marker is set to
            // 100.
            if (GameController.instance.GetBestScore() > currentLevelThreshold / ((medalNext.gameObject.activeSelf) ? 1.25f : 1f))
            {
                float percent = 0;
                if (medalNext.gameObject.activeSelf)
                {
                    percent = ((float)GameController.instance.GetBestScore() / (GetCurrentLevelThreshold(GameController.instance.GetBestScore()) / 1.25f));
                }
                else
                {
                    progressBar.SetFillerSizeAsPercentageHighScore(0);
                }
                progressBar.SetFillerSizeAsPercentageHighScore(((medalNext.gameObject.activeSelf) ? 75 : 100) + 25 * percent);
            }
            else
            {
                // Otherwise the best score is placed by its offset into its tier, the same way as
                // the main bar.
                progressBar.SetFillerSizeAsPercentageHighScore(GetScore(GameController.instance.GetBestScore()) * 100 / currentLevel);
            }
        }
        
        // Shows the highest medal again as the disabled sprite of the tier above the greater of
        // best and current score.
        medalHighest.sprite = listMedalDisable[GetHighestMedal()];
        isMedalEffectRunning = false;

		yield return null;
	}

    /// <summary>
    /// Init the progress bar value. Run this function one time when script is run
    /// </summary>
    /// <param name="score">Score.</param>
    public void InitProgressBarValue(int score)
    {
		
        List<List<string>> lists = GetRankingsInfo();

        // GetCurrentMedal can return up to 6, and any exception from the sprite lookup, such as an
        // index past the list, is only logged so the rest of the setup still runs.
        try
        {
            medalCurrent.sprite = listMedalEnable[GetCurrentMedal()];
        }
		catch (System.Exception e)
		{
            Debug.Log(e.Message);
		}

        // Restores the highest medal in case it was shrunk to scale 0 after passing the top
        // threshold.
        medalHighest.transform.localScale = Vector3.one;
        medalHighest.gameObject.SetActive(true);
        medalCurrent.transform.DOPunchScale(Vector3.one * 1.1f, 0.5f, 10, 0.5f);

        // When this run is at or above the best score, the high-score marker is hidden and the
        // highest slot previews the next medal instead.
        if (GameController.instance.pointsScored >= GameController.instance.GetBestScore())
        {
            progressBar.HideHighScoreProgressbar();
            medalHighest.sprite = listMedalDisable[GetNextMedal()];
        }
        else
        {
            medalHighest.sprite = listMedalDisable[GetHighestMedal()];
            progressBar.ShowHighScoreProgressbar();
        }

        // Same visibility rules as WaitForProgressBarPaused; the tier fields are divided by 1.25
        // here whenever the next medal is hidden, keeping the rule stated on currentLevel.
        if (GameController.instance.GetBestScore() <= int.Parse(lists[0][1]) || GameController.instance.GetBestScore() == GameController.instance.pointsScored)
        {
            currentLevel = GetCurrentLevel(score)/1.25f;
            currentLevelThreshold = GetCurrentLevelThreshold(score)/1.25f;
            medalNext.gameObject.SetActive(false);
            progressBar.SetFillerSizeAsPercentageHighScore(GetScore(GameController.instance.GetBestScore()) * 100 / currentLevel);
        }
        else 
        {
			if (GetNextMedal() == GetHighestMedal()) 
			{
                currentLevel = GetCurrentLevel(score) / 1.25f;
                currentLevelThreshold = GetCurrentLevelThreshold(score) / 1.25f;
                medalNext.gameObject.SetActive(false);
                progressBar.SetFillerSizeAsPercentageHighScore(GetScore(GameController.instance.GetBestScore()) * 100 / currentLevel);
            }
			else
			{
                currentLevel = GetCurrentLevel(score);
                currentLevelThreshold = GetCurrentLevelThreshold(score);
                medalNext.gameObject.SetActive(true);
                medalNext.sprite = listMedalEnable[GetNextMedal()];
                medalNext.color = new Color(0.75f, 0.75f, 0.75f);
            }

        }

        // Places the high-score marker while the next medal is shown: currentLevel / 1.25 is the
        // raw tier width, a best score within it maps onto 0 to 75, and a higher one onto 75 to
        // 100.
        if (medalNext.gameObject.activeSelf) 
		{
            if (GameController.instance.GetBestScore() <= currentLevel/1.25f)
            {
                float percent = ((float)GameController.instance.GetBestScore() / (currentLevel/1.25f));
                progressBar.SetFillerSizeAsPercentageHighScore(75 * percent);
            }
            else
            {
                float percent = ((float)GameController.instance.GetBestScore() / (GetCurrentLevelThreshold(GameController.instance.GetBestScore())/1.25f));
                progressBar.SetFillerSizeAsPercentageHighScore(75 + 25 * percent);
            }
        }
        else
        {
            // With the next medal hidden the fields are raw, and a best score beyond currentLevel
            // leaves the marker where the branches above set it.
            if (GameController.instance.GetBestScore() <= currentLevel)
            {
				float percent = GameController.instance.GetBestScore() * 100 / currentLevel;
                progressBar.SetFillerSizeAsPercentageHighScore(percent);
            }
        }

        // Main bar is the offset into the tier over its width; with thresholds 100 and 300, score
        // 150 and the next medal shown, this is 50 * 100 / 250 = 20.
        progressBar.SetFillerSizeAsPercentage(GetScore(score) * 100/currentLevel);
        // Past the top threshold the last enabled medal becomes current, the highest slot and the
        // marker are hidden, and the bar is full.
        if (GameController.instance.pointsScored > int.Parse(lists[5][1]))
        {
            medalCurrent.sprite = listMedalEnable[listMedalEnable.Count - 1];
            medalHighest.gameObject.SetActive(false);
            progressBar.SetFillerSizeAsPercentage(100);
            progressBar.HideHighScoreProgressbar();
        }
    }

    /// <summary>
    /// Splits the remote string into groups on '|' and each group into fields on ','. For example,
    /// "50,100|20,300" yields [["50","100"],["20","300"]]. Callers read field 1 of groups 0 to 5 as
    /// integer thresholds, so fewer groups or fields throw ArgumentOutOfRangeException, and
    /// non-numeric fields throw in int.Parse.
    /// </summary>
    public static List<List<string>> GetRankingsInfo()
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

	/// <summary>
	/// Gets the score.
	/// </summary>
	/// <returns>The score.</returns>
	/// <param name="score">Score.</param>
	public int GetScore(int score)
    {
        // Offset of the score above the floor of its tier, with thresholds as inclusive upper
        // bounds: with thresholds 100 and 300, 100 gives 100 and 250 gives 150. Above the top
        // threshold the offset is taken from that threshold.
        List<List<string>> lists = GetRankingsInfo();
        int scores = score;
        if (scores <= int.Parse(lists[0][1]))
        {
            return scores;
        }
        else if (scores > int.Parse(lists[0][1]) && scores <= int.Parse(lists[1][1]))
        {
            return scores - int.Parse(lists[0][1]);
        }
        else if (scores > int.Parse(lists[1][1]) && scores <= int.Parse(lists[2][1]))
        {
            return scores - int.Parse(lists[1][1]);
        }
        else if (scores > int.Parse(lists[2][1]) && scores <= int.Parse(lists[3][1]))
        {
            return scores - int.Parse(lists[2][1]);
        }
        else if (scores > int.Parse(lists[3][1]) && scores <= int.Parse(lists[4][1]))
        {
            return scores - int.Parse(lists[3][1]);
        }
        else if (scores > int.Parse(lists[4][1]) && scores <= int.Parse(lists[5][1]))
        {
            return scores - int.Parse(lists[4][1]);
        }
        return scores - int.Parse(lists[5][1]);
    }


    public float GetCurrentLevel(int score)
    {
		// Width of the score's tier times 1.25; the first tier runs from 0, so its width is its
		// threshold, and scores above the top threshold reuse the last tier's width. With
		// thresholds 100 and 300, 80 gives 125 and 150 gives 250.
		List<List<string>> lists = GetRankingsInfo();
		int scores = score;
        if (scores <= int.Parse(lists[0][1]))
        {
            return int.Parse(lists[0][1]) * 1.25f;
        }
        else if (scores > int.Parse(lists[0][1]) && scores <= int.Parse(lists[1][1]))
        {
            return (int.Parse(lists[1][1]) - int.Parse(lists[0][1])) * 1.25f;
        }
        else if (scores > int.Parse(lists[1][1]) && scores <= int.Parse(lists[2][1]))
        {
            return (int.Parse(lists[2][1]) - int.Parse(lists[1][1])) * 1.25f;

        }
        else if (scores > int.Parse(lists[2][1]) && scores <= int.Parse(lists[3][1]))
        {
            return (int.Parse(lists[3][1]) - int.Parse(lists[2][1])) * 1.25f;

        }
        else if (scores > int.Parse(lists[3][1]) && scores <= int.Parse(lists[4][1]))
        {
            return (int.Parse(lists[4][1]) - int.Parse(lists[3][1])) * 1.25f;
        }
        else if (scores > int.Parse(lists[4][1]) && scores <= int.Parse(lists[5][1]))
        {
            return (int.Parse(lists[5][1]) - int.Parse(lists[4][1])) * 1.25f;
        }
        return (int.Parse(lists[5][1]) - int.Parse(lists[4][1])) * 1.25f;
    }

	public float GetCurrentLevelThreshold(int score)
	{
        // Upper threshold of the score's tier times 1.25, or the top threshold times 1.25 for
        // scores beyond it; 150 with thresholds 100 and 300 gives 375.
        List<List<string>> lists = GetRankingsInfo();
        int scores = score;
		if (scores <= int.Parse(lists[0][1]))
		{
            return int.Parse(lists[0][1]) * 1.25f;
		}
		else if (scores > int.Parse(lists[0][1]) && scores <= int.Parse(lists[1][1]))
		{
            return int.Parse(lists[1][1]) * 1.25f;
		}
		else if (scores > int.Parse(lists[1][1]) && scores <= int.Parse(lists[2][1]))
		{
            return int.Parse(lists[2][1]) * 1.25f;

        }
		else if (scores > int.Parse(lists[2][1]) && scores <= int.Parse(lists[3][1]))
		{
            return int.Parse(lists[3][1]) * 1.25f;

        }
		else if (scores > int.Parse(lists[3][1]) && scores <= int.Parse(lists[4][1]))
		{
            return int.Parse(lists[4][1]) * 1.25f;
        }
		else if (scores > int.Parse(lists[4][1]) && scores <= int.Parse(lists[5][1]))
		{
            return int.Parse(lists[5][1]) * 1.25f;
        }
        return int.Parse(lists[5][1]) * 1.25f;
	}

	public static int GetCurrentMedal(int score)
	{
        // Tier index from 0 to 6, with 0 up to the first threshold and 6 above the top one; it is
        // used to index listMedalEnable.
        List<List<string>> lists = GetRankingsInfo();
        int scores = score;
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

    public int GetCurrentMedal()
    {
        // The same lookup for this run's points.
        return GetCurrentMedal(GameController.instance.pointsScored);
    }    

    /// <summary>
    /// Get the next medal
    /// </summary>
    /// <returns>The medal.</returns>
	public int GetNextMedal()
	{
        // Tier index of this run's points plus one, capped at 6, so at the top tier the next and
        // current medals share an index.
        List<List<string>> lists = GetRankingsInfo();
        int scores = GameController.instance.pointsScored;
        if (scores <= int.Parse(lists[0][1]))
        {
            return 1;
        }
        else if (scores > int.Parse(lists[0][1]) && scores <= int.Parse(lists[1][1]))
        {
            return 2;
        }
        else if (scores > int.Parse(lists[1][1]) && scores <= int.Parse(lists[2][1]))
        {
            return 3;
        }
        else if (scores > int.Parse(lists[2][1]) && scores <= int.Parse(lists[3][1]))
        {
            return 4;
        }
        else if (scores > int.Parse(lists[3][1]) && scores <= int.Parse(lists[4][1]))
        {
            return 5;
        }
        else if (scores > int.Parse(lists[4][1]) && scores <= int.Parse(lists[5][1]))
        {
            return 6;
        }
        return 6;
    }

	public int GetHighestMedal()
	{
		List<List<string>> lists = GetRankingsInfo();
		// Uses the greater of best and current score, so a run that beats the best also moves the
		// highest medal; the result is tier plus one, capped at 6 like GetNextMedal.
		int scores = Mathf.Max(GameController.instance.GetBestScore(), GameController.instance.pointsScored);
		if (scores <= int.Parse(lists[0][1]))
		{
			return 1;
		}
		else if (scores > int.Parse(lists[0][1]) && scores <= int.Parse(lists[1][1]))
		{
			return 2;
		}
		else if (scores > int.Parse(lists[1][1]) && scores <= int.Parse(lists[2][1]))
		{
			return 3;
		}
		else if (scores > int.Parse(lists[2][1]) && scores <= int.Parse(lists[3][1]))
		{
			return 4;
		}
		else if (scores > int.Parse(lists[3][1]) && scores <= int.Parse(lists[4][1]))
		{
			return 5;
		}
		else if (scores > int.Parse(lists[4][1]) && scores <= int.Parse(lists[5][1]))
		{
			return 6;
		}
		return 6;
	}

	public void ShowCanvasRankingCongratulations()
	{
		// SetImage runs right after Instantiate, before the new canvas's Start, and reads this
		// canvas's medal lists through CanvasMainGame.instance.
		CanvasShowRanking script = Instantiate(canvasCongratulationsPrefab).GetComponent<CanvasShowRanking>();
        int currentMedal = CanvasMainGame.instance.GetCurrentMedal();
		script.SetImage();
	}
}

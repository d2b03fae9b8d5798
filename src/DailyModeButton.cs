/*
 * Controls the daily-mode entry button, which stays locked until UnlockDailyMode writes a
 * PlayerPrefs flag. Once it is unlocked, a once-per-second check compares a stored next-play time
 * with now. Until that time it shows a countdown and disables the button; after it, it enables the
 * button and stops the check. The static helpers load a message prefab from Resources, slide it in
 * from above the view, hold it, then slide it back out and destroy it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class DailyModeButton : MonoBehaviour
{
    public static string keyTime = "dailly_mode_time_next";
    public static string keyUnlocked = "daily_mode_unlocked";

    public Button button;

    public GameObject textDailyCountDownBgr;
    public Text textDailyCountDown;
    public GameObject halo;

    private DateTime timeToPlayDailyAgain;

    public Sprite spriteLocked;
    public Sprite spriteNormal;
    public Sprite spriteDisable;
    // Use this for initialization
    void Start()
    {
        // The sprite the button starts with becomes spriteNormal, replacing any inspector value;
        // it is put back whenever daily mode is available.
        spriteNormal = button.image.sprite;
        if (PlayerPrefs.HasKey(keyUnlocked))
        {
            if (PlayerPrefs.HasKey(keyTime))
            {
                timeToPlayDailyAgain = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(keyTime)));
            }
            else
            {
                DateTime currDateTime = DateTime.Now;
                // Without a saved time, midnight of today is stored; that moment has already
                // passed, so the first check shows the mode as available.
                timeToPlayDailyAgain = new DateTime(currDateTime.Year, currDateTime.Month, currDateTime.Day);
                PlayerPrefs.SetString(keyTime, timeToPlayDailyAgain.ToBinary().ToString());
            }
            InvokeRepeating("UpdateDailyModeCountDown", 0f, 1f);
        }
        else
        {
            if (textDailyCountDownBgr)
            {
                textDailyCountDownBgr.gameObject.SetActive(false);
            }
            GetComponent<Image>().sprite = spriteLocked;
            if (halo)
            {
                halo.gameObject.SetActive(false);
            }
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == false)
        {
            if (!this.IsInvoking("UpdateDailyModeCountDown"))
            {
                this.InvokeRepeating("UpdateDailyModeCountDown", 0f, 1f);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public static void UnlockDailyMode()
    {
        // The flag check makes the sound and the unlock message happen only on the first unlock.
        if (!PlayerPrefs.HasKey(keyUnlocked))
        {
            AudioManager.PlaySound(AudioManager.Instance().newBonus);
            PlayerPrefs.SetInt(keyUnlocked, 1);
            ShowMessageDailyModeStatus("Prefab/MessageDailyModeUnlocked");
        }
    }

    public static void ShowMessageDailyModeLocked()
    {
        ShowMessageDailyModeStatus("Prefab/MessageDailyModeLockedNew");
    }

    public static void ShowMessageDailyModeStatus(string prefabName)
    {
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        GameObject messageObject = Instantiate(prefab);
        Bounds cameraBounds = Utilities.OrthographicBounds();
        RectTransform r = messageObject.GetComponent<RectTransform>();
        // Example: a view height of 10 and a message height of 2 give a start y of 6 and a middle
        // y of 4. With the view centred on y 0 and a centred pivot, the message starts just above
        // the top edge and stops with its top edge on the view's top.
        Vector3 futurePosition = new Vector3(0, (cameraBounds.size.y + r.rect.size.y) / 2);
        messageObject.transform.position = futurePosition;
        Vector3 middlePosition = new Vector3(0, (cameraBounds.size.y - r.rect.size.y) / 2);
        // Both tweens start now, but the exit tween waits 3 s, so it runs after the 0.5 s entry
        // ends; the message is destroyed when the exit tween finishes.
        messageObject.transform.DOMove(middlePosition, 0.5f, false);
        messageObject.transform.DOMove(futurePosition, 0.5f, false).SetDelay(3f).OnComplete(delegate ()
        {
            Destroy(messageObject);
        });
    }

    private void DestroyObject(GameObject gameObj)
    {
        Destroy(gameObj);
    }

    public void ButtonDailyMode()
    {
        if (!PlayerPrefs.HasKey(keyUnlocked))
        {
            if (!CanvasMainMenu.instance.IsCameraCanvas())
            {
                CanvasMainMenu.instance.ShowMessageDailyModeLocked();
            }
            else
            {
                ShowMessageDailyModeLocked();
            }
        }
        else
        {
            Instantiate(GlobalServices.shareInstance.canvasDailyIntroPrefab);
        }
    }

    private void UpdateDailyModeCountDown()
    {
        // OnApplicationPause starts this check without looking at the unlock flag, so this return
        // leaves a locked button untouched.
        if (!PlayerPrefs.HasKey(keyUnlocked))
        {
            return;
        }
        DateTime now = DateTime.Now;
        TimeSpan timeSpan = timeToPlayDailyAgain - now;
        // A next-play time already passed counts as available, as does one more than 24 hours
        // ahead. Example: next play at 23:00 and now 20:30 show 02:30:00.
        if ((timeSpan.TotalHours > 24) || (timeSpan.TotalHours < 0))
        {
            button.image.sprite = spriteNormal;
            button.interactable = true;
            if (halo)
            {
                halo.SetActive(true);
            }
            if (textDailyCountDownBgr)
            {
                textDailyCountDownBgr.gameObject.SetActive(false);
            }
            textDailyCountDown.gameObject.SetActive(false);
            if (IsInvoking("UpdateDailyModeCountDown"))
                CancelInvoke("UpdateDailyModeCountDown");
        }
        else
        {
            button.image.sprite = spriteDisable;
            button.interactable = false;
            if (halo)
            {
                halo.SetActive(false);
            }
            if (textDailyCountDownBgr)
            {
                textDailyCountDownBgr.gameObject.SetActive(true);
            }
            textDailyCountDown.gameObject.SetActive(true);
            textDailyCountDown.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }
    }
}

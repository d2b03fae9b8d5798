/*
 * Shows the chest reward popup for magic hats. The count comes from a static field that is set
 * before the popup is created. Start adds it to the saved hat total, and ShowClaimButtons displays
 * it with claim buttons that fade in. Closing plays chest tweens by id.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CanvasAddMagicHat : CanvasGameOverWonDailyMode
{

    public static int numHatsRewarded = 0;

    public Image imageChestHalo;
    public ParticleSystem particle;


    protected override void Awake()
    {
        base.Awake();

        GetComponent<Canvas>().worldCamera = Camera.main;

        // numHatsRewarded is read only once, here, so it must be set before this canvas is
        // instantiated.
        nHat = numHatsRewarded;
    }

    public override void Start()
    {
        // The hats are credited only when a message label is assigned; the sound plays either way.
        if (textMessage)
        {
            textMessage.text = "You received " + nHat + " Magic Hats!";

            GameData.GetSharedGamedata().numMagicHat += nHat;

            if (TextMagicHat.instance) {
                TextMagicHat.instance.UpdateText();
            }
        }

        AudioManager.PlaySound(AudioManager.Instance().newMagicHat);
    }

    public override void DidShowPanelMain()
    {

    }

    public void ShowClaimButtons()
    {
        textNumHat.text = "+" + nHat;


        buttonClaimX2.gameObject.SetActive(true);
        buttonOK.gameObject.SetActive(true);

        // From makes each image fade in from transparent, and OK starts 1.5 seconds after
        // buttonClaimX2.
        buttonClaimX2.GetComponent<Image>().DOFade(0, 0.5f).From();
        buttonOK.GetComponent<Image>().DOFade(0, 0.5f).From().SetDelay(1.5f);

        if (particle)
        {
            particle.Play();
        }
    }

    public void DestroyMe()
    {
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update () {
		
	}

    public override void ClosePopup()
    {
        particle.gameObject.SetActive(false);
        imageChestHalo.gameObject.SetActive(false);

        DOTween.Play("ChestFrontClose");
        DOTween.Play("ChestBackClose");

        DOTween.Play("ChestHide");
        DOTween.Play("ChestHideScale");
    }

}

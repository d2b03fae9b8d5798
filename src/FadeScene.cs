using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FadeScene : MonoBehaviour
{
    public Image fadeImage;

    public const float defaultDuration = 0.35f;

    /// <summary>
    /// Starts fully black and fades to clear over 0.35s, then runs action.
    /// </summary>
    public void FadeIn(UnityAction action = null)
    {
        fadeImage.color = new Color(0, 0, 0, 1);
        fadeImage.DOFade(0, defaultDuration).OnComplete(delegate ()
        {
            if (action != null)
                action();
        });
    }

    //fade to black
    public void FadeOut(UnityAction action = null)
    {
        // Fading to black starts from fully clear, so a fade already in progress is stopped and
        // jumps first.
        fadeImage.DOKill();
        fadeImage.color = new Color(0, 0, 0, 0);
        fadeImage.DOFade(1, defaultDuration).OnComplete(delegate ()
        {
            if (action != null)
                action();
        });
    }

    public static FadeScene instance;
    void Awake()
    {
        // The most recently awakened instance wins.
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        FadeIn();
    }

    // Update is called once per frame
    void Update()
    {

    }

}

/*
 * Spins the rotate icon continuously, while a looping sequence fades the icon in, holds it and
 * fades it out. At the end of each pass the block turns a quarter turn clockwise.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class AnimRotateMode : MonoBehaviour
{

    public GameObject block;
    public GameObject rotateIcon;


    private Sequence seq;
    // Use this for initialization
    void Start()
    {
        //rotate icon
        rotateIcon.transform.DORotate(new Vector3(0, 0, -180), 1).SetEase(Ease.Linear).SetLoops(-1);

        Image image = rotateIcon.GetComponent<Image>();
        image.color = new Color(1, 1, 1, 0);

        seq = DOTween.Sequence();
        seq.SetDelay(1f);

        seq.Append(image.DOFade(1, 0.5f)).SetEase(Ease.Linear);
        // Fading from 1 to 1 changes nothing visible, so this step holds the icon fully shown for
        // half a second.
        seq.Append(image.DOFade(1, 0.5f)).SetEase(Ease.Linear); //delay

        seq.Append(image.DOFade(0, 0.5f)).SetEase(Ease.Linear);

        // OnStepComplete runs at the end of every loop, so each 1.5-second pass turns the block by
        // -90 degrees on z over 0.2 seconds, added to any rotation still running.
        seq.OnStepComplete(() => {

            block.transform.DOBlendableRotateBy(new Vector3(0, 0, -90), 0.2f);

        });

        seq.SetLoops(-1);
        // The id lets other code control this sequence by name.
        seq.Play().id = "seqAnimRotate";

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnDestroy() {
        seq.Kill();
    }
}

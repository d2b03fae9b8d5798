/*
 * Wobbles this object around its z axis in a repeating loop and stops the loop when the object is
 * destroyed.
 */
using UnityEngine;
using DG.Tweening;

public class GiftAnimation : MonoBehaviour
{
    Sequence sequence;
    
    // Start is called before the first frame update
    void Start()
    {
        Sequence mySequence = DOTween.Sequence();
        sequence = mySequence;
        // Swings of 0.1, 0.2, 0.2, 0.2 and 0.1 seconds give a 0.8-second wobble, then the 5-second
        // interval follows.
        mySequence.Append(transform.DORotate(new Vector3(0f, 0f, -10f), 0.1f).SetEase(Ease.Linear));
        mySequence.Append(transform.DORotate(new Vector3(0f, 0f, 10f), 0.2f).SetEase(Ease.Linear));
        mySequence.Append(transform.DORotate(new Vector3(0f, 0f, -10f), 0.2f).SetEase(Ease.Linear));
        mySequence.Append(transform.DORotate(new Vector3(0f, 0f, 10f), 0.2f).SetEase(Ease.Linear));
        mySequence.Append(transform.DORotate(new Vector3(0f, 0f, 0f), 0.1f).SetEase(Ease.Linear));
        mySequence.AppendInterval(5.0f);
        // A loop count of -1 repeats the sequence forever.
        mySequence.SetLoops(-1);
        mySequence.Play();
    }
    
    // Update is called once per frame
    void Update()
    {
        
    }

    void OnDestroy()
    {
        // Killing the looping tween stops it from animating the destroyed transform.
        sequence.Kill();
    }
}

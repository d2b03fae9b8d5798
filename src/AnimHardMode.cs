/*
 * Chains a slide-in to local x 0, a one-second hold and a slide-out to local x -142 for each block
 * in turn, and loops the whole chain forever.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class AnimHardMode : MonoBehaviour {

    public GameObject[] blocks;

    private Sequence seq;

    // Use this for initialization
    void Start () {

        seq = DOTween.Sequence();
        foreach (var block in blocks) {
            seq.Append(block.transform.DOLocalMoveX(0, 0.5f));
            seq.AppendInterval(1);
            seq.Append(block.transform.DOLocalMoveX(-142, 0.5f)).OnComplete(
                () => {
                    block.transform.localPosition = new Vector3(142, 0);
                }
            );
        }
        
        seq.SetLoops(-1);
        seq.Play();
    }

    // Update is called once per frame
    void Update () {
		
	}

    private void OnDestroy()
    {
        // The sequence loops without end, so it is killed here to stop it when this object goes
        // away.
        seq.Kill();
    }
}

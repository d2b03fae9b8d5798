using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Loops a bomb countdown 4..0, shakes the block at 0, then one blank tick before restarting.
/// </summary>
public class AnimBombMode : MonoBehaviour {

    public GameObject block;

    public Text textBomb;

    public Animator animatorBombWarning;


    int countdown = 4;

    // Use this for initialization
    void Start () {

        textBomb.text = countdown.ToString();
        InvokeRepeating("UpdateBombCountdown", 0, 1);
    }

    void UpdateBombCountdown() {
        // The blank tick at -1 resets to 4, which the following tick shows.
        if (countdown < 0) {

            textBomb.text = "";

            if (countdown <= -1)
            {
                countdown = 4;
                return;
            }
        }
        

        if(countdown >= 0) {

            textBomb.text = countdown.ToString();

            if (countdown == 0) {
                block.transform.DOShakePosition(1, new Vector3(20, 20), 50, 90);
            }

        }
        
        countdown--;
    }
	
	// Update is called once per frame
	void Update () {

    }
}

/*
 * Blinks a sprite between two smile frames every 0.3 seconds, started and stopped through Invoke
 * scheduling.
 */
using UnityEngine;

public class SmileFace : MonoBehaviour
{
	bool isSmile1 = true;

	public SpriteRenderer sp;

	public Sprite smile1, smile2;

	void Start () {
		
	}

    /// <summary>
    /// isSmile1 is reset only if an animation was running; the sprite shown at that moment stays as
    /// it is.
    /// </summary>
    public void StopAnimate()
    {
        if (IsInvoking())
        {
            CancelInvoke();
            isSmile1 = true;
        }
    }

	public void StartAnimate() {
		if (!IsInvoking()) {
			// ToggleSmileFace is called by its name as a string, so renaming it breaks the
			// animation.
			InvokeRepeating("ToggleSmileFace", 0.3f, 0.3f);
		}
	}

	public void ToggleSmileFace() {
		sp.sprite = isSmile1 ? smile1 : smile2;
		isSmile1 = !isSmile1;
	}
	
	void Update () {

	}
}

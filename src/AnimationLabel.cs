/*
 * Shows a number change as a vertical roll. The clone label takes the old text and slides out,
 * while the root label takes the new text and slides in to centre over 0.3 seconds. The new text
 * comes in from below when the value rises and from above when it falls.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class AnimationLabel : MonoBehaviour
{
    int value;
    Text text;
    RectTransform rt;
    Vector3 topPos, bottomPos;
    public Text rootLabel, cloneLabel;

    void Start ()
    {
        text = GetComponent<Text>();
        rt = GetComponent<RectTransform>();
        // Offsets are one rect height, so Start must run before an animated change or both stay
        // zero.
        topPos = new Vector3(0, rt.rect.height);
        bottomPos = new Vector3(0, -rt.rect.height);
    }
	
	// Update is called once per frame
	void Update () {}

    public void SetNewValue(int val, bool animation = true)
    {
        if (!animation)
        {
            rootLabel.text = cloneLabel.text = val.ToString();
            value = val;
            return;
        }

        if (value == val)
            return;

        Vector3 from = bottomPos, to = topPos;
        if (val < value)
        {
            from = topPos;
            to = bottomPos;
        }

        cloneLabel.text = rootLabel.text;
        cloneLabel.transform.localPosition = Vector3.zero;
        cloneLabel.transform.DOLocalMove(to, .3f);

        rootLabel.transform.localPosition = from;
        rootLabel.transform.DOLocalMove(Vector3.zero, .3f);
        rootLabel.text = val.ToString();
        value = val;
    }
}

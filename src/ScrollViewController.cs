/*
 * Snaps a horizontal row of images toward a target image, which is either the one nearest a centre
 * marker or one chosen by GotoItem. Each frame, Update measures every image's distance from the
 * centre and picks the target. Unless a drag is in progress, it then eases the panel toward that
 * target. StartDrag and EndDrag switch between free dragging and snapping.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewController : MonoBehaviour
{

    public RectTransform panel;
    public int startImage = 1;
    public Image[] imgs;

    public RectTransform center;

    float[] distance;
    float[] disReposition;

    public bool dragging;
    private float lerpSpeed = 12;
    private bool targetNearestItem = true;
    private int imgDistance;
    private int minImageNum;
    private int imgsLength;

    [SerializeField]
    private bool isInfinityScroll;

    private bool messageSend;

    // Use this for initialization
    void Start()
    {
        imgsLength = imgs.Length;
        distance = new float[imgsLength];
        disReposition = new float[imgsLength];
        // Spacing comes from the first two images, so at least two are needed. With startImage 3
        // and spacing 200, the panel starts at x -400.
        imgDistance = (int)Mathf.Abs(imgs[1].GetComponent<RectTransform>().anchoredPosition.x - imgs[0].GetComponent<RectTransform>().anchoredPosition.x);
        panel.anchoredPosition = new Vector2((startImage - 1) * -imgDistance, 0f);

    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < imgs.Length; i++)
        {
            disReposition[i] = center.GetComponent<RectTransform>().position.x - imgs[i].GetComponent<RectTransform>().position.x;
            distance[i] = Mathf.Abs(disReposition[i]);
            if (isInfinityScroll)
            {
                // With infinite scroll on, an image more than 1000 units from the centre jumps a
                // full row length to the other end.
                if (disReposition[i] > 1000)
                {
                    float curX = imgs[i].GetComponent<RectTransform>().anchoredPosition.x;
                    float curY = imgs[i].GetComponent<RectTransform>().anchoredPosition.y;
                    Vector2 newAnchoredPos = new Vector2(curX + (imgsLength * imgDistance), curY);
                    imgs[i].GetComponent<RectTransform>().anchoredPosition = newAnchoredPos;
                }

                if (disReposition[i] < -1000)
                {
                    float curX = imgs[i].GetComponent<RectTransform>().anchoredPosition.x;
                    float curY = imgs[i].GetComponent<RectTransform>().anchoredPosition.y;
                    Vector2 newAnchoredPos = new Vector2(curX - (imgsLength * imgDistance), curY);
                    imgs[i].GetComponent<RectTransform>().anchoredPosition = newAnchoredPos;
                }
            }

        }

        if (targetNearestItem)
        {
            float minDistance = Mathf.Min(distance);

            for (int a = 0; a < imgs.Length; a++)
            {
                // When distances are equal, the later index wins.
                if (minDistance == distance[a])
                {
                    minImageNum = a;

                }
            }
        }


        if (!dragging)
        {
            // Drives the panel's x toward the negative of the target image's anchored x.
            LerpToBttn(-imgs[minImageNum].GetComponent<RectTransform>().anchoredPosition.x);
        }

    }

    void LerpToBttn(float position)
    {
        // Moves a fraction of deltaTime * 12 of the remaining gap each frame, then jumps the last
        // 3 units so the panel settles exactly on the target.
        float newX = Mathf.Lerp(panel.anchoredPosition.x, position, Time.deltaTime * lerpSpeed);
        if (Mathf.Abs(position - newX) < 3f)
            newX = position;

        // Within 1 unit, compared by absolute value, the arrival is logged once, and messageSend
        // stays set until the next StartDrag.
        if (Mathf.Abs(newX) >= Mathf.Abs(position) - 1 && Mathf.Abs(newX) <= Mathf.Abs(position) + 1)
        {
            if (!messageSend)
            {
                messageSend = true;
                Debug.Log("MESSAGE SEND: " + imgs[minImageNum].name);
                SendMessageFromItem(minImageNum);
            }
        }
        Vector2 newPosition = new Vector2(newX, panel.anchoredPosition.y);
        panel.anchoredPosition = newPosition;
    }

    void SendMessageFromItem(int itemIndex)
    {
        Debug.Log("MESSAGE SEND");
    }

    public void StartDrag()
    {
        messageSend = false;
        lerpSpeed = 12;
        dragging = true;
        targetNearestItem = true;
    }
    public void EndDrag()
    {
        dragging = false;
    }

    /// <summary>
    /// The index is 1-based. Turning off nearest targeting keeps this target until StartDrag turns
    /// it back on.
    /// </summary>
    public void GotoItem(int itemIndex)
    {
        targetNearestItem = false;
        minImageNum = itemIndex - 1;
    }


    public void SetListItem(List<Sprite> list)
    {
        foreach (var icon in imgs)
        {
            // Each image takes the sprite at its own position in imgs, so the list needs at least
            // as many entries as there are images.
            icon.sprite = list[imgs.ToList().IndexOf(icon)];
        }
    }



}

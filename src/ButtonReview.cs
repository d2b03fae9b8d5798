/*
 * While the pointer is held on this button, it turns itself invisible, moves under the game-over
 * canvas and hides the main panel; on release it restores its colour, shows the panel and moves
 * back under it.
 */
using UnityEngine;
using EventTrigger = UnityEngine.EventSystems.EventTrigger;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonReview : EventTrigger
{
    private Button button;

    // Start is called before the first frame update
    void Start()
    {
        button = GetComponent<Button>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public override void OnPointerDown(PointerEventData data)
    {
		Debug.Log("OnPointerDown called.");
        button.image.color = Color.clear;
        // Reparenting comes before hiding the panel; as a child of panelMain this object would be
        // disabled with it.
        transform.SetParent(CanvasGameOver.instance.transform);
        CanvasGameOver.instance.panelMain.SetActive(false);
    }
    
    public override void OnPointerUp(PointerEventData data)
	{
		Debug.Log("OnPointerUp called.");
        button.image.color = Color.white;
        CanvasGameOver.instance.panelMain.SetActive(true);
        transform.SetParent(CanvasGameOver.instance.panelMain.transform);
    }
    
}

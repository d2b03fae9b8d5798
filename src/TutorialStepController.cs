/*
 * Drives one tutorial step with touch dragging. A touch that raycasts onto a block picks the block
 * up, and moving the finger drags it while asking the board whether the current spot is valid.
 * Lifting the finger either places the block on the board or sends it back. When the placement
 * completes the middle line, the board clears and the controller moves to the next step a second
 * later.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TutorialStepController : MonoBehaviour {


    GameObject gameObjectToDrag;
    Vector3 offset;

    Vector3 v3Target;
    Vector3 touchWorldPos;
    Vector3 dragObjectOriginal;

    Vector3 dragOriginalPos;

    public TutorialBoard board;

    public TutorialBlock block1;


    public GameObject handPoint;


    public Text textMessage;

    bool isValid = false;

    Vector3 v3touch;

    Vector3 deltaVector = new Vector3(0, 1, 0);

    // Use this for initialization
    void Start () {
        handPoint.transform.position = block1.transform.position;
        // The hand hint starts over block1 and moves to its own local origin in 1.4 seconds,
        // restarting from block1 on every loop.
        handPoint.transform.DOLocalMove(Vector3.zero, 1.4f).SetLoops(-1);

    }
	
	// Update is called once per frame
	void Update () {

        // With two or more fingers down nothing is handled, so a multi-touch frame neither picks
        // up nor drops a block.
        if (Input.touches.Length > 1)
        {
            return;
        }

        foreach (Touch touch in Input.touches) { 

            v3touch = touch.position;

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    TouchBegan();
                    break;

                case TouchPhase.Moved:
                    TouchMoved();
                    break;

                case TouchPhase.Ended:
                    TouchEnded();
                    break;

                case TouchPhase.Canceled:
                    // A cancelled touch returns the block as an invalid drop does.
                    isValid = false;
                    TouchEnded();
                    break;
            }
        }
    }

    void TouchBegan() {

        touchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(v3touch.x, v3touch.y));
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(v3touch);
        // This uses a 3D physics raycast, so only objects with 3D colliders are picked, and the
        // hit object is expected to carry a TutorialBlock and a BoxCollider.
        if (Physics.Raycast(ray, out hit)) {


            gameObjectToDrag = hit.collider.gameObject;
            dragOriginalPos = gameObjectToDrag.transform.position;

            gameObjectToDrag.GetComponent<TutorialBlock>().SetChildDragState();

            BoxCollider boxCollider = gameObjectToDrag.GetComponent<BoxCollider>();
            // The dragged block is raised by its collider height above the finger so the finger
            // does not hide it.
            deltaVector = new Vector3(0, boxCollider.size.y);


            dragObjectOriginal = gameObjectToDrag.transform.position;

            // Keeping the touch-to-block offset stops the block from jumping to the finger on the
            // first move.
            offset = touchWorldPos - dragObjectOriginal;

        }

    }

    void TouchMoved() {

        if (gameObjectToDrag) {
            touchWorldPos = (Camera.main.ScreenToWorldPoint(new Vector3(v3touch.x, v3touch.y)));
            v3Target = touchWorldPos - offset;

            v3Target.z = 0;

            gameObjectToDrag.transform.position = new Vector3(v3Target.x, v3Target.y) + deltaVector;

            // Validity is recomputed after every move, so a drop relies on the last moved
            // position; a touch that ends without moving counts as invalid.
            isValid = board.CheckBlockIsValid(gameObjectToDrag, false);

        }
    }

    void TouchEnded()
    {
        if (gameObjectToDrag)
        {
            if (isValid)
            {
                AudioManager.PlaySound(AudioManager.Instance().drop);
                gameObjectToDrag.GetComponent<TutorialBlock>().SetChildOnBoardState();
                board.SetSelectedBlock(gameObjectToDrag);

                handPoint.SetActive(false);

                //CHeck if clear
                
                if (board.IsCleared()) {
                    textMessage.text = "Good job!";
                    board.ClearBoard();

                    // Invoke calls GoToNextStep by name after one second, which gives the clear
                    // effect time to play.
                    Invoke("GoToNextStep", 1);

                }
            }
            else
            {
                gameObjectToDrag.transform.position = dragOriginalPos;
                gameObjectToDrag.GetComponent<TutorialBlock>().SetChildNormalState();
            }
        }

        // Resetting both here means the next touch starts with no block held and no validity
        // carried over.
        isValid = false;
        gameObjectToDrag = null;
    }

    public void GoToNextStep() {
        // Relies on a scene object named Controller that carries a TutorialController.
        GameObject.Find("Controller").GetComponent<TutorialController>().GoToNextStep();
    }
}

using UnityEngine;
using UnityEngine.UI;

public class SoundButton : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // Includes inactive children, so hidden buttons also get the click sound.
        Button[] btnArray = GetComponentsInChildren<Button>(true);

        foreach (Button btn in btnArray)
        {
            btn.gameObject.AddComponent<ButtonClickSound>();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonClickSound : MonoBehaviour, IPointerDownHandler
{
    AudioSource audioSource;
    /// <summary>
    /// Plays on press rather than release, skips muted or non-interactable buttons, and adds its
    /// AudioSource once on first use. A Button component is required.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (GameData.GetSharedGamedata().isSoundOff)
            return;

        if (!GetComponent<Button>().interactable)
            return;

        if (!audioSource)
            audioSource = gameObject.AddComponent<AudioSource>();

        audioSource.PlayOneShot(AudioManager.Instance().buttonClicked);
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

}

using UnityEngine;

public class ButtonAudioSource : MonoBehaviour {
    public AudioSource audioSource;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Plays the clip assigned to audioSource from its start.
    /// </summary>
    public void PlayButtonClicked()
    {
        audioSource.Play();
    }
}

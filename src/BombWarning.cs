using UnityEngine;


public class BombWarning : MonoBehaviour
{
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Deactivates the whole marker; Update stops running until reactivated.
    /// </summary>
    public void didExploded()
    {
        gameObject.SetActive(false);
    }
}

using UnityEngine;
using UnityEngine.UI;

public class ButtonFunction : MonoBehaviour
{
    protected Button button;

    public string firebaseEventKey;

    protected virtual void Awake()
    {
        button = GetComponent<Button>();
    }

    // Start is called before the first frame update
    protected virtual void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public virtual void OnClick()
    {
        // An empty but non-null key set in the Inspector still logs events.
        if (firebaseEventKey != null)
        {
            // log event old firebase
            FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + firebaseEventKey);
            
            // event new firebase
            FirebaseTracker.LogPressButton(firebaseEventKey);
        }
    }
}

/*
 * Holds an on-screen debug log that survives scene loads and that static callers append lines to.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasDebug : MonoBehaviour {

    public Text textDebug;

    private static CanvasDebug sharedInstance;
    private static bool didSearch = false;

    public static CanvasDebug GetSharedInstance()
    {
        // The scene is searched by name only once. If no CanvasDebug object exists then, later
        // calls return null and LogMessage drops its messages.
        if (sharedInstance == null && !didSearch)
        {
            GameObject canvasGO = GameObject.Find("CanvasDebug");
            if(canvasGO != null)
            {
                sharedInstance = canvasGO.GetComponent<CanvasDebug>();
            }
            didSearch = true;
        }
        return sharedInstance;
    }

    public static void LogMessage(string message)
    {
        CanvasDebug canvasDebug = GetSharedInstance();
        if(canvasDebug != null)
        {
            // Each message is appended to the existing text as a new line ending in CRLF.
            canvasDebug.textDebug.text = canvasDebug.textDebug.text + message + "\r\n";
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(this);
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void CloseCanvas() {
        Destroy(gameObject);
    }
}

using UnityEngine;
using UnityEngine.SceneManagement;

public class MainCameraLoadScene : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
		Application.targetFrameRate = 60;

		// With colour backgrounds the scene object named "background" must exist, or Find returns
		// null and this throws.
		if (VersionConfig.USING_COLOR_BACKGROUND)
		{
			GameObject.Find("background").SetActive(false);
			ThemeModeController.UpdateThemMode();
		}

		// Load scene
		if (!PlayerPrefs.HasKey("ShowTutorial"))
		{
			SceneManager.LoadScene(VersionConfig.SCENE_TUTORIAL);
		}
		else
		{
			SceneManager.LoadScene(VersionConfig.SCENE_MAIN_MENU_NAME);
		}
	}

	// Update is called once per frame
	void Update()
	{

	}
}

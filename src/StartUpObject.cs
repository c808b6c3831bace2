using UnityEngine;

/// <summary>
/// Start-up behaviour that sets full screen, makes sure a GameManager exists, and handles the
/// screenshot key.
/// </summary>
public class StartUpObject : MonoBehaviour 
{
	private void Awake()
	{
		Debug.Log("Main Object Awake");

		Screen.fullScreen = true;

		// Creates the GameManager only once, so loading this object in a later scene does not add
		// a second one.
		if (SingletonMonoBehaviour<GameManager>.GetInstance() == null)
		{
			SingletonMonoBehaviour<GameManager>.CreateInstance();
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		// Screenshots are taken only when the configuration reports the editor platform.
		if (Input.GetKeyDown(mScreenshotKeyCode) && Singleton<ConfigurationManager>.GetInstance().IsCurrentPlatformEditor() == true)
		{
			// The name is the time in ticks, so each capture keeps its own file.
			ScreenCapture.CaptureScreenshot(Application.dataPath + "/Resources/Images/" + System.DateTime.Now.Ticks.ToString() + ".png");
		}
	}

	public KeyCode mScreenshotKeyCode = KeyCode.PageDown;
}

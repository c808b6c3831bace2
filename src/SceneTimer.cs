/*
 * Waits mSecondsDuration seconds, optionally starting only after the splash screen finishes, then
 * invokes the click of every object tagged ButtonGhost, once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using UnityEngine.EventSystems;

public class SceneTimer : MonoBehaviour {

    /// <summary>
    /// While true, timing waits for SplashScreen.isFinished; the flag then clears and counting
    /// begins.
    /// </summary>
    public bool mIsLogoGoneTested = false;
    /// <summary>
    /// A negative value stops counting, so the buttons are never clicked.
    /// </summary>
    public float mSecondsDuration = 1;
    private bool mIsActive = true;
    private float mSecondsPassed = 0;

    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
        if (mIsLogoGoneTested && SplashScreen.isFinished == true) {
            mIsLogoGoneTested = false;
        }
        if (mSecondsDuration >= 0.0f && mIsLogoGoneTested == false) {
            mSecondsPassed += Time.deltaTime;
            if (mIsActive && mSecondsPassed >= mSecondsDuration) {
                GameObject[] buttonGhostArray = GameObject.FindGameObjectsWithTag ("ButtonGhost");
                for (int i = 0; i < buttonGhostArray.Length; i++) {
                    buttonGhostArray [i].GetComponent<Button> ().onClick.Invoke ();
                }
                // After firing, the timer keeps counting but never clicks again.
                mIsActive = false;
            }
        }
    }
}

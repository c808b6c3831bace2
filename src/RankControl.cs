/*
 * Drives the rank and assisted-mode indicators on a canvas. UpdateData shows the local rank as
 * filled stars, or one empty star at rank 0, and shows the kid image only while kid mode is on.
 * Update fades the kid text, grows and fades a wave image as the shared opacity falls, and blinks
 * the button prompt while a shared countdown runs. Static fields carry opacity and countdown
 * across instances and scenes. Only the first instance to run Start starts the countdown, and only
 * when kid mode is off and IsRankStillNoob reports true.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RankControl : MonoBehaviour {

    private Text mTextRank;
    private Text mTextKid;
    private Text mTextButtonKid;
    private Image mImageKid;
    private Image mImageKidWave;
    private Color mTextKidColour = Color.white;
    /// <summary>
    /// Serves as the countdown start and clamp limit; UpdateData sets it to 0 on this instance when
    /// kid mode is on, so the clamp in Update ends any running countdown on the next frame.
    /// </summary>
    private float mKidWarningSecondsDuration = 20.0f;
    /// <summary>
    /// Shared, so a fade started by SetKidWarningEnabled continues in whichever instance is
    /// present.
    /// </summary>
    private static float mTextKidOpacity = 0.0f;
    private static bool mIsFirstScriptInstance = true;
    private static float mKidWarningSecondsLeft = 0.0f;

    void Start () {
        // search for various GameObjects and initialize/update respective static variables
        bool isUpdateDataNecessary = false;
        GameObject itemRank = GameObject.Find("TextRank");
        if (itemRank != null) {
            mTextRank = itemRank.GetComponent<Text>();
            isUpdateDataNecessary = true;
        }
        GameObject itemKid = GameObject.Find("TextKid");
        if (itemKid != null) {
            mTextKid = itemKid.GetComponent<Text>();
            mTextKidColour = mTextKid.color;
            // Applies the shared opacity while keeping the text's own color.
            mTextKid.color = new Color(mTextKidColour.r, mTextKidColour.g, mTextKidColour.b, mTextKidOpacity);
            mTextKid.text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_MAIN_ASSISTED_MODE);
            isUpdateDataNecessary = true;
        }
        GameObject itemImageKid = GameObject.Find("ImageKid");
        if (itemImageKid != null) {
            mImageKid = itemImageKid.GetComponent<Image>();
            isUpdateDataNecessary = true;
        }
        GameObject itemImageKidWave = GameObject.Find("ImageKidWave");
        if (itemImageKidWave != null) {
            mImageKidWave = itemImageKidWave.GetComponent<Image>();
            isUpdateDataNecessary = true;
        }
        if (mIsFirstScriptInstance) {
            mIsFirstScriptInstance = false;
            // begin the blinking if needed
            mKidWarningSecondsLeft = QuestionGroupManager.GetInstance().IsKidModeEnabled() == false && ScoreManager.GetInstance().IsRankStillNoob() == true ? mKidWarningSecondsDuration : 0.0f;
            isUpdateDataNecessary = true;
        }
        GameObject itemButtonKid = GameObject.Find("TextButtonKid");
        if (itemButtonKid != null) {
            mTextButtonKid = itemButtonKid.GetComponent<Text>();
            mTextButtonKid.text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_MAIN_PRESS_FOR_ASSISTED_MODE);
            // Blink phase comes from the whole seconds left, visible on odd and hidden on even;
            // 19.4 s gives 19 and is visible, 18.7 s is hidden. Set here so a new scene shows the
            // right phase before its first Update.
            mTextButtonKid.color = new Color(mTextButtonKid.color.r, mTextButtonKid.color.g, mTextButtonKid.color.b, ((int) mKidWarningSecondsLeft) % 2 == 0 ? 0.0f : 1.0f);
            isUpdateDataNecessary = true;
        }
        // call the update function if finding one of several GameObject was successful
        if (isUpdateDataNecessary) {
            UpdateData ();
        }
    }

	void Update () {
        if (mTextKid != null) {
            // Keeps running until both the stored opacity and the text's alpha are 0, so one last
            // frame writes alpha 0.
            if (mTextKidOpacity > 0.0f || mTextKid.color.a > 0.0f) {
                // Falls 0.05 per second, so a full fade takes 20 seconds.
                mTextKidOpacity -= 0.05f * Time.deltaTime;
                mTextKidOpacity = Mathf.Clamp01(mTextKidOpacity);
                mTextKid.color = new Color(mTextKidColour.r, mTextKidColour.g, mTextKidColour.b, mTextKidOpacity);
                if (mImageKidWave != null) {
                    // x goes from 0 to 1 while opacity falls from 1 to 0.9, during the first 2
                    // seconds. Opacity 0.95 gives x 0.5, scale 15.5 and wave alpha 0.5; after that
                    // the wave stays at scale 30 and alpha 0.
                    float x = Mathf.Clamp(10.0f * (1.0f - mTextKidOpacity), 0.0f, 1.0f);
                    mImageKidWave.transform.localScale = (1.0f + (30.0f - 1.0f) * x) * Vector3.one;
                    mImageKidWave.color = new Color(mTextKidColour.r, mTextKidColour.g, mTextKidColour.b, 1.0f - x);
                }
            }
        }
        // if nessesary, newly created text must be blinking as long as the timer has not reached 0
        if (mKidWarningSecondsLeft > 0.0f) {
            // Clamped so the countdown stops at exactly 0 and the blinking ends.
            mKidWarningSecondsLeft = Mathf.Clamp(mKidWarningSecondsLeft - Time.deltaTime, 0.0f, mKidWarningSecondsDuration);
            if (mTextButtonKid != null) {
                mTextButtonKid.color = new Color(mTextButtonKid.color.r, mTextButtonKid.color.g, mTextButtonKid.color.b, ((int) (mKidWarningSecondsLeft)) % 2 == 0 ? 0.0f : 1.0f);
            }
        }
    }

    public void SetKidWarningEnabled(bool isEnabled) {
        // 1 starts a full fade and wave in every instance's Update; 0 clears the text on the next
        // frame.
        mTextKidOpacity = isEnabled == true ? 1.0f : 0.0f;
    }

    public void UpdateData () {
        if (mTextRank != null) {
            int localRank = ScoreManager.GetInstance().GetLocalRank();
            string starRank = string.Empty;
            for (int i = 0; i < localRank; i++) {
                starRank += "★";
            }
            // Rank 3 gives three filled stars; rank 0 or below gives one empty star.
            mTextRank.text = localRank > 0 ? starRank : "☆";
        }
        bool isKidModeEnabled = QuestionGroupManager.GetInstance().IsKidModeEnabled();
        if (mImageKid != null) {
            Color c = mImageKid.color;
            mImageKid.color = new Color(c.r, c.g, c.b, isKidModeEnabled == true ? 1.0f : 0.0f);
        }
        if (isKidModeEnabled) {
            mKidWarningSecondsDuration = 0.0f;
        }
        if (mImageKidWave != null) {
            // Copies the kid text's color, including its alpha, so the wave needs mTextKid found
            // whenever ImageKidWave exists.
            mImageKidWave.color = mTextKid.color;
        }
    }

    /// <summary>
    /// Only reaches RankControl components placed directly on objects tagged Canvas; the helper
    /// below searches the same way.
    /// </summary>
    public static void SearchForRankControlComponentsAndUpdateData() {
        GameObject[] canvasArray = GameObject.FindGameObjectsWithTag("Canvas");
        for (int i = 0; i < canvasArray.Length; i++) {
            if (canvasArray[i].GetComponent<RankControl>() != null) {
                canvasArray[i].GetComponent<RankControl>().UpdateData();
            }
        }
    }

    public static void SearchForRankControlComponentsAndSetKidWarningEnabled(bool isEnabled) {
        GameObject[] canvasArray = GameObject.FindGameObjectsWithTag("Canvas");
        for (int i = 0; i < canvasArray.Length; i++) {
            if (canvasArray[i].GetComponent<RankControl>() != null) {
                canvasArray[i].GetComponent<RankControl>().SetKidWarningEnabled(isEnabled);
            }
        }
    }

}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Question timer: counts the seconds used while not paused, shows the prize for the share of the
/// duration still left and makes it the current score prize.
/// </summary>
public class ImageTimerControl : MonoBehaviour
{
    //  To be set from the Editor
    public float mSecondsDuration = 20.0f;
    public float mSecondsExtraTime = 2.0f;

    // Shares of the duration left, in percent, from which each label is shown; below the last
    // one the last label is shown
    private static readonly float[] LABEL_PERCENTAGES_LEFT = { 99.5f, 90.0f, 80.0f, 70.0f, 60.0f, 50.0f, 40.0f, 30.0f, 20.0f, 10.0f };

    private float mSecondsUsed = 0.0f;
    private bool mIsPaused = true;

    private string mLabelPrefix = string.Empty;
    private string mLabelSuffix = string.Empty;
    private string[] mLabels = new string[LABEL_PERCENTAGES_LEFT.Length + 1];

    void Update()
    {
        if (mIsPaused == false && IsTimeOver() == false)
        {
            int wholeSecondsUsed = (int)mSecondsUsed;

            mSecondsUsed = Mathf.Min(mSecondsUsed + Time.deltaTime, GetSecondsMaximum());

            if ((int)mSecondsUsed > wholeSecondsUsed)
            {
                Singleton<SoundManager>.GetInstance().Play(SoundManager.AudioClipID.AUDIO_CLIP_ID_TICK_1);
            }

            UpdateLabelAndPrize();
        }
    }

    private void UpdateLabelAndPrize()
    {
        float percentageLeft = 100.0f * (mSecondsDuration - mSecondsUsed) / mSecondsDuration;

        int labelIndex = 0;
        while ((labelIndex < LABEL_PERCENTAGES_LEFT.Length) && (percentageLeft < LABEL_PERCENTAGES_LEFT[labelIndex]))
        {
            labelIndex++;
        }

        GetComponentInChildren<Text>().text = mLabelPrefix + mLabels[labelIndex] + mLabelSuffix;

        //  The points a hit earns are the ones on screen
        Singleton<ScoreManager>.GetInstance().SetCurrentScorePrize(int.Parse(mLabels[labelIndex]));
    }

    public void ResetTime()
    {
        mSecondsUsed = 0.0f;

        UpdateLabelAndPrize();
    }

    public void SetPaused(bool isPaused, bool isSpinningPausedToo)
    {
        mIsPaused = isPaused;

        if (isSpinningPausedToo)
        {
            transform.GetChild(0).GetComponent<AnimationSpinning>().SetPaused(isPaused);
        }
    }

    public bool IsTimeOver()
    {
        return mSecondsUsed >= GetSecondsMaximum();
    }

    public float GetSecondsUsed()
    {
        return mSecondsUsed;
    }

    public float GetSecondsDurationWithoutExtraTime()
    {
        return mSecondsDuration;
    }

    public float GetSecondsMaximum()
    {
        return mSecondsDuration + mSecondsExtraTime;
    }

    /*
     * Labels
     */
    public void SetLabelPrefix(string labelPrefix) { mLabelPrefix = labelPrefix; }
    public void SetLabelSuffix(string labelSuffix) { mLabelSuffix = labelSuffix; }
    public void SetLabel99p5AndGreater(string label) { mLabels[0] = label; }
    public void SetLabel90AndGreater(string label) { mLabels[1] = label; }
    public void SetLabel80AndGreater(string label) { mLabels[2] = label; }
    public void SetLabel70AndGreater(string label) { mLabels[3] = label; }
    public void SetLabel60AndGreater(string label) { mLabels[4] = label; }
    public void SetLabel50AndGreater(string label) { mLabels[5] = label; }
    public void SetLabel40AndGreater(string label) { mLabels[6] = label; }
    public void SetLabel30AndGreater(string label) { mLabels[7] = label; }
    public void SetLabel20AndGreater(string label) { mLabels[8] = label; }
    public void SetLabel10AndGreater(string label) { mLabels[9] = label; }
    public void SetLabelLessThan10(string label) { mLabels[10] = label; }
}

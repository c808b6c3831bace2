/*
 * Animates a slider from 0 up to a maximum value over a fixed cycle with a cubic ease-out, and
 * prints the value as text on the slider's second child. The cycle runs once after
 * ResetTimeAndValue, which Start calls, and then Update changes nothing until the next reset.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsBarAnimatedControl : MonoBehaviour
{
    //  Status stats
    float mSecondsPassed = 0;

    public Slider mSlider;
    public float mCycleSeconds = 3;
    /// <summary>
    /// The 0..1 slider value is multiplied by this for the text, so 0.5 shows as 50.
    /// </summary>
    public float mValueMultiplier = 100;
    public int mValueDecimals = 2;
    public string mValueSuffix = "%";

    /// <summary>
    /// Target the slider reaches at the end of the cycle, kept in 0..1 by the setters.
    /// </summary>
    float mMaximumValue = 1;

    void Start()
    {
        //  Reset calculations
        ResetTimeAndValue();
    }

    void Update()
    {
        //  Deal with time passed
        if (mSecondsPassed < mCycleSeconds)
        {
            //  Update all that must be update for the clock
            mSecondsPassed += Time.deltaTime;
            mSecondsPassed = Mathf.Clamp(mSecondsPassed, 0, mCycleSeconds);

            //  Deal with printing
            float currentProgress = mSecondsPassed / mCycleSeconds; //  From 0 to 1
            currentProgress = Mathf.Clamp01(currentProgress); //    Just in case

            // Ease-out 1 - (1 - p)^3: with a 3-second cycle, at 1.5 s p is 0.5 and the slider
            // shows 0.875 of the maximum; the final step snaps exactly to the maximum.
            float currentValueRelative = (mSecondsPassed >= mCycleSeconds) ? mMaximumValue : (mMaximumValue * (1.0f - Mathf.Pow(1.0f - currentProgress, 3f)));
            currentValueRelative = Mathf.Clamp01(currentValueRelative); //    Maximum module 
            mSlider.value = currentValueRelative;

            //  Print raw value
            if (mValueDecimals > 0)
            {
                // Multiplying and dividing by 10 to the power of the decimals cancel, so the
                // rounding comes from the "F" format; 0.875 with multiplier 100 and 2 decimals
                // prints "87.50%".
                mSlider.transform.GetChild(1).GetComponent<Text>().text = ((currentValueRelative * mValueMultiplier * Mathf.Pow(10, mValueDecimals) / Mathf.Pow(10, mValueDecimals))).ToString("F" + mValueDecimals.ToString()) + mValueSuffix;
            }
            else
            {
                mSlider.transform.GetChild(1).GetComponent<Text>().text = ((currentValueRelative * mValueMultiplier)).ToString("F" + 0) + mValueSuffix;
            }
        }
    }

    public void ResetTimeAndValue()
    {
        mSecondsPassed = 0;
        mSlider.value = 0;
    }

    public void AddValue(float valueAdded)
    {
        // Raises both the shown value and the target, so a running cycle keeps easing toward the
        // larger maximum.
        mSlider.value = Mathf.Clamp01(mSlider.value + valueAdded);
        mMaximumValue = Mathf.Clamp01(mMaximumValue + valueAdded);
    }

    public void SetForcedLoadingText(string loadingText)
    {
        // Update overwrites this text on its next frame while a cycle is still running.
        mSlider.transform.GetChild(1).GetComponent<Text>().text = loadingText;
    }

    public void SetMaximumValue(float maximumValue)
    {
        // Does not restart the cycle; once it has finished, the new maximum only shows after
        // ResetTimeAndValue.
        mMaximumValue = maximumValue;
        mMaximumValue = Mathf.Clamp01(mMaximumValue);
    }
}

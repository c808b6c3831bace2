using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

/// <summary>
/// Same beat as AnimationBeating, plus two options: fading the alpha of a Text on this object, and
/// holding the pose for mSecondsFrozenHalfway when the cycle crosses the first-stage boundary and
/// when it reaches its end.
/// </summary>
public class AnimationBeatingTextVersion : MonoBehaviour 
{
    //To be chosen from the Editor
    public float mCycleSeconds = 1.0f;        //A cycle is one full play of the animation, from beginning to end
    public float mFirstStagePercentage = 0.2f; //0 to 1 percentage of cycle time; animation speeds up by a factor given by the base scale parameter, and then goes back to the original scale
    public Vector3 mBeatDirection = Vector3.zero; //A beating position change alongside the beating scale; (3,3,3) given will make it beat in both the upper right corner of the screen
    public float mBeatDirectionReturnFactor = 1.0f;
    public float mScaleMultiplier = 2.0f;  //Should be greater than 1; original object scale (set up in the editor and stored on launch) times this gives the maximum beating scale
    public Vector3 mFixedScaleMultipliers = Vector3.zero; //All positive or 0. If non-zero, it is the factor by which the arrow has a fixed scale on all axis at mCycleSeconds * mFirstStagePercentage
                                                          //These change the scale causing the animation, so they should preferrably be before scale multiplier

    //New origin position: re-made with a random seed, based on the previous origin
    public Vector3 mNewOriginRandomFactors = Vector3.zero;

    public int mMaximumNumberOfCycles = -1; //-1 for infinite number of cycles = makes it beat forever

    public float mTextAlphaTarget = 1.0f; //mTextAlphaTarget and mTextAlphaOrigin must have their default values (given) changed in inspector for the animation to happen

    private Transform mCurrentTransform;
    private Vector3 mPositionOrigin;
    private Vector3 mPositionOriginSaved; //saved if mNewOriginRandomFactors is used
    private Vector3 mScaleOrigin;
    private int mNumberOfCyclesPassed;

    public bool mIsPausedOnStart; //Set from Editor
    private bool mIsPaused;
    private float mSecondsPassed;
    private float mSecondsFrozenLeft;
    private bool mIsFrozenAtEnd;
    public bool mIsOriginReDoneOnLaunch = false;
    public float mSecondsDelayLaunch = 0.0f; //Value in seconds passed up until the animation begins
    public float mSecondsDelayLaunchSaved = 0.0f; //Value in seconds passed up until the animation begins
    public bool mIsTextAlphaChanged = false;

    public bool mIsFrozenHalfway = false;
    public float mSecondsFrozenHalfway = 0.5f;

    private void Start()
    {
        mCurrentTransform = transform;
        mPositionOrigin = mCurrentTransform.localPosition;
        mPositionOriginSaved = mPositionOrigin;
        mScaleOrigin = mCurrentTransform.localScale;
        mSecondsPassed = 0.0f;
        // Kept so ResetNumberOfCyclesPassedAndLaunchDelay can restart the delay, since
        // mSecondsDelayLaunch itself counts down to 0.
        mSecondsDelayLaunchSaved = mSecondsDelayLaunch;
        mNumberOfCyclesPassed = 0;

        SetPaused(mIsPausedOnStart);
    }

    //Receives x originValue in the range [originIntervalMinimum, oririginIntervalMaximum]
    //  and maps it to the similar position in the range [destinationIntervalMinimum, destinationIntervalMaximum]
    private float remapInterval(float originValue, float originIntervalMinimum, float originIntervalMaximum, float destinationIntervalMinimum, float destinationIntervalMaximum)
    {
        float originPercentage01 = (Mathf.Clamp(originValue, originIntervalMinimum, originIntervalMaximum) - originIntervalMinimum)
            / (originIntervalMaximum - originIntervalMinimum);

        float remappedValue = destinationIntervalMinimum + (destinationIntervalMaximum - destinationIntervalMinimum) * originPercentage01;
        return remappedValue;
    }

    void Update()
    {
        if (mSecondsDelayLaunch > 0.0)
        {
            mSecondsDelayLaunch -= Time.deltaTime;
            if (mSecondsDelayLaunch < 0.0)
            {
                mSecondsDelayLaunch = 0.0f;
                if (mIsOriginReDoneOnLaunch)
                {
                    mCurrentTransform = transform;
                    mPositionOrigin = mCurrentTransform.localPosition;
                    mPositionOriginSaved = mPositionOrigin;
                }
            }
        }

        if (mIsPaused == false && mSecondsDelayLaunch <= 0.0)
        {
            bool isContinueToAnimate = false;
            // -1 means unlimited. 0 or any other negative value never animates.
            if (mMaximumNumberOfCycles == -1 || mNumberOfCyclesPassed < mMaximumNumberOfCycles)
            {
                isContinueToAnimate = true;
            }

            if (isContinueToAnimate == true)
            {
                // The percentages before and after this frame's time step are both needed to
                // detect the single frame that crosses a hold point.
                float secondsPassed = mSecondsPassed;
                float secondsPassedPercentage = mSecondsPassed / mCycleSeconds;
                secondsPassedPercentage = Mathf.Clamp01(secondsPassedPercentage);

                mSecondsPassed += Time.deltaTime;
                float secondsPassedAfter = mSecondsPassed;
                float secondsPassedPercentageAfter = mSecondsPassed / mCycleSeconds;
                secondsPassedPercentageAfter = Mathf.Clamp01(secondsPassedPercentageAfter);

                //If we were not animating before and are now, we have reached the freezing frame and should then start freezing for a bit
                bool isFreezingStartingNow = (secondsPassedPercentage <= mFirstStagePercentage
                    && secondsPassedPercentageAfter > mFirstStagePercentage);

                //Same, but for the end of the animation, marking where is frozen
                bool isFreezingAtEndStartingNow = (mIsFrozenAtEnd == false 
                    && (secondsPassedPercentage < 1.0 && secondsPassedPercentageAfter >= 1.0));

                // A hold starts only when mIsFrozenHalfway is set. The crossing frame is drawn
                // with the pre-crossing time. mIsFrozenAtEnd keeps the end crossing from starting
                // a second hold while one runs.
                if ((isFreezingStartingNow || isFreezingAtEndStartingNow) && mIsFrozenHalfway == true)
                {
                    mIsFrozenAtEnd = isFreezingAtEndStartingNow;
                    mSecondsFrozenLeft = mSecondsFrozenHalfway;

                    mSecondsPassed = secondsPassed; //Our perception of time is time is "frozen" during this freezing stage, because it indeed is frozen
                    secondsPassedPercentageAfter = secondsPassedPercentage;
                }

                //If we were already freezing right after the freezing frame and are still not done freezing, or if we were naturally freezing,
                //  overwrite the now saved values back again, and ignore this frame
                else if (mSecondsFrozenLeft > 0.0f)
                {
                    // The hold ends on the first frame the countdown goes below zero. That frame
                    // is still held, and clearing mIsFrozenAtEnd lets a later end crossing hold
                    // again.
                    mSecondsFrozenLeft -= Time.deltaTime;
                    if (mSecondsFrozenLeft < 0.0f)
                    {
                        mSecondsFrozenLeft = 0.0f;
                        mIsFrozenAtEnd = false;
                    }

                    mSecondsPassed = secondsPassed; //Our perception of time is time is "frozen" during this freezing stage, because it indeed is frozen
                    secondsPassedPercentageAfter = secondsPassedPercentage;
                }

                //Staying in the first stage of animation
                if (secondsPassedPercentageAfter <= mFirstStagePercentage)
                {
                    if (mScaleMultiplier > 1.0)
                    {
                        // Example: first stage 0.2, multiplier 2, percentage 0.1 gives 1.5 ×
                        // origin scale.
                        mCurrentTransform.localScale = remapInterval(secondsPassedPercentageAfter, 0.0f, mFirstStagePercentage, 1.0f, mScaleMultiplier) * mScaleOrigin;
                    }

                    if (mBeatDirection != Vector3.zero)
                    {
                        mCurrentTransform.localPosition = mPositionOrigin + remapInterval(secondsPassedPercentageAfter, 0.0f, mFirstStagePercentage, 0.0f, 1.0f) * mBeatDirection;
                    }

                    if (mIsTextAlphaChanged == true && GetComponent<Text>() != null)
                    {
                        // Only alpha changes; RGB is copied as is. Alpha fades from 0 to
                        // mTextAlphaTarget over the first stage. During a hold it is
                        // mTextAlphaTarget at the halfway point and 0 at the end.
                        Color newTextMeshColor = new Color(GetComponent<Text>().color.r, GetComponent<Text>().color.g,
                            GetComponent<Text>().color.b, GetComponent<Text>().color.a);

                        //Text mesh alpha not changed while we are in the buffer time
                        newTextMeshColor.a = (mSecondsFrozenLeft > 0.0f ? (mIsFrozenAtEnd == true ? 0.0f : mTextAlphaTarget)
                            : remapInterval(secondsPassedPercentageAfter, 0.0f, mFirstStagePercentage, 0.0f, mTextAlphaTarget));

                        GetComponent<Text>().color = newTextMeshColor;
                    }
                }

                else //If in second stage of animation - going back to the origin position and scale
                {
                    if (mScaleMultiplier > 1.0)
                    {
                        // Example: first stage 0.2, multiplier 2, percentage 0.6 gives 2 − 0.5 =
                        // 1.5 × origin scale.
                        mCurrentTransform.localScale = (mScaleMultiplier
                            - remapInterval(secondsPassedPercentageAfter, mFirstStagePercentage, 1.0f, 0.0f, mScaleMultiplier - 1.0f)) * mScaleOrigin;
                    }

                    if (mBeatDirection != Vector3.zero)
                    {
                        mCurrentTransform.localPosition = mPositionOrigin + mBeatDirection
                            - mBeatDirectionReturnFactor * remapInterval(secondsPassedPercentageAfter, mFirstStagePercentage, 1.0f, 0.0f, 1.0f) * mBeatDirection;
                    }

                    if (mIsTextAlphaChanged == true && GetComponent<Text>() != null)
                    {
                        // Alpha fades from mTextAlphaTarget to 0 over the second stage. Example:
                        // target 1, first stage 0.2, percentage 0.6 gives 0.5.
                        Color newTextMeshColor = new Color(GetComponent<Text>().color.r, GetComponent<Text>().color.g,
                            GetComponent<Text>().color.b, GetComponent<Text>().color.a);

                        //Text mesh alpha not changed while we are in the buffer time
                        newTextMeshColor.a = (mSecondsFrozenLeft > 0.0f ? (mIsFrozenAtEnd == true ? 0.0f : mTextAlphaTarget)
                            : (mTextAlphaTarget - remapInterval(secondsPassedPercentageAfter, mFirstStagePercentage, 1.0f,
                        0.0f, mTextAlphaTarget)));

                        GetComponent<Text>().color = newTextMeshColor;
                    }
                }

                // Runs after the beat, so non-zero axes stay pinned to factor × origin scale.
                if (mFixedScaleMultipliers != Vector3.zero)
                {
                    if (mFixedScaleMultipliers.x != 0.0f)
                    {
                        mCurrentTransform.localScale = new Vector3(
                            mFixedScaleMultipliers.x * mScaleOrigin.x, mCurrentTransform.localScale.y, mCurrentTransform.localScale.z);
                    }

                    if (mFixedScaleMultipliers.y != 0.0f)
                    {
                        mCurrentTransform.localScale = new Vector3(
                            mCurrentTransform.localScale.x, mFixedScaleMultipliers.y * mScaleOrigin.y, mCurrentTransform.localScale.z);
                    }

                    if (mFixedScaleMultipliers.z != 0.0f)
                    {
                        mCurrentTransform.localScale = new Vector3(
                            mCurrentTransform.localScale.x, mCurrentTransform.localScale.y, mFixedScaleMultipliers.z * mScaleOrigin.z);
                    }
                }

                // During an end hold the clamped percentage is already 1. The cycle is therefore
                // counted and time reset on the first held frame. The rest of the hold keeps time
                // at 0, showing the start pose with alpha 0.
                if (secondsPassedPercentageAfter >= 1.0)
                {
                    if (mMaximumNumberOfCycles > -1)
                    {
                        mNumberOfCyclesPassed++;
                    }

                    mSecondsPassed = 0.0f;

                    if (mNewOriginRandomFactors != Vector3.zero)
                    {
                        // Offsets are drawn around the saved launch origin, so the origin never
                        // drifts beyond the factors.
                        mPositionOrigin = mPositionOriginSaved
                            + Random.Range(-mNewOriginRandomFactors.x, mNewOriginRandomFactors.x) * Vector3.right
                            + Random.Range(-mNewOriginRandomFactors.y, mNewOriginRandomFactors.y) * Vector3.up
                            + Random.Range(-mNewOriginRandomFactors.z, mNewOriginRandomFactors.z) * Vector3.forward;
                    }
                }

                // When a hold starts, the crossing frame was drawn from the pre-crossing time.
                // Storing the post-crossing time puts the next frame's "before" value past the
                // boundary, so the same crossing is not detected again.
                if ((isFreezingStartingNow || isFreezingAtEndStartingNow) && mIsFrozenHalfway == true) //if the freezing frame occurred (one single frame)
                {
                    mSecondsPassed = secondsPassedAfter;
                }
            }
        }
    }

    /// <summary>
    /// Pausing resets world rotation to identity. Position, scale and alpha keep their last values.
    /// </summary>
    public void SetPaused(bool isStopped)
    {
        mIsPaused = isStopped;
        if (mIsPaused == true)
        {
            mCurrentTransform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        }
    }

    public void ResetTransformAndSecondsPassed()
    {
        mCurrentTransform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        mSecondsPassed = 0.0f;
    }

    /// <summary>
    /// Stays 0 while the maximum is -1, because the counter only increases for limited runs.
    /// </summary>
    public int GetNumberOfCyclesPassed()
    {
        return mNumberOfCyclesPassed;
    }

    /// <summary>
    /// Only the cycle count and the launch delay are restored. Time within the cycle and any
    /// running hold are kept.
    /// </summary>
    public void ResetNumberOfCyclesPassedAndLaunchDelay()
    {
        mNumberOfCyclesPassed = 0;
        mSecondsDelayLaunch = mSecondsDelayLaunchSaved;
    }

    public void SetMaximumNumberOfCycles(int maximumNumberOfCycles)
    {
        mMaximumNumberOfCycles = maximumNumberOfCycles;
    }
}

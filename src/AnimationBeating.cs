using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

/// <summary>
/// Pulses the object once per cycle. In the first stage it grows toward the peak scale and offset.
/// In the second stage it returns. Only localScale, localPosition and, on pause, rotation are
/// written.
/// </summary>
public class AnimationBeating : MonoBehaviour 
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

    private Transform mCurrentTransform;
    private Vector3 mPositionOrigin;
    private Vector3 mPositionOriginSaved; //saved if mNewOriginRandomFactors is used
    private Vector3 mScaleOrigin;
    private int mNumberOfCyclesPassed;

    public bool mIsPausedOnStart; //Set from Editor
    private bool mIsPaused;
    private float mSecondsPassed;

    public bool mIsOriginReDoneOnLaunch = false;
    public float mSecondsDelayLaunch = 0.0f; //Value in seconds passed up until the animation begins

    private void Start()
    {
        mCurrentTransform = transform;
        mPositionOrigin = mCurrentTransform.localPosition;
        mPositionOriginSaved = mPositionOrigin;
        // Captured once at launch. Every scale this script writes is a multiple of this value.
        mScaleOrigin = mCurrentTransform.localScale;
        mSecondsPassed = 0.0f;
        mNumberOfCyclesPassed = 0;

        // SetPaused uses mCurrentTransform, so it must run after the transform is cached above.
        SetPaused(mIsPausedOnStart);
    }

    //Receives x originValue in the range [originIntervalMinimum, oririginIntervalMaximum]
    //  and maps it to the similar position in the range [destinationIntervalMinimum, destinationIntervalMaximum]
    private float remapInterval(float originValue, float originIntervalMinimum, float originIntervalMaximum, float destinationIntervalMinimum, float destinationIntervalMaximum)
    {
        // Clamps the input to the origin interval, then maps it linearly. The origin interval must
        // have nonzero width. Example: remapInterval(0.1, 0, 0.2, 1, 2) returns 1.5.
        float originPercentage01 = (Mathf.Clamp(originValue, originIntervalMinimum, originIntervalMaximum) - originIntervalMinimum)
            / (originIntervalMaximum - originIntervalMinimum);

        float remappedValue = destinationIntervalMinimum + (destinationIntervalMaximum - destinationIntervalMinimum) * originPercentage01;
        return remappedValue;
    }

    void Update()
    {
        // Nothing animates until the delay runs out. When it drops below zero, the origin can be
        // recaptured, so the beat starts from wherever the object was moved during the delay.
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
            // -1 means unlimited. 0 or any other negative value stops the animation before its
            // first frame.
            if (mMaximumNumberOfCycles == -1 || mNumberOfCyclesPassed < mMaximumNumberOfCycles)
            {
                isContinueToAnimate = true;
            }

            if (isContinueToAnimate == true)
            {
                mSecondsPassed += Time.deltaTime;
                float secondsPassedPercentage = mSecondsPassed / mCycleSeconds;
                // Clamping lets a long frame that overshoots the cycle end still draw the final
                // pose. The leftover time is dropped when the cycle resets.
                secondsPassedPercentage = Mathf.Clamp01(secondsPassedPercentage);

                if (secondsPassedPercentage <= mFirstStagePercentage)
                {
                    if (mScaleMultiplier > 1.0)
                    {
                        // Scale grows from 1× to mScaleMultiplier × origin. Example: first stage
                        // 0.2, multiplier 2, percentage 0.1 gives 1.5 × origin.
                        mCurrentTransform.localScale = remapInterval(secondsPassedPercentage, 0.0f, mFirstStagePercentage, 1.0f, mScaleMultiplier) * mScaleOrigin;
                    }

                    if (mBeatDirection != Vector3.zero)
                    {
                        mCurrentTransform.localPosition = mPositionOrigin + remapInterval(secondsPassedPercentage, 0.0f, mFirstStagePercentage, 0.0f, 1.0f) * mBeatDirection;
                    }
                }

                else //If in second stage of animation - going back to the origin position and scale
                {
                    if (mScaleMultiplier > 1.0)
                    {
                        // Scale falls from mScaleMultiplier back to 1×. Example: first stage 0.2,
                        // multiplier 2, percentage 0.6 is halfway through this stage, giving 2 −
                        // 0.5 = 1.5 × origin.
                        mCurrentTransform.localScale = (mScaleMultiplier
                            - remapInterval(secondsPassedPercentage, mFirstStagePercentage, 1.0f, 0.0f, mScaleMultiplier - 1.0f)) * mScaleOrigin;
                    }

                    if (mBeatDirection != Vector3.zero)
                    {
                        // The offset moves from mBeatDirection to (1 − mBeatDirectionReturnFactor)
                        // × mBeatDirection. A factor of 1 ends at the origin, and 0.5 ends
                        // halfway.
                        mCurrentTransform.localPosition = mPositionOrigin + mBeatDirection
                            - mBeatDirectionReturnFactor * remapInterval(secondsPassedPercentage, mFirstStagePercentage, 1.0f, 0.0f, 1.0f) * mBeatDirection;
                    }
                }

                // Runs after the beat, so each non-zero axis is pinned to its factor × origin
                // scale for the whole cycle. Axes left at zero keep beating.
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

                if (secondsPassedPercentage >= 1.0)
                {
                    // With -1 the counter is never increased, so it stays 0.
                    if (mMaximumNumberOfCycles > -1)
                    {
                        mNumberOfCyclesPassed++;
                    }

                    mSecondsPassed = 0.0f;

                    if (mNewOriginRandomFactors != Vector3.zero)
                    {
                        // Each axis gets an offset drawn from [-factor, factor] around the saved
                        // launch origin, not the previous random one. The origin never drifts
                        // further than the factors.
                        mPositionOrigin = mPositionOriginSaved
                            + Random.Range(-mNewOriginRandomFactors.x, mNewOriginRandomFactors.x) * Vector3.right
                            + Random.Range(-mNewOriginRandomFactors.y, mNewOriginRandomFactors.y) * Vector3.up
                            + Random.Range(-mNewOriginRandomFactors.z, mNewOriginRandomFactors.z) * Vector3.forward;
                    }
                }
            }
        }

    }

    /// <summary>
    /// Pausing resets world rotation to identity. Position and scale keep the last frame's values.
    /// </summary>
    public void SetPaused(bool isStopped)
    {
        mIsPaused = isStopped;
        if (mIsPaused == true)
        {
            mCurrentTransform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        }
    }

    /// <summary>
    /// Only rotation and cycle time are reset. Scale and position follow on the next unpaused
    /// frame.
    /// </summary>
    public void ResetTransformAndSecondsPassed()
    {
        mCurrentTransform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        mSecondsPassed = 0.0f;
    }

    public void ResetNumberOfCyclesPassed()
    {
        mNumberOfCyclesPassed = 0;
    }

    public void SetMaximumNumberOfCycles(int maximumNumberOfCycles)
    {
        mMaximumNumberOfCycles = maximumNumberOfCycles;
    }
}

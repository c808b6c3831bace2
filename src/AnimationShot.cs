using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

/// <summary>
/// Moves the object each cycle along a constant-acceleration path from its origin. Optional alpha
/// fades run at both ends of the cycle, on an Image or, if there is none, on the Renderer's
/// material.
/// </summary>
public class AnimationShot : MonoBehaviour
{
    //To be chosen from the Editor
    public float mCycleSeconds = 1.0f;        //A cycle is one full play of the animation, from beginning to end
    public Vector3 mInitialLinearVelocity = Vector3.zero; //Units per second, constant magnitude and direction over time
    public Vector3 mAcceleration = Vector3.zero; //Units per second ^ 2, constant magnitude and direction over time
    public bool mInvertXLinearVelocityOnCycle = false; //Only right now inverting x velocity is supported
    public bool mIsStoppedIfDistanceDecreases = false; //Animation stops as soon as the projectile would be getting closer to the origin point
    public Vector3 mNewOriginRandomFactors = Vector3.zero; //New origin position: re-made with a random seed, based on the previous origin

    public float mSecondsDelayLaunch = 0.0f; //Value in seconds passed up until the animation begins

    public float mTimeScaleFactor = 1.0f; //While greater than 1 the animation is sped up, while smaller (but over 0) is slowed down

    public int mMaximumNumberOfCycles = -1; //-1 for infinite number of cycles = makes it beat forever
    public float mFadeInCyclePercentage = 0.0f; //0-1 exclusive, 100% fade in = always opaque; most of the times, no more than 0.5 is used
    public float mFadeOutCyclePercentage = 0.0f;
    public float mFadeMaximumOpacity = 1.0f; //if less than 1 it will only go up to this level of opacity and not be fully opaque

    private Transform mCurrentTransform;
    private Vector3 mPositionOrigin;
    private Vector3 mPositionOriginSaved; //saved if mNewOriginRandomFactors is used
    private int mNumberOfCyclesPassed;
    private bool mIsPositionUpdated;

    public bool mIsBusy; //Can only be started again when not "busy" (when finished one animation cycle)

    //Set from Editor or from script by whoever calls this object
    public bool mIsPausedOnStart;
    private bool mIsPaused;
    private float mSecondsPassed;

    private void Start()
    {
        mCurrentTransform = transform;
        mPositionOrigin = mCurrentTransform.localPosition;
        mPositionOriginSaved = mPositionOrigin;
        mSecondsPassed = 0.0f;
        mNumberOfCyclesPassed = 0;
        mIsPositionUpdated = true;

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
            // Clamped at 0, so the check below starts the animation on the same frame the delay
            // runs out.
            mSecondsDelayLaunch = Mathf.Max(mSecondsDelayLaunch, 0.0f);

            // Alpha is forced to 0 every frame of the delay, so a fading object stays invisible
            // until launch. The object needs an Image or a Renderer here. Reading
            // Renderer.material gives this renderer its own material copy, so objects sharing the
            // material do not fade with it.
            if (mFadeInCyclePercentage > 0.0) //if it has fade, we make it transparent from the beggining
            {
                if (GetComponent<Image>() == null)
                {
                    Color newObjectMaterialColor = GetComponent<Renderer>().material.color;
                    newObjectMaterialColor.a = 0.0f;
                    GetComponent<Renderer>().material.color = newObjectMaterialColor;
                }

                else
                {
                    Color newObjectMaterialColor = GetComponent<Image>().color;
                    newObjectMaterialColor.a = 0.0f;
                    GetComponent<Image>().color = newObjectMaterialColor;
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
                // Set on every animated frame. It is cleared only at a cycle end, once the count
                // reaches the maximum.
                mIsBusy = true;

                mSecondsPassed += Time.deltaTime * mTimeScaleFactor;
                // The time scale cancels out of the percentage, so a cycle and its fades still
                // last mCycleSeconds of real time. Only the motion uses scaled time. Example:
                // scale 2, cycle 1 s, after 0.5 s of real time mSecondsPassed is 1 and the
                // percentage is 0.5.
                float secondsPassedPercentage = mSecondsPassed / (mCycleSeconds * mTimeScaleFactor);
                secondsPassedPercentage = Mathf.Clamp01(secondsPassedPercentage);

                if (mFadeInCyclePercentage > 0.0f && secondsPassedPercentage <= mFadeInCyclePercentage)
                {
                    // Example: fade-in 0.25, maximum opacity 0.8, percentage 0.125 gives alpha
                    // 0.4. Between the two fade windows, alpha keeps the last value written.
                    float newOpacity = mFadeMaximumOpacity * remapInterval(secondsPassedPercentage, 0.0f, mFadeInCyclePercentage, 0.0f, 1.0f);

                    if (GetComponent<Image>() == null)
                    {
                        Color newObjectMaterialColor = GetComponent<Renderer>().material.color;
                        newObjectMaterialColor.a = newOpacity;
                        GetComponent<Renderer>().material.color = newObjectMaterialColor;
                    }

                    else
                    {
                        Color newObjectMaterialColor = GetComponent<Image>().color;
                        newObjectMaterialColor.a = newOpacity;
                        GetComponent<Image>().color = newObjectMaterialColor;
                    }
                }

                // Fades from mFadeMaximumOpacity to 0 over the last part of the cycle. Where the
                // windows overlap, this one is written last and wins.
                if (mFadeOutCyclePercentage > 0.0f && secondsPassedPercentage >= (1.0f - mFadeOutCyclePercentage))
                {
                    float newOpacity = mFadeMaximumOpacity * (1.0f - remapInterval(secondsPassedPercentage,
                        1.0f - mFadeOutCyclePercentage, 1.0f, 0.0f, 1.0f));

                    if (GetComponent<Image>() == null)
                    {
                        Color newObjectMaterialColor = GetComponent<Renderer>().material.color;
                        newObjectMaterialColor.a = newOpacity;
                        GetComponent<Renderer>().material.color = newObjectMaterialColor;
                    }

                    else
                    {
                        Color newObjectMaterialColor = GetComponent<Image>().color;
                        newObjectMaterialColor.a = newOpacity;
                        GetComponent<Image>().color = newObjectMaterialColor;
                    }
                }

                // Squared distances are compared, which gives the same ordering as real distances
                // without a square root.
                float newMagnitude = (mCurrentTransform.localPosition - mPositionOrigin).sqrMagnitude;
                // Position is origin + v·t + ½·a·t². Example: velocity (2,0,0), acceleration
                // (0,-4,0), 0.5 scaled seconds gives origin + (1, -0.5, 0).
                Vector3 newPosition = mPositionOrigin + mSecondsPassed * mInitialLinearVelocity + 0.5f * mSecondsPassed * mSecondsPassed * mAcceleration;

                if (mIsStoppedIfDistanceDecreases)
                {
                    if ((newPosition - mPositionOrigin).sqrMagnitude < newMagnitude)
                    {
                        // Once cleared, the position stays put for every later cycle. Only Start
                        // sets the flag back.
                        mIsPositionUpdated = false;
                    }
                }

                if (mIsPositionUpdated)
                {
                    mCurrentTransform.localPosition = newPosition;
                }

                if (secondsPassedPercentage >= 1.0)
                {
                    // Counted on every cycle, even when the maximum is -1. With -1 the check below
                    // is always true, so mIsBusy drops at every cycle end.
                    mNumberOfCyclesPassed++;

                    if (mNumberOfCyclesPassed >= mMaximumNumberOfCycles)
                    {
                        mIsBusy = false;
                    }

                    mSecondsPassed = 0.0f;

                    if (mInvertXLinearVelocityOnCycle)
                    {
                        // Flipping x each cycle makes alternate cycles travel mirrored along local
                        // x.
                        mInitialLinearVelocity = new Vector3(-mInitialLinearVelocity.x, mInitialLinearVelocity.y, mInitialLinearVelocity.z);
                    }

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
            }
        }
    }

    /// <summary>
    /// Pausing resets world rotation to identity. Position and alpha keep their last values.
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

    public void ResetNumberOfCyclesPassed()
    {
        mNumberOfCyclesPassed = 0;
    }

    public void SetMaximumNumberOfCycles(int maximumNumberOfCycles)
    {
        mMaximumNumberOfCycles = maximumNumberOfCycles;
    }
}

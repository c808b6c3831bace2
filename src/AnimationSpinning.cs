/*
 * Turns the object one full turn around Z every mCycleSeconds. Each frame it sets an absolute
 * world rotation from the elapsed time instead of adding per-frame steps. SetPaused stops the
 * timer and snaps the rotation back to zero.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class AnimationSpinning : MonoBehaviour 
{
    //To be chosen from the Editor
    public float mCycleSeconds = 1.0f;        //A cycle is one full play of the animation

    private Transform mCurrentTransform;
    public bool mIsPausedOnStart; //Set from Editor
    private bool mIsPaused;
    private float mSecondsPassed;

    private void Start()
    {
        mCurrentTransform = transform;
        mSecondsPassed = 0.0f;

        SetPaused(mIsPausedOnStart);
    }

    void Update()
    {
        if (mIsPaused == false)
        {
            mSecondsPassed += Time.deltaTime;
            // Time past the cycle end is dropped, not carried into the next cycle; for example,
            // with a 1s cycle, 1.03s clamps to 1.0, which gives -360 degrees, and the timer then
            // resets to 0.
            mSecondsPassed = Mathf.Clamp(mSecondsPassed, 0.0f, mCycleSeconds);

            mCurrentTransform.rotation = Quaternion.Euler(0.0f, 0.0f, -360.0f * mSecondsPassed / mCycleSeconds);

            if (mSecondsPassed >= mCycleSeconds)
            {
                mSecondsPassed = 0.0f;
            }
        }
    }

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
        // Only rotation is reset here; the pause state is left as it was.
        mCurrentTransform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        mSecondsPassed = 0.0f;
    }
}

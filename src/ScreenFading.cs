/*
 * Fades the screen by drawing a full-screen tinted texture with immediate-mode GUI while giving
 * the tagged GUI root and tagged 3D objects the inverse alpha. RequestFade arms a fade and locks
 * buttons tagged ButtonNormal; OnGUI then steps the alpha on each repaint until it reaches 0 or 1,
 * and unlocks the buttons. Start requests a fade in, so every scene begins fully covered and
 * clears.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenFading : MonoBehaviour
{
    /// <summary>
    /// The texture is drawn in this color with mCurrentAlphaValue as its alpha.
    /// </summary>
    public Color mFadingColor = Color.white;
    /// <summary>
    /// Alpha change per second: at 1 a full fade takes about one second, at 2 about half a second.
    /// </summary>
    public float mFadingVelocityFactor = 1;
    /// <summary>
    /// True while a fade is running; IsFading reports it.
    /// </summary>
    public bool mIsUpdatePending = false;

    float mCurrentAlphaValue = 1;
    bool mIsAlphaIncreasing = false;
    /// <summary>
    /// Makes the first repaint of a fade in use a step of zero, so the screen is drawn fully
    /// covered once before the alpha starts to drop.
    /// </summary>
    bool mIsFadeInFirstUpdatePending = false;

    void Start()
    {
        SetActiveGUIRoot(false);
        RequestFade(true);

        GameObject GUIRoot = GameObject.FindGameObjectWithTag("GUIRoot");

        if (GUIRoot != null)
        {
            // The canvas group gets 1 minus the overlay alpha, so the UI is invisible while the
            // screen is covered; the GUIRoot object must have a CanvasGroup.
            GUIRoot.GetComponent<CanvasGroup>().alpha = 1 - mCurrentAlphaValue;
        }

        GameObject[] objectArray = GameObject.FindGameObjectsWithTag("Object3D");
        foreach (GameObject go in objectArray)
        {
            // Each tagged object must have a Renderer; only materials with a _Color property are
            // faded.
            if ((go.GetComponent<Renderer>().material.HasProperty("_Color") == true))
            {
                Color color = go.GetComponent<Renderer>().material.color;
                color.a = 1 - mCurrentAlphaValue;
                go.GetComponent<Renderer>().material.color = color;
            }
        }

    }

    void OnGUI()
    {
        // OnGUI runs for several events a frame; the fade moves once, on the repaint
        if (mIsUpdatePending && Event.current.type == EventType.Repaint)
        {
            // Example: a fade in at velocity 1 with 0.02 s frames lowers alpha by 0.02 per
            // repaint, from 1 to 0 in about 50 repaints.
            mCurrentAlphaValue += (mIsAlphaIncreasing ? 1.0f : -1.0f) * mFadingVelocityFactor * (mIsFadeInFirstUpdatePending ? 0 : Time.deltaTime);
            mCurrentAlphaValue = Mathf.Clamp01(mCurrentAlphaValue);

            // The fade texture comes from an Image component on the same object.
            Texture fadingTexture = GetComponent<Image>().mainTexture;

            GUI.color = new Color(mFadingColor.r, mFadingColor.g, mFadingColor.b, mCurrentAlphaValue);
            GUI.depth = -1000;

            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadingTexture);

            GameObject GUIRoot = GameObject.FindGameObjectWithTag("GUIRoot");

            if (GUIRoot != null)
            {
                GUIRoot.GetComponent<CanvasGroup>().alpha = 1 - mCurrentAlphaValue;
            }

            GameObject[] objectArray = GameObject.FindGameObjectsWithTag("Object3D");
            foreach (GameObject go in objectArray)
            {
                if ((go.GetComponent<Renderer>().material.HasProperty("_Color") == true))
                {
                    Color color = go.GetComponent<Renderer>().material.color;
                    color.a = 1 - mCurrentAlphaValue;
                    go.GetComponent<Renderer>().material.color = color;
                }
            }

            if (mIsFadeInFirstUpdatePending == true)
            {
                SetActiveGUIRoot(true);
                mIsFadeInFirstUpdatePending = false;
            }

            //  Now, asert if the fading is finished
            if ((mIsAlphaIncreasing == true) && (mCurrentAlphaValue == 1))
            {
                // Clamp01 pins the value to exactly 0 or 1, so these equality checks do end the
                // fade; a finished fade in leaves mIsAlphaIncreasing true and a finished fade out
                // leaves it false.
                mIsUpdatePending = false;
                mIsAlphaIncreasing = false;
            }
            else if ((mIsAlphaIncreasing == false) && (mCurrentAlphaValue == 0))
            {
                mIsUpdatePending = false;
                mIsAlphaIncreasing = true;
            }

            if (mIsUpdatePending == false)
            {
                LockUnlockInterface(false);
            }
        }

        // This runs even when no fade is pending, so after a completed fade out the cover keeps
        // being drawn on every GUI event.
        if (mCurrentAlphaValue == 1)
        {
            //  Keep the screen fully covered while it is completely faded out
            Texture fadingTexture = GetComponent<Image>().mainTexture;

            GUI.color = new Color(mFadingColor.r, mFadingColor.g, mFadingColor.b, mCurrentAlphaValue);
            GUI.depth = -1000;

            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadingTexture);
        }
    }

    public bool IsFading()
    {
        return mIsUpdatePending;
    }

    public void SetActiveGUIRoot(bool isActive)
    {
    }

    public void RequestFade(bool isFadeIn)
    {
        mIsUpdatePending = true;
        // A fade in starts at alpha 1 and moves down, a fade out starts at 0 and moves up; calling
        // this mid-fade restarts from that endpoint.
        mIsAlphaIncreasing = !isFadeIn;
        mCurrentAlphaValue = (isFadeIn ? 1 : 0);
        mIsFadeInFirstUpdatePending = isFadeIn;

        LockUnlockInterface(true);
        
    }

    void LockUnlockInterface(bool isLocked)
    {
        // Each object tagged ButtonNormal must carry a Button.
        GameObject[] objectArray = GameObject.FindGameObjectsWithTag("ButtonNormal");
        foreach (GameObject obj in objectArray)
        {
            obj.GetComponent<Button>().interactable = !isLocked;
        }
    }
}

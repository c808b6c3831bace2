using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class NavigationManager : SingletonMonoBehaviour<NavigationManager>
{
    // The maximum number of player(s) supported by the Navigation System.
    private const int MAXIMUM_PLAYER_NUMBER = 10;
    // The name of the input 'OK', used in calling Input.GetButton().
    private const string OK_BUTTON_NAME = "Fire1";
    // The name of the input 'Cancel', used in calling Input.GetButton().
    private const string CANCEL_BUTTON_NAME = "Fire2";
    // The name of the input 'A', used in calling Input.GetButton().
    public const string A_BUTTON_NAME = "Fire3";
    // The name of the input 'B', used in calling Input.GetButton().
    public const string B_BUTTON_NAME = "Fire4";
    // The name of the input 'C', used in calling Input.GetButton().
    public const string C_BUTTON_NAME = "Fire5";
    // The name of the input 'D', used in calling Input.GetButton().
    public const string D_BUTTON_NAME = "Fire6";

    // Actual images of the Navigation Cursor and the Wave Outline hidden in the canvas.
    private Image mImageNavigation;

    private Image mImageNavigationWave;

    // Selectables(UI elements) and their associated button names to start with in each scene.
    private Dictionary<string, string> mStartSelectableInScene;

    // Selectables(UI element) and their associated button names for the case choice buttons are pressed.
    private Dictionary<string, string> mSelectableForChoiceButton;

    // The selectable currently bound to the cursor.
    private Selectable mCurrentSelectable;

    // Tells if dpad is pressed.
    private bool mIsDPadPressed;

    // Tells the time mIsDPadPressed turns to true.
    private float mLastDpadPressedTime;

    // Tells if dpad is continuously held.
    private bool mIsDpadHeld;

    // Updated with the time of last update frame(interval of 0.1s). Only valid when dpad is held.
    private float mLastDpadHeldUpdateFrameTime;

    // Tells the Time.time when dpadHeld is activated.
    private float mDpadHeldStartTime;

    // If Current Selectable is locked(inputFiled, slider etc.) and all of its movements are bound to the cross.
    private bool mIsCurrentSelectableLocked;

    // Pressed buttons(similar to dpad held, phase 1) and the time it turns to by player input. (later auto released)
    private List<KeyValuePair<Button, float>> mPressedButtons;

    // The value currently highlighted in the dropdown list being navigated.
    private int mDropdownCurrentValue;

    // The current value of the scroll text being navigated.
    private float mScrollTextCurrentValue;

    // Last password input, only valid within 2 seconds after its occurrence.
    private string mLastPasswordInput = string.Empty;

    // Last password input time, used to reset the last password input.
    private float mPasswordInputLastTime;

    // Last joystick connection detection time.
    private float mJoystickDetectionLastTime;

    // If Navigation is activated.
    private bool mIsEnabled;


    public bool IsEnabled()
    {
        return mIsEnabled;
    }


    // Returns the last password input, if any.
    public string GetLastPasswordInput()
    {
        return mLastPasswordInput;
    }


    // Cancels all the current operations(PointerDown, etc.).
    public void CancelCurrentStatus()
    {
        // The cursor and the outline wave are detached.
        mImageNavigation = null;
        mImageNavigationWave = null;

        // Dpad held operations are cancelled.
        SetDPadPressed(false);
        // Unlocking restores the unlocked outline colour on the current selectable before it is
        // cleared.
        LockCurrentSelectable(false);
        ClearCurrentSelectable();

        // The selectable is released.
        mIsCurrentSelectableLocked = false;
    }


    // Sets the starting selectable for each scene, for instance to set a continue button as the first
    // selectable when save data exist.
    public void SetStartSelectableNameInCurrentScene(string selectableName)
    {
        string sceneName = SceneManager.GetActiveScene().name;
        // Currently, only the existing data can be changed but no scene can be added by this method.
        if (mStartSelectableInScene.ContainsKey(sceneName))
        {
            mStartSelectableInScene[sceneName] = selectableName;
        }
    }


    // Sets the selectable name for the choice button.
    public void SetSelectableNameForChoiceButton(string choiceButtonName, string selectableName)
    {
        // Currently, only the existing data can be changed but no choice button can be added by this method.
        if (mSelectableForChoiceButton.ContainsKey(choiceButtonName))
        {
            mSelectableForChoiceButton[choiceButtonName] = selectableName;
        }
    }


    // Returns the first selectable name of the specified scene.
    private string GetStartSelectableNameInCurrentScene()
    {
        string sceneName = SceneManager.GetActiveScene().name;

        if (!mStartSelectableInScene.ContainsKey(sceneName))
        {
            return string.Empty;
        }

        return mStartSelectableInScene[sceneName];
    }


    // Returns the selectable name for the specified choice button.
    private string GetSelectableNameForChoiceButton(string buttonName)
    {
        if (!mSelectableForChoiceButton.ContainsKey(buttonName))
        {
            return string.Empty;
        }

        return mSelectableForChoiceButton[buttonName];
    }


    private void Start()
    {
        // Before any player input, the navigation system is disabled if no joystick is detected.
        mIsEnabled = IsJoystickConnected();

        // Resets any current navigation status and waits for any new input detection.
        CancelCurrentStatus();

        // Initializes the List.
        mPressedButtons = new List<KeyValuePair<Button, float>>();

        // Pre-registers the selectables(selectable UI elements such as button, sliders, inputfileds, etc.)
        // that the navigation will work first. Once registered, the user can jump to its selectable in batch
        // by just calling one method with the parameter 'selectableName'.
        mStartSelectableInScene = new Dictionary<string, string>();

        mStartSelectableInScene.Add("SceneGameQuiz", "ButtonLaunchOK");
        mStartSelectableInScene.Add("SceneLoading", string.Empty);
        mStartSelectableInScene.Add("SceneLoadingOnline", "ButtonResign");
        mStartSelectableInScene.Add("SceneMenuCredits", "ButtonMenuOptions");
        mStartSelectableInScene.Add("SceneMenuLobby", "ButtonJoin");
        mStartSelectableInScene.Add("SceneMenuLogin", "ButtonContinue");
        mStartSelectableInScene.Add("SceneMenuMain", "ButtonPlay");
        mStartSelectableInScene.Add("SceneMenuMultiPlayer", "ButtonOK");
        mStartSelectableInScene.Add("SceneMenuOnline", "ButtonGlobal");
        mStartSelectableInScene.Add("SceneMenuOptions", "ButtonMenuMain");
        mStartSelectableInScene.Add("SceneMenuRanking", "ButtonBack");
        mStartSelectableInScene.Add("SceneMenuTest", "ButtonOK");
        mStartSelectableInScene.Add("SceneMenuTypeMultiPlayer", "ButtonOK");
        mStartSelectableInScene.Add("ScenePrologue", string.Empty);

        mSelectableForChoiceButton = new Dictionary<string, string>();

        mSelectableForChoiceButton.Add(A_BUTTON_NAME, string.Empty);
        mSelectableForChoiceButton.Add(B_BUTTON_NAME, string.Empty);
        mSelectableForChoiceButton.Add(C_BUTTON_NAME, string.Empty);
        mSelectableForChoiceButton.Add(D_BUTTON_NAME, string.Empty);
    }


    private void Update()
    {
        // Updates the related values with time.
        UpdatePasswordInputDetection();

        // Updates the related values with time, as well as the navigation status.
        if (UpdateJoystickDetectionAndGetResult() != mIsEnabled)
        {
            // Navigation is turned on or off only when the detected state differs from the current
            // one.
            SetEnabled(!mIsEnabled);
        }

        // Updates the dynamic mouse click operations for each pressed button to keep pressing.
        UpdatePressedButtons();

        // The following code does not execute if navigation is disabled.
        if (!mIsEnabled)
        {
            // While disabled, pressed buttons are still released so their pending clicks complete.
            return;
        }

        // Updates the views.
        if (mImageNavigation == null)
        {
            GameObject objNavigation = GameObject.Find("ImageNavigation");

            if (objNavigation != null)
            {
                mImageNavigation = objNavigation.GetComponent<Image>();
                mImageNavigation.enabled = mIsEnabled;
            }

            GameObject objNavigationWave = GameObject.Find("ImageNavigationWave");

            if (objNavigationWave != null)
            {
                mImageNavigationWave = objNavigationWave.GetComponent<Image>();
                mImageNavigationWave.enabled = mIsEnabled;
            }
        }


        if (mCurrentSelectable == null)
        {
            // Starts from the scene's registered selectable. When none is found, the lookup
            // repeats each frame.
            mCurrentSelectable = GameObject.Find(GetStartSelectableNameInCurrentScene()) == null ? null : GameObject.Find(GetStartSelectableNameInCurrentScene()).GetComponent<Selectable>();

            if (mCurrentSelectable != null)
            {
                RelocateNavigationImage();
            }
        }
        else if (mCurrentSelectable.GetComponent<NeighbourSet>() != null)
        {
            // Gets the inputs by players from the connected controllers.
            float dpadVertical = Input.GetAxisRaw("Vertical");
            float dpadHorizontal = Input.GetAxisRaw("Horizontal");


            // Adjusts the navigation behaviors.
            AdjustNavigationBehaviour();


            // Detects and calls the DPAD control methods.
            if (!mIsDPadPressed && (dpadVertical != 0 || dpadHorizontal != 0))
            {
                SetDPadPressed(true);

                if (mCurrentSelectable.GetComponentInParent<Slider>() != null)
                {
                    SliderHorizontalMovementControl();
                }
                else if (mCurrentSelectable.GetComponentInParent<Scrollbar>() != null)
                {
                    ScrollbarVerticalMovementControl();
                }
                else if (mCurrentSelectable.GetComponentInParent<InputField>() != null)
                {
                    InputFieldHorizontalAndVerticalMovementControl();
                }
                else if (mCurrentSelectable.GetComponentInParent<Dropdown>() != null)
                {
                    DropdownVerticalMovementControl();
                }


                // The component control runs first so a locked control consumes the input.
                // MoveToNewSelectableControl does nothing while the control is locked.
                MoveToNewSelectableControl();


                // While locked, the cursor stays on the control rather than following the adjusted
                // value.
                if (!mIsCurrentSelectableLocked)
                {
                    RelocateNavigationImage();
                }
            }
            // When dpad is held.
            else if (mIsDPadPressed)
            {
                // Releasing both axes ends the press and also resets the hold repeat.
                if (dpadVertical == 0 && dpadHorizontal == 0)
                {
                    SetDPadPressed(false);
                }
                else
                {
                    DpadHeldControl();
                }
            }
            else
            {
                // Detects and calls the cross button control methods.
                if (Input.GetButtonDown(OK_BUTTON_NAME))
                {
                    ButtonOKControl();
                }
                else if (Input.GetButtonDown(A_BUTTON_NAME) || Input.GetButtonDown(B_BUTTON_NAME) || 
                         Input.GetButtonDown(C_BUTTON_NAME) || Input.GetButtonDown(D_BUTTON_NAME))
                {
                    ButtonChoiceControl();
                }
                else if (Input.GetButtonDown(CANCEL_BUTTON_NAME))
                {
                    ButtonCancelControl();
                }
            }
        }
    }


    // Actions before main controls:
    // - The navigation behaviour might be "Explicit", and for slider(for instance) its up and down behaviour
    //   is important. The method has functional logical change only when navigation behaviour needs adjustment(note: once adjustment done will not
    //   be recovered as originally configured), and is not valid at most cases.
    private void AdjustNavigationBehaviour()
    {
        // Configures in favor of dropdown displacement and list selection.
        // To be noted that each of the toggles references each other recursively with none-none Behaviour, so
        // it's a MUST to call the recursion only once and entirely.
        if (mIsCurrentSelectableLocked && mCurrentSelectable.GetComponent<Dropdown>() != null)
        {
            // Once the first toggle already has mode None, the whole list has been adjusted, so
            // the loop stops there. The change is never undone.
            Toggle[] toggles = mCurrentSelectable.GetComponent<Dropdown>().GetComponentsInChildren<Toggle>();

            foreach (Toggle toggle in toggles)
            {
                if (toggle.navigation.mode == Navigation.Mode.None)
                {
                    // Stops at the first toggle already set to None, since that means an earlier
                    // pass changed them all.
                    break;
                }

                Navigation toggleNavigation = toggle.navigation;
                toggleNavigation.mode = Navigation.Mode.None;
                toggle.navigation = toggleNavigation;
            }

            UpdateDropdownDisplacementForCursorAndList();
        }
    }


    // Updates the 'held' dynamic button(Rectangle button in 2D Game) control.
    private void UpdatePressedButtons()
    {
        // - Allow the player to dynamically handle his button holding operation. The pointer down phase is kept
        //   for a short while(0.075 sec in this case), so that a 'pointerdown&heldforapause&pointerup&pointerclick' move can be detected.
        for (int i = 0; i < mPressedButtons.Count; i ++)
        {
            // Each simulated press is held for 0.075 s before pointer-up and onClick fire, so the
            // pressed transition can show. A button a scene load destroyed meanwhile is dropped,
            // and one that a pointer could not click, such as on a panel that is not interactable,
            // is released unclicked.
            if (mPressedButtons[i].Key == null)
            {
                mPressedButtons.RemoveAt(i);
            }
            else if (Time.time - mPressedButtons[i].Value > 0.075f)
            {
                ExecuteEvents.Execute(mPressedButtons[i].Key.gameObject, 
                                      new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);

                if (mPressedButtons[i].Key.IsInteractable())
                {
                    mPressedButtons[i].Key.onClick.Invoke();
                }
                mPressedButtons.RemoveAt(i);
            }
        }
    }


    // Updates the status of the Navigation(enables or not) and its view.
    private void SetEnabled(bool isEnabled)
    {
        mIsEnabled = isEnabled;

        if (mImageNavigation != null)
        {
            mImageNavigation.enabled = mIsEnabled;
        }

        if (mImageNavigationWave)
        {
            mImageNavigationWave.enabled = mIsEnabled;
        }

        SwitchCurrentSelectableOutline(isEnabled);
    }


    // Detects if a joystick is connected.
    private bool IsJoystickConnected()
    {
        string[] joyStickNames = Input.GetJoystickNames();
        bool isJoystickPlugged = false;

        // Scans the slots until it finds a non-empty name. An empty entry counts as a disconnected
        // slot.
        for (int i = 0; !isJoystickPlugged && i < joyStickNames.Length; isJoystickPlugged |= !string.IsNullOrEmpty(joyStickNames[i]), i ++)
        {
        }

        return isJoystickPlugged;
    }


    // Updates and returns the Navigation status(enabled or not).
    private bool UpdateJoystickDetectionAndGetResult()
    {
        bool detection = mIsEnabled;

        // Rechecks the joysticks at most once per second. In between, this returns the current
        // state, so no toggle happens.
        if (Time.time - mJoystickDetectionLastTime > 1.0f)
        {
            mJoystickDetectionLastTime = Time.time;
            detection = IsJoystickConnected();
        }

        return detection;
    }


    // Resets the last password input once it gets older than two seconds.
    private void UpdatePasswordInputDetection()
    {
        // Updates every two second.
        if (Time.time - mPasswordInputLastTime > 2.0f)
        {
            // The last password character is cleared once two seconds pass since it was set,
            // because each input stores the time here.
            mPasswordInputLastTime = Time.time;
            mLastPasswordInput = string.Empty;
        }
    }


    // Relocates the Navigation Cursor.
    private void RelocateNavigationImage()
    {
        if (mCurrentSelectable != null && mImageNavigation != null)
        {
            SwitchCurrentSelectableOutline(true);
            mImageNavigation.transform.localPosition = mCurrentSelectable.transform.localPosition;
        }
    }


    // Clears the current Selectable from Navigation System.
    private void ClearCurrentSelectable()
    {
        if (mCurrentSelectable != null)
        {
            SwitchCurrentSelectableOutline(false);
            mCurrentSelectable = null;
        }
    }


    // Return the Outline component of the current selectable UI element.
    // Note.
    // - The complexity of this method is low, by assuming the structure of the Unity's five basic selectable UI elements(Button, Slider, Scrollbar, Toggle, InputField)
    private Outline GetOutlineFromCurrentSelectable()
    {
        Outline outline = null;

        // Sliders take the outline from their first child Image, and scrollbars take it from a
        // parent.
        if (mCurrentSelectable.GetComponent<Slider>() != null)
        {
            outline = mCurrentSelectable.GetComponent<Slider>().GetComponentInChildren<Image>().GetComponent<Outline>();
        }
        else if (mCurrentSelectable.GetComponent<Scrollbar>() != null)
        {
            outline = mCurrentSelectable.transform.GetComponentInParent<Outline>();
        }
        else
        {
            outline = mCurrentSelectable.GetComponent<Outline>();
        }

        return outline;
    }


    // Return the Shadow component of the current selectable UI element.
    private Shadow[] GetShadowsFromCurrentSelectable()
    {
        Shadow[] shadows = new Shadow[0];

        // Only the Dropdown and the InputField use their Shadow components.
        if (mCurrentSelectable.GetComponent<Dropdown>() != null || 
            mCurrentSelectable.GetComponent<InputField>() != null)
        {
            shadows = mCurrentSelectable.GetComponents<Shadow>();
        }

        return shadows;
    }


    // Turns the current selectable outline on/off.
    // - Note that method may be called twice in case the selectable needs locked.
    private void SwitchCurrentSelectableOutline(bool isOn)
    {
        if (mCurrentSelectable != null)
        {
            Outline outline = GetOutlineFromCurrentSelectable();

            if (outline != null)
            {
                // Color.black is (0, 0, 0, 1), so this leaves RGB alone and moves only alpha by
                // ±1. The on and off calls must alternate, or alpha drifts past the visible range.
                outline.effectColor += (isOn ? 1f : -1f) * Color.black;
            }
        }
    }


    // Locks the selectable so all the components(for instance, all button inside a dropdown for value selection)
    // can be bundled and move together.
    private void LockCurrentSelectable(bool isLocked)
    {
        mIsCurrentSelectableLocked = isLocked;

        // Outline, Shadow based.
        if (mCurrentSelectable != null)
        {
            Outline outline = GetOutlineFromCurrentSelectable();

            if (outline != null)
            {
                float alpha = outline.effectColor.a;
                // The locked and unlocked colours keep the current alpha, so the on/off state set
                // by SwitchCurrentSelectableOutline survives locking.
                outline.effectColor = isLocked ? new Color(1f, 0.4f, 0f, alpha) : new Color(0.023f, 0.372f, 0.549f, alpha);
            }

            Shadow[] shadows = GetShadowsFromCurrentSelectable();

            foreach (Shadow shadow in shadows)
            {
                float alpha = shadow.effectColor.a;
                shadow.effectColor = isLocked ? new Color(1f, 0.4f, 0f, alpha) : new Color(0.023f, 0.372f, 0.549f, alpha);
            }
        }
    }


    // Launches any button in method.
    private void LaunchButton(Button button)
    {
        // Simulates a pointer-down and pointer-up set, to make it support highlighted transition. Using button.Onclick call won't work in such case.
        ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
        // The button is released later by UpdatePressedButtons, which handles the pointer-up and
        // onClick.
        mPressedButtons.Add(new KeyValuePair<Button, float>(button, Time.time));
    }


    // Updates the DPad pressed member.
    private void SetDPadPressed(bool isDpadPressed)
    {
        mIsDPadPressed = isDpadPressed;

        // Triggered pressing.
        if (isDpadPressed)
        {
            mLastDpadPressedTime = Time.time;
        }
        else
        {
            SetDpadHeld(false);
        }
    }


    // Resets the last DPAD hold update frame time.
    private void ResetLastDpadHeldUpdateFrameTime()
    {
        mLastDpadHeldUpdateFrameTime = Time.time;
    }


    // Start or end dpad held detection and action.
    private void SetDpadHeld(bool isHeld)
    {
        mIsDpadHeld = isHeld;

        if (isHeld)
        {
            mLastDpadHeldUpdateFrameTime = Time.time;
        }
    }


    // Tells if DPAD update is activated(every 0.1s), only valid if DPAD(1p) is continuously held.
    private bool IsDpadHeldUpdateFrame()
    {
        // This is true only while held, once more than 0.1 s has passed since the last repeat.
        return mIsDpadHeld && (Time.time - mLastDpadHeldUpdateFrameTime > 0.1f);
    }


    // Interprets the input DPAD horizontal key stroke controls for a slider and execute.
    private void SliderHorizontalMovementControl()
    {
        if (mIsCurrentSelectableLocked)
        {
            // Gets the inputs by player 1 from the connected controller.
            float dpadHorizontal = Input.GetAxisRaw("Horizontal");

            if (dpadHorizontal != 0)
            {
                Slider slider = mCurrentSelectable.GetComponentInParent<Slider>();
                // Each step is a tenth of the slider's range, so a 0..50 slider moves by 5.
                slider.value += (dpadHorizontal > 0.0f ? 1f : -1f) * 0.1f * (slider.maxValue - slider.minValue);
            }
        }
    }

    // Interprets the input DPAD vertical key stroke controls for a scroll text.
    private void ScrollbarVerticalMovementControl()
    {
        if (mIsCurrentSelectableLocked)
        {
            // Gets the inputs by player 1 from the connected controller.
            float dpadVertical = Input.GetAxisRaw("Vertical");

            if (dpadVertical != 0)
            {
                Scrollbar scrollbar = mCurrentSelectable.GetComponentInParent<Scrollbar>();

                // The step is 1/numberOfSteps held within 0.1..1, so it takes at least 1 and at
                // most 10 presses to cross the text. With 0 steps, 1/0 is infinity and clamps to
                // 1. With 20 steps, 0.05 becomes 0.1, and with 4 steps it is 0.25. Clamp01 keeps
                // the stored value within the scrollbar's range.
                mScrollTextCurrentValue = Mathf.Clamp01(mScrollTextCurrentValue + 
                                                       (dpadVertical > 0.0f ? 1 : -1) * Mathf.Clamp(1f / scrollbar.numberOfSteps, 0.1f, 1.0f));    // Maximum/minimum step is 10, to reduce bizarre positioning of the navigation cursor.

                mCurrentSelectable.GetComponent<Scrollbar>().value = mScrollTextCurrentValue;
            }
        }
    }


    // Interprets the input DPAD horizontal key stroke controls for a input field and execute.
    // Currently only for:
    // - Horizontal left: removes the last character; right: appends the first valid character.
    // - Vertical up/down: cycles the last character through the valid characters.
    private void InputFieldHorizontalAndVerticalMovementControl()
    {
        if (mIsCurrentSelectableLocked)
        {
            // Gets the inputs by player 1 from the connected controller.
            float dpadHorizontal = Input.GetAxisRaw("Horizontal");
            float dpadVertical = Input.GetAxisRaw("Vertical");


            InputField inputField = mCurrentSelectable.GetComponentInParent<InputField>();
            string validInputField = inputField.GetComponent<CharacterSet>().mValidCharacters;


            if (dpadHorizontal < 0)
            {
                // Removing from an empty field does nothing. For passwords, the character now last
                // in the text becomes the exposed one.
                if (inputField.text.Length > 0)
                {
                    inputField.text = inputField.text.Substring(0, inputField.text.Length - 1);

                    // Password: assignst the last password.
                    if (inputField.contentType == InputField.ContentType.Password)
                    {
                        if (inputField.text.Length == 0)
                        {
                            mLastPasswordInput = string.Empty;
                        }
                        else
                        {
                            mLastPasswordInput = inputField.text[inputField.text.Length - 1].ToString();
                        }

                        mPasswordInputLastTime = Time.time;
                    }
                }
            }
            else if (dpadHorizontal > 0)
            {
                inputField.text += validInputField[0].ToString();

                // Password: assignst the last password
                mLastPasswordInput = inputField.contentType == InputField.ContentType.Password ? validInputField[0].ToString() : string.Empty;
                mPasswordInputLastTime = Time.time;
            }
            else if (dpadVertical != 0)
            {
                // An empty field is seeded with the first valid character rather than cycled.
                if (inputField.text.Length == 0)
                {
                    inputField.text += validInputField[0].ToString();

                    // Password: assignst the last password.
                    mLastPasswordInput = inputField.contentType == InputField.ContentType.Password ? validInputField[0].ToString() : string.Empty;
                    mPasswordInputLastTime = Time.time;
                }
                else if (validInputField.IndexOf(inputField.text[inputField.text.Length - 1]) > -1)
                {
                    int validIndex = validInputField.IndexOf(inputField.text[inputField.text.Length - 1]);
                    // Up steps backward and down steps forward through the valid characters,
                    // wrapping at both ends. With "ABC", up on 'A' gives -1 and wraps to 'C'
                    // (index 2), while down on 'C' gives 3 % 3 = 0, which is 'A'.
                    validIndex = (validIndex + (dpadVertical > 0 ? -1 : 1)) < 0 ? (validInputField.Length - 1) : ((validIndex + (dpadVertical > 0 ? -1 : 1)) % validInputField.Length);

                    inputField.text = inputField.text.Substring(0, inputField.text.Length - 1);
                    inputField.text += validInputField[validIndex].ToString();

                    // Password: assignst the last password.
                    mLastPasswordInput = inputField.contentType == InputField.ContentType.Password ? validInputField[validIndex].ToString() : string.Empty;
                    mPasswordInputLastTime = Time.time;
                }
            }
        }
    }


    // Updates the vertical shift of the dropdown cursor and dropdown list. Solves the dropdown cursor cannot move if dropdown list moves first in certain case.
    private void UpdateDropdownDisplacementForCursorAndList()
    {
        Dropdown dropdown = mCurrentSelectable.GetComponent<Dropdown>();

        // Maps the highlighted index onto 1..0 from top to bottom. With 5 options, index 0 gives
        // 1, index 2 gives 1 - 2/4 = 0.5, and index 4 gives 0; a single option stays at 1.
        float dropdownVerticalValue1 = dropdown.options.Count > 1 ? 1 - (mDropdownCurrentValue * 1f) / (dropdown.options.Count - 1) : 1;
        if (dropdown.GetComponentInChildren<Scrollbar>())
        {
            dropdown.GetComponentInChildren<Scrollbar>().transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().anchorMin = new Vector2(0, dropdownVerticalValue1);            // Dropdown cursor displacement.
            dropdown.GetComponentInChildren<Scrollbar>().transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().anchorMax = new Vector2(1, dropdownVerticalValue1);
        }

        // Dropdown list displacement.
        if (dropdown.GetComponentInChildren<ScrollRect>() != null)
        {
            float dropdownHeight              = dropdown.GetComponentInChildren<ScrollRect>().GetComponentInParent<RectTransform>().sizeDelta.y;
            float dropdownContentListHeight   = dropdown.GetComponentInChildren<ScrollRect>().transform.GetChild(0).transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.y;
            Vector3 dropdownContentListOffset = dropdown.GetComponentInChildren<ScrollRect>().transform.GetChild(0).transform.GetChild(0).GetComponent<RectTransform>().localPosition;
            // Shifts the content list by the share of its overflow that matches the cursor
            // position. For example, a 300-high list in a 100-high viewport at value 0.5 is offset
            // by Lerp(0, 200, 0.5) = 100.
            dropdown.GetComponentInChildren<ScrollRect>().transform.GetChild(0).transform.GetChild(0).GetComponent<RectTransform>().localPosition = 
                    new Vector3(dropdownContentListOffset.x, Mathf.Lerp(0, dropdownContentListHeight - dropdownHeight, 1 - dropdownVerticalValue1), dropdownContentListOffset.z);
        }
    }

    // Interprets the input DPAD vertical key stroke controls for a drop down and execute.
    private void DropdownVerticalMovementControl()
    {
        if (mIsCurrentSelectableLocked)
        {
            // Gets the inputs by player 1 from the connected controller.
            float dpadVertical = Input.GetAxisRaw("Vertical");

            if (dpadVertical != 0)
            {
                // Down increases the index and up decreases it, held within 0..options.Count - 1.
                mDropdownCurrentValue = Mathf.Clamp(mDropdownCurrentValue + (dpadVertical < 0 ? 1 : -1), 0, mCurrentSelectable.GetComponent<Dropdown>().options.Count - 1);

                // Updates the logical pressed toggle.
                UpdateDropdownDisplacementForCursorAndList();

                // This behaviour is required for successful detection.
                Toggle[] toggles = mCurrentSelectable.transform.GetComponentInParent<Dropdown>().GetComponentsInChildren<Toggle>();

                // Enter goes to the highlighted toggle and exit to every other one, so exactly one
                // shows as highlighted.
                for (int i = 0; i < toggles.Length; i ++)
                {
                    if (i == mDropdownCurrentValue)
                    {
                        ExecuteEvents.Execute(toggles[i].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
                    }
                    else
                    {
                        ExecuteEvents.Execute(toggles[i].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
                    }
                }
            }
        }
    }


    // Moves the selectable to the neighbour specified in the NeighbourSet for the pressed direction.
    private void MoveToNewSelectableControl()
    {
        if (!mIsCurrentSelectableLocked)
        {
            // Gets the inputs by player 1 from the connected controller.
            float dpadHorizontal = Input.GetAxisRaw("Horizontal");
            float dpadVertical = Input.GetAxisRaw("Vertical");


            Selectable selectableCopy = mCurrentSelectable;
            // The old selectable's outline is switched off before it is replaced.
            // RelocateNavigationImage then turns on the new one.
            ClearCurrentSelectable();

            // NeighbourSet set is (half) hand made by adding a Neighbour set script to simulate a behaviour in
            // other game engines. Is required for the use of a 'cross' button(a regular navigation in Unity doesn't
            // work as exit notification is not allowed.)
            NeighbourSet set = selectableCopy.GetComponent<NeighbourSet>();


            if (dpadVertical < 0)
            {
                // A missing neighbour keeps the cursor where it is. Vertical input wins over
                // horizontal when both are pressed.
                mCurrentSelectable = set.mDown == null ? selectableCopy : set.mDown;
            }
            else if (dpadVertical > 0)
            {
                mCurrentSelectable = set.mUp == null ? selectableCopy : set.mUp;
            }
            else if (dpadHorizontal < 0)
            {
                mCurrentSelectable = set.mLeft == null ? selectableCopy : set.mLeft;
            }
            else if (dpadHorizontal > 0)
            {
                mCurrentSelectable = set.mRight == null ? selectableCopy : set.mRight;
            }
        }
    }


    private void DpadHeldControl()
    {
        if (!mIsDpadHeld)
        {
            // Holding the dpad for more than 0.5 s turns on repeat. After that, actions run every
            // 0.1 s until the dpad is released.
            if (Time.time - mLastDpadPressedTime > 0.5f)
            {
                SetDpadHeld(true);
            }
        }

        // Updates or not according to the regulated rate(interval of 0.1s)
        if (IsDpadHeldUpdateFrame())
        {
            // Restarts the 0.1 s window so each repeat is measured from the last action.
            ResetLastDpadHeldUpdateFrameTime();

            // Detects and calls the DPAD control methods.
            if (mCurrentSelectable.GetComponent<Slider>() != null)
            {
                SliderHorizontalMovementControl();
            }
            else if (mCurrentSelectable.GetComponent<Scrollbar>() != null)
            {
                ScrollbarVerticalMovementControl();
            }
            else if (mCurrentSelectable.GetComponent<InputField>() != null)
            {
                InputFieldHorizontalAndVerticalMovementControl();
            }
            else if (mCurrentSelectable.GetComponent<Dropdown>() != null)
            {
                DropdownVerticalMovementControl();
            }


            MoveToNewSelectableControl();


            if (!mIsCurrentSelectableLocked)
            {
                RelocateNavigationImage();
            }
        }
    }


    private void ButtonOKControl()
    {
        Button button = mCurrentSelectable.GetComponentInParent<Button>();

        if (button != null)
        {
            LaunchButton(button);
        }
        else
        {
            if (mIsCurrentSelectableLocked)
            {
                if (mCurrentSelectable.GetComponentInParent<Slider>() != null)
                {
                    ExecuteEvents.Execute(mCurrentSelectable.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.cancelHandler);            // CancelHandler handles the horizontal displacement via a slider.

                    LockCurrentSelectable(false);
                }
                else if (mCurrentSelectable.GetComponentInParent<Scrollbar>() != null)
                {
                    ExecuteEvents.Execute(mCurrentSelectable.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.cancelHandler);            // CancelHandler handles the vertical up/down scroll text.

                    LockCurrentSelectable(false);
                }
                else if (mCurrentSelectable.GetComponentInParent<InputField>() != null)
                {
                    // onEndEdit is called by hand to apply the typed text before the cancel closes
                    // editing.
                    mCurrentSelectable.GetComponent<InputField>().onEndEdit.Invoke(mCurrentSelectable.GetComponent<InputField>().text);   // To simulate the validation. This method works only if pressed the cross. Still ugly.
                    ExecuteEvents.Execute(mCurrentSelectable.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.cancelHandler);            // CancelHandler handles metchanism hiding the keyboard.

                    LockCurrentSelectable(false);
                }
                else if (mCurrentSelectable.GetComponentInParent<Dropdown>() != null)
                {
                    Dropdown dropdown = mCurrentSelectable.GetComponent<Dropdown>();

                    ExecuteEvents.Execute(mCurrentSelectable.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.cancelHandler);            // CancelHandler handles metchanism removing the pop-preview
                    // The cancel closes the list without applying a choice, so the highlighted
                    // index is written back here.
                    dropdown.value = mDropdownCurrentValue;                                                                                         // Then, if you want the control to work, you need to check the dropDown value mannually.

                    LockCurrentSelectable(false);
                }

                // Clears the EventSystem selection after unlocking, so later input no longer
                // drives the control.
                EventSystem.current.SetSelectedGameObject(null);                                                                                    // To be safe to prevent scroll bar off track. CancelHandler is NOT the answer(in fact it would move the thumb of scroll bar off track).
            }
            else
            {
                LockCurrentSelectable(true);
                // Starts list navigation from the dropdown's current value so the cursor opens on
                // the chosen entry. It is 0 for anything that is not a dropdown.
                mDropdownCurrentValue = mCurrentSelectable.GetComponentInParent<Dropdown>() == null ? 0 : mCurrentSelectable.GetComponentInParent<Dropdown>().value;

                if (mCurrentSelectable.GetComponent<Scrollbar>() != null)
                {
                    mScrollTextCurrentValue = 0;
                    // The overflow length is the text height minus the scrollbar's own height.
                    float length = (mCurrentSelectable.GetComponent<Scrollbar>().GetComponentInChildren<Text>().rectTransform).sizeDelta.y - mCurrentSelectable.GetComponent<RectTransform>().sizeDelta.y;
                    // Derives the starting scroll position from how far the text is offset within
                    // its overflow. An offset of 0 gives 1 (top), and an offset equal to the
                    // overflow length gives 0.
                    mScrollTextCurrentValue = Mathf.Clamp01(1 - 1 * mCurrentSelectable.GetComponent<Scrollbar>().GetComponentInChildren<Text>().rectTransform.localPosition.y / length);
                }
                else
                {
                    mScrollTextCurrentValue = 0;
                }

                // A click opens the dropdown list or the input field once the lock is set.
                ExecuteEvents.Execute(mCurrentSelectable.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);      // Extra treatment for dropdown(invisible) cursor in the list. Similar for input field.
            }
        }
    }


    // Only for View->Select->Animate, with no actual('Click') operations on the Button or others.
    private void ButtonChoiceControl()
    {
        // When several choice buttons go down in the same frame, A wins over B, B over C, and C
        // over D.
        string choiceButtonName = Input.GetButtonDown(A_BUTTON_NAME) ? A_BUTTON_NAME : Input.GetButtonDown(B_BUTTON_NAME) ? B_BUTTON_NAME : Input.GetButtonDown(C_BUTTON_NAME) ? C_BUTTON_NAME : D_BUTTON_NAME;

        // Even if it's not in the dictionary (return string.Empty), the only consequence would be that the navigation cursor is released in such scene.
        if (GetSelectableNameForChoiceButton(choiceButtonName) != string.Empty)
        {
            // The old outline is switched off first. If the named object is not found, no
            // selectable stays bound, and Update then falls back to the scene's start selectable.
            ClearCurrentSelectable();
            mCurrentSelectable = GameObject.Find(GetSelectableNameForChoiceButton(choiceButtonName)) == null ? null : GameObject.Find(GetSelectableNameForChoiceButton(choiceButtonName)).GetComponent<Selectable>();

            if (mCurrentSelectable)
            {
                RelocateNavigationImage();

                // This is actually a supplement operation for invoking a button even if its state is Selectable. Just to make it
                // a little smooth from on-off.
                Button button = mCurrentSelectable.GetComponentInParent<Button>();

                if (button != null)
                {
                    LaunchButton(button);
                }
            }
        }
    }


    private void ButtonCancelControl()
    {
        // Cancel releases the control and unlocks it whether or not it was locked.
        if (mCurrentSelectable.GetComponent<Slider>() != null)
        {
            ExecuteEvents.Execute(mCurrentSelectable.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.cancelHandler);            // CancelHandler handles the horizontal displacement via a slider.
        }
        else if (mCurrentSelectable.GetComponent<Scrollbar>() != null)    // Vertical scroll text.
        {
            ExecuteEvents.Execute(mCurrentSelectable.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.cancelHandler);            // CancelHandler handles the vertical up/down scroll text.
        }
        else if (mCurrentSelectable.GetComponent<InputField>() != null)
        {
            mCurrentSelectable.GetComponent<InputField>().onEndEdit.Invoke(mCurrentSelectable.GetComponent<InputField>().text);                 // To simulate the validation. This method works only if pressed the cross. Still ugly.
            ExecuteEvents.Execute(mCurrentSelectable.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.cancelHandler);            // CancelHandler handles metchanism hiding the keyboard.
        }
        else if (mCurrentSelectable.GetComponent<Dropdown>() != null)
        {
            ExecuteEvents.Execute(mCurrentSelectable.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.cancelHandler);            // CancelHandler handles metchanism removing the pop-preview.
        }


        LockCurrentSelectable(false);
        EventSystem.current.SetSelectedGameObject(null);
    }
}

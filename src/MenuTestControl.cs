/*
 * Builds the test-selection menu. The dropdown gets one label per test in the quiz-level
 * collection from QuestionGroupManager, and each selection change writes the chosen index and
 * label back to that manager and shows or hides the OK button. The last
 * NUMBER_OF_ACCESS_BLOCKED_TESTS entries are locked: they turn red when the list opens, and they
 * can only be reached by pressing the four code buttons so the latest eight digits match an access
 * code. A match selects the matching test and invokes OK. Start must run StartInternal before the
 * change handler, because the handler relies on the dropdown and OK button that StartInternal
 * caches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuTestControl : MonoBehaviour {

    const bool IS_TEST_SELECTION_RESTRICTED = false;
    public const bool IS_TEST_ACCESS_BLOCKED = true;
    /// <summary>
    /// Count of trailing tests that IsSelectionAllowed refuses; UpdateSecretCode has one code per
    /// blocked test, eight in all, so the two must agree.
    /// </summary>
    public const int NUMBER_OF_ACCESS_BLOCKED_TESTS = 8;
    public const int NUMBER_OF_ACCESS_BLOCKED_MANUAL_TESTS = 5;

    /// <summary>
    /// Each code is eight digits from 1 to 4, matching the digits the four code buttons append and
    /// the eight-character cap on the buffer.
    /// </summary>
    public const string ACCESS_CODE_1 = "44441111";
    public const string ACCESS_CODE_2 = "22211133";
    public const string ACCESS_CODE_3 = "33344222";

    public const string ACCESS_CODE_KID_1 = "11112222";
    public const string ACCESS_CODE_KID_2 = "22221111";
    public const string ACCESS_CODE_KID_3 = "33334444";
    public const string ACCESS_CODE_KID_4 = "44443333";
    public const string ACCESS_CODE_KID_5 = "12341234";

    private Dropdown            mDropdownTestSelection;
    private Button              mButtonOK;
    private Button              mButtonCode0;
    private Button              mButtonCode1;
    private Button              mButtonCode2;
    private Button              mButtonCode3;
    private Text                mTextWarning;
    private Text                mTextScore;
    /// <summary>
    /// Last seen child count of the dropdown; Update compares it with the current count to notice
    /// the list popup being added or removed.
    /// </summary>
    private int                 mDropdownTestSelectionChildCount;
    private int                 mDropdownTestSelectionSelectedIndex;
    /// <summary>
    /// Digits from recent code-button presses, never longer than eight characters after
    /// UpdateSecretCode trims it.
    /// </summary>
    private string              mSecretCodeBuffer = string.Empty;
    private List<QuestionGroupManager.QuizLevel> mTestQuizLevels;
    /// <summary>
    /// UpdateSecretCode indexes this with collection indices, so it lines up with mTestQuizLevels
    /// only while every level in the collection is valid.
    /// </summary>
    private List<string>                    mOptionList;

    void Start() {
        mDropdownTestSelectionSelectedIndex = 0;
        // Must be filled before StartInternal, which builds the option labels from it.
        mTestQuizLevels = QuestionGroupManager.GetInstance ().GetTestCollection ();
        mOptionList = new List<string> ();
        mOptionList.Clear ();
        // Full setup finds the UI objects and fills the dropdown; the next call then applies the
        // state for index 0, so the OK button and warning match the initial selection.
        StartInternal (false);
        DropdownTestSelectionOnValueChangeControl (mDropdownTestSelection);
    }

	/// <summary>
	/// Each frame reacts to the dropdown's list opening or closing by a change in child count, then
	/// polls the code buttons.
	/// </summary>
	void Update () {
        if (mDropdownTestSelection.transform.childCount != mDropdownTestSelectionChildCount) {
            if (mDropdownTestSelection.transform.childCount > mDropdownTestSelectionChildCount) {
                // Looks up the opened list by name across the scene, so only one such object
                // should exist at a time.
                GameObject dropdownList = GameObject.Find ("Dropdown List");
                if (dropdownList != null) {
                    // The row container sits two levels down, as the first child of the list's
                    // first child.
                    RectTransform content = dropdownList.transform.GetChild (0).transform.GetChild (0).GetComponent<RectTransform>();
                    if (content != null) {
                        if (dropdownList.GetComponentInChildren<Scrollbar> () != null && content.transform.childCount > 2) {
                            // Scrolls the opened list so the selected row is in view; value 1 is
                            // the top, so index 0 gives 1 and the last row gives 0. Row 0 is the
                            // template, so the last index is childCount - 2; the childCount > 2
                            // guard keeps the divisor non-zero.
                            dropdownList.GetComponentInChildren<Scrollbar> ().value = (float)(content.transform.childCount - 2 - mDropdownTestSelectionSelectedIndex) / (content.transform.childCount - 2);
                        }
                        // Starts at 1 to skip the template row, so row i shows option i - 1; the
                        // Text on each locked row's third child is turned red.
                        for (int i = 1; i < content.transform.childCount; i++) {
                            if (!IsSelectionAllowed (i -1)) {
                                content.transform.GetChild (i).transform.GetChild (2).GetComponent<Text>().color = Color.red;
                            }
                        }
                    }
                }
            }
            // Updated on any change, so closing the list resets the baseline and the next opening
            // scrolls and recolors again.
            mDropdownTestSelectionChildCount = mDropdownTestSelection.transform.childCount;
        }
        UpdateSecretCode ();
    }

    /// <summary>
    /// Polls the click flag that ButtonControl sets on each code button, clears it and appends that
    /// button's digit, Code0 to Code3 giving 1 to 4. Several buttons flagged in one frame append in
    /// button order, not press order.
    /// </summary>
    private void UpdateSecretCode() {
        if (mButtonCode0.GetComponent<ButtonControl>().IsClickFlagOn ()) {
            mButtonCode0.GetComponent<ButtonControl>().ResetClickFlag ();
            mButtonCode0.interactable = true;
            mSecretCodeBuffer = mSecretCodeBuffer + "1";
        }
        if (mButtonCode1.GetComponent<ButtonControl>().IsClickFlagOn ()) {
            mButtonCode1.GetComponent<ButtonControl>().ResetClickFlag ();
            mButtonCode1.interactable = true;
            mSecretCodeBuffer = mSecretCodeBuffer + "2";
        }
        if (mButtonCode2.GetComponent<ButtonControl>().IsClickFlagOn ()) {
            mButtonCode2.GetComponent<ButtonControl>().ResetClickFlag ();
            mButtonCode2.interactable = true;
            mSecretCodeBuffer = mSecretCodeBuffer + "3";
        }
        if (mButtonCode3.GetComponent<ButtonControl>().IsClickFlagOn ()) {
            mButtonCode3.GetComponent<ButtonControl>().ResetClickFlag ();
            mButtonCode3.interactable = true;
            mSecretCodeBuffer = mSecretCodeBuffer + "4";
        }
        // Keeps only the last eight digits, so a code matches as soon as the latest eight presses
        // form it; for example, 123412341 becomes 23412341.
        while (mSecretCodeBuffer.Length > 8) {
            mSecretCodeBuffer = mSecretCodeBuffer.Substring (1);
        }
        bool isCodeFound = false;
        int testIndexTarget = -1;
        // With 20 tests, the eight codes select indices 12 to 19, exactly the indices
        // IsSelectionAllowed refuses because index + 8 >= 20.
        if (mSecretCodeBuffer == ACCESS_CODE_1) {
            isCodeFound = true;
            // Each code maps to one of the last NUMBER_OF_ACCESS_BLOCKED_TESTS tests, in order; the
            // collection must hold at least that many tests and mOptionList must line up with it,
            // or the index is out of range.
            testIndexTarget = mTestQuizLevels.Count - NUMBER_OF_ACCESS_BLOCKED_TESTS + 0;
        } else if (mSecretCodeBuffer == ACCESS_CODE_2) {
            isCodeFound = true;
            testIndexTarget = mTestQuizLevels.Count - NUMBER_OF_ACCESS_BLOCKED_TESTS + 1;
        } else if (mSecretCodeBuffer == ACCESS_CODE_3) {
            isCodeFound = true;
            testIndexTarget = mTestQuizLevels.Count - NUMBER_OF_ACCESS_BLOCKED_TESTS + 2;
        } else if (mSecretCodeBuffer == ACCESS_CODE_KID_1) {
            isCodeFound = true;
            testIndexTarget = mTestQuizLevels.Count - NUMBER_OF_ACCESS_BLOCKED_TESTS + 3;
        } else if (mSecretCodeBuffer == ACCESS_CODE_KID_2) {
            isCodeFound = true;
            testIndexTarget = mTestQuizLevels.Count - NUMBER_OF_ACCESS_BLOCKED_TESTS + 4;
        } else if (mSecretCodeBuffer == ACCESS_CODE_KID_3) {
            isCodeFound = true;
            testIndexTarget = mTestQuizLevels.Count - NUMBER_OF_ACCESS_BLOCKED_TESTS + 5;
        } else if (mSecretCodeBuffer == ACCESS_CODE_KID_4) {
            isCodeFound = true;
            testIndexTarget = mTestQuizLevels.Count - NUMBER_OF_ACCESS_BLOCKED_TESTS + 6;
        } else if (mSecretCodeBuffer == ACCESS_CODE_KID_5) {
            isCodeFound = true;
            testIndexTarget = mTestQuizLevels.Count - NUMBER_OF_ACCESS_BLOCKED_TESTS + 7;
        }
        if (isCodeFound) {
            // Cleared so the same digits can't match again on the next frame.
            mSecretCodeBuffer = string.Empty;
            QuestionGroupManager.GetInstance().SetCurrentTestIndex(testIndexTarget);
            // The name comes from mOptionList here, while the change handler reads it from the
            // dropdown options.
            QuestionGroupManager.GetInstance().SetCurrentTestName(mOptionList[testIndexTarget]);
            mButtonOK.interactable = true;
            mButtonOK.enabled = true;
            mButtonOK.gameObject.SetActive (true);
            // OK is forced interactable and active because locked selections disable and hide it;
            // invoking its click moves on as if the player had pressed it.
            mButtonOK.onClick.Invoke ();
        }
    }

    /// <summary>
    /// Runs once from Start and then on every dropdown change. An allowed index is stored with its
    /// label; a locked one stores -1 and a single space. The OK button, warning text and
    /// secret-code prompt all follow the same flag.
    /// </summary>
    private void DropdownTestSelectionOnValueChangeControl(Dropdown dropDownTestSelection) {
        mDropdownTestSelectionSelectedIndex = dropDownTestSelection.value;
        // When no ButtonOK object was found, only the selected index is recorded.
        if (mButtonOK != null) {
            bool isSelectionAllowed = IsSelectionAllowed (mDropdownTestSelectionSelectedIndex);
            QuestionGroupManager.GetInstance().SetCurrentTestIndex(isSelectionAllowed ? mDropdownTestSelectionSelectedIndex : -1);
            QuestionGroupManager.GetInstance().SetCurrentTestName(isSelectionAllowed ? dropDownTestSelection.options[mDropdownTestSelectionSelectedIndex].text : " ");
            mButtonOK.interactable = isSelectionAllowed;
            mButtonOK.enabled = isSelectionAllowed;
            mButtonOK.gameObject.SetActive (isSelectionAllowed);
            mTextWarning.text = isSelectionAllowed == true ? string.Empty : TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_TEST_CODE_NEEDED);
            // Clears the "0" that StartInternal put in the score text.
            mTextScore.text = string.Empty;
            GameObject secretCode = GameObject.Find("TextSecretCode");
            if (secretCode != null) {
                // Shows the "test or secret code" prompt for allowed selections and the code-only
                // prompt for locked ones.
                secretCode.GetComponent<Text>().text = TextManager.GetInstance().GetText(isSelectionAllowed ? TextManager.TextID.TEXT_ID_MENU_TEST_OR_SECRET_CODE : TextManager.TextID.TEXT_ID_MENU_TEST_SECRET_CODE);
            }
        }
    }

    /// <summary>
    /// Finds scene objects by name and sets their localized texts. With isOnlyTextChanged false, it
    /// also caches the dropdown and OK button and fills the options. With true, it relies on the
    /// fields cached by an earlier full call.
    /// </summary>
    private void StartInternal (bool isOnlyTextChanged) {
        GameObject item = GameObject.Find("DropdownTestSelection");
        if (item != null) {
            if (!isOnlyTextChanged) {
                mDropdownTestSelection = item.GetComponent<Dropdown> ();
                // Baseline taken before any list is opened, so Update first reacts when the popup
                // appears.
                mDropdownTestSelectionChildCount = mDropdownTestSelection.transform.childCount;
                mOptionList.Clear ();
                // Per-level counters number labels within each level; levels A, B, A give "A # 1",
                // "B # 1", "A # 2", using the names from GetQuizLevelName.
                List<int> numberOfTestsPerQuizLevel = new List<int> ();
                for (int i = 0; i < (int)QuestionGroupManager.QuizLevel.COUNT; i++) {
                    numberOfTestsPerQuizLevel.Add (0);
                }
                for (int i = 0; i < mTestQuizLevels.Count; i++) {
                    // Levels not strictly between UNDEFINED and COUNT get no option, which shifts
                    // later options against their collection indices.
                    if (mTestQuizLevels[i] > QuestionGroupManager.QuizLevel.UNDEFINED && mTestQuizLevels[i] < QuestionGroupManager.QuizLevel.COUNT) {
                        mOptionList.Add(QuestionGroupManager.GetInstance().GetQuizLevelName(mTestQuizLevels[i]) + " # " + (1 + numberOfTestsPerQuizLevel[(int)mTestQuizLevels[i]]).ToString());
                        numberOfTestsPerQuizLevel[(int)mTestQuizLevels[i]] = numberOfTestsPerQuizLevel[(int)mTestQuizLevels[i]] + 1;
                    }
                }
                mDropdownTestSelection.AddOptions (mOptionList);
                // Set before the listener is attached, so no handler runs here; Start calls the
                // handler itself.
                mDropdownTestSelection.value = mDropdownTestSelectionSelectedIndex;
                mDropdownTestSelection.onValueChanged.AddListener(delegate { DropdownTestSelectionOnValueChangeControl(mDropdownTestSelection); });
            }
            Text itemText = item.GetComponentInChildren<Text>();
            if (itemText != null) {
                itemText.text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_TEST_SELECTION);
            }
        }
        GameObject itemTitle = GameObject.Find("TextMenuTestTitle");
        if (itemTitle != null) {
            itemTitle.GetComponent<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_TEST_TITLE);
        }
        GameObject itemWarning = GameObject.Find("TextWarning");
        if (itemWarning != null) {
            mTextWarning = itemWarning.GetComponent<Text>();
            mTextWarning.text = string.Empty;
        }
        GameObject itemScore = GameObject.Find("TextScore");
        if (itemScore != null) {
            mTextScore = itemScore.GetComponent<Text>();
            mTextScore.text = "0";
        }
        GameObject itemSecretCode = GameObject.Find("TextSecretCode");
        if (itemSecretCode != null) {
            itemSecretCode.GetComponent<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_TEST_OR_SECRET_CODE);
        }
        GameObject itemOK = GameObject.Find("ButtonOK");
        if (itemOK != null) {
            // The OK button is only cached during full setup; a text-only refresh reuses the
            // earlier reference.
            if (!isOnlyTextChanged) {
                mButtonOK = itemOK.GetComponent<Button>();
            }
            mButtonOK.GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_ACCEPT);
        }
        GameObject itemCancel = GameObject.Find("ButtonCancel");
        if (itemCancel != null) {
            itemCancel.GetComponent<Button>().GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_CANCEL);
        }	
        // UpdateSecretCode dereferences all four code buttons every frame, so each one has to be
        // found here.
        GameObject itemCode0 = GameObject.Find("ButtonCode0");
        if (itemCode0 != null) {
            mButtonCode0 = itemCode0.GetComponent<Button>();
        }	
        GameObject itemCode1 = GameObject.Find("ButtonCode1");
        if (itemCode1 != null) {
            mButtonCode1 = itemCode1.GetComponent<Button>();
        }
        GameObject itemCode2 = GameObject.Find("ButtonCode2");
        if (itemCode2 != null) {
            mButtonCode2 = itemCode2.GetComponent<Button>();
        }       
        GameObject itemCode3 = GameObject.Find("ButtonCode3");
        if (itemCode3 != null) {
            mButtonCode3 = itemCode3.GetComponent<Button>();
        }
    }

    /// <summary>
    /// True only when the index is in range, its level lies strictly between UNDEFINED and COUNT,
    /// and it is not among the last NUMBER_OF_ACCESS_BLOCKED_TESTS entries. With 10 tests, indices
    /// 0 and 1 pass, and 2 to 9 fail because 2 + 8 &gt;= 10.
    /// </summary>
    public bool IsSelectionAllowed(int index) {
        bool isAllowed = false;
        if (index >= 0 && index < mTestQuizLevels.Count && mTestQuizLevels[index] > QuestionGroupManager.QuizLevel.UNDEFINED && mTestQuizLevels[index] < QuestionGroupManager.QuizLevel.COUNT) {
            isAllowed = true;
            if (index + NUMBER_OF_ACCESS_BLOCKED_TESTS >= mTestQuizLevels.Count) {
                isAllowed = false;
            }
        }
        return isAllowed;
    }
}

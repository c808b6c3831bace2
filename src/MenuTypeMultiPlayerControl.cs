/*
 * Sets up the multiplayer-type menu. A two-entry dropdown, online and local, picks the scene name
 * that the OK button's ButtonControl loads on click: index 0 gives SceneMenuLogin and index 1
 * gives SceneMenuMultiPlayer. The chosen index is static, so it survives leaving and reloading the
 * scene, and Start restores both the dropdown value and the button target from it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuTypeMultiPlayerControl : MonoBehaviour {

    /// <summary>
    /// Indexes mNextSceneNameList directly, so the option order added in StartInternal has to match
    /// that list's order.
    /// </summary>
    private static int mDropdownTypeMultiPlayerSelectedIndex = 0;
    private Dropdown mDropdownTypeMultiPlayer;
    private Button mButtonOK;
    List<string> mNextSceneNameList;

	void Start () {
        mNextSceneNameList = new List<string> ();
        mNextSceneNameList.Add("SceneMenuLogin");
        mNextSceneNameList.Add ("SceneMenuMultiPlayer");
        StartInternal(false);
        if (mButtonOK != null) {
            // Also set here because the dropdown value is assigned in StartInternal before the
            // listener exists, so the change handler doesn't run for the restored index.
            mButtonOK.GetComponent<ButtonControl>().mSceneNameLoadedOnClick = mNextSceneNameList [mDropdownTypeMultiPlayerSelectedIndex];
        }
    }
	
	void Update () {
    }

    private void DropdownTypeMultiPlayerChanged(Dropdown dropDownTypeMultiPlayer) {
        mDropdownTypeMultiPlayerSelectedIndex = dropDownTypeMultiPlayer.value;
        if (mButtonOK != null) {
            mButtonOK.GetComponent<ButtonControl>().mSceneNameLoadedOnClick = mNextSceneNameList [mDropdownTypeMultiPlayerSelectedIndex];
        }
    }

    /// <summary>
    /// A text-only call skips the dropdown setup, but the OK button is still fetched again when
    /// found.
    /// </summary>
    private void StartInternal (bool isOnlyTextChanged) {
        GameObject item = GameObject.Find("DropdownTypeMultiPlayer");
        if (item != null) {
            if (!isOnlyTextChanged) {
                mDropdownTypeMultiPlayer = item.GetComponent<Dropdown> ();
                List<string> dropDownTypeMultiPlayerOptions = new List<string> ();
                dropDownTypeMultiPlayerOptions.Add (TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_MULTIPLAYER_ONLINE));  
                dropDownTypeMultiPlayerOptions.Add (TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_MULTIPLAYER_LOCAL));  
                mDropdownTypeMultiPlayer.AddOptions (dropDownTypeMultiPlayerOptions);
                // Restores the shared index chosen in an earlier visit to this menu.
                mDropdownTypeMultiPlayer.value = mDropdownTypeMultiPlayerSelectedIndex;
                mDropdownTypeMultiPlayer.onValueChanged.AddListener(delegate { DropdownTypeMultiPlayerChanged(mDropdownTypeMultiPlayer); });
            }
            Text itemText = item.GetComponentInChildren<Text>();
            if (itemText != null) {
                itemText.text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_MULTIPLAYER_TYPE);
            }
        }
        GameObject itemTitle = GameObject.Find("TextMenuTypeMultiPlayerTitle");
        if (itemTitle != null) {
            itemTitle.GetComponent<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_MULTIPLAYER_TITLE);
        }
        GameObject itemOK = GameObject.Find("ButtonOK");
        if (itemOK != null) {
            mButtonOK = itemOK.GetComponent<Button>();
            mButtonOK.GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_ACCEPT);
        }
        GameObject itemCancel = GameObject.Find("ButtonCancel");
        if (itemCancel != null) {
            itemCancel.GetComponent<Button>().GetComponentInChildren<Text>().text = TextManager.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_CANCEL);
        }	
    }
}

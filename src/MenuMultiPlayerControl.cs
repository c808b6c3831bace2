/*
 * Lets the player pick a local multiplayer count of 2, 3 or 4 from a dropdown and passes that
 * count to PlayerManager. It also labels the title and buttons from localized text. The chosen
 * index is kept in a static field, so a later visit to the menu opens with the same choice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using System.Collections.Generic;

public class MenuMultiPlayerControl : MonoBehaviour
{
    private Dropdown mDropdownNumberOfPlayers;

    /// <summary>
    /// Dropdown index where 0 means two players, 1 three and 2 four; the player count is always
    /// index + 2.
    /// </summary>
    static int mDropdownNumberOfPlayersSelectedIndex;

    void Start()
	{
		StartInternal(false);

		// Needed because the dropdown value is assigned in StartInternal before its listener is
		// added, so that assignment does not report the count. For example, a stored index of 1
		// sets three players here.
		Singleton<PlayerManager>.GetInstance().SetNumberOfPlayersToBeCreated(mDropdownNumberOfPlayersSelectedIndex + 2);
	}

	private void Update()
	{

	}

	private void DropdownNumberOfPlayersOnValueChangeControl(Dropdown dropDownNumberOfPlayers)
	{
		// Runs on every dropdown change, storing the index for the next visit and updating the
		// player count.
		mDropdownNumberOfPlayersSelectedIndex = dropDownNumberOfPlayers.value;

		Singleton<PlayerManager>.GetInstance().SetNumberOfPlayersToBeCreated(mDropdownNumberOfPlayersSelectedIndex + 2);
	}

	private void StartInternal(bool isOnlyTextChanged)
	{
		GameObject gameObjectDropdownNumberOfPlayers = GameObject.Find("DropdownNumberOfPlayers");
		if (gameObjectDropdownNumberOfPlayers != null)
		{
			if (!isOnlyTextChanged)
			{
				mDropdownNumberOfPlayers = gameObjectDropdownNumberOfPlayers.GetComponent<Dropdown>();

				List<string> playerNumberList = new List<string>();
				playerNumberList.Add("2");
				playerNumberList.Add("3");
				playerNumberList.Add("4");

				// Options are appended in this order, so index and player count stay tied by the +
				// 2 offset.
				mDropdownNumberOfPlayers.AddOptions(playerNumberList);
				mDropdownNumberOfPlayers.value = mDropdownNumberOfPlayersSelectedIndex;
				mDropdownNumberOfPlayers.onValueChanged.AddListener((value) => DropdownNumberOfPlayersOnValueChangeControl(mDropdownNumberOfPlayers));
			}

			// Overwrites the first Text found under the dropdown with the localized label.
			Text textDropdownPlayerNumberValue = gameObjectDropdownNumberOfPlayers.GetComponentInChildren<Text>();
			if (textDropdownPlayerNumberValue != null)
			{
				textDropdownPlayerNumberValue.text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_MULTIPLAYER_NUMBER);
			}
		}
		
		GameObject gameObjectTextTitle = GameObject.Find("TextMenuMultiPlayerTitle");
		if (gameObjectTextTitle != null)
		{
			gameObjectTextTitle.GetComponent<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_MULTIPLAYER_LOCAL_MULTIPLAYER);
		}

		GameObject gameObjectButtonOK = GameObject.Find("ButtonOK");
		if (gameObjectButtonOK != null)
		{
			gameObjectButtonOK.GetComponent<Button>().GetComponentInChildren<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_ACCEPT);
		}

		GameObject gameObjectButtonCancel = GameObject.Find("ButtonCancel");
		if (gameObjectButtonCancel != null)
		{
			gameObjectButtonCancel.GetComponent<Button>().GetComponentInChildren<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_CANCEL);
		}
	}
}

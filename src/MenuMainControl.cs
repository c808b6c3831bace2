/*
 * Sets up the main menu. It resets the player count to one and the test index to -1, labels the
 * menu buttons from localized text, shows the version text and starts the menu music. The kid
 * button is read each frame. A click flips kid mode in QuestionGroupManager, repaints the button
 * and saves the configuration, then makes the rank displays reload their data and show or hide the
 * kid warning.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MenuMainControl : MonoBehaviour
{
	private Button mButtonKid;

	void Start()
	{
		// Runs first, so single play starts from one player and no selected test whatever a
		// previous menu set.
		StartCommonElements();

		GameObject gameObjectButtonKid = GameObject.Find("ButtonKid");
		if (gameObjectButtonKid != null)
		{
			mButtonKid = gameObjectButtonKid.GetComponent<Button>();
		}
		
		// Paints the button from the stored kid mode, so the screen matches the saved setting on
		// entry.
		UpdateButtonKid(Singleton<QuestionGroupManager>.GetInstance().IsKidModeEnabled());

		GameObject gameObjectButtonPlay = GameObject.Find("ButtonPlay");
		if (gameObjectButtonPlay != null)
		{
			gameObjectButtonPlay.GetComponent<Button>().GetComponentInChildren<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_MAIN_SINGLE);
		}

		GameObject gameObjectButtonPlayMulti = GameObject.Find("ButtonPlayMulti");
		if (gameObjectButtonPlayMulti != null)
		{
			gameObjectButtonPlayMulti.GetComponent<Button>().GetComponentInChildren<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_MAIN_MULTIPLAYER);
		}

		GameObject gameObjectButtonPlayTest = GameObject.Find("ButtonPlayTest");
		if (gameObjectButtonPlayTest != null)
		{
			gameObjectButtonPlayTest.GetComponent<Button>().GetComponentInChildren<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_MAIN_TEST);
		}

		GameObject gameObjectButtonRanking = GameObject.Find("ButtonRanking");
		if (gameObjectButtonRanking != null)
		{
			gameObjectButtonRanking.GetComponent<Button>().GetComponentInChildren<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_MAIN_RANKING);
		}

		GameObject gameObjectButtonOptions = GameObject.Find("ButtonOptions");
		if (gameObjectButtonOptions != null)
		{
			gameObjectButtonOptions.GetComponent<Button>().GetComponentInChildren<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_MAIN_OPTIONS);
		}

		GameObject gameObjectButtonQuit = GameObject.Find("ButtonQuit");
		if (gameObjectButtonQuit != null)
		{
			gameObjectButtonQuit.GetComponent<Button>().GetComponentInChildren<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_MAIN_QUIT);
		}

		GameObject gameObjectTextObbeVel = GameObject.Find("TextObbeVel");
		if (gameObjectTextObbeVel != null)
		{
			gameObjectTextObbeVel.GetComponent<Text>().text = Singleton<TextManager>.GetInstance().GetVersionTextComplete();
		}

		Singleton<SoundManager>.GetInstance().ChangeBackgroundMusic(SoundManager.AudioClipID.AUDIO_CLIP_ID_MUSIC_1);
	}

	private void StartCommonElements()
	{
		Singleton<PlayerManager>.GetInstance().SetNumberOfPlayersToBeCreated(1);
		Singleton<QuestionGroupManager>.GetInstance().SetCurrentTestIndex(-1);
	}

	void Update()
	{
		// Polls and resets the click flag, so each click toggles the mode exactly once.
		ButtonControl buttonControlButtonKid = mButtonKid.GetComponent<ButtonControl>();
		if (buttonControlButtonKid.IsClickFlagOn())
		{
			buttonControlButtonKid.ResetClickFlag();

			Singleton<QuestionGroupManager>.GetInstance().SetIsKidModeEnabled(!Singleton<QuestionGroupManager>.GetInstance().IsKidModeEnabled());
			UpdateButtonKid(Singleton<QuestionGroupManager>.GetInstance().IsKidModeEnabled());

			// Saved right after the toggle so the new mode persists.
			Singleton<ConfigurationManager>.GetInstance().SaveConfiguration();

			// Rank displays are refreshed after the mode change, so they reflect the new mode.
			RankControl.SearchForRankControlComponentsAndUpdateData();
			RankControl.SearchForRankControlComponentsAndSetKidWarningEnabled(Singleton<QuestionGroupManager>.GetInstance().IsKidModeEnabled());
		}
	}

	/// <summary>
	/// Colors the button blue when kid mode is on and grey when it is off. It also swaps the icon
	/// on the button's first child between the "Kid1" and "Kid0" sprites.
	/// </summary>
	private void UpdateButtonKid(bool isKidModeEnabled)
	{
		mButtonKid.GetComponent<Image>().color = ((isKidModeEnabled) ? (new Color(0.03f, 0.53f, 0.78f)) : (new Color(0.75f, 0.75f, 0.75f)));

		Sprite spriteKid = Resources.Load<Sprite>("Images/Icons/Kid" + ((isKidModeEnabled) ? "1" : "0"));
		if (spriteKid != null)
		{
			mButtonKid.transform.GetChild(0).GetComponent<Image>().sprite = spriteKid;
		}
		else
		{
			mButtonKid.transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/Icons/Kid0");
		}
	}
}

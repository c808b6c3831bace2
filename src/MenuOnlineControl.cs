/*
 * Runs the online menu. It labels the title and buttons from localized text, stores the buttons it
 * must watch, and sets the current game name to the world region label. Each frame it first
 * handles the result of a sign-out request, then polls the global and sign-out buttons. A sign-out
 * click disables its button and sends the request. Success runs the hidden next-scene button's
 * onClick listeners, and failure re-enables the sign-out button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MenuOnlineControl : MonoBehaviour
{
    private Button mButtonGlobal;
    private Button mButtonSignOut;
    private Button mButtonGhostNextScene;

    void Start()
	{
		GameObject gameObjectTextMenuOnlineTitle = GameObject.Find("TextMenuOnlineTitle");
		if (gameObjectTextMenuOnlineTitle != null)
		{
			gameObjectTextMenuOnlineTitle.GetComponent<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_ONLINE_TITLE);
		}

		GameObject gameObjectButtonGlobal = GameObject.Find("ButtonGlobal");
		if (gameObjectButtonGlobal != null)
		{
			mButtonGlobal = gameObjectButtonGlobal.GetComponent<Button>();
			mButtonGlobal.GetComponentInChildren<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_ONLINE_GLOBAL_COMPETITION);
		}

		GameObject gameObjectButtonTournament = GameObject.Find("ButtonTournament");
		if (gameObjectButtonTournament != null)
		{
			gameObjectButtonTournament.GetComponent<Button>().GetComponentInChildren<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_ONLINE_TOURNAMENT);
		}

		GameObject gameObjectButtonLeaderboard = GameObject.Find("ButtonLeaderboard");
		if (gameObjectButtonLeaderboard != null)
		{
			gameObjectButtonLeaderboard.GetComponent<Button>().GetComponentInChildren<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_ONLINE_LEADERBOARD);
		}

		GameObject gameObjectButtonSignOut = GameObject.Find("ButtonSignOut");
		if (gameObjectButtonSignOut != null)
		{
			mButtonSignOut = gameObjectButtonSignOut.GetComponent<Button>();
			mButtonSignOut.GetComponentInChildren<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_ONLINE_SIGN_OUT);
		}

		GameObject gameObjectButtonGhostNextScene = GameObject.Find("ButtonGhostNextScene");
		if (gameObjectButtonGhostNextScene != null)
		{
			mButtonGhostNextScene = gameObjectButtonGhostNextScene.GetComponent<Button>();
		}

		// The game name is set on entry, before any button is used, to ScoreManager's world region
		// label.
		Singleton<PlayerManager>.GetInstance().SetCurrentGameName(Singleton<ScoreManager>.GetInstance().GetRegionLabel(ScoreManager.RegionType.REGION_TYPE_WORLD));
	}

	/// <summary>
	/// Only consumes the click flag and leaves the button interactable; no request is sent from
	/// here.
	/// </summary>
	private void UpdateGlobalCompetitionRequest()
	{
		ButtonControl buttonControlGlobal = mButtonGlobal.GetComponent<ButtonControl>();
		if (buttonControlGlobal.IsClickFlagOn())
		{
			buttonControlGlobal.ResetClickFlag();
			mButtonGlobal.interactable = true;
		}
	}

	private void UpdateSignOutRequest()
	{
		ButtonControl buttonControlSignOut = mButtonSignOut.GetComponent<ButtonControl>();
		if (buttonControlSignOut.IsClickFlagOn())
		{
			buttonControlSignOut.ResetClickFlag();
			// Disabled so repeated clicks cannot send more requests while one is pending;
			// UpdateNet re-enables it on failure.
			mButtonSignOut.interactable = false;

			Singleton<NetClientManager>.GetInstance().Request(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_SIGN_OUT);
		}
	}

	private void UpdateNet()
	{
		// Success is checked before failure, each by its own call to the net manager.
		if (Singleton<NetClientManager>.GetInstance().IsRequestStatusRetrievedAndReset(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_SIGN_OUT, NetClientManager.RequestStatus.REQUEST_STATUS_SUCCESS))
		{
			mButtonGhostNextScene.onClick.Invoke();
		}
		else if (Singleton<NetClientManager>.GetInstance().IsRequestStatusRetrievedAndReset(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_SIGN_OUT, NetClientManager.RequestStatus.REQUEST_STATUS_FAIL))
		{
			mButtonSignOut.interactable = true;
		}
	}

	void Update()
	{
		// Results are read before new clicks are handled, so a reply is acted on in the frame it
		// is seen.
		UpdateNet();

		UpdateGlobalCompetitionRequest();
		UpdateSignOutRequest();
	}
}

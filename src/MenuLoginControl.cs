/*
 * Drives the sign-in screen. It fills in localized labels and loads the stored nickname, extra
 * info and password into three input fields. Every typed character is filtered, and on edit end
 * each value is written to the player data and the configuration is saved. Each frame, Update
 * counts down the invalid-password warning and mirrors the navigation password text. It then
 * checks the outcome of a pending sign-in request and turns a continue click into a new request
 * carrying the stored password text. Success runs the hidden next-scene button, while failure
 * clears the password and shows a warning for four seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MenuLoginControl : MonoBehaviour
{
	/// <summary>
	/// Color for content text holding an accepted value; mTextContentNicknameColor2 marks the
	/// anonymous or empty state, and the nickname and info fields both use this pair.
	/// </summary>
	public Color mTextContentNicknameColor1;
	public Color mTextContentNicknameColor2;

	private InputField mInputFieldNickname;
	private InputField mInputFieldInfo;
	private InputField mInputFieldPassword;
	private Button mButtonGhostNextScene;
	private Button mButtonContinue;
	private Text mTextPasswordNavigationSupport;
	private Text mTextWarningError;
	private Text mTextWarningAnonymous;
	private Text mTextContentNickname;
	private Text mTextContentInfo;
	/// <summary>
	/// Seconds the invalid-password warning stays visible; set to 4 on a failed sign-in and counted
	/// down to 0 in Update.
	/// </summary>
	private float mWarningErrorSecondsLeft;
	/// <summary>
	/// Password as sent with the sign-in request: the field text after edit end, padded to six
	/// characters, or empty.
	/// </summary>
	private string mPasswordText = "";

	private void Start()
	{
		StartInternal(false);
	}

	/// <summary>
	/// A nickname is accepted when it is non-empty and differs from the localized anonymous
	/// placeholder, so leaving the placeholder in place counts as having no nickname.
	/// </summary>
	private bool isTextAcceptedAsNickname(string text)
	{
		return text.Length > 0 && text != Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_LOGIN_ANONYMOUS);
	}

	/// <summary>
	/// Runs on edit end. Rejected text is replaced by the placeholder and the invalid nickname
	/// marker is stored; accepted text is stored padded, and the content color follows which case
	/// was taken. The configuration is saved in both cases.
	/// </summary>
	private void InputFieldNicknameOnEditEndControl(InputField inputFieldNickname)
	{
		if (!isTextAcceptedAsNickname(inputFieldNickname.text))
		{
			inputFieldNickname.text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_LOGIN_ANONYMOUS);

			Singleton<PlayerManager>.GetInstance().SetLocalPlayerNickname(PlayerManager.NICKNAME_INVALID);

			mTextContentNickname.color = mTextContentNicknameColor2;
		}
		else
		{
			string nicknameText = inputFieldNickname.text;

			// Pads short names with trailing spaces to three characters: "Al" gives
			// extraSpaceCount 1 and becomes "Al ", while "Bob" or longer gives zero or less and is
			// kept as is.
			int extraSpaceCount = 3 - nicknameText.Length;
			if (extraSpaceCount > 0)
			{
				for (int spaceIndex = 0; spaceIndex < extraSpaceCount; spaceIndex += 1)
				{
					nicknameText += " ";
				}
			}

			Singleton<PlayerManager>.GetInstance().SetLocalPlayerNickname(nicknameText);

			mTextContentNickname.color = mTextContentNicknameColor1;
		}

		// Read back from PlayerManager rather than from the branch taken, so the warning follows
		// whatever nickname ends up stored.
		mTextWarningAnonymous.text = Singleton<PlayerManager>.GetInstance().IsLocalPlayerNicknameInvalid() ? Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_LOGIN_WARNING_ANONYMOUS) : string.Empty;

		Singleton<ConfigurationManager>.GetInstance().SaveConfiguration();
	}

	private bool IsVowelWithAccent(char charToValidate)
	{
		string vowelWithAccent = "áéíóúÁÉÍÓÚ";
		return vowelWithAccent.Contains(charToValidate.ToString());
	}

	/// <summary>
	/// Called for each typed character; returning (char)0 makes the InputField drop it. A character
	/// passes only while the field holds fewer than 11 characters, so at most 11 fit. It must also
	/// be a letter, a digit, an accented vowel or the character 0xAC.
	/// </summary>
	private char InputFieldNicknameOnValidateInputControl(char charToValidate)
	{
		char charValidated = (mInputFieldNickname.text.Length < 11) && (char.IsLetterOrDigit(charToValidate) || IsVowelWithAccent(charToValidate) || (charToValidate == 0xAC)) ? charToValidate : (char)0;

		// The placeholder color switches to the normal color once a letter or digit is typed under
		// the length limit. An accented vowel switches it whatever the length or current color.
		if (((mTextContentNickname.color == mTextContentNicknameColor2) && (mInputFieldNickname.text.Length < 11) && char.IsLetterOrDigit(charToValidate)) || IsVowelWithAccent(charToValidate))
		{
			mTextContentNickname.color = mTextContentNicknameColor1;
		}

		return charValidated;
	}

	private bool isTextAcceptedAsInfo(string text)
	{
		return text.Length > 0;
	}

	/// <summary>
	/// Empty text clears both the field and the stored extra info and shows the second color;
	/// otherwise the text is stored unchanged. Either way the configuration is saved.
	/// </summary>
	private void InputFieldInfoOnEditEndControl(InputField inputFieldInfo)
	{
		bool wasEditingAbort = !isTextAcceptedAsInfo(inputFieldInfo.text);
		if (wasEditingAbort)
		{
			inputFieldInfo.text = "";

			Singleton<PlayerManager>.GetInstance().SetLocalPlayerAdditionalInfo("");

			mTextContentInfo.color = mTextContentNicknameColor2;
		}
		else
		{
			Singleton<PlayerManager>.GetInstance().SetLocalPlayerAdditionalInfo(inputFieldInfo.text);

			mTextContentInfo.color = mTextContentNicknameColor1;
		}

		Singleton<ConfigurationManager>.GetInstance().SaveConfiguration();
	}

	private char InputFieldInfoOnValidateInputControl(char charToValidate)
	{
		// Accepts up to 12 characters of letters, digits and spaces and drops anything else by
		// returning (char)0. A space passes but, unlike a letter or digit, does not switch the
		// color back.
		char charValidated = ((mInputFieldInfo.text.Length < 12) && ((charToValidate == ' ') || char.IsLetterOrDigit(charToValidate))) ? charToValidate : (char)0;

		if ((mTextContentInfo.color == mTextContentNicknameColor2) && (mInputFieldInfo.text.Length < 12) && char.IsLetterOrDigit(charToValidate))
		{
			mTextContentInfo.color = mTextContentNicknameColor1;
		}

		return charValidated;
	}

	/// <summary>
	/// Stores the password as typed, padded with '*' up to six characters when non-empty. "abc"
	/// becomes "abc***", an empty field stays empty, and seven or more characters are kept whole.
	/// This padded text is what UpdateSignInRequest later sends.
	/// </summary>
	private void InputFieldPasswordOnEditEndControl(InputField inputFieldPassword)
	{
		mPasswordText = inputFieldPassword.text;

		if (mPasswordText.Length > 0)
		{
			int extraAsteriskCount = 6 - mPasswordText.Length;
			if (extraAsteriskCount > 0)
			{
				for (int asteriskIndex = 0; asteriskIndex < extraAsteriskCount; asteriskIndex += 1)
				{
					mPasswordText += "*";
				}
			}
		}

		Singleton<PlayerManager>.GetInstance().SetLocalPlayerPass(mPasswordText);

		Singleton<ConfigurationManager>.GetInstance().SaveConfiguration();
	}

	private char InputFieldPasswordOnValidateInputControl(char charToValidate)
	{
		// Same 12-character limit as the info field, accepting letters, digits and 0xAC but no
		// spaces.
		return ((mInputFieldPassword.text.Length < 12) && (char.IsLetterOrDigit(charToValidate) || (charToValidate == 0xAC))) ? charToValidate : (char)0;
	}

	/// <summary>
	/// Looks up each UI object by name and skips any that is missing. With isOnlyTextChanged true,
	/// only the button lookups are skipped, so the continue button keeps the reference cached by an
	/// earlier call. The input fields, their values and their listeners are set up on every call.
	/// </summary>
	private void StartInternal(bool isOnlyTextChanged)
	{
		GameObject gameObjectInputFieldNicknameTitle = GameObject.Find("InputFieldNicknameTitle");
		if (gameObjectInputFieldNicknameTitle != null)
		{
			gameObjectInputFieldNicknameTitle.GetComponent<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_LOGIN_NICKNAME);
		}

		GameObject gameObjectInputFieldNickname = GameObject.Find("InputFieldNickname");
		if (gameObjectInputFieldNickname != null)
		{
			mInputFieldNickname = gameObjectInputFieldNickname.GetComponent<InputField>();

			mInputFieldNickname.text = Singleton<PlayerManager>.GetInstance().IsLocalPlayerNicknameInvalid() ? Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_LOGIN_ANONYMOUS) : Singleton<PlayerManager>.GetInstance().GetLocalPlayerNickname();

			// The listeners ignore the text argument and pass the field itself to the edit-end
			// handler.
			mInputFieldNickname.onEndEdit.AddListener((text) => InputFieldNicknameOnEditEndControl(mInputFieldNickname));
			mInputFieldNickname.onValidateInput += (input, charIndex, addedChar) => InputFieldNicknameOnValidateInputControl(addedChar);
		}

		GameObject gameObjectInputFieldNicknameContent = GameObject.Find("InputFieldNicknameContent");
		if (gameObjectInputFieldNicknameContent != null)
		{
			mTextContentNickname = gameObjectInputFieldNicknameContent.GetComponent<Text>();
			mTextContentNickname.color = Singleton<PlayerManager>.GetInstance().IsLocalPlayerNicknameInvalid() ? mTextContentNicknameColor2 : mTextContentNicknameColor1;
		}

		GameObject gameObjectInputFieldInfoTitle = GameObject.Find("InputFieldInfoTitle");
		if (gameObjectInputFieldInfoTitle != null)
		{
			gameObjectInputFieldInfoTitle.GetComponent<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_LOGIN_ADDITIONAL_INFO);
		}

		GameObject gameObjectInputFieldInfo = GameObject.Find("InputFieldInfo");
		if (gameObjectInputFieldInfo != null)
		{
			mInputFieldInfo = gameObjectInputFieldInfo.GetComponent<InputField>();

			mInputFieldInfo.text = Singleton<PlayerManager>.GetInstance().IsLocalPlayerAdditionalInfoInvalid() ? "" : Singleton<PlayerManager>.GetInstance().GetLocalPlayerAdditionalInfo();
			
			mInputFieldInfo.onEndEdit.AddListener((text) => InputFieldInfoOnEditEndControl(mInputFieldInfo));
			mInputFieldInfo.onValidateInput += (input, charIndex, addedChar) => InputFieldInfoOnValidateInputControl(addedChar);
		}

		GameObject gameObjectInputFieldInfoContent = GameObject.Find("InputFieldInfoContent");
		if (gameObjectInputFieldInfoContent != null)
		{
			mTextContentInfo = gameObjectInputFieldInfoContent.GetComponent<Text>();
			mTextContentInfo.color = Singleton<PlayerManager>.GetInstance().IsLocalPlayerAdditionalInfoInvalid() ? mTextContentNicknameColor2 : mTextContentNicknameColor1;
		}

		GameObject gameObjectInputFieldPasswordTitle = GameObject.Find("InputFieldPasswordTitle");
		if (gameObjectInputFieldPasswordTitle != null)
		{
			gameObjectInputFieldPasswordTitle.GetComponent<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_LOGIN_PASSWORD);
		}

		GameObject gameObjectInputFieldPassword = GameObject.Find("InputFieldPassword");
		if (gameObjectInputFieldPassword != null)
		{
			mInputFieldPassword = gameObjectInputFieldPassword.GetComponent<InputField>();

			// Masked characters are shown as '#'.
			mInputFieldPassword.asteriskChar = '#';
			
			mInputFieldPassword.text = Singleton<PlayerManager>.GetInstance().IsLocalPlayerPassInvalid() ? "" : Singleton<PlayerManager>.GetInstance().GetLocalPlayerPass();
			// Keeps mPasswordText in step with the loaded value, so signing in without editing the
			// field still sends the stored password.
			mPasswordText = mInputFieldPassword.text;

			mInputFieldPassword.onEndEdit.AddListener((text) => InputFieldPasswordOnEditEndControl(mInputFieldPassword));
			mInputFieldPassword.onValidateInput += (input, charIndex, addedChar) => InputFieldPasswordOnValidateInputControl(addedChar);
		}

		GameObject gameObjectTextMenuLoginTitle = GameObject.Find("TextMenuLoginTitle");
		if (gameObjectTextMenuLoginTitle != null)
		{
			gameObjectTextMenuLoginTitle.GetComponent<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_LOGIN_TITLE);
		}

		GameObject gameObjectTextPasswordNavigationSupport = GameObject.Find("TextPasswordNavigationSupport");
		if (gameObjectTextPasswordNavigationSupport != null)
		{
			mTextPasswordNavigationSupport = gameObjectTextPasswordNavigationSupport.GetComponent<Text>();
			mTextPasswordNavigationSupport.text = string.Empty;
		}

		GameObject gameObjectTextWarningError = GameObject.Find("TextWarningError");
		if (gameObjectTextWarningError != null)
		{
			mTextWarningError = gameObjectTextWarningError.GetComponent<Text>();
			mTextWarningError.text = string.Empty;
		}

		GameObject gameObjectTextWarningAnonymous = GameObject.Find("TextWarningAnonymous");
		if (gameObjectTextWarningAnonymous != null)
		{
			mTextWarningAnonymous = gameObjectTextWarningAnonymous.GetComponent<Text>();
			// Shown only while the stored nickname is the invalid marker, matching the check in
			// the nickname edit-end handler.
			mTextWarningAnonymous.text = Singleton<PlayerManager>.GetInstance().IsLocalPlayerNicknameInvalid() ? Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_LOGIN_WARNING_ANONYMOUS) : string.Empty;
		}

		GameObject gameObjectButtonGhostNextScene = GameObject.Find("ButtonGhostNextScene");
		if ((gameObjectButtonGhostNextScene != null) && (!isOnlyTextChanged))
		{
			mButtonGhostNextScene = gameObjectButtonGhostNextScene.GetComponent<Button>();
		}

		GameObject gameObjectButtonContinue = GameObject.Find("ButtonContinue");
		if (gameObjectButtonContinue != null)
		{
			if (!isOnlyTextChanged)
			{
				mButtonContinue = gameObjectButtonContinue.GetComponent<Button>();
			}
			
			// Restores the label and makes the button clickable, undoing the disable applied while
			// a request is pending.
			mButtonContinue.GetComponentInChildren<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_LOGIN_SIGN_IN);
			mButtonContinue.interactable = true;
		}

		GameObject gameObjectButtonCancel = GameObject.Find("ButtonCancel");
		if (gameObjectButtonCancel != null)
		{
			gameObjectButtonCancel.GetComponent<Button>().GetComponentInChildren<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_CANCEL);
		}
	}

	/// <summary>
	/// Polls the continue button's click flag and resets it, so one click sends one request. The
	/// button then stays disabled until UpdateNet sees a failure.
	/// </summary>
	private void UpdateSignInRequest()
	{
		ButtonControl buttonControlContinue = mButtonContinue.GetComponent<ButtonControl>();
		if (buttonControlContinue.IsClickFlagOn())
		{
			buttonControlContinue.ResetClickFlag();
			mButtonContinue.interactable = false;

			Singleton<NetClientManager>.GetInstance().Request(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_SIGN_IN, mPasswordText);
		}
	}

	private void UpdateNet()
	{
		// Success is checked before failure. On success the warning timer is cleared and the
		// hidden next-scene button's onClick listeners are run.
		if (Singleton<NetClientManager>.GetInstance().IsRequestStatusRetrievedAndReset(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_SIGN_IN, NetClientManager.RequestStatus.REQUEST_STATUS_SUCCESS))
		{
			mWarningErrorSecondsLeft = 0f;

			mButtonGhostNextScene.onClick.Invoke();
		}
		else if (Singleton<NetClientManager>.GetInstance().IsRequestStatusRetrievedAndReset(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_SIGN_IN, NetClientManager.RequestStatus.REQUEST_STATUS_FAIL))
		{
			// On failure the button is re-enabled, and the field, mPasswordText and the stored
			// pass are all emptied and saved, so the rejected password is not sent again.
			mButtonContinue.interactable = true;

			mTextWarningError.text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_LOGIN_INVALID_PASSWORD);
			
			mInputFieldPassword.text = "";
			mPasswordText = "";
			Singleton<PlayerManager>.GetInstance().SetLocalPlayerPass(mPasswordText);
			Singleton<ConfigurationManager>.GetInstance().SaveConfiguration();
			
			// Keeps the warning up for four seconds; Update clears it once the timer reaches 0.
			mWarningErrorSecondsLeft = 4f;
		}
	}

	private void Update()
	{
		// Clamped at 0 so the equality test below can reach exactly 0; at 60 frames per second the
		// 4-second timer lasts about 240 frames. The text is cleared only while it still shows the
		// invalid-password message.
		mWarningErrorSecondsLeft = Mathf.Max(mWarningErrorSecondsLeft - Time.deltaTime, 0f);
		if ((mTextWarningError.text == Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_LOGIN_INVALID_PASSWORD)) && (mWarningErrorSecondsLeft == 0f))
		{
			mTextWarningError.text = string.Empty;
		}

		NavigationManager navigationManagerInstance = SingletonMonoBehaviour<NavigationManager>.GetInstance();
		if (navigationManagerInstance.IsEnabled())
		{
			// While navigation is enabled, the support text mirrors the navigation manager's last
			// password input; otherwise it is emptied once.
			mTextPasswordNavigationSupport.text = navigationManagerInstance.GetLastPasswordInput();
		}
		else if ((mTextPasswordNavigationSupport != null) && (mTextPasswordNavigationSupport.text != string.Empty))
		{
			mTextPasswordNavigationSupport.text = string.Empty;
		}

		// The result of an earlier request is handled before a new click is turned into a request.
		UpdateNet();
		UpdateSignInRequest();
	}
}

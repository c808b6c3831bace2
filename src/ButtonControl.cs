/*
 * Adds click behaviour to a UI Button. On an accepted click it can set a flag, tint its first
 * child's image by a validation value, play a click sound, and start a scene navigation. That
 * navigation asks every object tagged "Fader" to fade and loads the scene only once none is
 * fading. Pointer down switches off the pointer handlers of the other interactable buttons, and
 * pointer up or exit switches them back on. The static previous-scene name is shared by all
 * buttons so that "_BACK" can return to the scene left last.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class ButtonControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
	/// <summary>
	/// Values are compared by order: only HIT and MISS rank above NEUTRAL and trigger colouring,
	/// while NONE (-1) and NEUTRAL leave the image alone.
	/// </summary>
	public enum ValidationValue
	{
		VALIDATION_VALUE_NONE = -1,
		VALIDATION_VALUE_NEUTRAL,
		VALIDATION_VALUE_HIT,
		VALIDATION_VALUE_MISS,
		VALIDATION_VALUES,
	}

	// Navigation when the button is clicked.
	private const string SCENE_NAME_RELOAD = "_RELOAD";
	/// <summary>
	/// These names, with "_RELOAD" above, are resolved in Update instead of being loaded by name:
	/// quit, reload the active scene, or go to the previous scene.
	/// </summary>
	private const string SCENE_NAME_QUIT = "_QUIT";
	private const string SCENE_NAME_PREVIOUS = "_BACK";
	public string mSceneNameLoadedOnClick = string.Empty;  // Scene name. No scene is loaded if not specified.
	public bool mIsEgoist = false;  // Ignores other non-interactable buttons at the time being clicked.

	// Flag that informes that the button is in ON status.
	public bool mIsClickFlagUsed = false;

	// Sound when the button is pressed.
	public bool mIsSoundEnabled = true;

	// Extra image.
	// Color change for validation.
	public bool mIsExtraImageUsed = false;
	public bool mIsExtraImageChangedOnClick = false;

	// Sub
	public bool mIsSceneLoadingPending = false;
	/// <summary>
	/// Defaults to 0, which is VALIDATION_VALUE_NEUTRAL, so no colouring happens until
	/// SetValidationValue raises it.
	/// </summary>
	private ValidationValue mValidationValue;
	/// <summary>
	/// Static, so it persists across scene loads and is shared by every button; it holds the scene
	/// that was active before the last non-reload navigation; before any, going back quits.
	/// </summary>
	private static string mPreviousSceneName = SCENE_NAME_QUIT;
	/// <summary>
	/// While on, it makes other non-ghost buttons ignore clicks, and this button's own clicks too;
	/// only ResetClickFlag clears it.
	/// </summary>
	private bool mIsClickFlagOn = false;
	/// <summary>
	/// Records that this button disabled itself for a navigation, so Update makes it interactable
	/// again before loading.
	/// </summary>
	private bool mIsBlockedDueToSceneChange = false;

	private bool mIsGhostButton = false;

	// Use this for initialization
	private void Start ()
	{
		// The tag is read once here; retagging later has no effect.
		mIsGhostButton = this.tag == "ButtonGhost";
		this.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => { OnClickControl(); });
	}

	// Update is called once per frame
	private void Update ()
	{
		// Polled every frame; the load happens on the first frame where no fader reports fading,
		// which is immediate when no faders exist.
		if (mIsSceneLoadingPending)
		{
			bool isFading = false;
			GameObject[] faders = GameObject.FindGameObjectsWithTag("Fader");
			foreach (GameObject fader in faders)
			{
				isFading |= fader.GetComponent<ScreenFading>().IsFading();
			}
			if (!isFading)
			{
				mIsSceneLoadingPending = false;

				// Save the configuration in case of leaving the Optiions scene.
				Scene activeScene = SceneManager.GetActiveScene();
				if ((activeScene.name == "SceneMenuOptions") && (mSceneNameLoadedOnClick != "SceneMenuOptions"))
				{
					Singleton<ConfigurationManager>.GetInstance().SaveConfiguration();
				}
				// Quitting returns early, so the button stays non-interactable.
				if (mSceneNameLoadedOnClick == SCENE_NAME_QUIT || (mSceneNameLoadedOnClick == SCENE_NAME_PREVIOUS && mPreviousSceneName == SCENE_NAME_QUIT))
				{
					Application.Quit();
					return;
				}
				if (mIsBlockedDueToSceneChange)
				{
					this.GetComponent<UnityEngine.UI.Button>().interactable = true;
					mIsBlockedDueToSceneChange = false;
				}
				activeScene = SceneManager.GetActiveScene();
				string activeSceneName = activeScene.name;
				// Example: on "SceneA" with previous "SceneB", a "_BACK" click loads SceneB and
				// then stores SceneA, so a second back returns to SceneA.
				SceneManager.LoadScene
				(
					(mSceneNameLoadedOnClick == SCENE_NAME_PREVIOUS)
					? mPreviousSceneName
					: (mSceneNameLoadedOnClick == SCENE_NAME_RELOAD)
					? activeSceneName
					: mSceneNameLoadedOnClick
				);
				TryToCancelNavigationCurrentStatus();
				// A reload keeps the stored name, so going back after a reload still targets the
				// scene before it.
				if (mSceneNameLoadedOnClick != SCENE_NAME_RELOAD)
				{
					mPreviousSceneName = activeSceneName;
				}
			}
		}
	}

	public void SetValidationValue(ValidationValue validationValue)
	{
		mValidationValue = validationValue;
	}

	/// <summary>
	/// MISS gives red (1,0,0) and HIT gives dark green (0,0.5,0). These match the click colours
	/// when mIsExtraImageChangedOnClick is set, and the first child must carry an Image.
	/// </summary>
	public void SetColourForCurrentValidationValue()
	{
		if (mValidationValue > ValidationValue.VALIDATION_VALUE_NEUTRAL)
		{
			// Colour depending on the validation value.
			Color colour = new Color
			(
				mValidationValue == ValidationValue.VALIDATION_VALUE_MISS ? 1.0f : 0.0f,
				mValidationValue == ValidationValue.VALIDATION_VALUE_HIT ? 0.5f : 0.0f,
				0.0f,
				1.0f
			);
			if (mIsExtraImageUsed)
			{
				transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = colour;
			}
		}
	}

	public bool IsGhostButton()
	{
		return mIsGhostButton;
	}

	public bool IsClickFlagOn()
	{
		return mIsClickFlagOn;
	}

	public void ResetClickFlag()
	{
		mIsClickFlagOn = false;
	}

	public void ResetColour()
	{
		// Default no colour.
		if (mIsExtraImageUsed)
		{
			// Color.clear is fully transparent, which hides the tint.
			transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = Color.clear;
		}
	}

	public void SetSoundEnabled(bool isEnabled)
	{
		mIsSoundEnabled = isEnabled;
	}

	private void OnClickControl()
	{
		bool hasToIgnore = false;
		// Manage blockade depending on CanvasGroup and if it is egoist button
		if (!IsGhostButton())
		{
			// Only buttons that have a CanvasGroup parent whose interactable is true are checked;
			// all other buttons never block.
			UnityEngine.UI.Button[] buttonOnAllScreen = (UnityEngine.UI.Button[]) FindObjectsOfType(typeof(UnityEngine.UI.Button));
			foreach (UnityEngine.UI.Button button in buttonOnAllScreen)
			{
				if ((button.GetComponentInParent<UnityEngine.CanvasGroup>() != null) && (button.GetComponentInParent<UnityEngine.CanvasGroup>().interactable))
				{
					// Example: if a button in such a group is disabled, a non-egoist click is
					// ignored. An egoist click is still ignored while any checked button has its
					// click flag on.
					if (((!button.interactable) && !mIsEgoist) || ((button.GetComponent<ButtonControl>() != null) && button.GetComponent<ButtonControl>().IsClickFlagOn()))
					{
						hasToIgnore = true;
					}
				}
			}
		}

		// Normal process
		if (!hasToIgnore)
		{
			if (mIsClickFlagUsed)
			{
				mIsClickFlagOn = true;
			}
			// When mIsExtraImageChangedOnClick is false, the tint is orange (1,0.4,0) for both HIT
			// and MISS, and SetColourForCurrentValidationValue can show the real colour later.
			// Making this button non-interactable also makes non-egoist clicks elsewhere be
			// ignored through the check above.
			if (mValidationValue > ValidationValue.VALIDATION_VALUE_NEUTRAL)
			{
				// Colour depending on the validation value.
				Color colour = new Color
				(
					mIsExtraImageChangedOnClick ? (mValidationValue == ValidationValue.VALIDATION_VALUE_MISS ? 1.0f : 0.0f) : 1.0f,
					mIsExtraImageChangedOnClick ? (mValidationValue == ValidationValue.VALIDATION_VALUE_HIT ? 0.5f : 0.0f) : 0.4f,
					0.0f,
					1.0f
				);
				if (mIsExtraImageUsed)
				{
					transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = colour;
				}
				this.GetComponent<UnityEngine.UI.Button>().interactable = false;
			}
			if (mSceneNameLoadedOnClick != string.Empty)
			{
				// Each fader is asked to fade here; Update then waits for every fader before
				// loading.
				GameObject[] faders = GameObject.FindGameObjectsWithTag("Fader");
				foreach (GameObject fader in faders)
				{
					fader.GetComponent<ScreenFading>().RequestFade(false);
				}
				mIsSceneLoadingPending = true;
				// This also blocks non-egoist buttons in interactable groups until Update
				// re-enables this button.
				this.GetComponent<UnityEngine.UI.Button>().interactable = false;
				mIsBlockedDueToSceneChange = true;
			}
			if (mIsSoundEnabled)
			{
				Singleton<SoundManager>.GetInstance().Play(SoundManager.AudioClipID.AUDIO_CLIP_ID_CLICK_1, false);
			}
		}
	}

	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
	{
		// Expects every button with a pointer-down handler to also have pointer-up and exit
		// handlers that are MonoBehaviours, because the casts below rely on that.
		UnityEngine.UI.Button[] buttonOnAllScreen = (UnityEngine.UI.Button[]) FindObjectsOfType(typeof(UnityEngine.UI.Button));
		foreach (UnityEngine.UI.Button button in buttonOnAllScreen)
		{
			if (button.interactable && (button != this.GetComponent<UnityEngine.UI.Button>()) && (button.GetComponent<UnityEngine.EventSystems.IPointerDownHandler>() != null))
			{
				((MonoBehaviour) button.GetComponent<UnityEngine.EventSystems.IPointerDownHandler>()).enabled = false;
				((MonoBehaviour) button.GetComponent<UnityEngine.EventSystems.IPointerUpHandler>()).enabled = false;
				((MonoBehaviour) button.GetComponent<UnityEngine.EventSystems.IPointerExitHandler>()).enabled = false;
			}
		}
	}

	public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
	{
		// Only buttons that are interactable now are re-enabled, so one that lost interactability
		// during the press keeps its handlers disabled.
		UnityEngine.UI.Button[] buttonOnAllScreen = (UnityEngine.UI.Button[]) FindObjectsOfType(typeof(UnityEngine.UI.Button));
		foreach (UnityEngine.UI.Button button in buttonOnAllScreen)
		{
			if (button.interactable && (button.GetComponent<UnityEngine.EventSystems.IPointerDownHandler>() != null))
			{
				((MonoBehaviour) button.GetComponent<UnityEngine.EventSystems.IPointerDownHandler>()).enabled = true;
				((MonoBehaviour) button.GetComponent<UnityEngine.EventSystems.IPointerUpHandler>()).enabled = true;
				((MonoBehaviour) button.GetComponent<UnityEngine.EventSystems.IPointerExitHandler>()).enabled = true;
			}
		}
	}

	public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
	{
		// Moving the pointer off the button counts as a release.
		OnPointerUp(eventData);
	}

	public void TryToCancelNavigationCurrentStatus()
	{
		// The check lets this run in scenes that have no NavigationManager.
		if (SingletonMonoBehaviour<NavigationManager>.GetInstance() != null)
		{
			SingletonMonoBehaviour<NavigationManager>.GetInstance().CancelCurrentStatus();
		}
	}
}

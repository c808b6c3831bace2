/*
 * Drives the options menu: on start it looks up the language dropdown and the music and effects
 * sliders by scene object name, fills them from ConfigurationManager and SoundManager, attaches
 * change listeners and writes localized labels. Picking a language stores it in
 * ConfigurationManager and reruns the same setup in a text-only mode that relabels everything
 * without re-reading volumes or adding listeners again. Slider changes divide the slider value by
 * 100 to get a volume, show it as a percentage and apply it at once. Update keeps a timer per
 * slider that limits the click sound to one every 0.1 seconds.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class MenuOptionsControl : MonoBehaviour
{	
	void Start()
	{
		StartInternal(false);
	}

	/// <summary>
	/// Both timers grow by frame time and are clamped to 0.1 s, so they stay bounded and read as
	/// ready (&gt;= 0.1) once 0.1 s has passed since the last click.
	/// </summary>
	void Update()
	{
		mSecondsSinceSliderVolumeMusicSound = mSecondsSinceSliderVolumeMusicSound + Time.deltaTime;
		mSecondsSinceSliderVolumeMusicSound = Mathf.Clamp(mSecondsSinceSliderVolumeMusicSound, 0f, 0.1f);

		mSecondsSinceSliderVolumeEffectsSound = mSecondsSinceSliderVolumeEffectsSound + Time.deltaTime;
		mSecondsSinceSliderVolumeEffectsSound = Mathf.Clamp(mSecondsSinceSliderVolumeEffectsSound, 0f, 0.1f);
	}

	void DropdownLanguageOnValueChangeControl(Dropdown dropDownLanguage)
	{
		mDropdownLanguageSelectedIndex = dropDownLanguage.value;
		Singleton<ConfigurationManager>.GetInstance().SetLanguageID((ConfigurationManager.LanguageID)mDropdownLanguageSelectedIndex);
		StartInternal(true);
	}

	void SliderVolumeMusicOnValueChangeControl(Slider SliderVolumeMusic)
	{
		// Slider units are volume times 100: a slider at 75 gives 0.75 here, matching the 100f *
		// volume used when StartInternal first fills the slider.
		mSliderVolumeMusicValue = SliderVolumeMusic.value / 100f;
		List<Text> texts = new List<Text>();
		SliderVolumeMusic.GetComponentsInChildren<Text>(texts);
		// The first Text under the slider gets the label in StartInternal; the second, when
		// present, shows the truncated percentage, e.g. 75.6 shows as "75%".
		if(texts.Count > 1)
		{
			texts[1].text = ((int)(SliderVolumeMusic.value)).ToString() + "%";
		}
		Singleton<SoundManager>.GetInstance().SetVolume(SoundManager.VolumeID.VOLUME_ID_MUSIC, mSliderVolumeMusicValue);

		// Dragging fires this on many frames; the click plays only if 0.1 s have passed since the
		// last one, and resetting the timer starts the next wait.
		if (mSecondsSinceSliderVolumeMusicSound >= 0.1f)
		{
			mSecondsSinceSliderVolumeMusicSound = 0.0f;
			Singleton<SoundManager>.GetInstance().Play(SoundManager.AudioClipID.AUDIO_CLIP_ID_CLICK_1, false);
		}
	}

	void SliderVolumeEffectsOnValueChangeControl(Slider SliderVolumeEffects)
	{
		// Same conversion and throttling as the music slider, but with its own timer, so the two
		// sliders never share one click window.
		mSliderVolumeEffectsValue = SliderVolumeEffects.value / 100f;
		List<Text> texts = new List<Text>();
		SliderVolumeEffects.GetComponentsInChildren<Text>(texts);
		if (texts.Count > 1)
		{
			texts[1].text = ((int)(SliderVolumeEffects.value)).ToString() + "%";
		}
		Singleton<SoundManager>.GetInstance().SetVolume(SoundManager.VolumeID.VOLUME_ID_EFFECTS, mSliderVolumeEffectsValue);

		if (mSecondsSinceSliderVolumeEffectsSound >= 0.1f)
		{
			mSecondsSinceSliderVolumeEffectsSound = 0.0f;
			Singleton<SoundManager>.GetInstance().Play(SoundManager.AudioClipID.AUDIO_CLIP_ID_CLICK_1, false);
		}
	}

	/// <summary>
	/// Called with false once from Start to build and wire the controls, and with true after each
	/// language change to rewrite only visible text. Listeners are added only in the false path, so
	/// repeated language changes don't stack handlers.
	/// </summary>
	void StartInternal(bool isOnlyTextChanged)
	{
		GameObject dropdownLanguage = GameObject.Find("DropdownLanguage");
		if (dropdownLanguage != null)
		{
			if (mDropdownLanguage == null)
			{
				mDropdownLanguage = dropdownLanguage.GetComponent<Dropdown>();
			}

			List<string> languagesString = new List<string>();
			// Language names come from consecutive TextIDs starting at TEXT_ID_LANGUAGE_EN, one per
			// language. The dropdown index is cast directly to ConfigurationManager.LanguageID, so
			// option order must match that enum.
			for (int i = 0; i < (int)ConfigurationManager.LanguageID.LANGUAGE_IDS; i++)
			{
				languagesString.Add(Singleton<TextManager>.GetInstance().GetText((TextManager.TextID)((int)TextManager.TextID.TEXT_ID_LANGUAGE_EN + i)));
			}

			// Text-only mode renames the existing options in place and refreshes the caption, so
			// the current selection is kept.
			if (isOnlyTextChanged)
			{				
				for (int i = 0; i < mDropdownLanguage.options.Count; i++)
				{
					mDropdownLanguage.options[i].text = languagesString[i];
				}
				mDropdownLanguage.RefreshShownValue();
			}
			else
			{
				mDropdownLanguage.ClearOptions();
				mDropdownLanguage.AddOptions(languagesString);
			}

			if (!isOnlyTextChanged)
			{
				mDropdownLanguageSelectedIndex = (int)Singleton<ConfigurationManager>.GetInstance().GetLanguageID();
				// Sound is switched off while the stored language is applied as the initial value,
				// then switched back on. The value is also set before AddListener, so this
				// assignment doesn't call DropdownLanguageOnValueChangeControl.
				mDropdownLanguage.GetComponent<DropdownControl>().SetSoundEnabled(isOnlyTextChanged);
				mDropdownLanguage.value = mDropdownLanguageSelectedIndex;
				mDropdownLanguage.GetComponent<DropdownControl>().SetSoundEnabled(true);
				mDropdownLanguage.onValueChanged.AddListener(delegate { DropdownLanguageOnValueChangeControl(mDropdownLanguage); });
			}

			{
				Text text = dropdownLanguage.GetComponentInChildren<Text>();
				if (text != null)
				{
					text.text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_OPTIONS_LANGUAGE);
				}
			}
		}

		GameObject sliderVolumeMusic = GameObject.Find("SliderVolumeMusic");
		if (sliderVolumeMusic != null)
		{			
			if (!isOnlyTextChanged)
			{
				mSliderVolumeMusic = sliderVolumeMusic.GetComponent<Slider>();
				
				mSliderVolumeMusicValue = Singleton<SoundManager>.GetInstance().GetVolume(SoundManager.VolumeID.VOLUME_ID_MUSIC);
				// Assigned before the listener is attached, so loading the stored volume neither
				// plays a click nor writes the volume back to SoundManager.
				mSliderVolumeMusic.value = 100f * mSliderVolumeMusicValue;
				List<Text> texts = new List<Text>();
				mSliderVolumeMusic.GetComponentsInChildren<Text>(texts);
				if (texts.Count > 1)
				{
					texts[1].text = ((int)(mSliderVolumeMusic.value)).ToString() + "%";
				}
				mSliderVolumeMusic.onValueChanged.AddListener(delegate { SliderVolumeMusicOnValueChangeControl(mSliderVolumeMusic); });
			}

			{
				Text text = sliderVolumeMusic.GetComponentInChildren<Text>();
				if (text != null)
				{
					text.text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_OPTIONS_MUSIC_VOLUME);
				}
			}
		}

		GameObject sliderVolumeEffects = GameObject.Find("SliderVolumeEffects");
		if (sliderVolumeEffects != null)
		{
			if (!isOnlyTextChanged)
			{
				mSliderVolumeEffects = sliderVolumeEffects.GetComponent<Slider>();

				mSliderVolumeEffectsValue = Singleton<SoundManager>.GetInstance().GetVolume(SoundManager.VolumeID.VOLUME_ID_EFFECTS);
				mSliderVolumeEffects.value = 100f * mSliderVolumeEffectsValue;
				List<Text> texts = new List<Text>();
				mSliderVolumeEffects.GetComponentsInChildren<Text>(texts);
				if (texts.Count > 1)
				{
					texts[1].text = ((int)(mSliderVolumeEffects.value)).ToString() + "%";
				}
				mSliderVolumeEffects.onValueChanged.AddListener(delegate { SliderVolumeEffectsOnValueChangeControl(mSliderVolumeEffects); });
			}

			{
				Text text = sliderVolumeEffects.GetComponentInChildren<Text>();
				if (text != null)
				{
					text.text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_OPTIONS_EFFECTS_VOLUME);
				}
			}
		}

		{
			GameObject obj = GameObject.Find("TextMenuOptionsTitle");
			if (obj != null)
			{
				obj.GetComponent<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_OPTIONS_TITLE);
			}
		}

		{
			GameObject obj = GameObject.Find("ButtonMenuCredits");
			if (obj != null)
			{
				obj.GetComponent<Button>().GetComponentInChildren<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_OPTIONS_CREDITS);
			}
		}
		{
			GameObject obj = GameObject.Find("ButtonMenuMain");
			if (obj != null)
			{
				obj.GetComponent<Button>().GetComponentInChildren<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_BACK);
			}
		}
	}

	/// <summary>
	/// Starting at 1 lets the first slider change play its click right away; Update clamps them to
	/// 0.1 on its first frame.
	/// </summary>
	private float mSecondsSinceSliderVolumeMusicSound = 1f;
	private float mSecondsSinceSliderVolumeEffectsSound = 1f;

	private Dropdown mDropdownLanguage;
	private int mDropdownLanguageSelectedIndex;

	private Slider mSliderVolumeMusic;
	private float mSliderVolumeMusicValue;

	private Slider mSliderVolumeEffects;
	private float mSliderVolumeEffectsValue;
}

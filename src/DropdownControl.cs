/*
 * Plays the click sound when the Dropdown's value changes, but only after the user has clicked it
 * at least once and while sound is enabled. Value changes made before any click stay silent.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DropdownControl : MonoBehaviour, IPointerClickHandler
{
	public bool mIsNew = true;

	public bool mIsSoundEnabled = true;

	private void Start()
	{
		this.GetComponent<UnityEngine.UI.Dropdown>().onValueChanged.AddListener((int a) => { DropdownOnValueChangeControl(); });
	}

	private void Update()
	{
	}

	public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
	{
		mIsNew = false;
	}

	public void SetSoundEnabled(bool isEnabled)
	{
		mIsSoundEnabled = isEnabled;
	}

	private void DropdownOnValueChangeControl()
	{
		if (!mIsNew && mIsSoundEnabled)
		{
			Singleton<SoundManager>.GetInstance().Play(SoundManager.AudioClipID.AUDIO_CLIP_ID_CLICK_1, false);
		}
	}
}

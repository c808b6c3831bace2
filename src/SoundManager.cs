/*
 * Plays interface effects and background music through two AudioSources attached to one GameObject
 * that survives scene loads. Initialize fills three lists indexed by enum value: volumes from
 * ConfigurationManager, nine clips from Resources, and the two sources. Each enum's order must
 * therefore match its list slots. Play maps a clip to the interface or music source and to its
 * volume slot. SetVolume updates both the stored value and the live source, and
 * ChangeBackgroundMusic restarts music only when the source is stopped or holds another clip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : Singleton<SoundManager>
{
    public enum AudioClipID
    {
        AUDIO_CLIP_ID_NONE = -1,
        AUDIO_CLIP_ID_CLICK_1,
        AUDIO_CLIP_ID_CLICK_2,
        AUDIO_CLIP_ID_HIT_1,
        AUDIO_CLIP_ID_MISS_1,
        AUDIO_CLIP_ID_TICK_1,
        AUDIO_CLIP_ID_CHOICE_1,
        AUDIO_CLIP_ID_MUSIC_1,
        AUDIO_CLIP_ID_MUSIC_2,
        AUDIO_CLIP_ID_MUSIC_3,
        AUDIO_CLIP_IDS
    }
    public enum AudioSourceID
    {
        AUDIO_SOURCE_ID_NONE = -1,
        AUDIO_SOURCE_ID_INTERFACE,
        AUDIO_SOURCE_ID_MUSIC,
        AUDIO_SOURCE_IDS
    }
    public enum VolumeID
    {
        VOLUME_ID_NONE = -1,
        VOLUME_ID_EFFECTS,
        VOLUME_ID_MUSIC,
        VOLUME_IDS
    }

    /// <summary>
    /// mRandomSwitch holds the last LaunchSwitchAndGetResult value; mIsSwitchNew marks that the
    /// next call samples the clock.
    /// </summary>
    private bool mRandomSwitch;
    private bool mIsSwitchNew;
    private GameObject mGameObjectRoot;
    private List<float> mVolumes;
    private List<AudioClip> mAudioClips;
    private List<AudioSource> mAudioSources;

    public SoundManager()
    {
        // Only logs when GetInstance already returns an object; Initialize still runs and creates
        // another root object with its own sources.
        if (Singleton<SoundManager>.GetInstance() != null)
        {
            Debug.LogError("Constructor called for an already present singleton!!!");
        } // End of if.

        Initialize();
    }

    public bool LaunchSwitchAndGetResult()
    {
        // The first call uses the parity of the current minute, replacing the second-based value
        // set in Initialize; later calls flip it.
        mRandomSwitch = mIsSwitchNew ? ((DateTime.Now.Minute % 2) != 0) : (!mRandomSwitch);
        mIsSwitchNew = false;
        return (mRandomSwitch);
    }

    public float GetVolume(VolumeID volumeID)
    {
        float volumeToReturn = 0.0f;
        // Out-of-range IDs, including NONE and VOLUME_IDS, log and return 0.
        if (volumeID > VolumeID.VOLUME_ID_NONE && volumeID < VolumeID.VOLUME_IDS)
        {
            volumeToReturn = mVolumes[(int)volumeID];
        }
        else
        {
            Debug.Log("Value out of range.");
        } // End of if.
        return (volumeToReturn);
    }

    public void SetVolume(VolumeID volumeID, float newVolume)
    {
        if (volumeID > VolumeID.VOLUME_ID_NONE && volumeID < VolumeID.VOLUME_IDS)
        {
            mVolumes[(int)volumeID] = newVolume;
            // Applying the value to the source at once makes the change audible on a clip that is
            // already playing, not only on the next Play.
            switch (volumeID)
            {
                case VolumeID.VOLUME_ID_EFFECTS:
                    mAudioSources[(int)AudioSourceID.AUDIO_SOURCE_ID_INTERFACE].volume = newVolume;
                    break;
                case VolumeID.VOLUME_ID_MUSIC:
                    mAudioSources[(int)AudioSourceID.AUDIO_SOURCE_ID_MUSIC].volume = newVolume;
                    break;
                default:
                    Debug.Log("Option with no behaviour associated.");
                    break;
            } // End of switch.
        }
        else
        {
            Debug.Log("Value out of range.");
        } // End of if.
    }

    public void Play(AudioClipID audioClipID, bool isLooped = false)
    {
        AudioSourceID audioSourceToBeUsed = AudioSourceID.AUDIO_SOURCE_ID_NONE;
        VolumeID volumeIDToBeUsed = VolumeID.VOLUME_ID_NONE;
        // All six effect clips share the interface source, so starting one effect cuts off any
        // effect still playing on it.
        switch (audioClipID)
        {
            case AudioClipID.AUDIO_CLIP_ID_CLICK_1:
            case AudioClipID.AUDIO_CLIP_ID_CLICK_2:
            case AudioClipID.AUDIO_CLIP_ID_HIT_1:
            case AudioClipID.AUDIO_CLIP_ID_MISS_1:
            case AudioClipID.AUDIO_CLIP_ID_TICK_1:
            case AudioClipID.AUDIO_CLIP_ID_CHOICE_1:
                audioSourceToBeUsed = AudioSourceID.AUDIO_SOURCE_ID_INTERFACE;
                volumeIDToBeUsed = VolumeID.VOLUME_ID_EFFECTS;
                break;
            case AudioClipID.AUDIO_CLIP_ID_MUSIC_1:
            case AudioClipID.AUDIO_CLIP_ID_MUSIC_2:
            case AudioClipID.AUDIO_CLIP_ID_MUSIC_3:
                audioSourceToBeUsed = AudioSourceID.AUDIO_SOURCE_ID_MUSIC;
                volumeIDToBeUsed = VolumeID.VOLUME_ID_MUSIC;
                break;
            default:
                Debug.Log("Option with no behaviour associated.");
                break;
        } // End of switch.

        // NONE and AUDIO_CLIP_IDS reach the default case and leave the source at NONE, so this
        // check skips playback.
        if (audioSourceToBeUsed > AudioSourceID.AUDIO_SOURCE_ID_NONE
         && audioSourceToBeUsed < AudioSourceID.AUDIO_SOURCE_IDS)
        {
            mAudioSources[(int)audioSourceToBeUsed].clip = mAudioClips[(int)audioClipID];
            // Volume is reapplied from mVolumes on every play.
            mAudioSources[(int)audioSourceToBeUsed].volume = mVolumes[(int)volumeIDToBeUsed];
            mAudioSources[(int)audioSourceToBeUsed].loop = isLooped;
            mAudioSources[(int)audioSourceToBeUsed].Play();
        } // End of if.
    } // End of Play().

    public void ChangeBackgroundMusic(AudioClipID audioClipID)
    {
        // A music clip already playing is left running without restart; a stopped source or a
        // different clip starts the requested clip looped.
        if (!mAudioSources[(int)AudioSourceID.AUDIO_SOURCE_ID_MUSIC].isPlaying
         || (mAudioSources[(int)AudioSourceID.AUDIO_SOURCE_ID_MUSIC].clip != mAudioClips[(int)audioClipID]))
        {
            Play(audioClipID, true);
        } // End of if.
    } // End of ChangeBackgroundMusic().

    public bool IsAudioSourceCollectionIntact()
    { // Check mAudioSource collection integrity.
        bool isCollectionIntact = true;
        // Stops at the first null; Unity's overloaded comparison also treats a destroyed
        // AudioSource as null.
        for (int audioSourcePosition = 0; isCollectionIntact && audioSourcePosition < mAudioSources.Count; audioSourcePosition++)
        {
            isCollectionIntact &= (mAudioSources[audioSourcePosition] != null);
        } // End of for.
        return (isCollectionIntact);
    }

    private void Initialize()
    {
        mGameObjectRoot = new GameObject();
        // DontDestroyOnLoad keeps the root, and with it both sources, alive across scene loads.
        GameObject.DontDestroyOnLoad(mGameObjectRoot);

        mRandomSwitch = (System.DateTime.Now.Second % 2) != 0;
        mIsSwitchNew = true;

        mVolumes = new List<float>((int)VolumeID.VOLUME_IDS);
        // Slots default to 1.0 before the stored volumes for effects and music replace them.
        for (int volumeID = 0; volumeID < (int)VolumeID.VOLUME_IDS; volumeID++)
        {
            mVolumes.Add(1.0f);
        } // End of for.

        mVolumes[(int)VolumeID.VOLUME_ID_EFFECTS] = Singleton<ConfigurationManager>.GetInstance().GetVolume((int)VolumeID.VOLUME_ID_EFFECTS);
        mVolumes[(int)VolumeID.VOLUME_ID_MUSIC] = Singleton<ConfigurationManager>.GetInstance().GetVolume((int)VolumeID.VOLUME_ID_MUSIC);

        mAudioClips = new List<AudioClip>((int)AudioClipID.AUDIO_CLIP_IDS);
        // Filling with null first lets the assignments below index by enum value; Resources.Load
        // returns null for a missing path, leaving that slot null.
        for (int audioClipID = 0; audioClipID < (int)AudioClipID.AUDIO_CLIP_IDS; audioClipID++)
        {
            mAudioClips.Add(null);
        } // End of for.

        mAudioClips[(int)AudioClipID.AUDIO_CLIP_ID_CLICK_1] = Resources.Load<AudioClip>("Sounds/Effects/Click01");
        mAudioClips[(int)AudioClipID.AUDIO_CLIP_ID_CLICK_2] = Resources.Load<AudioClip>("Sounds/Effects/Click02");
        mAudioClips[(int)AudioClipID.AUDIO_CLIP_ID_HIT_1] = Resources.Load<AudioClip>("Sounds/Effects/Hit01");
        mAudioClips[(int)AudioClipID.AUDIO_CLIP_ID_MISS_1] = Resources.Load<AudioClip>("Sounds/Effects/Miss01");
        mAudioClips[(int)AudioClipID.AUDIO_CLIP_ID_TICK_1] = Resources.Load<AudioClip>("Sounds/Effects/Tick01");
        mAudioClips[(int)AudioClipID.AUDIO_CLIP_ID_CHOICE_1] = Resources.Load<AudioClip>("Sounds/Effects/Choice01");
        mAudioClips[(int)AudioClipID.AUDIO_CLIP_ID_MUSIC_1] = Resources.Load<AudioClip>("Sounds/Music/Music01");
        mAudioClips[(int)AudioClipID.AUDIO_CLIP_ID_MUSIC_2] = Resources.Load<AudioClip>("Sounds/Music/Music02");
        mAudioClips[(int)AudioClipID.AUDIO_CLIP_ID_MUSIC_3] = Resources.Load<AudioClip>("Sounds/Music/Music03");

        mAudioSources = new List<AudioSource>((int)AudioSourceID.AUDIO_SOURCE_IDS);
        for (int audioSourceID = 0; audioSourceID < (int)AudioSourceID.AUDIO_SOURCE_IDS; audioSourceID++)
        {
            mAudioSources.Add(null);
        } // End of for.

        mAudioSources[(int)AudioSourceID.AUDIO_SOURCE_ID_INTERFACE] = mGameObjectRoot.AddComponent<AudioSource>();
        mAudioSources[(int)AudioSourceID.AUDIO_SOURCE_ID_MUSIC] = mGameObjectRoot.AddComponent<AudioSource>();
        // playOnAwake is turned off so neither source plays until Play assigns a clip.
        for (int audioSourcePosition = 0; audioSourcePosition < mAudioSources.Count; audioSourcePosition++)
        {
            mAudioSources[audioSourcePosition].clip = null;
            mAudioSources[audioSourcePosition].playOnAwake = false;
            mAudioSources[audioSourcePosition].loop = false;
            mAudioSources[audioSourcePosition].volume = 1.0f;
            mAudioSources[audioSourcePosition].enabled = true;
        } // End of for.
    } // End of Initialize().
} // End of SoundManager.

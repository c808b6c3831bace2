/*
 * Keeps the game's persisted settings (language, two volumes, nickname, password, additional info,
 * kid mode flag, rank and points-to-next codes) in fields and moves them to and from a single XML
 * element named Configurations. The constructor picks a load path by platform: player builds read
 * Settings.xml under the persistent data path, and the editor reads the XML/Settings text asset
 * from Resources. SaveConfiguration makes the same platform choice for writing, after first
 * pulling current values from the sound, player, question group and score managers. The password
 * attribute is run through a character substitution on save and the same substitution on load.
 */
using System.Xml;
using System.IO;
using UnityEngine;

public class ConfigurationManager : Singleton<ConfigurationManager>
{
    //  Language ID managing
    public enum LanguageID
    {
        LANGUAGE_ID_ENGLISH = 0,
        /// <summary>
        /// LANGUAGE_IDS follows the last language, so its value, 2, equals the number of languages.
        /// </summary>
        LANGUAGE_ID_SPANISH, LANGUAGE_IDS
    };

    /// <summary>
    /// Saved as the enum name; on load any name other than the two languages, including an empty or
    /// absent attribute, maps to Spanish.
    /// </summary>
    public LanguageID mLanguageID;

    //  Configuration attributes
    float effectsVolume;
    float musicVolume;
    string mNickname;
    string mPass;
    string mAdditionalInfo;
    /// <summary>
    /// Held as an int because it is written and read as text through int.Parse; 0 means off and any
    /// other value counts as on in IsKidModeEnabled.
    /// </summary>
    int mKidMode;
    string mRankCode;
    string mPointsNextCode;

    public ConfigurationManager()
    {
        // A second construction is only logged; the constructor still goes on and loads settings
        // into the new object.
        if (Singleton<ConfigurationManager>.GetInstance() != null)
        {
            Debug.LogError("Constructor called for an already present singleton!!!");
        }

        //  Detect platform and load settings
        if (IsCurrentPlatformRelease() == true)
        {
            // If the platform matches neither check, no load runs and every field keeps its
            // default value, which for mLanguageID is English (0) and for the strings is null.
            LoadConfig();
        }
        else if (IsCurrentPlatformEditor() == true)
        {
            Debug.Log("Trying to load configuration for editor");

            LoadConfigEditor();
        }
    }

    public LanguageID GetLanguageID()
    {
        return mLanguageID;
    }

    public void SetLanguageID(LanguageID languageID)
    {
        // Assigned before LanguageChangedControl so the text and question reloads run after the
        // new language is stored.
        mLanguageID = languageID;

        LanguageChangedControl();
    }

    void LanguageChangedControl()
    {
        // Texts are reloaded before questions; both managers are fetched through the singleton
        // accessor, so they must already exist when the language changes.
        Singleton<TextManager>.GetInstance().LoadTexts();

        Singleton<QuestionManager>.GetInstance().LoadQuestions();
    }

    /*
     * Config loading & saving
     */
    void LoadConfigEditor()
    {
        //  Default values to work with
        string defaultLanguageID = "";
        // These fallbacks are used only if the asset exists but the reader never meets a
        // Configurations element with attributes; a missing asset takes the else branch with its
        // own values instead.
        string defaultEffectsVolume = "0.0";
        string defaultMusicVolume = "0.0";
        string defaultNickname = PlayerManager.NICKNAME_INVALID;
        string defaultPass = "";
        string defaultAdditionalInfo = "";
        string defaultKidMode = "0";
        string defaultRankCode = "";
        string defaultPointsNext = "";

        //  Aux values
        TextAsset xmlFile = (TextAsset)Resources.Load("XML/Settings", typeof(TextAsset));

        if (xmlFile != null)
        {
            //  Load info
            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(xmlFile.text)))
                {
                    if (reader != null)
                    {
                        // Every node is visited and each Configurations node with attributes
                        // overwrites all nine values, so the last such element wins; its end tag
                        // carries no attributes and is skipped.
                        while (reader.Read())
                        {
                            if (reader.Name == "Configurations")
                            {
                                if (reader.HasAttributes)
                                {
                                    // GetAttribute returns null for an absent attribute, replacing
                                    // the fallback string for that value.
                                    defaultLanguageID = reader.GetAttribute("language");
                                    defaultEffectsVolume = reader.GetAttribute("effectsVolume");
                                    defaultMusicVolume = reader.GetAttribute("musicVolume");
                                    defaultNickname = reader.GetAttribute("nk");
                                    defaultPass = reader.GetAttribute("ps");
                                    defaultAdditionalInfo = reader.GetAttribute("ai");
                                    defaultKidMode = reader.GetAttribute("km");
                                    defaultRankCode = reader.GetAttribute("rk");
                                    defaultPointsNext = reader.GetAttribute("nx");
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // A read error is logged and loading continues with whatever values were captured
                // before the failure.
                Debug.LogError("There was an error loading XML file" + e);
            }

            //  Deal with language
            switch (defaultLanguageID)
            {
                case "LANGUAGE_ID_ENGLISH":
                    mLanguageID = LanguageID.LANGUAGE_ID_ENGLISH;
                    break;

                case "LANGUAGE_ID_SPANISH":
                    mLanguageID = LanguageID.LANGUAGE_ID_SPANISH;
                    break;

                default:
                    mLanguageID = LanguageID.LANGUAGE_ID_SPANISH;
                    break;
            }

            //  Apply loaded values
            effectsVolume = float.Parse(defaultEffectsVolume);
            musicVolume = float.Parse(defaultMusicVolume);
            mNickname = defaultNickname;
            // An empty stored password stays empty instead of going through Decrypt.
            mPass = (defaultPass == "" ? "" : Decrypt(defaultPass));
            mAdditionalInfo = defaultAdditionalInfo;
            mKidMode = int.Parse( defaultKidMode );
            mRankCode = defaultRankCode;
            mPointsNextCode = defaultPointsNext;

            Debug.Log("Configuration loaded from file" + mLanguageID);
        }
        else
        {
            Debug.Log("Configuration file not found. Loading default values");

            //  Load default values
            mLanguageID = LanguageID.LANGUAGE_ID_SPANISH;
            // With no asset, volumes start at 0.05 and the rank codes at "0" rather than the empty
            // strings used as fallbacks above.
            effectsVolume = 0.05f;
            musicVolume = 0.05f;
            mNickname = PlayerManager.NICKNAME_INVALID;
            mPass = "";
            mAdditionalInfo = "";
            mKidMode = 0;
            mRankCode = "0";
            mPointsNextCode = "0";
        }
    }

    void LoadConfig()
    {
        //  Default values to work with
        string defaultLanguageID = "";
        string defaultEffectsVolume = "0.0f";
        string defaultMusicVolume = "0.0f";
        string defaultNickname = PlayerManager.NICKNAME_INVALID;
        string defaultPass = "";
        string defaultAdditionalInfo = "";
        string defaultKidMode = "0";
        string defaultRankCode = "";
        string defaultPointsNext = "";

        //  Settings directory
        string settingsDirectory = "XML/Settings.xml";
        XmlReaderSettings settings = new XmlReaderSettings();

        //  Reading attributes
        try
        {
            // XmlReader.Create throws if the file does not exist, which lands in the catch below
            // and applies the defaults, so a first run starts from those values.
            using (XmlReader reader = XmlReader.Create( System.IO.Path.Combine(Application.persistentDataPath, settingsDirectory), settings))
            {
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        if (reader.Name == "Configurations")
                        {
                            if (reader.HasAttributes)
                            {
                                defaultLanguageID = reader.GetAttribute("language");
                                defaultEffectsVolume = reader.GetAttribute("effectsVolume");
                                defaultMusicVolume = reader.GetAttribute("musicVolume");
                                defaultNickname = reader.GetAttribute("nk");
                                defaultPass = reader.GetAttribute("ps");
                                defaultAdditionalInfo = reader.GetAttribute("ai");
                                defaultKidMode = reader.GetAttribute("km");
                                defaultRankCode = reader.GetAttribute("rk");
                                defaultPointsNext = reader.GetAttribute("nx");
                            }
                        }
                    }

                    //  Deal with language
                    switch (defaultLanguageID)
                    {
                        case "LANGUAGE_ID_ENGLISH":
                            mLanguageID = LanguageID.LANGUAGE_ID_ENGLISH;
                            break;

                        case "LANGUAGE_ID_SPANISH":
                            mLanguageID = LanguageID.LANGUAGE_ID_SPANISH;
                            break;

                        default:
                            mLanguageID = LanguageID.LANGUAGE_ID_SPANISH;
                            break;
                    }

                    //  Apply loaded values
                    effectsVolume = float.Parse(defaultEffectsVolume);
                    musicVolume = float.Parse(defaultMusicVolume);
                    mNickname = defaultNickname;
                    mPass = ( defaultPass == "" ? "" : Decrypt( defaultPass ) );
                    mAdditionalInfo = defaultAdditionalInfo;
                    mKidMode = int.Parse(defaultKidMode);
                    mRankCode = defaultRankCode;
                    mPointsNextCode = defaultPointsNext;

                    Debug.Log("Configuration loaded from file" + mLanguageID);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("There was an error loading XML file" + e);

            Debug.Log("Configuration file not found. Loading default values");

            //  Load default values
            mLanguageID = LanguageID.LANGUAGE_ID_SPANISH;
            effectsVolume = 0.05f;
            musicVolume = 0.05f;
            mNickname = PlayerManager.NICKNAME_INVALID;
            mPass = "";
            mAdditionalInfo = "";
            mKidMode = 0;
            mRankCode = "0";
            mPointsNextCode = "0";
        }
    }

    public void SaveConfiguration()
    {
        //  Detect platform and save settings
        if (IsCurrentPlatformRelease() == true)
        {
            // Calls go through the singleton accessor rather than this, so they act on the
            // registered instance; on a platform that is neither editor nor player nothing is
            // saved.
            Singleton<ConfigurationManager>.GetInstance().SaveConfig();
        }
        else if (IsCurrentPlatformEditor() == true)
        {
            Singleton<ConfigurationManager>.GetInstance().SaveConfigEditor();
        }
    }

    void SaveConfigEditor()
    {        
        Debug.Log("Saving Configuration!");

        //  Retrieve data for saving
        effectsVolume = Singleton<SoundManager>.GetInstance().GetVolume(SoundManager.VolumeID.VOLUME_ID_EFFECTS);
        musicVolume = Singleton<SoundManager>.GetInstance().GetVolume(SoundManager.VolumeID.VOLUME_ID_MUSIC);
        mNickname = Singleton<PlayerManager>.GetInstance().GetLocalPlayerNickname();
        mPass = Singleton<PlayerManager>.GetInstance().GetLocalPlayerPass();
        mAdditionalInfo = Singleton<PlayerManager>.GetInstance().GetLocalPlayerAdditionalInfo();
        mKidMode = (Singleton<QuestionGroupManager>.GetInstance().IsKidModeEnabled() == true) ? 1 : 0;
        mRankCode = Singleton<ScoreManager>.GetInstance().GetLocalRankAsString();
        mPointsNextCode = Singleton<ScoreManager>.GetInstance().GetPointsToNextRankAsString();

        //  Trace it
        Debug.Log(mLanguageID);

        //  where to save the xml file
        string settingsXMLName = "Settings.xml";

        // Indent with NewLineOnAttributes puts each of the nine attributes on its own line under
        // the single Configurations element.
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;
        settings.NewLineOnAttributes = true;

        //  create the xml document. Size depends on number of values saved
        using (XmlWriter writer = XmlWriter.Create(Application.dataPath + "/Resources/" + "XML/" + settingsXMLName, settings))
        {
            // The file goes into the project's Resources/XML folder, where LoadConfigEditor loads
            // it from, replacing any previous file.
            writer.WriteStartDocument();

            // The enum name written as the language, such as LANGUAGE_ID_SPANISH, is exactly the
            // string the load switch compares against.
            writer.WriteStartElement("Configurations");

            //  Now save configuration info
            writer.WriteAttributeString("language", mLanguageID.ToString());

            writer.WriteAttributeString("effectsVolume", effectsVolume.ToString());

            writer.WriteAttributeString("musicVolume", musicVolume.ToString());

            writer.WriteAttributeString("nk", mNickname);

            // Only non-empty passwords are encoded, matching the empty check before Decrypt on
            // load.
            writer.WriteAttributeString("ps", (mPass == "" ? "" : Encrypt(mPass)));

            writer.WriteAttributeString("ai", mAdditionalInfo);

            // Kid mode is written as 1 or 0, the values built from IsKidModeEnabled above.
            writer.WriteAttributeString("km", mKidMode.ToString());

            writer.WriteAttributeString("rk", mRankCode);
            
            writer.WriteAttributeString("nx", mPointsNextCode);

            writer.WriteEndElement();

            writer.WriteEndDocument();
        }
    }

    void SaveConfig()
    {
        Debug.Log("Saving Configuration!");

        //  Retrieve data for saving
        effectsVolume = Singleton<SoundManager>.GetInstance().GetVolume(SoundManager.VolumeID.VOLUME_ID_EFFECTS);
        musicVolume = Singleton<SoundManager>.GetInstance().GetVolume(SoundManager.VolumeID.VOLUME_ID_MUSIC);
        mNickname = Singleton<PlayerManager>.GetInstance().GetLocalPlayerNickname();
        mPass = Singleton<PlayerManager>.GetInstance().GetLocalPlayerPass();
        mAdditionalInfo = Singleton<PlayerManager>.GetInstance().GetLocalPlayerAdditionalInfo();
        mKidMode = (Singleton<QuestionGroupManager>.GetInstance().IsKidModeEnabled() == true) ? 1 : 0;
        mRankCode = Singleton<ScoreManager>.GetInstance().GetLocalRankAsString();
        mPointsNextCode = Singleton<ScoreManager>.GetInstance().GetPointsToNextRankAsString();

        //  Trace it
        Debug.Log(mLanguageID);

        //  where to save the xml file
        string settingsXMLName = "XML/Settings.xml";

        //  Hack save, cos seems not to be creating directory by default. Just in case
        DirectoryInfo localDirInfo = new DirectoryInfo(Application.persistentDataPath + "/XML");
        // XmlWriter.Create does not create missing folders, so the XML subfolder under the
        // persistent data path is made first; creation is skipped when it already exists.
        if (!localDirInfo.Exists)
        {
            localDirInfo.Create();
        }

        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;
        settings.NewLineOnAttributes = true;

        //  create the xml document. Size depends on number of values saved
        using (XmlWriter writer = XmlWriter.Create(Path.Combine(Application.persistentDataPath, settingsXMLName), settings))
        {
            // Path.Combine builds the same path LoadConfig reads, so a save is picked up on the
            // next start.
            writer.WriteStartDocument();

            writer.WriteStartElement("Configurations");

            //  Now save configuration info
            writer.WriteAttributeString("language", mLanguageID.ToString());

            writer.WriteAttributeString("effectsVolume", effectsVolume.ToString());

            writer.WriteAttributeString("musicVolume", musicVolume.ToString());

            writer.WriteAttributeString("nk", mNickname);

            writer.WriteAttributeString("ps", (mPass == "" ? "" : Encrypt(mPass)));

            writer.WriteAttributeString("ai", mAdditionalInfo);

            writer.WriteAttributeString("km", mKidMode.ToString());

            writer.WriteAttributeString("rk", mRankCode);

            writer.WriteAttributeString("nx", mPointsNextCode);

            writer.WriteEndElement();

            writer.WriteEndDocument();
        }
    }

    /*
     * Volume Config
     */
    public float GetVolume(int volumeID)
    {
        // An id matching neither volume falls through to the default and returns 0.
        float retVolume = 0;

        switch (volumeID)
        {
            case (int)SoundManager.VolumeID.VOLUME_ID_EFFECTS:
                retVolume = effectsVolume;
                break;

            case (int)SoundManager.VolumeID.VOLUME_ID_MUSIC:
                retVolume = musicVolume;
                break;

            default:
                break;
        }

        return retVolume;
    }

    /*
     * User Related
     */
    public string GetNickname()
    {
        return mNickname;
    }

    public string GetPass()
    {
        return mPass;
    }

    public string GetAdditionalInfo()
    {
        return mAdditionalInfo;
    }

    /*
     * Mod Related
     */
    public bool IsKidModeEnabled()
    {
        // Any non-zero value reads as enabled, not just 1.
        return (mKidMode == 0 ? false : true);
    }

    /*
     * Score Related
     * retrieving as string cos it's so easy when writing attributes
     */
    public string GetRankCode()
    {
        return mRankCode;
    }
    public string GetPointsToNextCode()
    {
        return mPointsNextCode;
    }

    public bool IsCurrentPlatformEditor()
    {
        // True only inside the Unity editor on Windows, macOS or Linux; it selects the
        // Resources-based load and save.
        return ((Application.platform == RuntimePlatform.WindowsEditor) ||
                (Application.platform == RuntimePlatform.OSXEditor) ||
                (Application.platform == RuntimePlatform.LinuxEditor));
    }

    public bool IsCurrentPlatformRelease()
    {
        // Desktop players plus Android and iOS count as release builds; other platforms match
        // neither this nor the editor check.
        return ((Application.platform == RuntimePlatform.WindowsPlayer) ||
                (Application.platform == RuntimePlatform.OSXPlayer) ||
                (Application.platform == RuntimePlatform.LinuxPlayer) ||
                (Application.platform == RuntimePlatform.Android) ||
                (Application.platform == RuntimePlatform.IPhonePlayer));
    }

    //  String encryption/decription
    string Encrypt(string text)
    {
        // Each character found in symbols is replaced by the one 39 places further on, wrapping
        // modulo 78; characters not in the string pass through unchanged, and null input is
        // treated as empty.
        string symbols = "QDXkW<_(V?cqK.lJ>-*y&zv9prf8biYCFeMxBm6ZnG3H4OuS1UaI5TwtoA#Rs!,7d2@L^gNhj)EP$0";
        char[] buffer = (text ?? string.Empty).ToCharArray();
        for (int i = 0; i < buffer.Length; i++)
        {
            int index = symbols.IndexOf(buffer[i]);

            buffer[i] = index < 0 ? buffer[i] : symbols[(index + 39) % 78];
        }

        return new string(buffer);
    }

    string Decrypt(string text)
    {
        // Decrypt applies the identical shift; two shifts of 39 add to 78, which wraps back to the
        // starting index, so it restores text produced by Encrypt.
        string symbols = "QDXkW<_(V?cqK.lJ>-*y&zv9prf8biYCFeMxBm6ZnG3H4OuS1UaI5TwtoA#Rs!,7d2@L^gNhj)EP$0";
        char[] buffer = (text ?? string.Empty).ToCharArray();
        for (int i = 0; i < buffer.Length; i++)
        {
            int index = symbols.IndexOf(buffer[i]);

            buffer[i] = index < 0 ? buffer[i] : symbols[(index + 39) % 78];
        }

        return new string(buffer);
    }
}

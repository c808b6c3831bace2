/*
 * Loads the localized interface strings for the configured language from an XML resource into a
 * list indexed by TextID, builds a fixed table of game labels indexed by GameLabel, and builds
 * version strings. The constructor runs both loaders, so texts follow the language set in
 * ConfigurationManager when the singleton is first created; LoadTexts is public and clears the
 * list first, so it can be called again to reload. Text lookups rely on the XML listing
 * LocalizedText elements in the same order as TextID.
 */
using UnityEngine;

using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;


public class TextManager : Singleton<TextManager>
{
	/// <summary>
	/// Each value is an index into mTexts: the nth LocalizedText element read becomes the text for
	/// ordinal n, so TEXT_ID_NONE at 0 takes the first element and TEXT_IDS is only the count used
	/// as list capacity.
	/// </summary>
	public enum TextID
	{
		//----------------------------------
		TEXT_ID_NONE = 0,
		//----------------------------------
		TEXT_ID_MENU, //1
		TEXT_ID_LANGUAGE_EN, //2
		TEXT_ID_LANGUAGE_ES, //3
		//----------------------------------
		TEXT_ID_GENERAL_ACCEPT,
		TEXT_ID_GENERAL_CANCEL,
		TEXT_ID_GENERAL_CONTINUE,
		TEXT_ID_GENERAL_BACK,
		TEXT_ID_GENERAL_RESTART,
		TEXT_ID_GENERAL_EXIT,
		//----------------------------------
		TEXT_ID_MENU_MAIN_SINGLE, //10
		TEXT_ID_MENU_MAIN_MULTIPLAYER, //11
		TEXT_ID_MENU_MAIN_TEST, //12
		TEXT_ID_MENU_MAIN_RANKING, //13
		TEXT_ID_MENU_MAIN_OPTIONS, //14
		TEXT_ID_MENU_MAIN_QUIT, //15
		TEXT_ID_MENU_MAIN_PRESS_FOR_ASSISTED_MODE, //16
		TEXT_ID_MENU_MAIN_ASSISTED_MODE, //17
		//----------------------------------
		TEXT_ID_MENU_MULTIPLAYER_TITLE, //18
		TEXT_ID_MENU_MULTIPLAYER_TYPE, //19
		TEXT_ID_MENU_MULTIPLAYER_LOCAL_MULTIPLAYER, //20
		TEXT_ID_MENU_MULTIPLAYER_LOCAL, //21
		TEXT_ID_MENU_MULTIPLAYER_ONLINE_MULTIPLAYER, //22
		TEXT_ID_MENU_MULTIPLAYER_ONLINE, //23
		TEXT_ID_MENU_MULTIPLAYER_NUMBER, //24
		//----------------------------------
		TEXT_ID_MENU_LOGIN_TITLE, //25
		TEXT_ID_MENU_LOGIN_NICKNAME, //26
		TEXT_ID_MENU_LOGIN_ADDITIONAL_INFO, //27
		TEXT_ID_MENU_LOGIN_PASSWORD, //28
		TEXT_ID_MENU_LOGIN_SIGN_IN, //29
		TEXT_ID_MENU_LOGIN_INVALID_PASSWORD, //30
		TEXT_ID_MENU_LOGIN_WARNING_ANONYMOUS, //31
		TEXT_ID_MENU_LOGIN_ANONYMOUS, //32
		//----------------------------------
		TEXT_ID_MENU_ONLINE_TITLE, //33
		TEXT_ID_MENU_ONLINE_GLOBAL_COMPETITION, //34
		TEXT_ID_MENU_ONLINE_TOURNAMENT, //35
		TEXT_ID_MENU_ONLINE_LEADERBOARD, //36
		TEXT_ID_MENU_ONLINE_SIGN_OUT, //37
		//----------------------------------
		TEXT_ID_MENU_LOBBY_TITLE, //38
		TEXT_ID_MENU_LOBBY_CREATE_GAME, //39
		TEXT_ID_MENU_LOBBY_GAMES_AVAILABLE, //40
		TEXT_ID_MENU_LOBBY_REGION, //41
		TEXT_ID_MENU_LOBBY_JOIN, //42
		TEXT_ID_MENU_LOBBY_NO_GAMES, //43
		TEXT_ID_MENU_LOBBY_TOURNAMENT_WINNERS, //44
		TEXT_ID_MENU_LOBBY_TIME_LEFT, //45
		TEXT_ID_MENU_LOBBY_HOURS, //46
		TEXT_ID_MENU_LOBBY_MINUTES, //47
		//----------------------------------
		TEXT_ID_ONLINE_LOADING_TITLE, //48
		TEXT_ID_ONLINE_LOADING_GAME, //49
		TEXT_ID_ONLINE_LOADING_PLAYERS, //50
		TEXT_ID_ONLINE_LOADING_COUNTDOWN, //51
		TEXT_ID_ONLINE_LOADING_RESIGN, //52
		//----------------------------------
		TEXT_ID_MENU_TEST_TITLE, //53
		TEXT_ID_MENU_TEST_SELECTION, //54
		TEXT_ID_MENU_TEST_WARNING, //55
		TEXT_ID_MENU_TEST_CODE_NEEDED, //56
		TEXT_ID_MENU_TEST_SECRET_CODE, //57
		TEXT_ID_MENU_TEST_OR_SECRET_CODE, //58
		TEXT_ID_MENU_TEST_TYPE_BRONZE, //59
		TEXT_ID_MENU_TEST_TYPE_SILVER, //60
		TEXT_ID_MENU_TEST_TYPE_GOLD, //61
		TEXT_ID_MENU_TEST_TYPE_PLATINUM, //62
		TEXT_ID_MENU_TEST_TYPE_DIAMOND, //63
		TEXT_ID_MENU_TEST_TYPE_KID, //64
		//----------------------------------
		TEXT_ID_MENU_RANKING_TITLE, //65
		TEXT_ID_MENU_RANKING_LOADING, //66
		//----------------------------------
		TEXT_ID_REGION_WORLD, //67
		TEXT_ID_REGION_EUROPE, //68
		TEXT_ID_REGION_ASIA, //69
		TEXT_ID_REGION_NORTH_AMERICA, //70
		TEXT_ID_REGION_SOUTH_AMERICA, //71
		TEXT_ID_REGION_OCEANIA, //72
		TEXT_ID_REGION_AFRICA, //73
		TEXT_ID_REGION_ANTARCTICA, //74
		//----------------------------------
		TEXT_ID_MENU_OPTIONS_TITLE, //75
		TEXT_ID_MENU_OPTIONS_LANGUAGE, //76
		TEXT_ID_MENU_OPTIONS_MUSIC_VOLUME, //77
		TEXT_ID_MENU_OPTIONS_EFFECTS_VOLUME, //78
		TEXT_ID_MENU_OPTIONS_CREDITS, //79
		//----------------------------------
		TEXT_ID_MENU_CREDITS_TITLE, //80
		TEXT_ID_MENU_CREDITS_MAIN, //81
		TEXT_ID_MENU_CREDITS_SECONDARY, //82
		TEXT_ID_MENU_CREDITS_ADDITIONAL, //83
		TEXT_ID_MENU_CREDITS_MUSIC, //84
		TEXT_ID_MENU_CREDITS_THEMES_COMPOSED_BY, //85
		TEXT_ID_MENU_CREDITS_THANKS, //86
		//----------------------------------
		TEXT_ID_QUIZ_CATEGORY, //87
		TEXT_ID_QUIZ_LAUNCHING_TEST, //88
		TEXT_ID_QUIZ_START_GAME_QUESTION, //89
		TEXT_ID_QUIZ_NEXT_TURN, //90
		TEXT_ID_QUIZ_PLAYER_INITIAL, //91
		TEXT_ID_QUIZ_QUESTION_AUTHOR, //92
		TEXT_ID_QUIZ_DETAILED_ANSWER, //93
		TEXT_ID_QUIZ_FINAL_RESULT, //94
		TEXT_ID_QUIZ_HIT_RATE, //95
		TEXT_ID_QUIZ_AVERAGE_RESPONSE_TIME, //96
		TEXT_ID_QUIZ_WINNER, //97
		TEXT_ID_QUIZ_QUIT_GAME_QUESTION, //98
		TEXT_ID_QUIZ_QUESTIONS_LEFT, //99
		TEXT_ID_QUIZ_SECONDS, //100
		TEXT_ID_QUIZ_LEVEL_UP, //101
		TEXT_ID_QUIZ_POINTS_TO_NEXT_LEVEL, //102
		TEXT_ID_QUIZ_SECRET_CODE, //103
		TEXT_ID_QUIZ_FINISH_TEST, //104
		TEXT_ID_QUIZ_WAITING_REST_PLAYERS, //105
		//----------------------------------
		TEXT_IDS, //106
	};
	
	private List<string> mTexts;
	
	/// <summary>
	/// Texts load before game labels; neither loader depends on the other.
	/// </summary>
	public TextManager()
	{
		{
			// The capacity only reserves space; the list stays empty until LoadTexts adds entries,
			// and GetText throws for any ID past the number of entries read.
			mTexts = new List<string>((int)TextID.TEXT_IDS);
			
			LoadTexts();
			
			mGameLabels = new List<string>((int)GameLabel.GAME_LABELS);
			
			LoadGameLabels();
		}
	}
	
	// Accessors
	
	public string GetText(TextID index) { return mTexts[(int)index]; }
	
	// Methods
	
	// Methods for data operations -------------------------------------------------------
	
	public void LoadTexts()
	{
		// Any failure, such as a missing resource or malformed XML, is caught and logged; entries
		// read before the failure stay, so a partial list is possible.
		try
		{
			string fileName = "";
			
			// Only English and Spanish map to a resource; any other language leaves the name
			// empty.
			if (Singleton<ConfigurationManager>.GetInstance().GetLanguageID() == ConfigurationManager.LanguageID.LANGUAGE_ID_ENGLISH)
			{
				fileName = "XML/TextsEN";
			}
			else if (Singleton<ConfigurationManager>.GetInstance().GetLanguageID() == ConfigurationManager.LanguageID.LANGUAGE_ID_SPANISH)
			{
				fileName = "XML/TextsES";
			}
			
			// Resources.Load takes a path under a Resources folder without extension; the
			// TextAsset's text is read through a StringReader so the XML is parsed from memory.
			using (XmlReader reader = XmlReader.Create(new StringReader(((TextAsset)Resources.Load(fileName, typeof(TextAsset))).text)))
			{
				if (reader != null)
				{
					// Clearing first lets a reload replace the texts instead of appending a second
					// set after the first.
					mTexts.Clear();
					
					while (reader.Read())
					{
						if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "LocalizedText"))
						{
							// An element with no attributes is skipped, which shifts every later
							// ID: skipping the third element makes the fourth one the text for
							// ordinal 2.
							if (reader.HasAttributes)
							{
								string text = reader.GetAttribute("value");
								// The XML writes line breaks as ~, so "Yes~No" becomes two lines.
								text = text.Replace('~', '\n');
								
								mTexts.Add(text);
							}
						}
					}
				}
				else
				{
					Debug.LogError("Could not create XmlReader");
				}
			}
		}
		catch (System.Exception exception)
		{
			Debug.LogError("There was an error loading XML file" + exception);
		}
	}
	
	/// <summary>
	/// GAME_LABEL_NONE is -1, so GAME_LABEL_0 is 0 and GAME_LABELS equals the 26 labels from 0 to
	/// 25, used as count and capacity.
	/// </summary>
	public enum GameLabel
	{
		GAME_LABEL_NONE = -1,
		
		GAME_LABEL_0,
		GAME_LABEL_1,
		GAME_LABEL_2,
		GAME_LABEL_3,
		GAME_LABEL_4,
		GAME_LABEL_5,
		GAME_LABEL_6,
		GAME_LABEL_7,
		GAME_LABEL_8,
		GAME_LABEL_9,
		GAME_LABEL_10,
		GAME_LABEL_11,
		GAME_LABEL_12,
		GAME_LABEL_13,
		GAME_LABEL_14,
		GAME_LABEL_15,
		GAME_LABEL_16,
		GAME_LABEL_17,
		GAME_LABEL_18,
		GAME_LABEL_19,
		GAME_LABEL_20,
		GAME_LABEL_21,
		GAME_LABEL_22,
		GAME_LABEL_23,
		GAME_LABEL_24,
		GAME_LABEL_25,
		
		GAME_LABELS,
	};
	
	private List<string> mGameLabels;
	
	private void LoadGameLabels()
	{
		// A List indexer cannot grow the list, so every slot is first filled with an empty string
		// before the assignments below.
		for (GameLabel gameLabel = GameLabel.GAME_LABEL_0; gameLabel < GameLabel.GAME_LABELS; gameLabel++)
		{
			mGameLabels.Add("");
		}
		
		// Each label is fixed text, the same in every language.
		mGameLabels[(int)GameLabel.GAME_LABEL_0] = "Avogadro";
		mGameLabels[(int)GameLabel.GAME_LABEL_1] = "Bohr";
		mGameLabels[(int)GameLabel.GAME_LABEL_2] = "Curie";
		mGameLabels[(int)GameLabel.GAME_LABEL_3] = "Dalton";
		mGameLabels[(int)GameLabel.GAME_LABEL_4] = "Empedocles";
		mGameLabels[(int)GameLabel.GAME_LABEL_5] = "Faraday";
		mGameLabels[(int)GameLabel.GAME_LABEL_6] = "Gibbs";
		mGameLabels[(int)GameLabel.GAME_LABEL_7] = "Hevesy";
		mGameLabels[(int)GameLabel.GAME_LABEL_8] = "Ipatieff";
		mGameLabels[(int)GameLabel.GAME_LABEL_9] = "Joliot";
		mGameLabels[(int)GameLabel.GAME_LABEL_10] = "Krebs";
		mGameLabels[(int)GameLabel.GAME_LABEL_11] = "Lavoisier";
		mGameLabels[(int)GameLabel.GAME_LABEL_12] = "Mendeleev";
		mGameLabels[(int)GameLabel.GAME_LABEL_13] = "Nobel";
		mGameLabels[(int)GameLabel.GAME_LABEL_14] = "Oersted";
		mGameLabels[(int)GameLabel.GAME_LABEL_15] = "Pasteur";
		mGameLabels[(int)GameLabel.GAME_LABEL_16] = "Paracelsus";
		mGameLabels[(int)GameLabel.GAME_LABEL_17] = "Rutherford";
		mGameLabels[(int)GameLabel.GAME_LABEL_18] = "Staudinger";
		mGameLabels[(int)GameLabel.GAME_LABEL_19] = "Thomson";
		mGameLabels[(int)GameLabel.GAME_LABEL_20] = "Ulloa";
		mGameLabels[(int)GameLabel.GAME_LABEL_21] = "Volta";
		mGameLabels[(int)GameLabel.GAME_LABEL_22] = "Winogradsky";
		mGameLabels[(int)GameLabel.GAME_LABEL_23] = "Xie";
		mGameLabels[(int)GameLabel.GAME_LABEL_24] = "Yunusov";
		mGameLabels[(int)GameLabel.GAME_LABEL_25] = "Zsigmondy";
	}
	
	/// <summary>
	/// GAME_LABEL_NONE or GAME_LABELS is out of range and throws.
	/// </summary>
	public string GetGameLabel(GameLabel gameLabel) { return mGameLabels[(int)gameLabel]; }
	
	/// <summary>
	/// Random.Range with ints excludes the upper bound, so it picks an index from 0 to 25, each
	/// label equally likely.
	/// </summary>
	public string GetRandomGameLabel() { return mGameLabels[Random.Range(0, (int)GameLabel.GAME_LABELS)]; }
	
	// Methods for accessing version ------------------------------------------------------
	
	public string GetVersionTextID()
	{
		// Reverses the characters of the literal and returns them as the version ID.
		char[] cars = ("6.1.v").ToCharArray();
		System.Array.Reverse(cars);
		
		return new string(cars);
	}
	
	public string GetVersionTextComplete()
	{
		char[] arrayCars1 = ("0202-6102").ToCharArray();
		System.Array.Reverse(arrayCars1);
		
		char[] arrayCars2 = ("LS oidutS elpmaxE").ToCharArray();
		System.Array.Reverse(arrayCars2);
		
		// Joins the version ID, a © sign and the two reversed literals, separated by spaces.
		return GetVersionTextID() + " © " + (new string(arrayCars1)) + " " + (new string(arrayCars2));
	}
}

/*
 * Shows a leaderboard screen: Start fills a dropdown with a world board, the player's own region,
 * a tournament-winners board and four game boards, then requests the board for the remembered
 * selection from NetClientManager. Each frame Update polls the request status; on success the rows
 * under the name and score columns are rebuilt from ScoreManager's imported entries. The dropdown
 * is disabled while a request is pending and enabled again on success or failure. While idle, the
 * name column switches between player names and their additional info every 4 seconds, and the
 * selected board is re-requested every 16 seconds without showing loading text.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class MenuRankingControl: MonoBehaviour
{
	void Start()
	{
		{
			GameObject dropdownRegion = GameObject.Find("DropdownRegion");
			if (dropdownRegion != null)
			{
				mDropdownRegion = dropdownRegion.GetComponent<Dropdown>();

				List<string> dropdownRegionChoices = new List<string>();
				// mLeaderboardList runs parallel to the dropdown options: entry i is the key
				// requested when option i is chosen. For a player in Asia the options are World,
				// Asia, winners, then four game labels, seven in all, and index 1 requests the
				// Asia region label.
				mLeaderboardList = new List<string>();

				dropdownRegionChoices.Add(Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_REGION_WORLD));
				mLeaderboardList.Add(Singleton<ScoreManager>.GetInstance().GetRegionLabel(ScoreManager.RegionType.REGION_TYPE_WORLD));

				// Only the region equal to the player's current one is offered besides World; if
				// it matches none of these checks, six entries result.
				if (Singleton<PlayerManager>.GetInstance().GetCurrentRegion() == ScoreManager.RegionType.REGION_TYPE_EUROPE)
				{
					dropdownRegionChoices.Add(Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_REGION_EUROPE));
					mLeaderboardList.Add(Singleton<ScoreManager>.GetInstance().GetRegionLabel(ScoreManager.RegionType.REGION_TYPE_EUROPE));
				}
				if (Singleton<PlayerManager>.GetInstance().GetCurrentRegion() == ScoreManager.RegionType.REGION_TYPE_ASIA)
				{
					dropdownRegionChoices.Add(Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_REGION_ASIA));
					mLeaderboardList.Add(Singleton<ScoreManager>.GetInstance().GetRegionLabel(ScoreManager.RegionType.REGION_TYPE_ASIA));
				}
				if (Singleton<PlayerManager>.GetInstance().GetCurrentRegion() == ScoreManager.RegionType.REGION_TYPE_NORTH_AMERICA)
				{
					dropdownRegionChoices.Add(Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_REGION_NORTH_AMERICA));
					mLeaderboardList.Add(Singleton<ScoreManager>.GetInstance().GetRegionLabel(ScoreManager.RegionType.REGION_TYPE_NORTH_AMERICA));
				}
				if (Singleton<PlayerManager>.GetInstance().GetCurrentRegion() == ScoreManager.RegionType.REGION_TYPE_SOUTH_AMERICA)
				{
					dropdownRegionChoices.Add(Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_REGION_SOUTH_AMERICA));
					mLeaderboardList.Add(Singleton<ScoreManager>.GetInstance().GetRegionLabel(ScoreManager.RegionType.REGION_TYPE_SOUTH_AMERICA));
				}
				if (Singleton<PlayerManager>.GetInstance().GetCurrentRegion() == ScoreManager.RegionType.REGION_TYPE_OCEANIA)
				{
					dropdownRegionChoices.Add(Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_REGION_OCEANIA));
					mLeaderboardList.Add(Singleton<ScoreManager>.GetInstance().GetRegionLabel(ScoreManager.RegionType.REGION_TYPE_OCEANIA));
				}
				if (Singleton<PlayerManager>.GetInstance().GetCurrentRegion() == ScoreManager.RegionType.REGION_TYPE_AFRICA)
				{
					dropdownRegionChoices.Add(Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_REGION_AFRICA));
					mLeaderboardList.Add(Singleton<ScoreManager>.GetInstance().GetRegionLabel(ScoreManager.RegionType.REGION_TYPE_AFRICA));
				}
				if (Singleton<PlayerManager>.GetInstance().GetCurrentRegion() == ScoreManager.RegionType.REGION_TYPE_ANTARCTICA)
				{
					dropdownRegionChoices.Add(Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_REGION_ANTARCTICA));
					mLeaderboardList.Add(Singleton<ScoreManager>.GetInstance().GetRegionLabel(ScoreManager.RegionType.REGION_TYPE_ANTARCTICA));
				}
				dropdownRegionChoices.Add(Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_LOBBY_TOURNAMENT_WINNERS));
				// The tournament winners option maps to the fixed key "high_score"; each game
				// option uses its label as both caption and key.
				mLeaderboardList.Add("high_score");
				dropdownRegionChoices.Add(Singleton<TextManager>.GetInstance().GetGameLabel(TextManager.GameLabel.GAME_LABEL_0));
				mLeaderboardList.Add(Singleton<TextManager>.GetInstance().GetGameLabel(TextManager.GameLabel.GAME_LABEL_0));
				dropdownRegionChoices.Add(Singleton<TextManager>.GetInstance().GetGameLabel(TextManager.GameLabel.GAME_LABEL_1));
				mLeaderboardList.Add(Singleton<TextManager>.GetInstance().GetGameLabel(TextManager.GameLabel.GAME_LABEL_1));
				dropdownRegionChoices.Add(Singleton<TextManager>.GetInstance().GetGameLabel(TextManager.GameLabel.GAME_LABEL_2));
				mLeaderboardList.Add(Singleton<TextManager>.GetInstance().GetGameLabel(TextManager.GameLabel.GAME_LABEL_2));
				dropdownRegionChoices.Add(Singleton<TextManager>.GetInstance().GetGameLabel(TextManager.GameLabel.GAME_LABEL_11));
				mLeaderboardList.Add(Singleton<TextManager>.GetInstance().GetGameLabel(TextManager.GameLabel.GAME_LABEL_11));

				mDropdownRegion.AddOptions(dropdownRegionChoices);
				// mDropdownRegionSelectedIndex is static, so the last chosen board carries over
				// when the screen is opened again. It is applied before AddListener, so restoring
				// it doesn't fire DropdownRegionChanged.
				mDropdownRegion.value = mDropdownRegionSelectedIndex;
				mDropdownRegion.onValueChanged.AddListener(delegate { DropdownRegionChanged(mDropdownRegion, true); });
			}
		}   

		{
			// Rows show loading text until the first successful response reaches UpdateNet.
			CleanLeaderboard();

			RequestLeaderboard(mDropdownRegionSelectedIndex);
		}

		{
			GameObject obj = GameObject.Find("TextMenuRankingTitle");
			if (obj != null)
			{
				obj.GetComponent<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_RANKING_TITLE);
			}
		}

		{
			GameObject obj = GameObject.Find("ButtonBack");
			if (obj != null)
			{
				obj.GetComponent<Button>().GetComponentInChildren<Text>().text = Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_GENERAL_BACK);
			}
		}
	}

	/// <summary>
	/// Each column Image's child Images are its rows; GetComponentsInChildren lists the column's
	/// own Image first, which RemoveAt(0) drops. With isCleanVerbose each row shows the loading
	/// text, otherwise a single space, and every row's color goes back to normal, which is the only
	/// shown way to clear the grey BuildLeaderboard keeps.
	/// </summary>
	public static void CleanLeaderboard(bool isCleanVerbose = true)
	{
		GameObject rankingNameColumn = GameObject.Find("ImageRankingNameColumn");
		if (rankingNameColumn != null)
		{
			Image rankingNameColumnRow = rankingNameColumn.GetComponent<Image>();
			List<Image> rankingNameColumnRowArray = new List<Image>();
			rankingNameColumnRow.GetComponentsInChildren<Image>(rankingNameColumnRowArray);
			rankingNameColumnRowArray.RemoveAt(0);

			for (int i = 0; i < rankingNameColumnRowArray.Count; i++)
			{
				rankingNameColumnRowArray[i].GetComponentInChildren<Text>().text = isCleanVerbose ? Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_RANKING_LOADING) : " ";
				rankingNameColumnRowArray[i].GetComponentInChildren<Text>().color = mColorNormal;
			}
		}

		GameObject rankingScoreColumn = GameObject.Find("ImageRankingScoreColumn");
		if (rankingScoreColumn != null)
		{
			Image rankingScoreColumnRow = rankingScoreColumn.GetComponent<Image>();
			List<Image> rankingScoreColumnRowArray = new List<Image>();
			rankingScoreColumnRow.GetComponentsInChildren<Image>(rankingScoreColumnRowArray);
			rankingScoreColumnRowArray.RemoveAt(0);

			for (int i = 0; i < rankingScoreColumnRowArray.Count; i++)
			{
				rankingScoreColumnRowArray[i].GetComponentInChildren<Text>().text = isCleanVerbose ? Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_RANKING_LOADING) : " ";
				rankingScoreColumnRowArray[i].GetComponentInChildren<Text>().color = mColorNormal;
			}
		}
	}
    
	/// <summary>
	/// Row i is filled from ScoreManager entry i; rows at or past GetNumberOfScoreEntries are
	/// blanked, and the row equal to playerIndex is highlighted. isNameUsed picks the entry's name;
	/// when false, its additional info is shown unless that is empty.
	/// </summary>
	public static void BuildLeaderboard(int playerIndex, bool isNameUsed = true)
	{
		int leaderboardEntriesCount = Singleton<ScoreManager>.GetInstance().GetNumberOfScoreEntries();

		GameObject rankingNameColumn = GameObject.Find("ImageRankingNameColumn");
		// Declared outside the if so the score loop can read the name rows' colors; it stays empty
		// when the name column is missing.
		List<Image> rankingNameColumnRowArray = new List<Image>();
		if (rankingNameColumn != null)
		{
			Image rankingNameColumnRow = rankingNameColumn.GetComponent<Image>();			
			rankingNameColumnRow.GetComponentsInChildren<Image>(rankingNameColumnRowArray);
			rankingNameColumnRowArray.RemoveAt(0);

			for (int i = 0; i < rankingNameColumnRowArray.Count; i++)
			{
				bool isPlayer = i == playerIndex;
				string name = (isNameUsed || Singleton<ScoreManager>.GetInstance().GetScoreEntry(i).GetAdditionalInfo() == "") ? Singleton<ScoreManager>.GetInstance().GetScoreEntry(i).GetName() : Singleton<ScoreManager>.GetInstance().GetScoreEntry(i).GetAdditionalInfo();
				// The number is the entry's zero-based position in its other leaderboard plus one,
				// formatted with at least one digit: position 4 gives "5.  " followed by the name.
				rankingNameColumnRowArray[i].GetComponentInChildren<Text>().text = (i < leaderboardEntriesCount) ? ((Singleton<ScoreManager>.GetInstance().GetScoreEntry(i).GetPositionInOtherLeaderboard() + 1).ToString("D" + 1) + ".  " + name) : string.Empty;
				// Rows already grey stay grey until CleanLeaderboard resets them. Otherwise the
				// color is chosen before the unregistered marker is stripped below, since Contains
				// could not detect it afterwards.
				if (rankingNameColumnRowArray[i].GetComponentInChildren<Text>().color != mColorUnknown)
				{
					rankingNameColumnRowArray[i].GetComponentInChildren<Text>().color = isPlayer ? mColorHighlighted : (rankingNameColumnRowArray[i].GetComponentInChildren<Text>().text.Contains(PlayerManager.NICKNAME_UNREGISTERED_STRING) ? mColorUnknown : mColorNormal);
				}
				// The marker is removed from the shown text and the invalid nickname is replaced
				// by the anonymous label, leaving the grey color as the mark of an unregistered
				// player.
				rankingNameColumnRowArray[i].GetComponentInChildren<Text>().text = rankingNameColumnRowArray[i].GetComponentInChildren<Text>().text.Replace(PlayerManager.NICKNAME_UNREGISTERED_STRING, "");
				rankingNameColumnRowArray[i].GetComponentInChildren<Text>().text = rankingNameColumnRowArray[i].GetComponentInChildren<Text>().text.Replace(PlayerManager.NICKNAME_INVALID, Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_LOGIN_ANONYMOUS));
			}
		}

		GameObject rankingScoreColumn = GameObject.Find("ImageRankingScoreColumn");
		if (rankingScoreColumn != null)
		{
			Image rankingScoreColumnRow = rankingScoreColumn.GetComponent<Image>();
			List<Image> rankingScoreColumnRowArray = new List<Image>();
			rankingScoreColumnRow.GetComponentsInChildren<Image>(rankingScoreColumnRowArray);
			rankingScoreColumnRowArray.RemoveAt(0);

			for (int i = 0; i < rankingScoreColumnRowArray.Count; i++)
			{
				bool isPlayer = i == playerIndex;
				rankingScoreColumnRowArray[i].GetComponentInChildren<Text>().text = (i < leaderboardEntriesCount) ? Singleton<ScoreManager>.GetInstance().GetScoreEntry(i).GetScore().ToString() : string.Empty;
				if (rankingScoreColumnRowArray[i].GetComponentInChildren<Text>().color != mColorUnknown)
				{
				    // When both columns have the same row count, a score row turns grey together
				    // with its grey name row, keeping each pair of cells consistent.
				    if (rankingNameColumnRowArray.Count == rankingScoreColumnRowArray.Count && rankingNameColumnRowArray[i].GetComponentInChildren<Text>().color == mColorUnknown)
					{
						rankingScoreColumnRowArray[i].GetComponentInChildren<Text>().color = mColorUnknown;
					}
					else
					{
						rankingScoreColumnRowArray[i].GetComponentInChildren<Text>().color = isPlayer ? mColorHighlighted : (rankingScoreColumnRowArray[i].GetComponentInChildren<Text>().text.Contains(PlayerManager.NICKNAME_UNREGISTERED_STRING) ? mColorUnknown : mColorNormal);
					}					
				}
			}
		}
	}

	/// <summary>
	/// The timer always advances; when enabled and 4 seconds have passed it flips between names and
	/// additional info and rebuilds from freshly imported entries. Update passes the dropdown's
	/// interactable flag, so flipping pauses while a request is pending, and the first enabled
	/// frame after a long wait rebuilds at once.
	/// </summary>
	public static void UpdateLeaderboard(bool isTimeControlEnabled = true)
    {
		mRankingFrameSecondsPassed += Time.deltaTime;
		if (isTimeControlEnabled)
		{
			if (mRankingFrameSecondsPassed >= 4f)
			{
				mRankingFrameSecondsPassed = 0f;
				mIsNameUsedInCurrentRankingFrame = !mIsNameUsedInCurrentRankingFrame;
				BuildLeaderboard(Singleton<ScoreManager>.GetInstance().ImportScoreEntriesAndReturnPlayerIndex(false), mIsNameUsedInCurrentRankingFrame);
			}
		}
    }

	void RequestLeaderboard(int leaderboardIndex)
	{
		// Stays disabled until UpdateNet sees a success or failure, which also holds
		// UpdateLeaderboard's flipping during the wait.
		mDropdownRegion.interactable = false;
		Singleton<NetClientManager>.GetInstance().Request(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD, mLeaderboardList[leaderboardIndex]);
	}

	void DropdownRegionChanged(Dropdown dropDownRegion, bool isCleanVerbose = true)
	{
		// A user's pick passes true and shows loading text at once; the periodic refresh from
		// Update passes false, so the old rows stay visible until new data arrives.
		mDropdownRegionSelectedIndex = dropDownRegion.value;
		if (isCleanVerbose)
		{
			CleanLeaderboard();
		}

		RequestLeaderboard(mDropdownRegionSelectedIndex);
	}

	void UpdateNet()
	{
		{
			// On success the rows are blanked without loading text and rebuilt, highlighting the
			// player's row index returned by the import. On failure only the dropdown is
			// re-enabled, leaving the current rows shown.
			if (Singleton<NetClientManager>.GetInstance().IsRequestStatusRetrievedAndReset(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD, NetClientManager.RequestStatus.REQUEST_STATUS_SUCCESS))
			{
				mDropdownRegion.interactable = true;
				CleanLeaderboard(false);
				BuildLeaderboard(Singleton<ScoreManager>.GetInstance().ImportScoreEntriesAndReturnPlayerIndex(false));
			}
			else if (Singleton<NetClientManager>.GetInstance().IsRequestStatusRetrievedAndReset(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD, NetClientManager.RequestStatus.REQUEST_STATUS_FAIL))
			{
				mDropdownRegion.interactable = true;
			}

			// A second leaderboard request type is also watched here; either outcome only
			// re-enables the dropdown.
			if (Singleton<NetClientManager>.GetInstance().IsRequestStatusRetrievedAndReset(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD_PART_2, NetClientManager.RequestStatus.REQUEST_STATUS_SUCCESS))
			{
				mDropdownRegion.interactable = true;
			}
			else if (Singleton<NetClientManager>.GetInstance().IsRequestStatusRetrievedAndReset(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD_PART_2, NetClientManager.RequestStatus.REQUEST_STATUS_FAIL))
			{
				mDropdownRegion.interactable = true;
			}			
		}
	}

	void Update()
	{
		mRefreshSecondsPassed = mRefreshSecondsPassed + Time.deltaTime;
		// Every 16 seconds the selected board is re-requested quietly through the same path a
		// dropdown change uses.
		if (mRefreshSecondsPassed >= 16f)
		{
			DropdownRegionChanged(mDropdownRegion, false);
			mRefreshSecondsPassed = 0f;
		}
		UpdateNet();
		UpdateLeaderboard(mDropdownRegion.interactable);
	}

	/// <summary>
	/// Row colors: dark blue for normal rows, orange for the player's row, grey for unregistered
	/// players.
	/// </summary>
	private static Color mColorNormal = new Color(5f / 255, 95f / 255, 139f / 255, 1);
	private static Color mColorHighlighted = new Color(1f, 0.4f, 0f, 1);
	private static Color mColorUnknown = new Color(0.627451f, 0.627451f, 0.627451f, 1f);

	private Dropdown mDropdownRegion;
	/// <summary>
	/// These static fields keep their values across instances: the chosen board, the name-flip
	/// timer and whether the name column currently shows names.
	/// </summary>
	private static int mDropdownRegionSelectedIndex = 0;
	private List<string> mLeaderboardList;
	private float mRefreshSecondsPassed = 0f;
	private static float mRankingFrameSecondsPassed = 0f;
	private static bool mIsNameUsedInCurrentRankingFrame = true;
}

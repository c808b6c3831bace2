/*
 * Keeps the player's local rank, the points still needed to reach the next rank, and an ordered
 * list of leaderboard entries for the session. The constructor builds the rank threshold table,
 * then restores rank and points from codes held by ConfigurationManager. Rank is restored first
 * because the points fallback reads mLocalRank. Each restored value is a number, a separator and
 * an arithmetic check value from GetCodeA or GetCodeB, and it is dropped when the check fails.
 * IncreaseRankPointsAndGetIsRankIncreased spends gained points against the table, while
 * TryToAddEntryAndGetIndex keeps mScoreEntries sorted by descending score.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScoreManager : Singleton<ScoreManager>
{   // CONSTANT variables will be placed here.
    public const bool IS_SCORE_FINE_GRAINED = false;
    public const int DEFAULT_HIT_SCORE = 200;
    /// <summary>
    /// Evaluates to 200 / 4 = 50 with integer division.
    /// </summary>
    public const int MINIMUM_HIT_SCORE = DEFAULT_HIT_SCORE / 4;
    public const int DEFAULT_HIT_SCORE_3_4 = 150;
    public const int DEFAULT_HIT_SCORE_1_2 = 100;
    public const int DEFAULT_HIT_SCORE_1_4 = 50;
    public const int DEFAULT_HIT_SCORE_1_10 = 100;
    public const int DEFAULT_HIT_SCORE_2_10 = 110;
    public const int DEFAULT_HIT_SCORE_3_10 = 120;
    public const int DEFAULT_HIT_SCORE_4_10 = 130;
    public const int DEFAULT_HIT_SCORE_5_10 = 140;
    public const int DEFAULT_HIT_SCORE_6_10 = 152;
    public const int DEFAULT_HIT_SCORE_7_10 = 164;
    public const int DEFAULT_HIT_SCORE_8_10 = 176;
    public const int DEFAULT_HIT_SCORE_9_10 = 188;
    public const int DEFAULT_HIT_SCORE_9p95_10 = 200;
    /// <summary>
    /// REGION_TYPE_WORLD starts at 0, so REGION_TYPES equals the number of real regions, eight.
    /// </summary>
    public enum RegionType
    {
        REGION_TYPE_NONE = -1,
        REGION_TYPE_WORLD,
        REGION_TYPE_EUROPE,
        REGION_TYPE_ASIA,
        REGION_TYPE_NORTH_AMERICA,
        REGION_TYPE_SOUTH_AMERICA,
        REGION_TYPE_OCEANIA,
        REGION_TYPE_AFRICA,
        REGION_TYPE_ANTARCTICA,
        REGION_TYPES
    }
    private const int MAXIMUM_LOCAL_RANK = 10; // How many ranks (condecorations) there are.
    /// <summary>
    /// Default cap on ranked positions in TryToAddEntryAndGetIndex, and the row count
    /// ImportScoreEntriesAndReturnPlayerIndex uses when the player sits below it.
    /// </summary>
    public const int MAXIMUM_SCORE_ENTRY_NUMBER = 10;

    /// <summary>
    /// Last result of LaunchSwitchAndGetResult; mIsSwitchNew marks that the next call must sample
    /// the clock instead of flipping this value.
    /// </summary>
    private bool mRandomSwitch;
    private bool mIsSwitchNew;

    private int mLocalRank;             // Is set depending on points accumulated.
    private int mPointsLeftInCurrentCycle; // In the current cycle the ranks are reset themselves.
    private int mCurrentScorePrize;

    /// <summary>
    /// Index r holds the points needed to climb from rank r - 1 to rank r; index 0 is a
    /// placeholder, so the list needs MAXIMUM_LOCAL_RANK + 1 entries.
    /// </summary>
    private List<int> mPointsToReachRank;

    // A VARIABLE pool for elements containing the highscores of the current session.
    private List<ScoreEntry> mScoreEntries;

    // CLASS constructor.
    public ScoreManager()
    {
        // Define when ranks are reached and set LocalRank and points accordingly.
        mPointsToReachRank = new List<int>((MAXIMUM_LOCAL_RANK + 1));
        mPointsToReachRank.Clear();
        mPointsToReachRank.Add(000); // Default is not used.
        mPointsToReachRank.Add(2000);
        mPointsToReachRank.Add(3000);
        mPointsToReachRank.Add(4000);
        mPointsToReachRank.Add(5000);
        mPointsToReachRank.Add(6000);
        mPointsToReachRank.Add(10000);
        mPointsToReachRank.Add(16000);
        mPointsToReachRank.Add(20000);
        mPointsToReachRank.Add(30000);
        mPointsToReachRank.Add(40000);

        // Use seconds for the random switch.
        mRandomSwitch = (System.DateTime.Now.Second % 2) != 0;
        mIsSwitchNew = true;

        mLocalRank = 0;
        // A fresh player starts at rank 0 needing mPointsToReachRank[1], 2000 points; the imports
        // below can replace both values.
        mPointsLeftInCurrentCycle = mPointsToReachRank[1];

        SetCurrentScorePrize(0);

        mScoreEntries = new List<ScoreEntry>(MAXIMUM_SCORE_ENTRY_NUMBER);
        // ImportLocalRank must run before ImportPointsToNextRank, whose fallback looks up the
        // threshold for mLocalRank + 1.
        ImportLocalRank();
        ImportPointsToNextRank();
    } // End of ScoreManager().

    public int GetCurrentScorePrize()
    {
        return (mCurrentScorePrize);
    }

    public void SetCurrentScorePrize(int currentScorePrize)
    {
        mCurrentScorePrize = currentScorePrize;
    }

    public int GetLocalRank()
    {
        return (mLocalRank);
    }

    public int GetPointsToNextRank()
    {
        return (mPointsLeftInCurrentCycle);
    }

    public void IncreaseLocalRank()
    {
        // Caps the rank at MAXIMUM_LOCAL_RANK, so calls at rank 10 do nothing.
        if (mLocalRank < MAXIMUM_LOCAL_RANK)
        {
            mLocalRank++;
        } // End of condition.
    } // End of IncreaseLocalRank().

    public string GetLocalRankAsString()
    {
        // Produces the rank, a star and its GetCodeA check value, the form ImportLocalRank parses;
        // rank 2 gives 342 + 139 + 6 + 0, so "2*487".
        return (mLocalRank.ToString() + "*" + GetCodeA(mLocalRank));
    }

    public string GetPointsToNextRankAsString()
    {
        // Same scheme with a hash and GetCodeB; 3000 points give 272 + 74 + 81000 + 88, so
        // "3000#81434".
        return (mPointsLeftInCurrentCycle.ToString() + "#" + GetCodeB(mPointsLeftInCurrentCycle));
    }

    public bool IsRankStillNoob()
    {
        // True only at rank 0 while more than half of the first threshold remains, that is more
        // than 1000 of 2000 points.
        bool returnIsRankStillNoob = ((mLocalRank == 0) && (mPointsLeftInCurrentCycle > (mPointsToReachRank[1] / 2)));
        return (returnIsRankStillNoob);
    } // End of IsRankStillNoob().

    public string GetCodeA(int toBeEncoded)
    {
        // Rank 1 gives 171 + 138 + 3 + 1 = 313; the last term adds 1 only for odd values.
        return ((toBeEncoded * 171 + (toBeEncoded + 137) + toBeEncoded * 3 + (toBeEncoded % 2)).ToString());
    }

    public string GetCodeB(int toBeEncoded)
    {
        return ((toBeEncoded / 11 + toBeEncoded % 133 + toBeEncoded * 27 + toBeEncoded % 91).ToString());
    }

    public void ImportLocalRank()
    {
        bool isTampered = true;
        int tamperedRank = 0;
        // Expected form is digits, a star and the GetCodeA value of those digits, as written by
        // GetLocalRankAsString.
        string rankString = Singleton<ConfigurationManager>.GetInstance().GetRankCode();

        int positionOfWildcard = rankString.LastIndexOf("*");
        // A star at index 0 or no star at all keeps isTampered true, so the rank falls back to 0.
        if (positionOfWildcard > 0)
        {
            isTampered = !int.TryParse(rankString.Substring(0, positionOfWildcard), out tamperedRank);
            string checksum = string.Empty;
            // A trailing star leaves the check value empty, which never equals a GetCodeA result,
            // so the string is rejected.
            if ((positionOfWildcard + 1) < rankString.Length)
            {
                checksum = rankString.Substring((positionOfWildcard + 1), (rankString.Length - positionOfWildcard - 1));
            } // End of if.
            // The decision rests on this comparison: the parsed rank is kept only when recomputing
            // its code reproduces the stored suffix.
            isTampered = (GetCodeA(tamperedRank) != checksum);
        } // End of if.

        if (isTampered)
        {
            mLocalRank = 0;
        }
        else
        {
            mLocalRank = tamperedRank;
        } // End of if.
    } // End of ImportLocalRank().

    public void ImportPointsToNextRank()
    {
        bool isTampered = true;
        int tamperedPointsToNextRank = 0;
        string pointsToNextRankString = Singleton<ConfigurationManager>.GetInstance().GetPointsToNextCode();

        int positionOfHash = pointsToNextRankString.LastIndexOf("#");
        // Same parsing as ImportLocalRank, with a hash separator and GetCodeB as the check.
        if (positionOfHash > 0)
        {
            isTampered = !int.TryParse(pointsToNextRankString.Substring(0, positionOfHash), out tamperedPointsToNextRank);
            string checksum = string.Empty;
            if ((positionOfHash + 1) < pointsToNextRankString.Length)
            {
                checksum = pointsToNextRankString.Substring((positionOfHash + 1), (pointsToNextRankString.Length - positionOfHash - 1));
            } // End of if.
            isTampered = (GetCodeB(tamperedPointsToNextRank) != checksum);
        } // End of if.

        if (isTampered)
        {
            // On rejection the count restarts at the full threshold for the next rank, or 0 at the
            // top rank; rank 3 restores mPointsToReachRank[4], 5000.
            mPointsLeftInCurrentCycle = (mLocalRank < MAXIMUM_LOCAL_RANK)
                ? (mPointsToReachRank[mLocalRank + 1])
                : 0;
        }
        else
        {
            mPointsLeftInCurrentCycle = tamperedPointsToNextRank;
        } // End of if.
    } // End of ImportPointsToNextRank().

    public void SaveRankStatus()
    {
        // Only delegates to ConfigurationManager; no rank or points value is passed here.
        Singleton<ConfigurationManager>.GetInstance().SaveConfiguration();
    } // End of SaveRankStatus().

    public bool IncreaseRankPointsAndGetIsRankIncreased(int pointsGained)
    {
        bool isRankIncreased = false;

        // Surplus points are discarded and at most one rank is gained per call: at rank 0 with
        // 2000 left, gaining 2500 clamps to 0, raises the rank to 1 and sets 3000 for rank 2.
        mPointsLeftInCurrentCycle -= pointsGained;
        mPointsLeftInCurrentCycle = (mPointsLeftInCurrentCycle < 0) ? (0) : mPointsLeftInCurrentCycle;

        if (mLocalRank < MAXIMUM_LOCAL_RANK && mPointsLeftInCurrentCycle <= 0)
        { // Only when there is a rank left to reach that condition can be fulfilled.
            IncreaseLocalRank();
            // At the top rank no threshold remains, so the count stays 0 and the check above
            // blocks further rank-ups.
            mPointsLeftInCurrentCycle = (mLocalRank < MAXIMUM_LOCAL_RANK) ?
                (mPointsToReachRank[mLocalRank + 1]) :
                0;
            isRankIncreased = true;
        } // End of if.

        return (isRankIncreased);
    } // End of IncreaseRankPointsAndGetIsRankIncreased().

    // Retrieval methods.
    public int GetNumberOfScoreEntries()
    {
        return (mScoreEntries.Count);
    }

    public ScoreEntry GetScoreEntry(int scoreEntryIndex)
    {
        // Indices at or past Count log and return a new empty ScoreEntry rather than throwing.
        if (scoreEntryIndex < mScoreEntries.Count)
        {
            return (mScoreEntries[scoreEntryIndex]);
        }
        else
        {
            Debug.Log("Index out of range.");
            return (new ScoreEntry());
        } // End of if.
    } // End of GetScoreEntry().

    public int TryToAddEntryAndGetIndex(string entryName, int entryScore, int positionInOtherLeaderboard,
        bool isRankedLastEnsured = false, int maximumNumberOfRankedPositions = MAXIMUM_SCORE_ENTRY_NUMBER)
    {
        int indexToBeReturned = -1;
        ScoreEntry scoreEntryToBePushed = new ScoreEntry();
        if (entryName == null)
        {
            entryName = " ";
        } // End of if.
        // A name such as "Ann|extra" splits into the name Ann and the additional info extra; text
        // after a second bar is dropped.
        string[] splittingString = entryName.Split('|');
        scoreEntryToBePushed.SetName(splittingString[0]);
        scoreEntryToBePushed.SetAdditionalInfo((splittingString.Length > 1) ? (splittingString[1]) : (""));
        scoreEntryToBePushed.SetScore(entryScore);
        scoreEntryToBePushed.SetPositionInOtherLeaderboard(positionInOtherLeaderboard);

        bool isRankLast = false;
        // With isRankedLastEnsured set, a name already in the list blocks the entry entirely and
        // the method returns -1.
        for (int scoreEntryPosition = 0; isRankedLastEnsured && scoreEntryPosition < mScoreEntries.Count; scoreEntryPosition++)
        {
            if (scoreEntryToBePushed.GetName() == mScoreEntries[scoreEntryPosition].GetName())
            {
                isRankLast = true;
            } // End of if.
        } // End of for.

        if (isRankLast == false)
        {
            // Scans only the first maximumNumberOfRankedPositions slots and inserts before the
            // first strictly lower score, so ties go after existing entries; with scores 3500,
            // 2600, 1500 a 2000 lands at index 2. Insert shifts later entries down without
            // removing any.
            for (int scoreEntryPosition = 0; (scoreEntryPosition < mScoreEntries.Count) && (scoreEntryPosition < maximumNumberOfRankedPositions) && (indexToBeReturned < 0); scoreEntryPosition++)
            {
                if (entryScore > mScoreEntries[scoreEntryPosition].GetScore())
                {
                    mScoreEntries.Insert(scoreEntryPosition, scoreEntryToBePushed);
                    indexToBeReturned = scoreEntryPosition;
                } // End of if.
            } // End of for

            if (indexToBeReturned < 0)
            {
                // No lower score was found: append while the list is shorter than the limit.
                if (maximumNumberOfRankedPositions > mScoreEntries.Count)
                {
                    mScoreEntries.Add(scoreEntryToBePushed);
                    indexToBeReturned = mScoreEntries.Count - 1;
                }
                else
                {
                    if (isRankedLastEnsured == true)
                    {
                        // Full list with isRankedLastEnsured: the new entry replaces the last one
                        // whatever its score; without that flag -1 is returned and nothing
                        // changes.
                        mScoreEntries[mScoreEntries.Count - 1] = scoreEntryToBePushed;
                        indexToBeReturned = mScoreEntries.Count - 1;
                    } // End of if.
                } // End of if.
            } // End of if.
        } // End of if.

        return (indexToBeReturned);
    } // End of TryToAddEntryAndGetIndex().

    public bool LaunchSwitchAndGetResult()
    {
        // The first call after construction reads the parity of the current second; later calls
        // flip the previous value, so results alternate.
        mRandomSwitch = mIsSwitchNew ? ((DateTime.Now.Second % 2) != 0) : (!mRandomSwitch);
        mIsSwitchNew = false;
        return (mRandomSwitch); // It is seeded by seconds and not by milliseconds.
    }

    public void ClearScoreEntries()
    {
        mScoreEntries.Clear();
    }

    // Simulated entries are primarily used for some online tests so that the game does not crash.
    public int ImportScoreEntriesAndReturnPlayerIndex(bool isSimulated = false)
    {
        int playerIndex = -1;

        if (isSimulated == true)
        {   
            // Fills ten fixed sample entries through the normal sorted insertion, so they end in
            // descending score order, and returns the fixed index 127.
            ClearScoreEntries();
            TryToAddEntryAndGetIndex("Albert*-_-*", 1500, 0);
            TryToAddEntryAndGetIndex("Marie_Th3_B35t", 1000, 1);
            TryToAddEntryAndGetIndex("Niels-01", 3500, 2);
            TryToAddEntryAndGetIndex("Miguel.S_Huesca", 2600, 3);
            TryToAddEntryAndGetIndex("NikoT_1856", 500, 4);
            TryToAddEntryAndGetIndex("Sir★ISAAC", 900, 5);
            TryToAddEntryAndGetIndex("Blaise", 0, 6);
            TryToAddEntryAndGetIndex("StephenRulez∞", 1200, 7);
            TryToAddEntryAndGetIndex("Aριστοτέλης", 800, 8);
            TryToAddEntryAndGetIndex("Z", 0, 9);
            playerIndex = 127;
        }
        else
        {
            // Finds the first entry matching the local nickname; an invalid nickname leaves
            // playerIndex at -1.
            if (!Singleton<PlayerManager>.GetInstance().IsLocalPlayerNicknameInvalid())
            {
                for (int scoreEntryIndex = 0; (playerIndex < 0) && (scoreEntryIndex < mScoreEntries.Count); scoreEntryIndex++)
                {
                    if (mScoreEntries[scoreEntryIndex].mName == Singleton<PlayerManager>.GetInstance().GetLocalPlayerNickname())
                    {
                        playerIndex = scoreEntryIndex;
                    } // End of if.
                } // End of for.
            } // End of if.

            // When the player ranks past the shown rows, the name and score of the last row, index
            // 9, are overwritten with the player's, so the player appears in the final visible
            // row; the entry at playerIndex itself is unchanged.
            if (playerIndex >= MAXIMUM_SCORE_ENTRY_NUMBER)
            {
                mScoreEntries[MAXIMUM_SCORE_ENTRY_NUMBER - 1].mName = ((mScoreEntries[playerIndex].mName == PlayerManager.NICKNAME_INVALID)
                 ? (Singleton<TextManager>.GetInstance().GetText(TextManager.TextID.TEXT_ID_MENU_LOGIN_ANONYMOUS))
                 : (mScoreEntries[playerIndex].mName));
                mScoreEntries[MAXIMUM_SCORE_ENTRY_NUMBER - 1].mScore = mScoreEntries[playerIndex].mScore;
            } // End of if.
        } // End of if.

        return (playerIndex);
    } // End of ImportScoreEntriesAndReturnPlayerIndex().

    public string GetRegionLabel(RegionType regionType)
    {
        string regionLabel = "";
        // REGION_TYPE_NONE and REGION_TYPES have no case and return the empty string; the world
        // label is plain text while the others are key-like strings.
        switch (regionType)
        {
            case RegionType.REGION_TYPE_WORLD:
                regionLabel = "Global";
                break;
            case RegionType.REGION_TYPE_EUROPE:
                regionLabel = "LEADERBOARD_EUROPE";
                break;
            case RegionType.REGION_TYPE_ASIA:
                regionLabel = "LEADERBOARD_ASIA";
                break;
            case RegionType.REGION_TYPE_NORTH_AMERICA:
                regionLabel = "LEADERBOARD_NORTH_AMERICA";
                break;
            case RegionType.REGION_TYPE_SOUTH_AMERICA:
                regionLabel = "LEADERBOARD_SOUTH_AMERICA";
                break;
            case RegionType.REGION_TYPE_OCEANIA:
                regionLabel = "LEADERBOARD_OCEANIA";
                break;
            case RegionType.REGION_TYPE_AFRICA:
                regionLabel = "LEADERBOARD_AFRICA";
                break;
            case RegionType.REGION_TYPE_ANTARCTICA:
                regionLabel = "LEADERBOARD_ANTARCTICA";
                break;
        } // End of switch.

        return (regionLabel);
    } // End of GetRegionLabel().
} // End of ScoreManager.

/*
 * Holds the local player's nickname, pass and additional info, loaded from ConfigurationManager
 * when the singleton is built, plus the current region and game name that NetClientManager reads
 * for sign-in and score uploads. It also keeps the session's list of Player objects and a current
 * index that AdvancePlayer rotates through them. The current-player getters return 0 when no
 * player sits at that index. Scoring the current player while logged in sends the running score as
 * an upload through NetClientManager, and a miss then forces the question group to end.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerManager : Singleton<PlayerManager> {
    public const char NICKNAME_UNREGISTERED_CHAR = '?';
    public static string NICKNAME_UNREGISTERED_STRING =
        NICKNAME_UNREGISTERED_CHAR.ToString();
    public const char NICKNAME_SEPARATOR_CHAR = '|';
    public static string NICKNAME_SEPARATOR_STRING = NICKNAME_SEPARATOR_CHAR.ToString();
    public const char NICKNAME_INVALID_CHAR = '¬';
    /// <summary>
    /// Three '¬' characters. This is the nickname's value before the constructor's import, and
    /// IsLocalPlayerNicknameInvalid tests for it.
    /// </summary>
    public static string NICKNAME_INVALID = NICKNAME_INVALID_CHAR.ToString() +
        NICKNAME_INVALID_CHAR.ToString() + NICKNAME_INVALID_CHAR.ToString();

    private const int MAXIMUM_PLAYER_NUMBER = 10;

    private bool mIsOnlinePlayer;
    private ScoreManager.RegionType mCurrentRegion =
        ScoreManager.RegionType.REGION_TYPE_NONE;
    private string mCurrentGameName = "";

    private string mLocalPlayerNickname = NICKNAME_INVALID;
    private string mLocalPlayerPass = "";
    private string mLocalPlayerAdditionalInfo = "";

    private List<Player> mPlayers;
    private int mCurrentPlayerIndex;
    private int mNumberOfPlayersToBeCreated;

    /// <summary>
    /// The imports run in the constructor, so ConfigurationManager is reached as soon as
    /// PlayerManager is first created; the list starts empty with room for MAXIMUM_PLAYER_NUMBER.
    /// </summary>
    public PlayerManager() {
        mPlayers = new List<Player>(MAXIMUM_PLAYER_NUMBER);
        mPlayers.Clear();
        mCurrentPlayerIndex = 0;
        mNumberOfPlayersToBeCreated = 1;

        ImportLocalPlayerNickname();
        ImportLocalPlayerPass();
        ImportLocalPlayerAdditionalInfo();
    }

    public ScoreManager.RegionType GetCurrentRegion() {
        return mCurrentRegion;
    }

    public void SetCurrentRegion(ScoreManager.RegionType regionType) {
        mCurrentRegion = regionType;
    }

    public string GetCurrentGameName() {
        return mCurrentGameName;
    }

    public void SetCurrentGameName(string currentGameName) {
        mCurrentGameName = currentGameName;
    }

    public void ClearPlayers() {
        mPlayers.Clear();
        mCurrentPlayerIndex = 0;
    }

    public void ImportLocalPlayerNickname() {
        mLocalPlayerNickname = Singleton<ConfigurationManager>.GetInstance()
            .GetNickname();
    }

    /// <summary>
    /// Calls SaveConfiguration without passing mLocalPlayerNickname; all three Save methods make
    /// this same call.
    /// </summary>
    public void SaveLocalPlayerNickname() {
        Singleton<ConfigurationManager>.GetInstance().SaveConfiguration();
    }

    public string GetLocalPlayerNickname() {
        return mLocalPlayerNickname;
    }

    public void SetLocalPlayerNickname(string localPlayerNickname) {
        mLocalPlayerNickname = localPlayerNickname;
    }

    public bool IsLocalPlayerNicknameInvalid() {
        return mLocalPlayerNickname == NICKNAME_INVALID;
    }

    public void ImportLocalPlayerPass() {
        mLocalPlayerPass = Singleton<ConfigurationManager>.GetInstance()
            .GetPass();
    }

    public void SaveLocalPlayerPass() {
        Singleton<ConfigurationManager>.GetInstance().SaveConfiguration();
    }

    public string GetLocalPlayerPass() {
        return mLocalPlayerPass;
    }

    public void SetLocalPlayerPass(string localPlayerPass) {
        mLocalPlayerPass = localPlayerPass;
    }

    public bool IsLocalPlayerPassInvalid() {
        return mLocalPlayerPass == "";
    }

    public void ImportLocalPlayerAdditionalInfo() {
        mLocalPlayerAdditionalInfo = Singleton<ConfigurationManager>.GetInstance()
            .GetAdditionalInfo();
    }

    public void SaveLocalPlayerAdditionalInfo() {
        Singleton<ConfigurationManager>.GetInstance().SaveConfiguration();
    }

    public string GetLocalPlayerAdditionalInfo() {
        return mLocalPlayerAdditionalInfo;
    }

    public void SetLocalPlayerAdditionalInfo(string localPlayerAdditionalInfo) {
        mLocalPlayerAdditionalInfo = localPlayerAdditionalInfo;
    }

    public bool IsLocalPlayerAdditionalInfoInvalid() {
        return mLocalPlayerAdditionalInfo == "";
    }

    public int GetNumberOfPlayersToBeCreated() {
        return mNumberOfPlayersToBeCreated;
    }

    public void SetNumberOfPlayersToBeCreated(int numberOfPlayersToBeCreated) {
        mNumberOfPlayersToBeCreated = numberOfPlayersToBeCreated;
        // Clamped to 1..MAXIMUM_PLAYER_NUMBER: 0 becomes 1 and 15 becomes 10.
        mNumberOfPlayersToBeCreated = Mathf.Clamp(mNumberOfPlayersToBeCreated,
            1, MAXIMUM_PLAYER_NUMBER);
    }

    /// <summary>
    /// No bounds check: an index outside 0..Count-1 throws ArgumentOutOfRangeException from the
    /// list.
    /// </summary>
    public Player GetPlayer(int index) {
        return mPlayers[index];
    }

    public int GetCurrentPlayerIndex() {
        return mCurrentPlayerIndex;
    }

    public int GetNumberOfPlayers() {
        return mPlayers.Count;
    }

    public void AddPlayer() {
        mPlayers.Add(new Player());
    }

    public int GetHighestScoreFromPlayers() {
        // Starts at 0, so an empty list or all-negative scores give 0.
        int highestScore = 0;
        for(int i = 0; i < mPlayers.Count; ++i) {
            highestScore = Mathf.Max(highestScore, mPlayers[i].GetScore());
        }
        return highestScore;
    }

    public int GetHighestScorePlayerIndex() {
        // The strict > keeps the earliest of tied players: scores [5, 9, 9] give index 1. An empty
        // list gives 0 without reading any player.
        int highestScorePlayerIndex = 0;
        for(int i = 0; i < mPlayers.Count; ++i) {
            if(mPlayers[i].GetScore() > mPlayers[highestScorePlayerIndex].GetScore()) {
                highestScorePlayerIndex = i;
            }
        }
        return highestScorePlayerIndex;
    }

    public float GetCurrentPlayerHitRate() {
        float currentPlayerHitRate = 0.0F;
        // Guards the index: after ClearPlayers and before AddPlayer, index 0 has no player, so 0.0
        // is returned.
        if(mPlayers.Count > mCurrentPlayerIndex) {
            currentPlayerHitRate = mPlayers[mCurrentPlayerIndex].GetHitRate();
        }
        return currentPlayerHitRate;
    }

    public float GetCurrentPlayerAverageResponseTime() {
        float currentPlayerAverageResponseTime = 0.0F;
        if(mPlayers.Count > mCurrentPlayerIndex) {
            currentPlayerAverageResponseTime = mPlayers[mCurrentPlayerIndex].
                GetAverageResponseTime();
        }
        return currentPlayerAverageResponseTime;
    }

    public int GetCurrentPlayerScore() {
        int currentPlayerScore = 0;
        if(mPlayers.Count > mCurrentPlayerIndex) {
            currentPlayerScore = mPlayers[mCurrentPlayerIndex].GetScore();
        }
        return currentPlayerScore;
    }

    public void AddScoreToCurrentPlayer(bool isHit, float responseTime,
        float maximumResponseTime) {
        if(mPlayers.Count > mCurrentPlayerIndex) {
            mPlayers[mCurrentPlayerIndex].AddScore(isHit, responseTime,
                maximumResponseTime);
        }
        // The upload carries the running total after this answer; it is sent even when no player
        // exists, in which case the text is "0".
        if(Singleton<NetClientManager>.GetInstance().IsLoggedIn()) {
            Singleton<NetClientManager>.GetInstance().
                Request(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_UPLOAD_SCORE,
                GetCurrentPlayerScore().ToString());
            // A miss ends the question group only when logged in.
            if(!isHit) {
                Singleton<QuestionGroupManager>.GetInstance().ForceEndingWithCurrentQuestion();
            }
        }

    }

    public void AdvancePlayer() {
        // Wraps to 0 after the last player: with 3 players the index goes 0, 1, 2, 0. With no
        // players it stays 0.
        if(mPlayers.Count - mCurrentPlayerIndex > 1) {
            ++mCurrentPlayerIndex;
        }
        else {
            mCurrentPlayerIndex = 0;
        }
    }

}

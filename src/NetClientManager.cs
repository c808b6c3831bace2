/*
 * Tracks one status per kind of network request in two parallel lists indexed by RequestType, and
 * forwards each request to PlayfabManager. Request moves a slot from IDLE to WAITING and starts
 * the call; PlayFab callbacks later write SUCCESS or FAIL, and callers poll
 * IsRequestStatusRetrievedAndReset, which reports the result once and returns the slot to IDLE. A
 * leaderboard fetch runs in two steps: the first success callback fills ScoreManager and then
 * issues PART_2 with the same board name, and only PART_2's callbacks settle both slots. Sign-out
 * and score upload finish synchronously inside Request.
 */
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

public class NetClientManager : Singleton<NetClientManager> {
    public enum RequestStatus {
        REQUEST_STATUS_NONE = -1,
        REQUEST_STATUS_IDLE = 0,
        REQUEST_STATUS_WAITING,
        REQUEST_STATUS_SUCCESS,
        REQUEST_STATUS_FAIL,

        REQUEST_STATII
    }

    /// <summary>
    /// Values double as list indexes: REQUEST_TYPES is the slot count (7), and REQUEST_TYPE_NONE
    /// has no slot, so passing it to Request or IsRequestStatusRetrievedAndReset throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public enum RequestType {
        REQUEST_TYPE_NONE = -1,

        REQUEST_TYPE_REQUEST_SIGN_IN = 0,
        REQUEST_TYPE_REQUEST_SIGN_OUT,
        REQUEST_TYPE_REQUEST_GET_LEADERBOARD,
        REQUEST_TYPE_REQUEST_GET_LEADERBOARD_PART_2,
        REQUEST_TYPE_REQUEST_UPLOAD_SCORE,
        NET_EVENT_TYPE_REQUEST_NEW_GAME_CREATION,
        NET_EVENT_TYPE_REQUEST_JOIN_GAME,

        REQUEST_TYPES
    }

    private const float DEFAULT_CONNECTION_TEST_PERIOD_TIME = 1.0F;

    /// <summary>
    /// Status per request type, indexed by the enum's int value; the text list below holds the
    /// string each pending request was started with, which the leaderboard callbacks read back as
    /// the board name.
    /// </summary>
    private List<RequestStatus> mRequestsPending;
    private List<string> mRequestsPendingOptionalTexts;

    private float mSecondsToConnectionTest = DEFAULT_CONNECTION_TEST_PERIOD_TIME;

    public NetClientManager() {
        mRequestsPending =
            new List<RequestStatus>((int)RequestType.REQUEST_TYPES);
        mRequestsPendingOptionalTexts =
            new List<string>((int)RequestType.REQUEST_TYPES);
        // Fills one IDLE slot and one empty text per type, so every type from SIGN_IN up to
        // REQUEST_TYPES has an entry before any Request call.
        for(RequestType requestType = RequestType.REQUEST_TYPE_REQUEST_SIGN_IN;
            requestType < RequestType.REQUEST_TYPES;
            ++requestType) {
            mRequestsPending.Add(RequestStatus.REQUEST_STATUS_IDLE);
            mRequestsPendingOptionalTexts.Add("");
        }
    }

    public bool IsLoggedIn() {
        return PlayfabManager.IsLoggedIn();
    }

    public void Request(RequestType requestType) {
        Request(requestType, "");
    }

    public void Request(RequestType requestType, string optionalText) {
        // A type already WAITING, or holding a SUCCESS or FAIL nobody has polled yet, is ignored
        // until IsRequestStatusRetrievedAndReset returns that slot to IDLE.
        if(mRequestsPending[(int)requestType] == RequestStatus.REQUEST_STATUS_IDLE) {
            mRequestsPending[(int)requestType] = RequestStatus.REQUEST_STATUS_WAITING;
            mRequestsPendingOptionalTexts[(int)requestType] = optionalText;
            switch(requestType) {
                case RequestType.REQUEST_TYPE_REQUEST_SIGN_IN: {
                    // Completes asynchronously; OnSignInSuccess or OnSignInFailed settles the
                    // slot. optionalText goes in as the second Login argument.
                    PlayfabManager.Login(Singleton<PlayerManager>.GetInstance()
                        .GetLocalPlayerNickname(), optionalText,
                        Singleton<PlayerManager>.GetInstance()
                        .GetLocalPlayerAdditionalInfo(),
                        OnSignInSuccess, OnSignInFailed, true);
                    break;
                }
                case RequestType.REQUEST_TYPE_REQUEST_SIGN_OUT: {
                    if(IsLoggedIn()) {
                        PlayfabManager.ForgetAllCredentials();
                    }
                    // Reported as SUCCESS whether or not a session existed.
                    mRequestsPending[(int)requestType] = RequestStatus.REQUEST_STATUS_SUCCESS;
                    break;
                }
                // The slot stays WAITING through both steps and is settled by the PART_2 callbacks
                // or by OnGetLeaderboardFailed.
                case RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD: {
                    if(IsLoggedIn()) {
                        PlayfabManager.RetrieveLeaderboard(optionalText,
                            OnGetLeaderboardSuccess, OnGetLeaderboardFailed,
                            ScoreManager.MAXIMUM_SCORE_ENTRY_NUMBER);
                    }
                    else {
                        mRequestsPending[(int)requestType] = RequestStatus.REQUEST_STATUS_FAIL;
                    }
                    break;
                }
                case RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD_PART_2: {
                    if(IsLoggedIn()) {
                        PlayfabManager.RetrieveLeaderboardForPlayer(optionalText,
                            OnGetLeaderboardPart2Success, OnGetLeaderboardPart2Failed);
                    }
                    else {
                        mRequestsPending[(int)requestType] = RequestStatus.REQUEST_STATUS_FAIL;
                    }
                    break;
                }
                case RequestType.REQUEST_TYPE_REQUEST_UPLOAD_SCORE: {
                    if(IsLoggedIn()) {
                        // The slot is set and at once reset to IDLE, so uploads never block one
                        // another and their outcome is not tracked. The text must parse as an
                        // integer, or Convert.ToInt32 throws FormatException with the slot already
                        // IDLE.
                        mRequestsPending[(int)requestType] = RequestStatus.REQUEST_STATUS_SUCCESS;
                        IsRequestStatusRetrievedAndReset(RequestType.REQUEST_TYPE_REQUEST_UPLOAD_SCORE,
                            RequestStatus.REQUEST_STATUS_SUCCESS);
                        // The same score goes to three statistics: the current game name, the
                        // label of the player's current region and the world region label.
                        PlayfabManager.UpdateStatistic(Singleton<PlayerManager>.GetInstance()
                            .GetCurrentGameName(), Convert.ToInt32(optionalText));
                        PlayfabManager.UpdateStatistic(Singleton<ScoreManager>.GetInstance()
                            .GetRegionLabel(Singleton<PlayerManager>.GetInstance()
                            .GetCurrentRegion()), Convert.ToInt32(optionalText));
                        PlayfabManager.UpdateStatistic(Singleton<ScoreManager>.GetInstance()
                            .GetRegionLabel(ScoreManager.RegionType.REGION_TYPE_WORLD), Convert.ToInt32(optionalText));
                    }
                    else {
                        // When offline the FAIL is reset at once too, so nothing is left for a
                        // caller to poll.
                        mRequestsPending[(int)requestType] = RequestStatus.REQUEST_STATUS_FAIL;
                        IsRequestStatusRetrievedAndReset(RequestType.REQUEST_TYPE_REQUEST_UPLOAD_SCORE,
                            RequestStatus.REQUEST_STATUS_FAIL);
                    }
                    break;
                }
                // The two NET_EVENT types land here and stay WAITING until polled with WAITING.
                default: {
                    break;
                }
            }
        }
    }

    private void OnSignInSuccess(LoginResult result) {
        mRequestsPending[(int)RequestType.REQUEST_TYPE_REQUEST_SIGN_IN] = RequestStatus.REQUEST_STATUS_SUCCESS;
        // The region comes from this login, so later score uploads use it for the regional
        // statistic.
        Singleton<PlayerManager>.GetInstance().SetCurrentRegion(PlayfabManager.
            GetCurrentLoginRegionType());
    }

    private void OnSignInFailed(PlayFab.PlayFabError error) {
        mRequestsPending[(int)RequestType.REQUEST_TYPE_REQUEST_SIGN_IN] = RequestStatus.REQUEST_STATUS_FAIL;
        UnityEngine.Debug.LogError("ERROR: Login Failed.");
    }

    private void OnGetLeaderboardSuccess() {
        string leaderboardName = mRequestsPendingOptionalTexts[(int)RequestType.
            REQUEST_TYPE_REQUEST_GET_LEADERBOARD];
        List<PlayFab.ClientModels.PlayerLeaderboardEntry> leaderboard = PlayfabManager.
            GetLeaderboard(leaderboardName);
        // Only this first step clears the entries; step two adds to what is filled here.
        Singleton<ScoreManager>.GetInstance().ClearScoreEntries();
        for(int i = 0; i < leaderboard.Count; ++i) {
            // Zero scores are dropped only from the board named "high_score"; other boards keep
            // them.
            if(!(leaderboardName == "high_score" &&
                leaderboard[i].StatValue == 0)) {
                Singleton<ScoreManager>.GetInstance().TryToAddEntryAndGetIndex(
                    leaderboard[i].DisplayName, leaderboard[i].StatValue,
                    leaderboard[i].Position, false, ScoreManager.MAXIMUM_SCORE_ENTRY_NUMBER);
            }
        }
        // GET_LEADERBOARD is left WAITING here. PART_2 starts only if its own slot is IDLE; if an
        // earlier PART_2 result was never polled, no query is made and GET_LEADERBOARD stays
        // WAITING.
        Request(NetClientManager.RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD_PART_2,
            mRequestsPendingOptionalTexts[(int)RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD]);
    }

    private void OnGetLeaderboardFailed() {
        mRequestsPending[(int)RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD] = RequestStatus.REQUEST_STATUS_FAIL;
        UnityEngine.Debug.LogError("ERROR: Leaderboard Retrieval Failed.");
    }

    private void OnGetLeaderboardPart2Success() {
        mRequestsPending[(int)RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD] = RequestStatus.REQUEST_STATUS_SUCCESS;
        mRequestsPending[(int)RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD_PART_2] = RequestStatus.REQUEST_STATUS_SUCCESS;
        string leaderboardName = mRequestsPendingOptionalTexts[(int)RequestType.
            REQUEST_TYPE_REQUEST_GET_LEADERBOARD];
        List<PlayFab.ClientModels.PlayerLeaderboardEntry> leaderboard = PlayfabManager.
            GetLeaderboardForPlayer(leaderboardName);
        for(int i = 0; i < leaderboard.Count; ++i) {
            // Drops a zero score at position 0 or on "high_score". For example, value 0 at
            // position 5 on another board is kept, but at position 0 it is dropped. These entries
            // are added with true where step one passes false.
            if(!(leaderboard[i].StatValue == 0 && (leaderboard[i].Position == 0 ||
                leaderboardName == "high_score"))) {
                Singleton<ScoreManager>.GetInstance().TryToAddEntryAndGetIndex(
                    leaderboard[i].DisplayName, leaderboard[i].StatValue,
                    leaderboard[i].Position, true, ScoreManager.MAXIMUM_SCORE_ENTRY_NUMBER);
            }
        }
    }

    /// <summary>
    /// GET_LEADERBOARD, still WAITING for this second query, fails with it.
    /// </summary>
    private void OnGetLeaderboardPart2Failed() {
        mRequestsPending[(int)RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD] = RequestStatus.REQUEST_STATUS_FAIL;
        mRequestsPending[(int)RequestType.REQUEST_TYPE_REQUEST_GET_LEADERBOARD_PART_2] = RequestStatus.REQUEST_STATUS_FAIL;
        UnityEngine.Debug.LogError("ERROR: Player Leaderboard Retrieval Failed.");
    }

    public int GetLeaderboardVersion(string boardName) {
        return (PlayfabManager.GetLeaderboardVersion(boardName));
    }

    public double GetLeaderboardResetTime(string boardName) {
        return (PlayfabManager.GetLeaderboardResetTime(boardName));
    }

    public void RetrieveLeaderBoardForTournament(string boardName) {
        // Runs outside the status table: nothing is marked WAITING, so a failure is only logged.
        PlayfabManager.RetrieveLeaderboard(boardName, OnGetLeaderboardForTournamentSuccess,
            OnGetLeaderboardForTournamentFailed, ScoreManager.MAXIMUM_SCORE_ENTRY_NUMBER);
    }

    private void OnGetLeaderboardForTournamentSuccess() {
    }

    private void OnGetLeaderboardForTournamentFailed() {
        UnityEngine.Debug.LogError("ERROR: Leaderboard Retrieval Failed.");
    }

    /// <summary>
    /// Polling step: returns true only when the slot equals requestStatus, then resets it to IDLE
    /// with an empty text, so each result is reported once. For example, after a sign-in succeeds,
    /// (SIGN_IN, SUCCESS) returns true and an identical second call returns false. (SIGN_IN, FAIL)
    /// returns false and leaves SUCCESS in place.
    /// </summary>
    public bool IsRequestStatusRetrievedAndReset(RequestType requestType,
        RequestStatus requestStatus) {
        bool returnValue = false;
        if(mRequestsPending[(int)requestType] == requestStatus) {
            mRequestsPending[(int)requestType] = RequestStatus.REQUEST_STATUS_IDLE;
            mRequestsPendingOptionalTexts[(int)requestType] = "";
            returnValue = true;
        }
        return returnValue;
    }
}

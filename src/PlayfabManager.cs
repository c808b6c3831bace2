using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// The game's wrapper over the PlayFab client: sign-in and sign-out, leaderboards and statistics.
/// Each retrieved leaderboard is kept under its board name for the Get methods.
/// </summary>
public static class PlayfabManager {
    private static string mLoginContinentCode;
    private static Dictionary<string, GetLeaderboardResult> mLeaderboards =
        new Dictionary<string, GetLeaderboardResult>();
    private static Dictionary<string, GetLeaderboardResult> mLeaderboardsForPlayer =
        new Dictionary<string, GetLeaderboardResult>();

    /// <summary>
    /// With isAccountCreatedIfMissing, an unknown nickname is registered and the login tried once
    /// more. On login the display name becomes nickname, NICKNAME_SEPARATOR_CHAR, additional info.
    /// </summary>
    public static void Login(string nickname, string password, string additionalInfo,
        Action<LoginResult> onSuccess, Action<PlayFabError> onFail,
        bool isAccountCreatedIfMissing) {
        PlayFabClientAPI.LoginWithPlayFab(new LoginWithPlayFabRequest {
            Username = nickname, Password = password }, (result) => {
            mLoginContinentCode = result.ContinentCode;
            PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest {
                DisplayName = nickname + PlayerManager.NICKNAME_SEPARATOR_CHAR + additionalInfo },
                (displayNameResult) => onSuccess(result), onFail);
        }, (error) => {
            if(isAccountCreatedIfMissing && error.Error == PlayFabErrorCode.AccountNotFound) {
                PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest {
                    Username = nickname, Password = password },
                    (registerResult) => Login(nickname, password, additionalInfo, onSuccess,
                    onFail, false), onFail);
            }
            else {
                onFail(error);
            }
        });
    }

    public static bool IsLoggedIn() {
        return PlayFabClientAPI.IsClientLoggedIn();
    }

    public static void ForgetAllCredentials() {
        PlayFabClientAPI.ForgetAllCredentials();
    }

    public static void RetrieveLeaderboard(string leaderboardName, Action onSuccess,
        Action onFail, int maximumNumberOfEntries) {
        PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest {
            StatisticName = leaderboardName, MaxResultsCount = maximumNumberOfEntries },
            (result) => {
                mLeaderboards[leaderboardName] = result;
                onSuccess();
            }, (error) => onFail());
    }

    public static List<PlayerLeaderboardEntry> GetLeaderboard(string leaderboardName) {
        return mLeaderboards[leaderboardName].Leaderboard;
    }

    public static int GetLeaderboardVersion(string leaderboardName) {
        return mLeaderboards[leaderboardName].Version;
    }

    /// <summary>
    /// Seconds from 1970-01-01 UTC to the board's next reset, or 0 when it has none.
    /// </summary>
    public static double GetLeaderboardResetTime(string leaderboardName) {
        DateTime? nextReset = mLeaderboards[leaderboardName].NextReset;
        return nextReset.HasValue ? (nextReset.Value - DateTime.UnixEpoch).TotalSeconds : 0.0;
    }

    /// <summary>
    /// Only the player's own entry is asked for: NetClientManager adds these entries with the
    /// last place ensured, so a later neighbour would take the player's slot.
    /// </summary>
    public static void RetrieveLeaderboardForPlayer(string leaderboardName, Action onSuccess,
        Action onFail) {
        PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest {
            StatisticName = leaderboardName, MaxResultsCount = 1 },
            (result) => {
                mLeaderboardsForPlayer[leaderboardName] = result;
                onSuccess();
            }, (error) => onFail());
    }

    public static List<PlayerLeaderboardEntry> GetLeaderboardForPlayer(string leaderboardName) {
        return mLeaderboardsForPlayer[leaderboardName].Leaderboard;
    }

    /// <summary>
    /// Fire-and-forget, like the score upload that calls it.
    /// </summary>
    public static void UpdateStatistic(string statisticName, int value) {
        PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest {
            Statistics = new List<StatisticUpdate> { new StatisticUpdate {
                StatisticName = statisticName, Value = value } } },
            (result) => { }, (error) => { });
    }

    public static ScoreManager.RegionType GetCurrentLoginRegionType() {
        ScoreManager.RegionType regionType = ScoreManager.RegionType.REGION_TYPE_NONE;
        switch(mLoginContinentCode) {
            case "EU":
                regionType = ScoreManager.RegionType.REGION_TYPE_EUROPE;
                break;
            case "AS":
                regionType = ScoreManager.RegionType.REGION_TYPE_ASIA;
                break;
            case "NA":
                regionType = ScoreManager.RegionType.REGION_TYPE_NORTH_AMERICA;
                break;
            case "SA":
                regionType = ScoreManager.RegionType.REGION_TYPE_SOUTH_AMERICA;
                break;
            case "OC":
                regionType = ScoreManager.RegionType.REGION_TYPE_OCEANIA;
                break;
            case "AF":
                regionType = ScoreManager.RegionType.REGION_TYPE_AFRICA;
                break;
            case "AN":
                regionType = ScoreManager.RegionType.REGION_TYPE_ANTARCTICA;
                break;
        }
        return regionType;
    }
}

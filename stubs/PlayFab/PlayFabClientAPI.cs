// Stand-in for the PlayFab client SDK and its online sign-in and leaderboard service, written
// from the game's callers. The service runs in memory in this process (PlayFabService; its
// Reset() empties it): accounts with passwords and display names, statistics per player, and
// leaderboards sorted by value with positions from 0. Callbacks run at once, inside the call.
// The continent a login reports comes from the environment variable PLAYFAB_CONTINENT (EU, AS,
// NA, SA, OC, AF or AN); unset, the login reports none.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;

namespace PlayFab {
    public enum PlayFabErrorCode {
        AccountNotFound,
        InvalidUsernameOrPassword,
        UsernameNotAvailable,
        NotLoggedIn,
        StatisticNotFound
    }

    public class PlayFabError {
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public PlayFabError(PlayFabErrorCode error) {
            Error = error;
            ErrorMessage = error.ToString();
        }
    }

    /// <summary>
    /// The service's state: accounts by username, statistics by name and the logged-in account.
    /// </summary>
    public static class PlayFabService {
        internal class Account {
            public string mPlayFabId;
            public string mPassword;
            public string mDisplayName;
        }

        /// <summary>
        /// Statistics are never reset here, so the version stays 0 and there is no next reset.
        /// </summary>
        internal class Statistic {
            public int mVersion = 0;
            public DateTime? mNextReset = null;
            public Dictionary<Account, int> mValues = new Dictionary<Account, int>();
        }

        internal static Dictionary<string, Account> mAccounts = new Dictionary<string, Account>();
        internal static Dictionary<string, Statistic> mStatistics = new Dictionary<string, Statistic>();
        internal static Account mLoggedInAccount;

        public static void Reset() {
            mAccounts.Clear();
            mStatistics.Clear();
            mLoggedInAccount = null;
        }
    }

    public static class PlayFabClientAPI {
        public static bool IsClientLoggedIn() {
            return PlayFabService.mLoggedInAccount != null;
        }

        public static void ForgetAllCredentials() {
            PlayFabService.mLoggedInAccount = null;
        }

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request,
            Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback) {
            if(PlayFabService.mAccounts.ContainsKey(request.Username)) {
                errorCallback(new PlayFabError(PlayFabErrorCode.UsernameNotAvailable));
            }
            else {
                PlayFabService.Account account = new PlayFabService.Account {
                    mPlayFabId = (PlayFabService.mAccounts.Count + 1).ToString(),
                    mPassword = request.Password };
                PlayFabService.mAccounts.Add(request.Username, account);
                resultCallback(new RegisterPlayFabUserResult { PlayFabId = account.mPlayFabId });
            }
        }

        public static void LoginWithPlayFab(LoginWithPlayFabRequest request,
            Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback) {
            PlayFabService.Account account;
            if(!PlayFabService.mAccounts.TryGetValue(request.Username, out account)) {
                errorCallback(new PlayFabError(PlayFabErrorCode.AccountNotFound));
            }
            else if(account.mPassword != request.Password) {
                errorCallback(new PlayFabError(PlayFabErrorCode.InvalidUsernameOrPassword));
            }
            else {
                PlayFabService.mLoggedInAccount = account;
                resultCallback(new LoginResult { PlayFabId = account.mPlayFabId,
                    ContinentCode = Environment.GetEnvironmentVariable("PLAYFAB_CONTINENT") });
            }
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request,
            Action<UpdateUserTitleDisplayNameResult> resultCallback,
            Action<PlayFabError> errorCallback) {
            if(!IsClientLoggedIn()) {
                errorCallback(new PlayFabError(PlayFabErrorCode.NotLoggedIn));
            }
            else {
                PlayFabService.mLoggedInAccount.mDisplayName = request.DisplayName;
                resultCallback(new UpdateUserTitleDisplayNameResult {
                    DisplayName = request.DisplayName });
            }
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request,
            Action<UpdatePlayerStatisticsResult> resultCallback,
            Action<PlayFabError> errorCallback) {
            if(!IsClientLoggedIn()) {
                errorCallback(new PlayFabError(PlayFabErrorCode.NotLoggedIn));
            }
            else {
                foreach(StatisticUpdate update in request.Statistics) {
                    if(!PlayFabService.mStatistics.ContainsKey(update.StatisticName)) {
                        PlayFabService.mStatistics.Add(update.StatisticName,
                            new PlayFabService.Statistic());
                    }
                    PlayFabService.mStatistics[update.StatisticName]
                        .mValues[PlayFabService.mLoggedInAccount] = update.Value;
                }
                resultCallback(new UpdatePlayerStatisticsResult());
            }
        }

        public static void GetLeaderboard(GetLeaderboardRequest request,
            Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback) {
            GetLeaderboardSlice(request.StatisticName, false, request.MaxResultsCount,
                resultCallback, errorCallback);
        }

        /// <summary>
        /// A player without a value on the board is placed last with 0.
        /// </summary>
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request,
            Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback) {
            GetLeaderboardSlice(request.StatisticName, true, request.MaxResultsCount,
                resultCallback, errorCallback);
        }

        /// <summary>
        /// Entries are sorted by value, highest first, ties in the order they were first set; the
        /// slice starts at the top, or is centred on the player as far as the board allows.
        /// </summary>
        private static void GetLeaderboardSlice(string statisticName, bool isAroundPlayer,
            int maximumCount, Action<GetLeaderboardResult> resultCallback,
            Action<PlayFabError> errorCallback) {
            PlayFabService.Statistic statistic;
            if(!IsClientLoggedIn()) {
                errorCallback(new PlayFabError(PlayFabErrorCode.NotLoggedIn));
            }
            else if(!PlayFabService.mStatistics.TryGetValue(statisticName, out statistic)) {
                errorCallback(new PlayFabError(PlayFabErrorCode.StatisticNotFound));
            }
            else {
                PlayFabService.Account player = PlayFabService.mLoggedInAccount;
                IEnumerable<KeyValuePair<PlayFabService.Account, int>> values = statistic.mValues;
                if(isAroundPlayer && !statistic.mValues.ContainsKey(player)) {
                    values = values.Append(new KeyValuePair<PlayFabService.Account, int>(player, 0));
                }
                List<PlayerLeaderboardEntry> entries = values.OrderByDescending(value => value.Value)
                    .Select((value, position) => new PlayerLeaderboardEntry {
                        PlayFabId = value.Key.mPlayFabId, DisplayName = value.Key.mDisplayName,
                        StatValue = value.Value, Position = position }).ToList();
                int start = 0;
                if(isAroundPlayer) {
                    start = entries.FindIndex(entry => entry.PlayFabId == player.mPlayFabId);
                    start = Math.Max(0, Math.Min(start - maximumCount / 2,
                        entries.Count - maximumCount));
                }
                resultCallback(new GetLeaderboardResult {
                    Leaderboard = entries.Skip(start).Take(maximumCount).ToList(),
                    Version = statistic.mVersion, NextReset = statistic.mNextReset });
            }
        }
    }
}

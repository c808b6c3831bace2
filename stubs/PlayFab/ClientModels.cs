// Stand-in for the PlayFab client SDK's request and result types, written from the game's
// callers: only the fields PlayfabManager and NetClientManager use.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels {
    public class LoginWithPlayFabRequest {
        public string Username;
        public string Password;
    }

    public class LoginResult {
        public string PlayFabId;
        /// <summary>
        /// The player's continent code (EU, AS, NA, SA, OC, AF, AN), or null when none is known.
        /// </summary>
        public string ContinentCode;
    }

    public class RegisterPlayFabUserRequest {
        public string Username;
        public string Password;
    }

    public class RegisterPlayFabUserResult {
        public string PlayFabId;
    }

    public class UpdateUserTitleDisplayNameRequest {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult {
        public string DisplayName;
    }

    public class GetLeaderboardRequest {
        public string StatisticName;
        public int MaxResultsCount;
    }

    public class GetLeaderboardAroundPlayerRequest {
        public string StatisticName;
        public int MaxResultsCount;
    }

    /// <summary>
    /// The answer to both leaderboard requests.
    /// </summary>
    public class GetLeaderboardResult {
        public List<PlayerLeaderboardEntry> Leaderboard;
        public int Version;
        public DateTime? NextReset;
    }

    public class PlayerLeaderboardEntry {
        public string PlayFabId;
        public string DisplayName;
        public int StatValue;
        public int Position;
    }

    public class StatisticUpdate {
        public string StatisticName;
        public int Value;
    }

    public class UpdatePlayerStatisticsRequest {
        public List<StatisticUpdate> Statistics;
    }

    public class UpdatePlayerStatisticsResult {
    }
}

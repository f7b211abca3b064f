/*
 * Data classes for castle, player, matchmaking, match result, timer, leaderboard and reward
 * exchanges with the server, each holding public fields and no behavior. Several come in pairs: a
 * lowercase or snake_case form and a PascalCase form of the same data. In the player pair, the
 * PascalCase ServerPlayerData uses IslandTheme and AvatarType enums where PlayerDTO has integer
 * ids.
 */
using UnityEngine;

namespace SiegeCastles
{
    public class PlayerCastleDTO
    {
        public CastleDTO castle;
        public PlayerDTO player;
    }

    public class OpponentDTO
    {
        public PlayerDTO player;
    }

    public class MatchmakingResponseDTO
    {
        public MatchmakingOpponentDTO[] opponents;
    }

    /// <summary>
    /// Unlike most of its neighbours it uses PascalCase field names, while nesting the snake_case
    /// CastleDTO and PlayerDTO.
    /// </summary>
    public class MatchmakingOpponentDTO
    {
        public CastleDTO Castle;
        public PlayerDTO Player;
    }

    public class OpponentResponseDTO
    {
        public MatchmakingOpponentDTO opponent;
    }

    /// <summary>
    /// Flat opponent record that keeps the castle data as a raw string alongside enum-typed theme
    /// and avatar.
    /// </summary>
    public class MatchmakingOpponent
    {
        public int PlayerId;
        public string PlayerPlayFabId;
        public string RawCastleData;
        public int ServerPowerScore;
        public string OpponentName;
        public int OpponentLevel;
        public IslandTheme OpponentTheme;
        public AvatarType OpponentAvatar;
		public BattleOpponentType OpponentType;
        public string OpponentIdentifier;
        public string ThirdPartyName;
	}

    public class MatchResultDTO
    {
        public MatchResult match_result;
        public MatchmakingOpponentDTO player;
        public MatchmakingOpponentDTO opponent;
    }

    public class MatchResult
    {
        public int match_result_id;
        public int player_opponent_id;
        public int result;
        public int match_type;
    }

    public class AFKRewardDTO
    {
        public int wins;
    }

    public class AFKReward
    {
        public int Wins;
    }

    /// <summary>
    /// One server timer: an integer key paired with a DateTime.
    /// </summary>
    public class ServerTimerDTO
    {
        public int Key;
        public System.DateTime Value;
    }

    /// <summary>
    /// Bundles the server's current time with the list of timers.
    /// </summary>
    public class PlayerTimersDTO
    {
        public System.DateTime ServerTime;
        public System.Collections.Generic.List<ServerTimerDTO> Timers;
    }

    public class CastleDTO
    {
        /// <summary>
        /// Castle layout kept as an unparsed JSON string.
        /// </summary>
        public string json_data;
        public int power_score;
        public int win_streak;
    }

    public class ServerPlayerData
    {
        public int PlayerId;
        public string PlayerIdentifier;
        public IslandTheme ThemeId;
        public AvatarType AvatarId;
        public string DisplayName;
        public int Level;
        public int UserType;
    }

    public class PlayerDTO
    {
        public int player_id;
        public string player_identifier;
        public int theme_id;
        public int avatar_id;
        public string display_name;
        public int level;
        public int user_type;
    }

    public class LeaderboardResponseDTO
    {
        public LeaderboardEntryDTO[] leaderboardData;
        public PowerScoreRangeDTO powerScoreRange;
        public int week;
    }

    public class LeaderboardResponse
    {
        public System.Collections.Generic.List<LeaderboardEntryData> LeaderboardEntrys;
        public PowerScoreRange PowerScoreRange;
        public int Week;
    }

    public class LeaderboardEntryDTO
    {
        public PlayerDTO player;
        public int win_streak;
        public int result;
        public int unique_opponent_count;
        public int average_opponent_power_score;
        public string player_castle_hash_md5;
        /// <summary>
        /// Kept as a string, not a DateTime, so it is not parsed when deserialized.
        /// </summary>
        public string streak_start_timestamp;
        public int player_power_score;
    }

    public class PowerScoreRangeDTO
    {
        public int id;
        public int min;
        public int max;
    }

    public class PowerScoreRange
    {
        public int Min;
        public int Max;
    }

    public class LeaderboardDTO
    {
        public int powerScore;
    }

    /// <summary>
    /// Carries both a stored and a current power score, which CastleEntryDTO mirrors in PascalCase.
    /// </summary>
    public class CastleDataResponseDTO
    {
        public string json_data;
        public int stored_power_score;
        public int current_power_score;
    }

    public class CastleDataDTO
    {
        public string castleHash;
    }

    public class CastleEntryDTO
    {
        public string RawCastleData;
        public int StoredPowerScore;
        public int CurrentPowerScore;
    }
}

// Stands in for the game's own matchmaking server (the URLs of the game's ServerConfiguration), reached
// through the PlayFab CloudScript function "MatchMakingCall". It keeps the posted castles, players,
// match results, player timers, AFK rewards and leaderboard standing in the PlayFab stand-in's state
// file and answers {status_code, message, data} with data the JSON text the game's DTOs read. A fresh server
// holds the castles of a few other players (Data/MatchmakingPlayers.json) from its first opponents request.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlayFab
{
    internal class MatchmakingState
    {
        public int NextPlayerId = 1;
        public int NextMatchResultId = 1;
        public bool Seeded;  // the seed's players (MatchmakingPlayers.json) are in
        public Dictionary<string, MatchmakingPlayer> Players = new Dictionary<string, MatchmakingPlayer>(); // by player_identifier (PlayFabId)
        public List<MatchmakingMatch> Matches = new List<MatchmakingMatch>();
    }

    internal class MatchmakingPlayer
    {
        public int PlayerId;
        public string PlayerIdentifier;
        public int ThemeId;
        public int AvatarId;
        public string DisplayName = MatchmakingServerStandIn.DefaultDisplayName;
        public int Level = 1;
        public int UserType;
        public string CastleJson;
        public DateTime? CastleUpdated;
        public int PowerScore;
        public int WinStreak;
        public DateTime? StreakStart;
        public int UnclaimedAfkWins;
        public Dictionary<int, DateTime> Timers = new Dictionary<int, DateTime>();
    }

    internal class MatchmakingMatch
    {
        public int MatchResultId;
        public int PlayerId;
        public int OpponentId;
        public int Result;
        public int MatchType;
        public DateTime Started;
        public DateTime? Reported;
    }

    public class MatchmakingResponse
    {
        public int StatusCode;
        public string Message;
        public string Data;
    }

    public static class MatchmakingServerStandIn
    {
        public const string DefaultDisplayName = "Unknown Ruler";

        private const int MaxOpponents = 10;
        private const int MaxLeaderboardEntries = 100;
        private const int PowerScoreBracket = 300;
        private const int BattleResultDefeat = 2;  // BattleResultState.Defeat

        private static readonly JsonSerializerSettings DataSettings = new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            DateFormatHandling = DateFormatHandling.IsoDateFormat
        };

        private delegate MatchmakingResponse Handler(MatchmakingPlayer caller, string method, JObject body);

        // Path endings, longest first, with the methods they take.
        private static readonly (string Path, string[] Methods, Handler Handle)[] Routes =
        {
            ("castles/save", new[] { "POST" }, SaveCastle),
            ("castles/opponents", new[] { "POST" }, GetOpponents),
            ("castles/opponent", new[] { "POST" }, GetOpponent),
            ("castles/data", new[] { "POST" }, GetCastleData),
            ("afk-rewards/claim", new[] { "PUT" }, ClaimAfkRewards),
            ("afk-rewards", new[] { "GET" }, GetAfkRewards),
            ("match-results", new[] { "POST" }, ReportMatchResult),
            ("player/timers", new[] { "GET", "POST" }, PlayerTimers),
            ("leaderboard", new[] { "POST" }, Leaderboard),
            ("player", new[] { "GET" }, GetPlayer),
        };

        private static MatchmakingState State => PlayFabStandInServer.State.Matchmaking;

        /// <summary>A fresh server already holds the castles a few other players posted (seeded at its first opponents request).</summary>
        private static void SeedPlayers()
        {
            if (State.Seeded)
            {
                return;
            }
            State.Seeded = true;
            foreach (var seeded in PlayFabStandInServer.Seed.MatchmakingPlayers)
            {
                var player = JsonConvert.DeserializeObject<MatchmakingPlayer>(JsonConvert.SerializeObject(seeded));
                player.PlayerId = State.NextPlayerId++;
                player.CastleUpdated = DateTime.UtcNow;
                State.Players[player.PlayerIdentifier] = player;
            }
        }

        /// <summary>Answers one request of the player with this PlayFabId (the CloudScript caller).</summary>
        public static MatchmakingResponse Handle(string playFabId, string endpoint, string method, string body, string clientVersion)
        {
            var path = PathOf(endpoint);
            method = (method ?? "GET").ToUpperInvariant();
            foreach (var route in Routes)
            {
                if (!(path == route.Path || path.EndsWith("/" + route.Path)))
                {
                    continue;
                }
                if (!route.Methods.Contains(method))
                {
                    return Reply(405, $"Method {method} not allowed on {route.Path}");
                }
                JObject json = null;
                if (!string.IsNullOrWhiteSpace(body))
                {
                    try
                    {
                        json = JToken.Parse(body) as JObject;
                    }
                    catch (JsonException e)
                    {
                        return Reply(400, "Malformed JSON body: " + e.Message);
                    }
                }
                var response = route.Handle(GetOrCreatePlayer(playFabId), method, json ?? new JObject());
                PlayFabStandInServer.Save();
                return response;
            }
            return Reply(404, $"No endpoint {endpoint}");
        }

        private static string PathOf(string endpoint)
        {
            var path = endpoint ?? "";
            if (Uri.TryCreate(path, UriKind.Absolute, out var uri))
            {
                path = uri.AbsolutePath;
            }
            var query = path.IndexOf('?');
            if (query >= 0)
            {
                path = path.Substring(0, query);
            }
            return path.Trim('/').ToLowerInvariant();
        }

        private static MatchmakingResponse Reply(int status, string message, object data = null)
        {
            return new MatchmakingResponse
            {
                StatusCode = status,
                Message = message,
                Data = data == null ? null : JsonConvert.SerializeObject(data, DataSettings)
            };
        }

        private static MatchmakingResponse Ok(object data)
        {
            return Reply(200, "OK", data);
        }

        private static MatchmakingPlayer GetOrCreatePlayer(string playFabId)
        {
            if (!State.Players.TryGetValue(playFabId, out var player))
            {
                player = new MatchmakingPlayer { PlayerId = State.NextPlayerId++, PlayerIdentifier = playFabId };
                State.Players[playFabId] = player;
            }
            return player;
        }

        private static MatchmakingPlayer FindPlayer(int playerId)
        {
            return State.Players.Values.FirstOrDefault(p => p.PlayerId == playerId);
        }

        // ------------------------------------------------------------------ DTO shapes (as the game's PlayerCastleDTO.cs names them)

        private static JObject PlayerDto(MatchmakingPlayer p)
        {
            return new JObject
            {
                ["player_id"] = p.PlayerId,
                ["player_identifier"] = p.PlayerIdentifier,
                ["theme_id"] = p.ThemeId,
                ["avatar_id"] = p.AvatarId,
                ["display_name"] = p.DisplayName,
                ["level"] = p.Level,
                ["user_type"] = p.UserType
            };
        }

        private static JObject CastleDto(MatchmakingPlayer p)
        {
            return new JObject
            {
                ["json_data"] = p.CastleJson,
                ["power_score"] = p.PowerScore,
                ["win_streak"] = p.WinStreak
            };
        }

        private static JObject OpponentDto(MatchmakingPlayer p)
        {
            return new JObject { ["Castle"] = CastleDto(p), ["Player"] = PlayerDto(p) };
        }

        private static string CastleHash(string json)
        {
            using (var md5 = MD5.Create())
            {
                var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(json ?? ""));
                return string.Concat(bytes.Select(b => b.ToString("x2")));
            }
        }

        // ------------------------------------------------------------------ endpoints

        /// <summary>CastleSaveURL, POST PlayerCastleDTO {castle{json_data, win_streak[, power_score]}, player{...}}.</summary>
        private static MatchmakingResponse SaveCastle(MatchmakingPlayer caller, string method, JObject body)
        {
            var castle = body["castle"] as JObject;
            var json = (string)castle?["json_data"];
            if (string.IsNullOrEmpty(json))
            {
                return Reply(400, "castle.json_data is required");
            }
            if (body["player"] is JObject player)
            {
                caller.ThemeId = (int?)player["theme_id"] ?? caller.ThemeId;
                caller.AvatarId = (int?)player["avatar_id"] ?? caller.AvatarId;
                var name = (string)player["display_name"];
                caller.DisplayName = string.IsNullOrEmpty(name) ? caller.DisplayName : name;
                caller.Level = (int?)player["level"] ?? caller.Level;
                caller.UserType = (int?)player["user_type"] ?? caller.UserType;
            }
            var winStreak = (int?)castle["win_streak"] ?? 0;
            if (winStreak > 0 && (caller.WinStreak == 0 || caller.StreakStart == null))
            {
                caller.StreakStart = DateTime.UtcNow;
            }
            if (winStreak == 0)
            {
                caller.StreakStart = null;
            }
            caller.WinStreak = winStreak;
            var powerScore = (int?)castle["power_score"] ?? 0;
            if (powerScore > 0)
            {
                caller.PowerScore = powerScore;
            }
            caller.CastleJson = json;
            caller.CastleUpdated = DateTime.UtcNow;
            return Ok(new JObject { ["castle"] = CastleDto(caller), ["player"] = PlayerDto(caller) });
        }

        /// <summary>CastleOpponentsURL, POST PlayerCastleDTO → MatchmakingResponseDTO {opponents[{Castle, Player}]}; empty when no other castle is held.</summary>
        private static MatchmakingResponse GetOpponents(MatchmakingPlayer caller, string method, JObject body)
        {
            SeedPlayers();
            var powerScore = (int?)body["castle"]?["power_score"] ?? 0;
            if (powerScore <= 0)
            {
                powerScore = caller.PowerScore;
            }
            var opponents = State.Players.Values
                .Where(p => p != caller && !string.IsNullOrEmpty(p.CastleJson))
                .OrderBy(p => Math.Abs(p.PowerScore - powerScore))
                .ThenByDescending(p => p.CastleUpdated)
                .Take(MaxOpponents)
                .Select(OpponentDto);
            return Ok(new JObject { ["opponents"] = new JArray(opponents) });
        }

        /// <summary>CastleOpponentURL, POST OpponentDTO {player{player_identifier}} → OpponentResponseDTO {opponent{Castle, Player}}.</summary>
        private static MatchmakingResponse GetOpponent(MatchmakingPlayer caller, string method, JObject body)
        {
            var id = (string)body["player"]?["player_identifier"];
            if (string.IsNullOrEmpty(id) || !State.Players.TryGetValue(id, out var player) || string.IsNullOrEmpty(player.CastleJson))
            {
                return Reply(404, "Opponent not found");
            }
            return Ok(new JObject { ["opponent"] = OpponentDto(player) });
        }

        /// <summary>GetCastleDataURL, POST CastleDataDTO {castleHash} → CastleDataResponseDTO {json_data, stored_power_score, current_power_score}.</summary>
        private static MatchmakingResponse GetCastleData(MatchmakingPlayer caller, string method, JObject body)
        {
            var hash = (string)body["castleHash"];
            var owner = string.IsNullOrEmpty(hash)
                ? null
                : State.Players.Values.FirstOrDefault(p => p.CastleJson != null && CastleHash(p.CastleJson) == hash);
            if (owner == null)
            {
                return Reply(404, "Castle not found");
            }
            return Ok(new JObject
            {
                ["json_data"] = owner.CastleJson,
                ["stored_power_score"] = owner.PowerScore,
                ["current_power_score"] = owner.PowerScore
            });
        }

        /// <summary>
        /// LeaderboardURL, POST LeaderboardDTO {powerScore} → LeaderboardResponseDTO {leaderboardData[], powerScoreRange{id,min,max}, week}:
        /// the players holding a castle in the caller's power-score bracket, by win streak.
        /// </summary>
        private static MatchmakingResponse Leaderboard(MatchmakingPlayer caller, string method, JObject body)
        {
            var powerScore = Math.Max(0, (int?)body["powerScore"] ?? 0);
            if (powerScore > 0)
            {
                caller.PowerScore = powerScore;
            }
            var bracket = powerScore / PowerScoreBracket;
            var min = bracket * PowerScoreBracket;
            var max = min + PowerScoreBracket - 1;
            var weekStart = DateTime.UtcNow.Date.AddDays(-(((int)DateTime.UtcNow.DayOfWeek + 6) % 7));

            var entries = State.Players.Values
                .Where(p => !string.IsNullOrEmpty(p.CastleJson) && p.PowerScore >= min && p.PowerScore <= max)
                .OrderByDescending(p => p.WinStreak)
                .ThenByDescending(p => p.PowerScore)
                .ThenBy(p => p.PlayerId)
                .Take(MaxLeaderboardEntries)
                .Select(p =>
                {
                    var matches = State.Matches.Where(m => m.PlayerId == p.PlayerId && m.Started >= weekStart && m.OpponentId != 0).ToList();
                    var opponentScores = matches.Select(m => FindPlayer(m.OpponentId)).Where(o => o != null).Select(o => o.PowerScore).ToList();
                    return new JObject
                    {
                        ["player"] = PlayerDto(p),
                        ["win_streak"] = p.WinStreak,
                        ["result"] = 0,
                        ["unique_opponent_count"] = matches.Select(m => m.OpponentId).Distinct().Count(),
                        ["average_opponent_power_score"] = opponentScores.Count == 0 ? 0 : (int)opponentScores.Average(),
                        ["player_castle_hash_md5"] = CastleHash(p.CastleJson),
                        ["streak_start_timestamp"] = p.StreakStart?.ToString("o", CultureInfo.InvariantCulture),
                        ["player_power_score"] = p.PowerScore
                    };
                });

            return Ok(new JObject
            {
                ["leaderboardData"] = new JArray(entries),
                ["powerScoreRange"] = new JObject { ["id"] = bracket + 1, ["min"] = min, ["max"] = max },
                ["week"] = ISOWeek.GetWeekOfYear(DateTime.UtcNow)
            });
        }

        /// <summary>GetAFKRewardsURL, GET → AFKRewardDTO {wins}: defences the player's castle won while away, not yet claimed.</summary>
        private static MatchmakingResponse GetAfkRewards(MatchmakingPlayer caller, string method, JObject body)
        {
            return Ok(new JObject { ["wins"] = caller.UnclaimedAfkWins });
        }

        /// <summary>ClaimAFKRewardsURL, PUT → {wins} claimed; the count goes back to 0.</summary>
        private static MatchmakingResponse ClaimAfkRewards(MatchmakingPlayer caller, string method, JObject body)
        {
            var wins = caller.UnclaimedAfkWins;
            caller.UnclaimedAfkWins = 0;
            return Ok(new JObject { ["wins"] = wins });
        }

        /// <summary>
        /// ReportMatchResultURL, POST MatchResultDTO. Without match_result_id: a match starts against
        /// player_opponent_id (0 = a bot). With it: the result (BattleResultState as int) is recorded;
        /// an attacker's defeat is a defence win (AFK reward) for the opponent. Answers MatchResult.
        /// </summary>
        private static MatchmakingResponse ReportMatchResult(MatchmakingPlayer caller, string method, JObject body)
        {
            var result = body["match_result"] as JObject ?? new JObject();
            var matchResultId = (int?)result["match_result_id"] ?? 0;
            MatchmakingMatch match;
            if (matchResultId == 0)
            {
                match = new MatchmakingMatch
                {
                    MatchResultId = State.NextMatchResultId++,
                    PlayerId = caller.PlayerId,
                    OpponentId = (int?)result["player_opponent_id"] ?? 0,
                    MatchType = (int?)result["match_type"] ?? 0,
                    Started = DateTime.UtcNow
                };
                State.Matches.Add(match);
            }
            else
            {
                match = State.Matches.FirstOrDefault(m => m.MatchResultId == matchResultId);
                if (match == null || match.PlayerId != caller.PlayerId)
                {
                    return Reply(404, $"Match {matchResultId} not found");
                }
                var firstReport = match.Reported == null;
                match.Result = (int?)result["result"] ?? match.Result;
                match.Reported = DateTime.UtcNow;
                var opponent = FindPlayer(match.OpponentId);
                if (firstReport && opponent != null && opponent != caller && match.Result == BattleResultDefeat)
                {
                    opponent.UnclaimedAfkWins++;
                }
            }
            return Ok(new JObject
            {
                ["match_result_id"] = match.MatchResultId,
                ["player_opponent_id"] = match.OpponentId,
                ["result"] = match.Result,
                ["match_type"] = match.MatchType
            });
        }

        /// <summary>PlayerTimersURL. GET → PlayerTimersDTO {ServerTime, Timers[{Key, Value}]}; POST ServerTimerDTO {Key, Value} starts timer Key now (server time), then the same answer.</summary>
        private static MatchmakingResponse PlayerTimers(MatchmakingPlayer caller, string method, JObject body)
        {
            var now = DateTime.UtcNow;
            if (method == "POST")
            {
                var key = (int?)body["Key"];
                if (key == null)
                {
                    return Reply(400, "Key is required");
                }
                caller.Timers[key.Value] = now;
            }
            return Ok(new
            {
                ServerTime = now,
                Timers = caller.Timers.OrderBy(t => t.Key).Select(t => new { Key = t.Key, Value = t.Value }).ToList()
            });
        }

        /// <summary>PlayerURL, GET → PlayerDTO of the caller (created on first contact).</summary>
        private static MatchmakingResponse GetPlayer(MatchmakingPlayer caller, string method, JObject body)
        {
            return Ok(PlayerDto(caller));
        }
    }
}

/*
 * Finds opponents for the local player and exchanges player, castle, leaderboard, timer,
 * idle-reward and match-result data with a backend. Every backend call goes through SendRequest,
 * which either runs a PlayFab CloudScript call or a UnityWebRequest coroutine, depending on
 * configuration. Both routes unwrap a response envelope into a success flag and a data string, and
 * each endpoint's callback then deserializes that string and maps the DTOs onto game types.
 * Fetched opponents sit in a shared cache that GetOpponent(int, int) drains one closest match at a
 * time, refetching as it goes and falling back to a bundled bot castle when the cache is empty.
 * Outgoing player payloads all come from ConstructMatchmakingDTO, so the current castle blueprint
 * and player data must be loaded before any request that uses it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Networking;
using UnityUtilities;

namespace SiegeCastles
{
    /// <summary>
    /// A single shared instance, reached through Instance, owns the opponent cache and issues all
    /// backend requests; its callbacks run later, from coroutines or PlayFab responses, not inside
    /// the calling method.
    /// </summary>
    public class MatchmakingManager : ImmortalSingletonBase<MatchmakingManager>
    {
        /// <summary>
        /// True while a cache refresh is in flight; the public FetchOpponents checks it so that
        /// only one refresh runs at a time.
        /// </summary>
        public bool FetchingOpponents { get; private set; }
        /// <summary>
        /// Opponents returned by the last successful fetch. A successful fetch replaces the whole
        /// list, and GetOpponent removes entries from it as they are handed out.
        /// </summary>
        private List<MatchmakingOpponent> _cachedOpponents;
        /// <summary>
        /// Used when reading timer and player data, so DateTime values come back as UTC and are
        /// handled in ISO 8601 form.
        /// </summary>
        private JsonSerializerSettings _timerSerializerSettings = new JsonSerializerSettings()
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            DateFormatHandling = DateFormatHandling.IsoDateFormat
        };
        /// <summary>
        /// Used only for the castle payload in ConstructMatchmakingDTO: a castle object graph that
        /// refers back to itself makes SerializeObject throw instead of being written out.
        /// </summary>
        private JsonSerializerSettings _matchmakingDTOSerializerSettings = new JsonSerializerSettings()
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Error
        };

        /// <summary>
        /// Re-read from the StateManager on every access, so a change of configuration preset
        /// affects the next request without restarting this manager.
        /// </summary>
        private ServerConfiguration _config => StateManager.Instance.ConfigurationPreset.ServerConfiguration;
        /// <summary>
        /// Reports only whether cached opponents remain; it says nothing about whether the last
        /// request reached the server.
        /// </summary>
        public bool Connected => _cachedOpponents.Count > 0;

        /// <summary>
        /// Timeout in seconds applied to every UnityWebRequest; it has no effect on the PlayFab
        /// route.
        /// </summary>
        private const int REQUEST_TIMEOUT = 5;

        /// <summary>
        /// Filled by GetOpponent(string) when a lookup by identifier succeeds, and cleared to null
        /// at the start of each such lookup.
        /// </summary>
        public MatchmakingOpponent CachedOpponent;

        [SerializeField, Tooltip("Leave empty to use the current version")] private string _matchMakingVersion;
        /// <summary>
        /// Sent as the X-Game-Version header, so the server can match players by build; an empty
        /// serialized value falls back to the running application version.
        /// </summary>
        public string MatchMakingVersion => !string.IsNullOrEmpty(_matchMakingVersion) ? _matchMakingVersion : Application.version;
        private void Awake()
        {
            // When InitializeSingleton reports false, this instance does not create the cache and
            // stops here.
            if (!InitializeSingleton(this)) return;

            _cachedOpponents = new List<MatchmakingOpponent>();
        }

        /// <summary>
        /// Debug shortcuts: M forces a cache refresh, and R fetches idle rewards and logs the win
        /// count when the fetch succeeds.
        /// </summary>
        private void Update()
        {
            if (Utility.GetDebugKeyDown(KeyCode.M))
            {
                FetchOpponents();
            }
            if (Utility.GetDebugKeyDown(KeyCode.R))
            {
                FetchAFKRewards((success, reward) =>
                {
                    if (success)
                    {
                        Debug.Log("Got rewards " + success + " " + reward.Wins);
                    }
                });
            }
        }

        /// <summary>
        /// Scales the power score by win streak: no streak means 80% of the score, 4 wins means
        /// 100%, and the boost stops at 14 wins, which gives 150%.
        /// </summary>
        private int GetWinstreakAdjustedPowerScore(int playerPowerScore, int winStreak)
        {
            float MIN_WIN_STREAK_PSCORE_EFFECT = 80;
            float WIN_STREAK_PSCORE_EFFECT_SOFT_CAP = 150;
            
            float WIN_STREAK_PSCORE_EFFECT_POINT_SPREAD = 5;

            // Caps the streak at floor((150 - 80) / 5) = 14. Only the upper end is capped, so a
            // negative streak would push the score below 80%.
            winStreak = Mathf.Min(Mathf.FloorToInt((WIN_STREAK_PSCORE_EFFECT_SOFT_CAP - MIN_WIN_STREAK_PSCORE_EFFECT) / WIN_STREAK_PSCORE_EFFECT_POINT_SPREAD), winStreak);
            // Shifts the streak so that 4 wins, which is (100 - 80) / 5, becomes the neutral point
            // 0.
            float adjustedStreak = winStreak - (100 - MIN_WIN_STREAK_PSCORE_EFFECT) / WIN_STREAK_PSCORE_EFFECT_POINT_SPREAD;
            
            // 100 / 5 = 20 streak steps make a full 100%, so each win adds 5%.
            float ONE_HUNDRED_PERCENT = 100f / WIN_STREAK_PSCORE_EFFECT_POINT_SPREAD;

            // Example: a score of 1000 with streak 0 gives 1000 × (1 + (0 − 4) / 20) = 800; streak
            // 10 gives 1300; streak 25 is capped to 14 and gives 1500.
            return Mathf.RoundToInt(playerPowerScore * (1 + adjustedStreak / ONE_HUNDRED_PERCENT));
        }
        /// <summary>
        /// Returns a cached opponent nearest to the streak-adjusted score, or a bot built from a
        /// local castle asset when the cache is empty. Either way it may start a background
        /// refresh, whose result is only seen on later calls.
        /// </summary>
        public MatchmakingOpponent GetOpponent(int playerPowerScore, int winStreak)
        {
            int powerScore = GetWinstreakAdjustedPowerScore(playerPowerScore, winStreak);
            // Sets the tolerance at 10% of the adjusted score, but never below 50. For example,
            // 1000 allows 100, while 300 allows 50, not 30.
            float allowedDistance = Mathf.Max(50, powerScore / 10f);
            
            MatchmakingOpponent closest = null;
            foreach (MatchmakingOpponent opponent in _cachedOpponents)
            {
                // The first opponent seeds the search, so a one-entry cache always returns that
                // entry, however far away it is.
                if (closest == null)
                {
                    closest = opponent;
                }
                // The comparison is strict, so on a tie in distance the opponent earlier in the
                // list wins.
                if (Mathf.Abs(opponent.ServerPowerScore - powerScore) < Mathf.Abs(closest.ServerPowerScore - powerScore))
                {
                    closest = opponent;
                }
            }

            // A far-away opponent is still returned; the flag only decides whether to refetch for
            // the next call.
            bool isFarAway = closest != null && Mathf.Abs(closest.ServerPowerScore - powerScore) > allowedDistance;
            if (closest != null)
            {
                _cachedOpponents.Remove(closest);
                
                // Taking the last cached opponent, or one outside the tolerance, starts a refresh.
                // A refresh already in flight makes this call do nothing.
                if (_cachedOpponents.Count == 0 || isFarAway)
                {
                    FetchOpponents();
                }
            }
            else
            {
                // With nothing cached, the nearest bundled castle stands in, and its own computed
                // power score is used rather than the player's.
                TextAsset castle = CastleSaveLoader.Instance.GetClosestCastle(powerScore);
                int closeCastlePowerScore = CastleSaveLoader.Instance.GetPowerScore(castle);
                closest = GetMatchmakingOpponent(castle, closeCastlePowerScore);
                FetchOpponents();
            }
            return closest;
        }

        /// <summary>
        /// Builds a bot opponent from a castle asset with a random theme, avatar and name. The
        /// level is 1 + ceil(rand(0.9, 1.1) × score / 50), so a score of 500 gives a level between
        /// 10 and 12. Player id 0 and the asset name serve as its identity.
        /// </summary>
        public MatchmakingOpponent GetMatchmakingOpponent(TextAsset castleData, int powerScore)
        {
            return new MatchmakingOpponent
            {
                PlayerId = 0,
                RawCastleData = castleData.text,
                ServerPowerScore = powerScore,
                OpponentTheme = IslandThemeExtensions.GetRandomTheme(IslandTheme.None),
                OpponentAvatar = (AvatarType)UnityEngine.Random.Range(0, Enum.GetNames(typeof(AvatarType)).Length),
                OpponentName = StateManager.Instance.ConfigurationPreset.PlayFabConfiguration.NameGenerator.GetRandomName(),
                OpponentLevel = 1 + Mathf.CeilToInt(UnityEngine.Random.Range(.9f, 1.1f) * (powerScore / 50f)),
                OpponentType = BattleOpponentType.Bot,
                OpponentIdentifier = castleData.name
            };
        }

        /// <summary>
        /// Wraps the local player's own matchmaking payload as a PvP opponent, using the same
        /// fields that are sent to the server.
        /// </summary>
        public MatchmakingOpponent PlayerToOpponent()
        {
            PlayerCastleDTO cDTO = ConstructMatchmakingDTO();

            return new MatchmakingOpponent
            {
                PlayerId = cDTO.player.player_id,
                RawCastleData = cDTO.castle.json_data,
                ServerPowerScore = cDTO.castle.power_score,
                OpponentTheme = (IslandTheme)cDTO.player.theme_id,
                OpponentAvatar = (AvatarType)cDTO.player.avatar_id,
                OpponentName = cDTO.player.display_name,
                OpponentLevel = cDTO.player.level,
                OpponentType = BattleOpponentType.PvP,
                OpponentIdentifier = cDTO.player.player_identifier
            };
        }

        /// <summary>
        /// Tutorial opponents are bots built from indexed tutorial castle assets, so they never
        /// touch the network or the cache.
        /// </summary>
        public MatchmakingOpponent GetTutorialOpponent(int index)
        {
            TextAsset castle = CastleSaveLoader.Instance.CastleTextAssets.GetTutorialCastle(index);
            int closeCastlePowerScore = CastleSaveLoader.Instance.GetPowerScore(castle);
            
            return GetMatchmakingOpponent(castle, closeCastlePowerScore);
        }
        
        /// <summary>
        /// Empties the cache, so Connected becomes false and the next GetOpponent falls back to a
        /// bot and triggers a fetch.
        /// </summary>
        public void ForgetOpponents()
        {
            _cachedOpponents.Clear();
        }
        
        #region backend
        /// <summary>
        /// Uploads the current castle and player profile. The optional callback receives only the
        /// success flag, and the response body is discarded.
        /// </summary>
        public void StorePlayerCastleData(Action<bool> callback = null)
        {
            PlayerCastleDTO playerCastleDTO = ConstructMatchmakingDTO();
            string jsonDTO = JsonConvert.SerializeObject(playerCastleDTO);
            string url = _config.CastleSaveURL;
            Action<bool, string> requestCallback = (success, response) =>
            {
                callback?.Invoke(success);
            };
            SendRequest(url, jsonDTO, "POST", requestCallback);
        }

        /// <summary>
        /// Refreshes the opponent cache. A call made while a refresh is running returns at once and
        /// never invokes its callback.
        /// </summary>
        public void FetchOpponents(Action<bool> callback = null)
        {
            if (FetchingOpponents) 
                return;
            FetchingOpponents = true;
            FetchOpponents((success, opponents) =>
            {
                if (success)
                {
                    // On failure the old cache is kept, so earlier opponents stay available.
                    _cachedOpponents = opponents;
                    print($"Got {opponents.Count} opponents");
                }
                // The flag is cleared before the callback runs, so the callback itself may start
                // another refresh.
                FetchingOpponents = false;
                callback?.Invoke(success);
            });
        }
        
        /// <summary>
        /// Posts the player payload so the server can choose opponents, then validates and maps
        /// each returned opponent. Any exception while parsing or mapping turns the whole result
        /// into a failure with a null list.
        /// </summary>
        private void FetchOpponents(Action<bool, List<MatchmakingOpponent>> callback)
        {
            PlayerCastleDTO castleDTO = ConstructMatchmakingDTO();
            string jsonDTO = JsonConvert.SerializeObject(castleDTO);

            string url = _config.CastleOpponentsURL;
            Action<bool, string> requestCallback = (success, response) =>
            {
                if (success)
                {
                    // Handle success
                    List<MatchmakingOpponent> opponents;
                    try
                    {
                        MatchmakingResponseDTO matchResponseDTO = JsonConvert.DeserializeObject<MatchmakingResponseDTO>(response);
                        // Theme ids are accepted from 0 up to the count of theme names minus two,
                        // so with N names only 0..N−2 pass; avatar ids may go up to N−1.
                        int maxThemeId = Enum.GetNames(typeof(IslandTheme)).Length - 2;
                        int maxAvatarId = Enum.GetNames(typeof(AvatarType)).Length - 1;
                        opponents =
                            matchResponseDTO.opponents.Select(opponent =>
                            {
                                // An out-of-range id is reset to 0 rather than dropping the
                                // opponent, so the enum casts below always land on an index from
                                // the accepted range.
                                if (opponent.Player.theme_id < 0 || opponent.Player.theme_id > maxThemeId)
                                {
                                    opponent.Player.theme_id = 0;
                                }

                                if (opponent.Player.avatar_id < 0 || opponent.Player.avatar_id > maxAvatarId)
                                {
                                    opponent.Player.avatar_id = 0;
                                }

                                // Generated default names and the placeholder "Unknown Ruler" are
                                // replaced by the numeric id; for example, player_id 42 becomes
                                // "Player 42".
                                if (IsDefaultName(opponent.Player.display_name) || opponent.Player.display_name == "Unknown Ruler")
                                {
                                    opponent.Player.display_name = $"Player {opponent.Player.player_id}";
                                }

                                return new MatchmakingOpponent
                                {
                                    PlayerId = opponent.Player.player_id,
                                    PlayerPlayFabId = opponent.Player.player_identifier,
                                    RawCastleData = opponent.Castle.json_data,
                                    ServerPowerScore = opponent.Castle.power_score,
                                    OpponentTheme = (IslandTheme)opponent.Player.theme_id,
                                    OpponentAvatar = (AvatarType)opponent.Player.avatar_id,
                                    OpponentLevel = opponent.Player.level,
                                    OpponentName = opponent.Player.display_name,
                                    OpponentType = BattleOpponentType.PvP
                                };
                            }).ToList();
                    }
                    catch (Exception e)
                    {
                        // The exception message is only logged; the caller sees a plain false with
                        // a null list.
                        Debug.Log($"Unable to parse opponents response: {e.Message}");
                        callback.Invoke(false, null);
                        return;
                    }
                    callback.Invoke(true, opponents);
                }
                else
                {
                    // Handle failure
                    callback.Invoke(false, null);
                }
            };
            SendRequest(url, jsonDTO, "POST", requestCallback);
        }

        /// <summary>
        /// Requests the leaderboard page around the given power score and applies the same theme,
        /// avatar and name clean-up as opponent fetching. Unlike that path, there is no try/catch
        /// here, so malformed JSON throws inside the callback.
        /// </summary>
        public void FetchLeaderboardData(int powerScore, Action<bool, LeaderboardResponse> callback)
        {
            LeaderboardDTO leaderboardDTO = new LeaderboardDTO
            {
                powerScore = powerScore
            };
            string jsonDTO = JsonConvert.SerializeObject(leaderboardDTO);

            var url = _config.LeaderboardURL;
            
            int maxThemeId = Enum.GetNames(typeof(IslandTheme)).Length - 2;
            int maxAvatarId = Enum.GetNames(typeof(AvatarType)).Length - 1;
            Action<bool, string> requestCallback = (success, response) =>
            {
                if (success)
                {
                    LeaderboardResponseDTO leaderboardResponseDTO = JsonConvert.DeserializeObject<LeaderboardResponseDTO>(response);
                    // Both the entries and the score range must be present; if either is missing,
                    // the call falls through to the failure callback below.
                    if (leaderboardResponseDTO.leaderboardData != null && leaderboardResponseDTO.powerScoreRange != null)
                    {
                        // Handle success
                        callback.Invoke(true, new LeaderboardResponse()
                        {
                            LeaderboardEntrys = leaderboardResponseDTO.leaderboardData.Select(entry =>
                            {
                                if (entry.player.theme_id < 0 || entry.player.theme_id > maxThemeId)
                                {
                                    entry.player.theme_id = 0;
                                }

                                if (entry.player.avatar_id < 0 || entry.player.avatar_id > maxAvatarId)
                                {
                                    entry.player.avatar_id = 0;
                                }

                                if (IsDefaultName(entry.player.display_name) || entry.player.display_name == "Unknown Ruler")
                                {
                                    entry.player.display_name = $"Player {entry.player.player_id}";
                                }

                                return new LeaderboardEntryData
                                {
                                    PlayerID = entry.player.player_id,
                                    ThemeId = entry.player.theme_id,
                                    AvatarId = entry.player.avatar_id,
                                    ThirdPartyID = entry.player.player_identifier,
                                    UserType = entry.player.user_type,
                                    Name = entry.player.display_name,
                                    Level = entry.player.level,
                                    CastleHash = entry.player_castle_hash_md5,
                                    PowerScore = entry.player_power_score,
                                    Winstreak = entry.win_streak
                                };
                            }).ToList(),
                            PowerScoreRange = new PowerScoreRange()
                            {
                                Min = leaderboardResponseDTO.powerScoreRange.min,
                                Max = leaderboardResponseDTO.powerScoreRange.max
                            },
                            Week = leaderboardResponseDTO.week
                        });
                        // The return keeps the shared failure call below from firing after a
                        // success.
                        return;
                    }
                }

                // Handle failure
                callback.Invoke(false, null);
            };
            SendRequest(url, jsonDTO, "POST", requestCallback);
        }

        /// <summary>
        /// Looks up a single opponent by player identifier and stores it in CachedOpponent. The
        /// callback reports true only when a non-null opponent was received.
        /// </summary>
        public void GetOpponent(string id, Action<bool> callback = null)
        {
            // Cleared first so that a failed or pending lookup never leaves the previous opponent
            // in place.
            CachedOpponent = null;
            GetOpponent(id, (success, opponent) =>
            {
                if (success)
                {
                    CachedOpponent = opponent;
                    print("Got " + opponent.OpponentIdentifier + " ");
                }
                else
                {
                    opponent = null;
                }
                // On failure opponent is forced to null, so the flag here is false in exactly the
                // failure case.
                callback?.Invoke(opponent != null);
            });
        }
        
        /// <summary>
        /// Sends a payload that carries only the player identifier, then maps the returned opponent
        /// with the same range and name clean-up used for batch fetches.
        /// </summary>
        private void GetOpponent(string id, Action<bool, MatchmakingOpponent> callback)
        {
            OpponentDTO castleDTO = new OpponentDTO()
            {
                player = new PlayerDTO
                    {
                        player_identifier = id
                    }
            };
            string jsonDTO = JsonConvert.SerializeObject(castleDTO);

            string url = _config.CastleOpponentURL;
            Action<bool, string> requestCallback = (success, response) =>
            {
                if (success)
                {
                    OpponentResponseDTO opponentResponseDTO = JsonConvert.DeserializeObject<OpponentResponseDTO>(response);
                    // An empty or "null" body deserializes to null and is treated as a failure
                    // rather than dereferenced.
                    if (opponentResponseDTO == null)
                    {
                        callback.Invoke(false, null);
                        return;
                    }
                    MatchmakingOpponentDTO opponent = opponentResponseDTO.opponent;
                    int maxThemeId = Enum.GetNames(typeof(IslandTheme)).Length - 2;
                    int maxAvatarId = Enum.GetNames(typeof(AvatarType)).Length - 1;

                    if (opponent.Player.theme_id < 0 || opponent.Player.theme_id > maxThemeId)
                    {
                        opponent.Player.theme_id = 0;
                    }

                    if (opponent.Player.avatar_id < 0 || opponent.Player.avatar_id > maxAvatarId)
                    {
                        opponent.Player.avatar_id = 0;
                    }

                    if (IsDefaultName(opponent.Player.display_name) || opponent.Player.display_name == "Unknown Ruler")
                    {
                        opponent.Player.display_name = $"Player {opponent.Player.player_id}";
                    }

                    callback.Invoke(true, new MatchmakingOpponent
                    {
                        PlayerId = opponent.Player.player_id,
                        PlayerPlayFabId = opponent.Player.player_identifier,
                        RawCastleData = opponent.Castle.json_data,
                        ServerPowerScore = opponent.Castle.power_score,
                        OpponentTheme = (IslandTheme)opponent.Player.theme_id,
                        OpponentAvatar = (AvatarType)opponent.Player.avatar_id,
                        OpponentLevel = opponent.Player.level,
                        OpponentName = opponent.Player.display_name,
                        OpponentType = BattleOpponentType.PvP
                    });
                }
                else
                {
                    // Handle failure
                    callback.Invoke(false, null);
                }
            };
            SendRequest(url, jsonDTO, "POST", requestCallback);
        }

        /// <summary>
        /// Fetches stored castle JSON by its hash, together with the stored and current power
        /// scores.
        /// </summary>
        public void GetCastleData(string castleHash,
            Action<bool, CastleEntryDTO> callback)
        {
            CastleDataDTO castleDataDTO = new CastleDataDTO
            {
                castleHash = castleHash
            };
            string jsonDTO = JsonConvert.SerializeObject(castleDataDTO);

            string url = _config.GetCastleDataURL;
            
            Action<bool, string> requestCallback = (success, response) =>
            {
                if (success)
                {
                    CastleDataResponseDTO castleDataResponseDTO = JsonConvert.DeserializeObject<CastleDataResponseDTO>(response);
                    callback.Invoke(true, new CastleEntryDTO
                    {
                        RawCastleData = castleDataResponseDTO.json_data,
                        StoredPowerScore = castleDataResponseDTO.stored_power_score,
                        CurrentPowerScore = castleDataResponseDTO.current_power_score
                    });
                    return;
                }

                // Handle failure
                callback.Invoke(false, null);
            };
            SendRequest(url, jsonDTO, "POST", requestCallback);
        }

        // Method to build the MatchmakingOpponent object with castle data
        public void GetOpponent(LeaderboardEntryData entry, Action<bool, MatchmakingOpponent> callback)
        {
            // Pairs a leaderboard entry's profile fields with castle JSON fetched by the entry's
            // hash. The power score comes from the entry, not from the fetched castle data.
            GetCastleData(entry.CastleHash, (success, data) =>
            {
                    if (success)
                    {
                        callback.Invoke(true, new MatchmakingOpponent
                        {
                            PlayerId = entry.PlayerID,
                            PlayerPlayFabId = entry.ThirdPartyID,
                            RawCastleData = data.RawCastleData,
                            ServerPowerScore = entry.PowerScore,
                            OpponentTheme = (IslandTheme)entry.ThemeId,
                            OpponentAvatar = (AvatarType)entry.AvatarId,
                            OpponentLevel = entry.Level,
                            OpponentName = entry.Name,
                            OpponentType = BattleOpponentType.PvP
                        });
                        return;
                    }

                    // Handle failure
                    callback.Invoke(false, null);
            });
        }


        /// <summary>
        /// Reports whether the name both starts with any generator first name and ends with any
        /// generator last name, so "first + anything + last" counts as a default name. The name
        /// must not be null once any first names exist, because StartsWith is called on it.
        /// </summary>
        public bool IsDefaultName(string name)
        {
            StateManager.Instance.ConfigurationPreset.PlayFabConfiguration.NameGenerator.GetNames(out var firstNames, out var lastNames);
            foreach (var firstname in firstNames)
            {
                // The last-name loop runs only after a prefix match, and the first full match
                // returns straight away, so the worst case is first-name count × last-name count
                // checks.
                if (name.StartsWith(firstname))
                {
                    foreach (var lastname in lastNames)
                    {
                        if (name.EndsWith(lastname))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the idle-reward summary with a GET, so no request body is sent, and exposes only
        /// the win count.
        /// </summary>
        public void FetchAFKRewards(Action<bool, AFKReward> callback)
        {
            string url = _config.GetAFKRewardsURL;
            Action<bool, string> requestCallback = (success, response) =>
            {
                if (success)
                {
                    AFKRewardDTO reward = JsonConvert.DeserializeObject<AFKRewardDTO>(response);
                    callback.Invoke(true, new AFKReward()
                    {
                        Wins = reward.wins
                    });
                    return;
                }

                // Handle failure
                callback.Invoke(false, null);
            };
            // An empty body works here because the GET coroutine never attaches a body.
            SendRequest(url, "", "GET", requestCallback);
        }
        
        
        /// <summary>
        /// Claims idle rewards with a PUT that has no body and passes the raw response string
        /// through untouched.
        /// </summary>
        public void ClaimAFKRewards(Action<bool, string> callback)
        {
            var url = _config.ClaimAFKRewardsURL;
            Action<bool, string> requestCallback = (success, response) =>
            {
                callback.Invoke(success, response);
            };
            SendRequest(url, "", "PUT", requestCallback);
        }

        /// <summary>
        /// Opens a match record by sending the opponent id and both castle JSON payloads. The
        /// callback receives the server's match_result_id, which ReportMatchResult needs later.
        /// </summary>
        public void ReportMatchStart(Action<bool, int> callback, int opponentId,
            string playerJsonData, string playerOpponentData)
        {
            string url = _config.ReportMatchResultURL;
            string jsonDTO = JsonConvert.SerializeObject(new MatchResultDTO()
            {
                match_result = new MatchResult()
                {
                    player_opponent_id = opponentId
                },
                player = new MatchmakingOpponentDTO()
                {
                    Castle = new CastleDTO()
                    {
                        json_data = playerJsonData
                    }
                },
                opponent = new MatchmakingOpponentDTO()
                {
                    Castle = new CastleDTO()
                    {
                        json_data = playerOpponentData
                    }
                }
            });

            // Start and result share one URL; the server can only tell them apart by which
            // MatchResult fields are filled.
            SendRequest(url, jsonDTO, "POST", (success, response) =>
            {
                HandleMatchResultResponse(callback, success, response);
            });
        }

        /// <summary>
        /// Closes a match record by sending its id and the result enum as an integer.
        /// </summary>
        public void ReportMatchResult(Action<bool, int> callback, int matchResultId, BattleResultState result)
        {
            string url = _config.ReportMatchResultURL;
            string jsonDTO = JsonConvert.SerializeObject(new MatchResultDTO
            {
                match_result = new MatchResult()
                {
                    match_result_id = matchResultId,
                    result = (int)result
                }
            });

            SendRequest(url, jsonDTO, "POST", (success, response) =>
            {
                HandleMatchResultResponse(callback, success, response);
            });
        }

        /// <summary>
        /// Pulls match_result_id from the response. It stays 0 when the request failed or the body
        /// deserialized to null, while the success flag is passed through unchanged.
        /// </summary>
        private void HandleMatchResultResponse(Action<bool, int> callback, bool success, string response)
        {
            int matchResultId = 0;
            if (success)
            {
                MatchResult matchResult = JsonConvert.DeserializeObject<MatchResult>(response);
                if (matchResult != null)
                {
                    matchResultId = matchResult.match_result_id;
                }
            }

            callback.Invoke(success, matchResultId);
        }

        /// <summary>
        /// Reads every server-side timer, parsing dates as UTC.
        /// </summary>
        public void FetchPlayerTimers(Action<bool, PlayerTimersDTO> callback)
        {
            string url = _config.PlayerTimersURL;
            
            Action<bool, string> requestCallback = (success, response) =>
            {
                if (success)
                {
                    PlayerTimersDTO timers = JsonConvert.DeserializeObject<PlayerTimersDTO>(response, _timerSerializerSettings);
                    callback.Invoke(true, timers);
                    return;
                }

                // Handle failure
                callback.Invoke(false, null);
            };
            SendRequest(url, "", "GET", requestCallback);
        }

        /// <summary>
        /// Starts the given timer on the server by posting its enum value with the current time;
        /// the server's updated timer set is returned.
        /// </summary>
        public void SetPlayerTimer(PlayerServerTimers timerId, Action<bool, PlayerTimersDTO> callback)
        {
            string url = _config.PlayerTimersURL;
            
            Action<bool, string> requestCallback = (success, response) =>
            {
                if (success)
                {
                    PlayerTimersDTO timers = JsonConvert.DeserializeObject<PlayerTimersDTO>(response);
                    callback.Invoke(true, timers);
                    return;
                }

                // Handle failure
                callback.Invoke(false, null);
            };
            // DateTime.UtcNow has UTC kind, so Json.NET writes it with a UTC marker and the server
            // gets an unambiguous instant.
            ServerTimerDTO postBody = new ServerTimerDTO
            {
                Key = (int)timerId,
                Value = DateTime.UtcNow
            };
            string jsonDTO = JsonConvert.SerializeObject(postBody);
            SendRequest(url, jsonDTO, "POST", requestCallback);
        }

        /// <summary>
        /// Reads the player's server profile. The integer ids are cast straight into the theme and
        /// avatar enums, without the range checks applied to opponents.
        /// </summary>
        public void FetchPlayerData(Action<bool, ServerPlayerData> callback)
        {
            string url = _config.PlayerURL;
            
            Action<bool, string> requestCallback = (success, response) =>
            {
                if (success)
                {
                    PlayerDTO playerData = JsonConvert.DeserializeObject<PlayerDTO>(response, _timerSerializerSettings);
                    // An empty or "null" body deserializes to null, which is reported as a
                    // failure.
                    if (playerData == null) 
                    {
                        callback.Invoke(false, null);
                        return;
                    }
                    callback.Invoke(true, new ServerPlayerData
                    {
                        PlayerId = playerData.player_id,
                        PlayerIdentifier = playerData.player_identifier,
                        ThemeId = (IslandTheme)playerData.theme_id,
                        AvatarId = (AvatarType)playerData.avatar_id,
                        DisplayName = playerData.display_name,
                        Level = playerData.level,
                        UserType = playerData.user_type
                    });
                    return;
                }

                // Handle failure
                callback.Invoke(false, null);
            };
            SendRequest(url, "", "GET", requestCallback);
        }
        
        /// <summary>
        /// The single entry point for every backend call. It routes to PlayFab CloudScript when the
        /// configuration says so, and otherwise runs a UnityWebRequest coroutine on this
        /// MonoBehaviour.
        /// </summary>
        private void SendRequest(string url, string body, string method, Action<bool, string> callback)
        {
            if (_config.UsePlayFabBackend)
            {
                SendPlayFabRequest(url, body, method, callback);
                return;
            }
            // Only "POST", "PUT" and "GET" are mapped to a coroutine; any other method string
            // yields null.
            var routine = method switch
            {
                "POST" => SendPOSTRequest(url, body, callback),
                "PUT" => SendPUTRequest(url, body, callback),
                "GET" => SendGETRequest(url, callback),
                _ => null
            };
            
            // The coroutine belongs to this component, so it stops if the component is disabled or
            // destroyed, and the callback is then never invoked.
            StartCoroutine(routine);
        }

        /// <summary>
        /// Sends the endpoint, body and method to a CloudScript function and unwraps its
        /// "httpResponse" envelope. Success requires a logged-in PlayFab session, a successful
        /// call, a parsable envelope and a status code below 400.
        /// </summary>
        private void SendPlayFabRequest(string url, string body, string method, Action<bool, string> callback)
        {
            CloudScriptCall call = new CloudScriptCall();
            call.Endpoint = url;
            call.Body = body;
            call.Method = method;
            
            // Without a PlayFab login the request is never sent, and the caller gets a failure
            // with an empty string.
            if (!PlayFabManager.Instance.IsLoggedIn)
            {
                callback?.Invoke(false, "");
                return;
            }

            PlayFabManager.Instance.ExecuteCloudScript(call, response =>
            {
                object functionResult;
                // The cast fails when FunctionResult is not a JSON object, and a null Data or
                // FunctionResult fails as well; every such case ends as a failure.
                try
                {
                    ((PlayFab.Json.JsonObject)response.Data.FunctionResult).TryGetValue("httpResponse", out functionResult);
                }
                catch
                {
                    callback?.Invoke(false, "");
                    return;
                }

                // A missing "httpResponse" key and a failed CloudScript call are handled the same
                // way, except that the Error value is logged.
                if (functionResult == null || !response.Success)
                {
                    Debug.LogError($"CloudScript request failed (response.Success: {response.Success}), error: {response.Error}");
                    callback?.Invoke(false, "");
                    return;
                }
                CloudScriptResponse cloudScriptResponse;
                try
                {
                    cloudScriptResponse = JsonConvert.DeserializeObject<CloudScriptResponse>(functionResult.ToString());
                }
                catch
                {
                    Debug.Log($"Unable to parse backend {method} {url} response. Content: {functionResult}");
                    callback.Invoke(false, "");
                    return;
                }
                if (cloudScriptResponse == null)
                {
                    Debug.Log($"Backend {method} {url} response is null. Content: {functionResult}");
                    callback.Invoke(false, "");
                    return;
                }
                // 5xx is logged as an error and 4xx as plain information, but both fail. Any lower
                // code succeeds on this route, so 201 counts as success here while the direct HTTP
                // route needs exactly 200.
                if (cloudScriptResponse.status_code >= 500)
                {
                    Debug.LogError($"Backend {method} {url} response HTTP {cloudScriptResponse.status_code}: {cloudScriptResponse.message}");
                    callback?.Invoke(false, "");
                    return;
                }
                else if (cloudScriptResponse.status_code >= 400)
                {
                    Debug.Log($"Backend {method} {url} response HTTP {cloudScriptResponse.status_code}: {cloudScriptResponse.message}");
                    callback?.Invoke(false, "");
                    return;
                }

                // Only the envelope's data string reaches the endpoint callbacks; status_code and
                // message stay here.
                callback?.Invoke(true, cloudScriptResponse.data);
            });
        }
        
        /// <summary>
        /// Posts the body as UTF-8 JSON and polls once per frame until the request finishes. The
        /// using block disposes the request only after HandleBackendResponse and its callback have
        /// run.
        /// </summary>
        private IEnumerator SendPOSTRequest(string url, string body, Action<bool, string> callback)
        {
            using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
            {
                // Even an empty body gets an upload handler, so a POST always carries a body,
                // possibly zero bytes long.
                byte[] jsonBytes = System.Text.Encoding.UTF8.GetBytes(body);
                request.uploadHandler = new UploadHandlerRaw(jsonBytes);
                request.downloadHandler = new DownloadHandlerBuffer();
                SetHeaders(request);
                // Unity's timeout is in seconds, so a request still running after 5 seconds ends
                // as an error and still goes through HandleBackendResponse.
                request.timeout = REQUEST_TIMEOUT;
                // Send request and wait for response
                request.SendWebRequest();
                // Polling isDone each frame ensures the handler runs only once the response, or
                // the error, is complete.
                while (!request.isDone)
                {
                    yield return null;
                }

                HandleBackendResponse(request, callback);
            }
        }

        /// <summary>
        /// UnityWebRequest.Get supplies its own download handler, so only the headers and timeout
        /// need setting.
        /// </summary>
        private IEnumerator SendGETRequest(string url, Action<bool, string> callback)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                SetHeaders(request);
                request.timeout = REQUEST_TIMEOUT;
                // Send request and wait for response
                request.SendWebRequest();
                while (!request.isDone)
                {
                    yield return null;
                }
                HandleBackendResponse(request, callback);
            }
        }

        /// <summary>
        /// Same flow as POST, except that an upload handler is attached only when there is a body,
        /// so ClaimAFKRewards sends a PUT without one.
        /// </summary>
        private IEnumerator SendPUTRequest(string url, string body, Action<bool, string> callback)
        {
            using (UnityWebRequest request = new UnityWebRequest(url, "PUT"))
            {
                // Skipping the handler for an empty string avoids uploading a zero-length body.
                if (!string.IsNullOrEmpty(body))
                {
                    byte[] jsonBytes = System.Text.Encoding.UTF8.GetBytes(body);
                    request.uploadHandler = new UploadHandlerRaw(jsonBytes);
                }

                request.downloadHandler = new DownloadHandlerBuffer();
                SetHeaders(request);
                request.timeout = REQUEST_TIMEOUT;
                // Send request and wait for response
                request.SendWebRequest();
                while (!request.isDone)
                {
                    yield return null;
                }

                HandleBackendResponse(request, callback);
            }
        }

        /// <summary>
        /// Every direct request identifies the game, its matchmaking version and the PlayFab
        /// player. Content-Type is set even for GET, which sends no body.
        /// </summary>
        private void SetHeaders(UnityWebRequest request)
        {
            string appVersion = MatchMakingVersion;
            // The "D" format writes the game GUID as 32 hex digits in hyphen-separated groups.
            request.SetRequestHeader("X-Game-ID", _config.gameID.ToString("D"));
            request.SetRequestHeader("X-Game-Version", appVersion);
            request.SetRequestHeader("X-Player-Identifier", PlayFabManager.Instance.PlayFabId);
            request.SetRequestHeader("Accept", "application/json");
            request.SetRequestHeader("Content-Type", "application/json");
        }

        /// <summary>
        /// Unwraps the backend envelope from the body. A transport or HTTP error is only logged,
        /// because the body may still hold an envelope with its own status code.
        /// </summary>
        private void HandleBackendResponse(UnityWebRequest request, Action<bool, string> callback)
        {
            // A timeout or network failure usually leaves the body empty or "null"; the parse or
            // null check below then reports the failure.
            if (request.isHttpError || request.isNetworkError)
            {
                Debug.Log(request.error);
            }

            CloudScriptResponse cloudScriptResponse;
            try
            {
                // Invalid JSON throws here and becomes a failure with an empty string.
                cloudScriptResponse = JsonConvert.DeserializeObject<CloudScriptResponse>(request.downloadHandler.text);
            }
            catch
            {
                Debug.Log("Unable to parse backend response" + $" Content: {request.downloadHandler.text}");
                callback.Invoke(false, "");
                return;
            }

            if (cloudScriptResponse == null)
            {
                Debug.Log("Backend response is null" + $" Content: {request.downloadHandler.text}");
                callback.Invoke(false, "");
                return;
            }

            if (cloudScriptResponse.status_code >= 500)
            {
                Debug.LogWarning($"Backend response HTTP {cloudScriptResponse.status_code}: {cloudScriptResponse.message}");
            }
            else if (cloudScriptResponse.status_code >= 400)
            {
                Debug.Log($"Backend response HTTP {cloudScriptResponse.status_code}: {cloudScriptResponse.message}");
            }

            // Only status_code 200 counts as success; 201 or 204 fail. Unlike the PlayFab route,
            // the envelope's data is passed along even on failure.
            callback.Invoke(cloudScriptResponse.status_code == 200, cloudScriptResponse.data);
        }
        #endregion

        /// <summary>
        /// Builds the payload that describes the local player to the server: the current
        /// blueprint's castle as JSON, the win streak and the profile fields. The saved castles and
        /// player data must already be loaded, and the blueprint index must exist in the castle
        /// list.
        /// </summary>
        private PlayerCastleDTO ConstructMatchmakingDTO()
        {
            // The castle is nested as a JSON string inside the outer payload, so it is serialized
            // twice and the server receives it as escaped text.
            string castleData = JsonConvert.SerializeObject(
                SaveLoadManager.Instance.CurrentPlayerCastles.PlayerCastlesData[
                    PlayerManager.Instance.PlayerData.CurrentCastleBlueprint], _matchmakingDTOSerializerSettings);

            // user_type is 1 for developer accounts and 0 otherwise, which lets the server tell
            // the two apart.
            PlayerCastleDTO playerCastleDTO = new PlayerCastleDTO
            {
                castle = new CastleDTO
                {
                    json_data = castleData,
                    win_streak = PlayerManager.Instance.PlayerData.WinStreak
                },
                player = new PlayerDTO
                {
                    player_identifier = PlayFabManager.Instance.PlayFabId,
                    avatar_id = (int)PlayerManager.Instance.PlayerData.CurrentAvatarType,
                    theme_id = (int)PlayerManager.Instance.PlayerData.CurrentIslandTheme,
                    display_name = PlayerManager.Instance.PlayerData.PlayerName,
                    user_type = PlayerManager.Instance.PlayerData.IsDeveloper ? 1 : 0,
                    level = PlayerManager.Instance.PlayerData.PlayerLevel,
                }
            };
            return playerCastleDTO;
        }
    }
}

using System;
using UnityEngine;

/// <summary>
/// Where the matchmaking backend lives: the endpoint URLs MatchmakingManager calls, whether they are reached
/// through PlayFab CloudScript (UsePlayFabBackend) or directly over HTTP, and the game id sent with direct calls.
/// </summary>
[CreateAssetMenu]
public class ServerConfiguration : ScriptableObject
{
    public bool UsePlayFabBackend = true;

    [Tooltip("Game id sent as X-Game-ID with direct HTTP calls (a GUID string).")]
    public string GameId;

    public string PlayerURL;
    public string PlayerTimersURL;
    public string CastleSaveURL;
    public string CastleOpponentsURL;
    public string CastleOpponentURL;
    public string GetCastleDataURL;
    public string LeaderboardURL;
    public string GetAFKRewardsURL;
    public string ClaimAFKRewardsURL;
    public string ReportMatchResultURL;

    public Guid gameID => Guid.TryParse(GameId, out Guid id) ? id : Guid.Empty;
}

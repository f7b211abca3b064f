using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SiegeCastles.Host
{
    /// <summary>
    /// The host's view of a battle, printed to the log (the game itself logs none of it): the battle states, each shot
    /// (a projectile the game adds to a castle's flying projectiles), each room's loss of hit points, destroyed rooms,
    /// lost weapons and the result. It only reads the game's state.
    /// </summary>
    public class BattleLog : MonoBehaviour
    {
        private readonly HashSet<Projectile> _shots = new HashSet<Projectile>();
        private readonly Dictionary<BaseTrooper, UnitState> _troops = new Dictionary<BaseTrooper, UnitState>();
        private readonly Dictionary<CastleRoomBase, (float HP, string Name)> _rooms = new Dictionary<CastleRoomBase, (float HP, string Name)>();
        private readonly Dictionary<Castle, int> _weapons = new Dictionary<Castle, int>();
        private BattleState _battleState = BattleState.Countdown;
        private BattleResultState _result = BattleResultState.NotDefined;
        private bool _shown;
        private float _wind;
        private int[] _progress;

        /// <summary>The battle end screen's result and win streak texts, if shown, and what the battle gave the player.</summary>
        private void LogBattleEndScreen()
        {
            if (_shown)
            {
                return;
            }
            _shown = true;
            GameObject end = GameObject.Find("BattleEndCanvas");
            foreach (string name in new[] { "BattleResultText", "WinStreakText" })
            {
                Transform text = end != null ? end.transform.Find(name) ?? end.transform.Find("RewardContent/" + name) : null;
                if (text != null && text.gameObject.activeInHierarchy)
                {
                    Debug.Log($"[battle] {name}: {text.GetComponent<TMPro.TextMeshProUGUI>().text}");
                }
            }
            int[] now = Progress();
            Debug.Log($"[battle] rewards: chest points {now[0]} (+{now[0] - _progress[0]}), experience {now[1]} (+{now[1] - _progress[1]}), " +
                      $"gold {now[2]} (+{now[2] - _progress[2]}), gems {now[3]} (+{now[3] - _progress[3]}); win streak {now[4]}, matches played {now[5]}");
        }

        private static int[] Progress()
        {
            PlayerResourceData resources = PlayerManager.Instance.PlayerResourceData;
            return new[]
            {
                resources.ChestPoints, resources.Experience, resources.Gold, resources.Gems,
                PlayerManager.Instance.PlayerData.WinStreak, SaveLoadManager.Instance.CurrentPlayerData.MatchesPlayed,
            };
        }

        private static string Side(BattleManagerBase battle, Castle castle) => castle == battle.Castles[0] ? "A" : "B";

        private void LateUpdate()
        {
            BattleManagerBase battle = BattleManagerBase.Instance;
            if (battle == null || battle.Castles[0] == null || battle.Castles[1] == null)
            {
                return;
            }
            if (battle.BattleState != _battleState)
            {
                _battleState = battle.BattleState;
                if (_battleState == BattleState.OnBattle)
                {
                    _progress = Progress();
                    var opponent = (MatchmakingOpponent)GameHost.Get(battle, "_opponent");
                    if (opponent != null)
                    {
                        Debug.Log($"[battle] opponent {opponent.OpponentName} ({opponent.OpponentType}, level {opponent.OpponentLevel}, server power score {opponent.ServerPowerScore}, {opponent.OpponentTheme} island)");
                    }
                    foreach (Castle castle in battle.Castles)
                    {
                        Debug.Log($"[battle] castle {Side(battle, castle)}: {castle.Rooms.Count(room => room != null)} rooms, {castle.RemainingWeapons} weapons, power score {castle.GetPowerScore()}, throne {(castle.ThroneRoom.Destroyed ? "lost" : "standing")}");
                    }
                }
                Debug.Log($"[battle] {_battleState}");
            }
            if (battle.WindPower != _wind)
            {
                _wind = battle.WindPower;
                Debug.Log($"[battle] wind {_wind:+0.00;-0.00}");
            }
            if (battle.BattleResultState != _result)
            {
                _result = battle.BattleResultState;
                Debug.Log($"[battle] result {_result}");
            }
            if (_battleState == BattleState.BattleOver || _battleState == BattleState.BattleOverExit)
            {
                LogBattleEndScreen();
                return;
            }
            _shown = false;
            if (_battleState != BattleState.OnBattle && _battleState != BattleState.BeginBattleOver)
            {
                return;
            }
            foreach (Castle castle in battle.Castles)
            {
                string side = Side(battle, castle);
                foreach (Projectile shot in castle.FlyingCatapultProjectiles.Concat(castle.FlyingBallistaProjectiles)
                             .Concat(castle.FlyingCannonProjectiles).Concat(castle.FlyingTrebuchetProjectiles))
                {
                    if (shot != null && _shots.Add(shot))
                    {
                        Debug.Log($"[battle] {side} fires {shot.name} from x={shot.transform.position.x:0.0}");
                    }
                }
                foreach (BaseTrooper troop in castle.AttackingTrooper.ToArray())
                {
                    if (troop == null)
                    {
                        continue;
                    }
                    if (!_troops.TryGetValue(troop, out UnitState state))
                    {
                        Debug.Log($"[battle] {side} sends {troop.name.Replace("(Clone)", "")} ({troop.UnitHP:0} HP)");
                    }
                    else if (state != troop.UnitState)
                    {
                        Debug.Log($"[battle] {side} {troop.name.Replace("(Clone)", "")} {troop.UnitState} at x={troop.transform.position.x:0.0} ({troop.UnitHP:0} HP)");
                    }
                    _troops[troop] = troop.UnitState;
                }
                // A destroyed room leaves Castle.Rooms, its RoomData cleared, in the frame it is destroyed (DestroyRoomInBattle):
                // the rooms seen before and no longer there are logged destroyed under the name they had, and forgotten.
                foreach (CastleRoomBase room in castle.Rooms.Concat(_rooms.Keys.Where(known => known != null && known.Castle == castle)).Distinct().ToArray())
                {
                    if (room == null || room.RoomData == null)
                    {
                        continue;
                    }
                    float hp = room.RoomHP;
                    bool destroyed = !castle.Rooms.Contains(room);
                    if (_rooms.TryGetValue(room, out (float HP, string Name) before) && (before.HP - hp >= 1f || destroyed))
                    {
                        Debug.Log($"[battle] {side} {before.Name} HP {before.HP:0} -> {hp:0}{(destroyed ? " destroyed" : "")}");
                    }
                    if (destroyed)
                    {
                        _rooms.Remove(room);
                    }
                    else if (before.Name == null || before.HP - hp >= 1f)
                    {
                        string what = room.RoomData.RoomInterior == RoomInterior.KingsRoom ? "throne room" : room.RoomData.RoomBlockType.ToString();
                        _rooms[room] = (hp, $"{what} ({room.RoomData.Y},{room.RoomData.X})");
                    }
                }
                if (_weapons.TryGetValue(castle, out int weapons) && castle.RemainingWeapons < weapons)
                {
                    Debug.Log($"[battle] {side} lost a weapon, {castle.RemainingWeapons} left");
                }
                _weapons[castle] = castle.RemainingWeapons;
            }
        }
    }
}

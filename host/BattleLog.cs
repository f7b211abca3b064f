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
        private readonly HashSet<InteriorBase> _acting = new HashSet<InteriorBase>();      // shields up, black holes open, phantom rooms
        private readonly HashSet<Projectile> _passed = new HashSet<Projectile>();           // through a no-clip room
        private readonly Dictionary<Projectile, bool> _bursts = new Dictionary<Projectile, bool>();  // element shots: burst yet
        private readonly Dictionary<ArcherProjectile, string> _arrows = new Dictionary<ArcherProjectile, string>();  // by archer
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

        /// <summary>
        /// What the castle's special rooms and archers do: a no-clip room turned phantom and the enemy projectiles passing
        /// through it, a shield going up, a black hole opening, a star caller's meteors, an element's projectile bursting, an
        /// archer's arrow striking.
        /// </summary>
        private void LogInteriors(BattleManagerBase battle, Castle castle, string side)
        {
            Castle enemy = battle.Castles[0] == castle ? battle.Castles[1] : battle.Castles[0];
            foreach (InteriorBase interior in castle.Interiors.Where(interior => !interior.Destroyed).ToArray())
            {
                string name = $"{side} {interior.InteriorType} ({interior.CastleRoom.RoomData.Y},{interior.CastleRoom.RoomData.X})";
                switch (interior)
                {
                    case ArcaneBubble shield when Rising(shield, (bool)GameHost.Get(shield, "_activated")):
                        Debug.Log($"[battle] {name} up at {At(shield.transform)}");
                        break;
                    case BlackHole blackHole when Rising(blackHole, blackHole.IsActivated):
                        Debug.Log($"[battle] {name} opens at {At(((Component)GameHost.Get(blackHole, "_activeEffect")).transform)}");
                        break;
                    case StarCaller _:
                        int meteors = castle.FlyingStarCallerProjectiles.Count(meteor => meteor != null && _shots.Add(meteor));
                        if (meteors > 0)
                        {
                            Debug.Log($"[battle] {name} calls {meteors} meteors");
                        }
                        break;
                    case NoClip _:
                        Collider2D walls = interior.CastleRoom.GetComponentInChildren<CastleBrick>().GetComponent<Collider2D>();
                        if (Rising(interior, walls.gameObject.layer == LayerMask.NameToLayer("WallsNoClipProjectiles")))
                        {
                            Debug.Log($"[battle] {name} makes its room phantom");
                        }
                        foreach (Projectile shot in Shots(enemy).Where(shot => shot != null && walls.bounds.Contains((Vector2)shot.transform.position) && _passed.Add(shot)))
                        {
                            Debug.Log($"[battle] {Side(battle, enemy)} {shot.name} passes through {name}");
                        }
                        break;
                }
            }
            foreach (Projectile shot in Shots(castle).Where(shot => shot != null && shot.ElementalModifier.Type != ElementType.Physical && !_bursts.ContainsKey(shot)).ToArray())
            {
                _bursts[shot] = false;
            }
            foreach (Projectile shot in _bursts.Keys.Where(shot => shot != null && !_bursts[shot] && shot.ElementalModifier.HasBeenTriggered).ToArray())
            {
                _bursts[shot] = true;
                Debug.Log($"[battle] {side} {shot.ElementalModifier.Type} {shot.name} bursts at {At(shot.transform)}");
            }
            foreach (BaseTrooper archer in castle.AttackingTrooper.Where(troop => troop != null && troop.IsArcher))
            {
                var loaded = (ArcherProjectile)GameHost.Get(archer.GetComponent<ProjectileLauncher>(), "_projectile");
                if (loaded != null)
                {
                    _arrows[loaded] = archer.name.Replace("(Clone)", "");
                }
            }
            // A launched arrow that strikes is stuck to what it hit.
            foreach (ArcherProjectile arrow in _arrows.Keys.Where(arrow => arrow != null && arrow.enabled && arrow.transform.parent != null).ToArray())
            {
                BaseTrooper troop = arrow.transform.parent.GetComponentInParent<BaseTrooper>();
                CastleRoomBase room = arrow.transform.parent.GetComponentInParent<CastleRoomBase>();
                string what = troop != null ? $"{Side(battle, troop.Castle)} {troop.name.Replace("(Clone)", "")}"
                    : room == null ? "the ground"
                    : $"{Side(battle, room.Castle)} {(room.RoomData.RoomInterior == RoomInterior.KingsRoom ? "throne room" : room.RoomData.RoomBlockType.ToString())} ({room.RoomData.Y},{room.RoomData.X})";
                Debug.Log($"[battle] {side} {_arrows[arrow]}'s arrow hits {what}");
                _arrows.Remove(arrow);
            }
        }

        /// <summary>True when the interior starts acting (now, and not the frame before).</summary>
        private bool Rising(InteriorBase interior, bool acting)
        {
            if (!acting)
            {
                _acting.Remove(interior);
                return false;
            }
            return _acting.Add(interior);
        }

        private static string At(Transform transform) => $"x={transform.position.x:0.0}, y={transform.position.y:0.0}";

        private static IEnumerable<Projectile> Shots(Castle castle) =>
            castle.FlyingCatapultProjectiles.Concat(castle.FlyingBallistaProjectiles).Concat(castle.FlyingCannonProjectiles).Concat(castle.FlyingTrebuchetProjectiles);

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
                foreach (Projectile shot in Shots(castle))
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
                LogInteriors(battle, castle, side);
                if (_weapons.TryGetValue(castle, out int weapons) && castle.RemainingWeapons < weapons)
                {
                    Debug.Log($"[battle] {side} lost a weapon, {castle.RemainingWeapons} left");
                }
                _weapons[castle] = castle.RemainingWeapons;
            }
        }
    }
}

/*
 * Runs a skirmish battle in which the human player's castle fights an AI castle. Awake registers
 * this object as the global battle manager and sets Skirmish mode. InitializeBattle sets up both
 * islands, builds the castles, records power scores, sets battle points when there is no cached
 * opponent, builds the environment and starts the countdown timer. CreateCastles loads the
 * player's blueprint into the left castle and picks the enemy castle from win streak and power
 * score. TrackEndConditions starts a single five-second resolution, during which SetBattleResult
 * lets a draw override the result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utility.AI;
using UnityUtilities;

namespace SiegeCastles
{
    public class BattleManager : BattleManagerBase, IStateManager
    {
        /// <summary>
        /// Manual combat means the human drives castle A; agent A is switched off in CreateCastles.
        /// </summary>
        protected override BattleCombatType _battleCombatType { get { return BattleCombatType.Manual; } }

        public override void Awake()
        {
            base.Awake();

            BattleManagerBase.Instance = this;
            Mode = GameMode.Skirmish;
        }

        protected override void InitializeBattle()
        {
            _leftIslandController.Initialize(CastleDirection.LeftToRight, GenericManager<PlayerManager>.Instance.CurrentThemeData.IslandTheme, Mode);
            _rightIslandController.Initialize(CastleDirection.RightToLeft, OpponentsIslandTheme, Mode);

            CreateCastles();
            StorePowerScores();

            if (GenericManager<MatchmakingManager>.Instance.CachedOpponent == null)
            {
                // Battle points are set only when matchmaking has no cached opponent.
                SetBattlePointsToBattle();
            }

            InitializeEnvironment(GenericManager<PlayerManager>.Instance.CurrentThemeData.IslandTheme, OpponentsIslandTheme);
            StartCoroutine(CountdownOverTimer(4.5f));
        }

        public override void ExitState()
        {
            base.ExitState();

            // Battle points are cleared whenever this state is left.
            _battlePointsInBattle = 0;
        }
        
         protected override void GiveRewards(BattleResultState state)
         {
             base.GiveRewards(state);
         }

        /// <summary>
        /// Left empty, so nothing happens in this mode when Countdown is called.
        /// </summary>
        public override void Countdown()
        {
        }

        protected override void CreateCastles()
        {
            GameObject castle1Game = Instantiate(_prefabList.GetFromAllPrefabs(AllPrefabs.Castle), _leftCastleSpawnPoint.transform.position, Quaternion.identity);
            Castle castle1 = castle1Game.GetComponent<Castle>();
            // Index 0 is always the player's left castle; TrackEndConditions relies on this to
            // tell defeat from victory.
            Castles[0] = castle1;
            Castles[0].ID = CastleID.CastleA;
            _humanPlayerAgent.Castle = castle1;
            GenericManager<CastleSaveLoader>.Instance.LoadCastleFromPlayerManager(GenericManager<PlayerManager>.Instance.PlayerData.CurrentCastleBlueprint, Castles[0], true);
            Castles[0].transform.parent = _leftCastleSpawnPoint.transform;
            Castles[0].SetRemainingWeapons();
            Castles[0].ShowInterior();


            GameObject castle2Game = Instantiate(_prefabList.GetFromAllPrefabs(AllPrefabs.Castle), _rightCastleSpawnPoint.transform.position, Quaternion.identity);
            Castle castle2 = castle2Game.GetComponent<Castle>();
            Castles[1] = castle2Game.GetComponent<Castle>();
            Castles[1].ID = CastleID.CastleB;
            // The enemy castle depends on castle A's power score, so castle A must be fully loaded
            // before this call.
            _castleBTextAsset = GetEnemyCastle(GenericManager<PlayerManager>.Instance.PlayerData.WinStreak, Castles[0].GetPowerScore());

            // Both AI agents get the same randomly chosen profile from the tier tied to the enemy
            // castle asset.
            AiAgentProfile botProfile = StateManager.Instance.ConfigurationPreset.BotProfileAssets.GetRandomSpecificTierAI(_castleBTextAsset);
            // AssignCastle takes the agent's own castle first and its enemy second.
            _aiPlayerAgentB.AssignCastle(castle2, castle1);
            _aiPlayerAgentB.AssignProfile(botProfile);
            _aiPlayerAgentA.AssignCastle(castle1, castle2);
            _aiPlayerAgentA.AssignProfile(botProfile);
            // Agent A is configured but disabled, leaving castle A to the human agent.
            _aiPlayerAgentA.gameObject.SetActive(false);
            _humanPlayerAgent.AssignCastle(castle1, castle2);

            CastleSaveLoader.LoadCastleFromTextAsset(_castleBTextAsset, Castles[1]);
            Castles[1].transform.parent = _rightCastleSpawnPoint.transform;
            Castles[1].SetRemainingWeapons();
            Castles[1].ShowInterior(false);

            FlipAndPositionCastles();
            // The state moves to Countdown only after both castles are loaded and positioned.
            ChangeBattleState(BattleState.Countdown);
        }

        public override void TrackEndConditions()
        {
            // Once a resolution coroutine exists, no further end checks run.
            if (_battleResultResolutionCoroutine is not null)
                return;

            foreach (Castle castle in Castles)
            {
                // Results are from the player's side: castle 0 falling means Defeat, castle 1
                // falling means Victory.
                BattleResultState result = castle == Castles[0] ? BattleResultState.Defeat : BattleResultState.Victory;
                if (castle.ThroneRoom.Destroyed)
                {
                    _battleResultResolutionCoroutine = StartCoroutine(SetBattleResult(5.0f, result));
                }
                else if (!castle.HasOffence)
                {
                    _battleResultResolutionCoroutine = StartCoroutine(SetBattleResult(5.0f, result));
                }
            }
        }

        protected override IEnumerator SetBattleResult(float time, BattleResultState resultState)
        {
            FadeBattleMusicOff();
            BattleResultState = BattleResultState.Wait;
            float timer = 0;
            // Polls GameIsDraw every frame for up to time seconds; a draw ends the wait early and
            // takes precedence.
            while (timer < time)
            {
                timer += Time.deltaTime;
                if (GameIsDraw(resultState))
                {
                    BattleResultState = BattleResultState.Draw;
                    break;
                }
                yield return null;
            }
            // The pending result is applied only if no draw replaced the Wait state.
            if(BattleResultState == BattleResultState.Wait)
            {
                BattleResultState = resultState;
            }
        }

        public void RestartBattle()
        {
            // A transition is ordered and the next state set to ToBattle, which starts a fresh
            // battle.
            GenericManager<TransitionManager>.Instance.OrderTransition(0.5f, 1.0f);
            GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.ToBattle);
        }
    }
}

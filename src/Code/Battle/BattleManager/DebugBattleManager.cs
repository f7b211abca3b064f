/*
 * A test battle manager that registers itself as the global battle instance and fills both avatar
 * panels with fixed values. It builds each castle from either the player's saved blueprint or an
 * indexed text asset. The left castle can be handed to AI agent A instead of the human agent, and
 * the right castle always goes to AI agent B. A battle ends when a castle's throne room is
 * destroyed or the castle has no offence. The result is settled after a grace period, during which
 * a draw can still be detected. Rewards and the countdown hook do nothing here.
 */
using System.Collections;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class DebugBattleManager : BattleManagerBase, IStateManager
    {
        [SerializeField] private AiAgentProfile _enemyAIProfile;
        [SerializeField] private AiAgentProfile _playerAIProfile;

        [SerializeField] private PlayerBattleAvatarController _playerAvatar;
        [SerializeField] private PlayerBattleAvatarController _opponentAvatar;

        /// <summary>
        /// When true, AI agent A plays castle A with the player profile and the human agent is
        /// disabled.
        /// </summary>
        [SerializeField] private bool _botBattle;

        /// <summary>
        /// When true, castle A loads from the player's current blueprint and _playerCastleIndex is
        /// not used.
        /// </summary>
        [Space]
        [SerializeField]
        private bool _useLocalCastleForPlayer;

        [SerializeField] private bool _useLocalCastleForOpponent;

        [SerializeField] private int _playerCastleIndex;

        [Space]
        [SerializeField]
        private int _enemyCastleIndex;

        protected override BattleCombatType _battleCombatType => BattleCombatType.Debug;

        public override void Awake()
        {
            base.Awake();
            // Assigned after base.Awake, so this object holds the static reference that other code
            // reads, such as BattleManagerBase.Instance.Castles.
            BattleManagerBase.Instance = this;
            Mode = GameMode.Skirmish;
        }

        protected override void Update()
        {
            base.Update();

            // Debug keys A and B switch each AI agent on or off during the battle.
            if (Utility.GetDebugKeyDown(KeyCode.A))
            {
                _aiPlayerAgentA.Active = !_aiPlayerAgentA.Active;
            }

            if (Utility.GetDebugKeyDown(KeyCode.B))
            {
                _aiPlayerAgentB.Active = !_aiPlayerAgentB.Active;
            }
        }

        protected override void InitializeBattle()
        {
            // The player's island is always grass here, while the opponent's island uses
            // OpponentsIslandTheme.
            IslandTheme playerIsland = IslandTheme.Grass;

            _leftIslandController.Initialize(CastleDirection.LeftToRight, playerIsland, Mode);
            _rightIslandController.Initialize(CastleDirection.RightToLeft, OpponentsIslandTheme, Mode);

            // Castles are built before the avatars and environment, and CreateCastles itself moves
            // the battle state to Countdown.
            CreateCastles();

            const int playerRating = 50;
            //DEBUG:
            const AvatarType playerAvatar = AvatarType.Halloween2;
            const string playerPlayfabId = "Change this in code";
            const int playerLevel = 50;


            _playerAvatar.UpdateContent(playerRating, KingdomDataStore.AvatarDataByType(playerAvatar),
                playerPlayfabId, playerLevel);

            const int opponentRating = 50;
            //DEBUG:
            const AvatarType opponentAvatar = AvatarType.Halloween1;
            const string opponentPlayfabId = "Change this in code";
            const int opponentLevel = 50;

            _opponentAvatar.UpdateContent(opponentRating, KingdomDataStore.AvatarDataByType(opponentAvatar),
                opponentPlayfabId, opponentLevel);

            InitializeEnvironment(playerIsland, OpponentsIslandTheme);
            StartCoroutine(CountdownOverTimer(4.5f));
        }

        public override void ExitState()
        {
            base.ExitState();
            // Clears the battle points gathered in this battle when the state is left.
            _battlePointsInBattle = 0;
        }

        /// <summary>
        /// Left empty, so a debug battle grants no rewards.
        /// </summary>
        protected override void GiveRewards(BattleResultState state)
        {
        }

        /// <summary>
        /// Left empty, so the base Countdown behaviour does not run.
        /// </summary>
        public override void Countdown()
        {
        }

        protected override void CreateCastles()
        {
            #region CASTLE A
            // Castle A spawns at the left point and fills slot 0. Its ID is what other code, such
            // as the black hole detector, uses to find the opponent.
            GameObject castleA = Instantiate(_prefabList.GetFromAllPrefabs(AllPrefabs.Castle),
                _leftCastleSpawnPoint.transform.position, Quaternion.identity);
            Castle castleAScript = castleA.GetComponent<Castle>();
            Castles[0] = castleAScript;
            Castles[0].ID = CastleID.CastleA;

            if (_useLocalCastleForPlayer)
            {
                // If both local flags are set, both castles load the same player blueprint.
                CastleSaveLoader.Instance.LoadCastleFromPlayerManager(
                    PlayerManager.Instance.PlayerData.CurrentCastleBlueprint, Castles[0], true);
            }
            else
            {
                _castleATextAsset = _castleTextAssets.GetSpecificCastle(_playerCastleIndex);
                CastleSaveLoader.LoadCastleFromTextAsset(_castleATextAsset, Castles[0]);
            }

            // Both castles are parented to their spawn points before FlipAndPositionCastles runs
            // at the end.
            Castles[0].transform.parent = _leftCastleSpawnPoint.transform;
            Castles[0].SetRemainingWeapons();
            Castles[0].ShowInterior();

            #endregion

            #region CASTLE B
            GameObject castleB = Instantiate(_prefabList.GetFromAllPrefabs(AllPrefabs.Castle),
                _rightCastleSpawnPoint.transform.position, Quaternion.identity);
            Castle castleBScript = castleB.GetComponent<Castle>();
            // castleBScript and Castles[1] come from separate GetComponent calls on the same
            // object, so both refer to the same component.
            Castles[1] = castleB.GetComponent<Castle>();
            Castles[1].ID = CastleID.CastleB;

            if (_useLocalCastleForOpponent)
            {
                CastleSaveLoader.Instance.LoadCastleFromPlayerManager(
                    PlayerManager.Instance.PlayerData.CurrentCastleBlueprint, Castles[1], true);
            }
            else
            {
                _castleBTextAsset = _castleTextAssets.GetSpecificCastle(_enemyCastleIndex);
                CastleSaveLoader.LoadCastleFromTextAsset(_castleBTextAsset, Castles[1]);
            }

            Castles[1].transform.parent = _rightCastleSpawnPoint.transform;
            Castles[1].SetRemainingWeapons();
            // Castle B passes false to ShowInterior, while castle A uses the default.
            Castles[1].ShowInterior(false);

            #endregion

            if (_botBattle)
            {
                _aiPlayerAgentA.AssignCastle(castleAScript, castleBScript);
                _aiPlayerAgentA.AssignProfile(_playerAIProfile);
                _aiPlayerAgentA.gameObject.SetActive(true);
                _humanPlayerAgent.gameObject.SetActive(false);
            }
            else
            {
                _humanPlayerAgent.AssignCastle(castleAScript, castleBScript);
                _aiPlayerAgentA.gameObject.SetActive(false);
                _humanPlayerAgent.gameObject.SetActive(true);
            }

            // AI agent B always gets castle B as its own and castle A as its target, whatever
            // _botBattle says.
            _aiPlayerAgentB.AssignCastle(castleBScript, castleAScript);
            _aiPlayerAgentB.AssignProfile(_enemyAIProfile);

            FlipAndPositionCastles();
            ChangeBattleState(BattleState.Countdown);
        }

        public override void TrackEndConditions()
        {
            // Once a result coroutine has started, no further end checks run.
            if (_battleResultResolutionCoroutine != null) return;

            foreach (Castle castle in Castles)
            {
                // An end condition on castle A (slot 0) means Lose; the same condition on castle B
                // means Win.
                BattleResultState resultState =
                    (castle == Castles[0]) ? BattleResultState.Lose : BattleResultState.Win;

                const float leniencyPeriod = 3f;
                if (castle.ThroneRoom.Destroyed)
                {
                    _battleResultResolutionCoroutine = StartCoroutine(SetBattleResult(leniencyPeriod, resultState));
                }
                else if (!castle.HasOffence)
                {
                    _battleResultResolutionCoroutine = StartCoroutine(SetBattleResult(leniencyPeriod, resultState));
                }
            }
        }

        protected override IEnumerator SetBattleResult(float time, BattleResultState resultState)
        {
            FadeBattleMusicOff();
            
            // Wait marks the pending result while the grace period runs.
            BattleResultState = BattleResultState.Wait;
            float timer = 0f;

            while (timer < time)
            {
                timer += Time.deltaTime;
                // Checked every frame, so a draw found within the period overrides the pending
                // result.
                if (GameIsDraw(resultState))
                {
                    BattleResultState = BattleResultState.Draw;
                    break;
                }

                yield return null;
            }

            // The queued result is applied only if no draw replaced Wait. For example, if the
            // throne is destroyed and no draw appears within 3 seconds, the result becomes Lose.
            if (BattleResultState == BattleResultState.Wait)
            {
                BattleResultState = resultState;
            }
        }

        public void RestartBattle()
        {
            print("RestartBattle");
            // Orders a screen transition, then requests the debug battle state again so the battle
            // is set up afresh.
            TransitionManager.Instance.OrderTransition(0.5f, 1);
            StateManager.Instance.ChangeNextState(NextGameState.ToDebugBattle);
        }
    }
}

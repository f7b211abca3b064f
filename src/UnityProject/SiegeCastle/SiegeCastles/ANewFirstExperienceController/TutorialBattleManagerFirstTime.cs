/*
 * Scripts the first tutorial battle. The player's island sails in, a dialogue plays, the enemy
 * island arrives and both crash together, and a second dialogue plays. An AI-driven battle
 * follows, ending in a third dialogue, an asteroid rain and a timed return to the kingdom.
 * Progress lives in _firstTutorialState and is advanced by Countdown, timed coroutines and the
 * dialogue callback OnTutorialDialogueProgressing, which acts only when given a null line.
 * CreateCastles loads fixed intro castles, gives both sides to AI agents and makes the player
 * castle very hard to destroy before switching to Countdown. TrackEndConditions watches the enemy
 * castle and starts the closing dialogue.
 */
using System.Collections;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
    public class TutorialBattleManagerFirstTime : BattleManagerBase, IStateManager
    {
        /// <summary>
        /// Stages of the scripted intro in the order they are reached.
        /// </summary>
        private enum FirstTutorialState {
            LeftIslandComesIn,
            FirstDialogue,
            OpponentComesIn,
            SecondDialogue,
            BattleStart,
            ThirdDialogue,
            PlayerIsAnnihilated,
        }

        [Tooltip("Here reference To Left Island animator")]
        [SerializeField] private Animator _leftIslandAnimator;

        [Tooltip("Here reference To right Island animator")]
        [SerializeField] private Animator _rightIslandAnimator;

        [Tooltip("Here reference To how shoot catapult animator")]
        [SerializeField] private Animator _howToShootAnimator;
        /// <summary>
        /// Starts at LeftIslandComesIn, the first enum value, so the first Countdown call begins
        /// the intro.
        /// </summary>
        private FirstTutorialState _firstTutorialState;

        private int _enemyCastleRoomCountAtStart;
        private Castle _enemyCastle;
        private Castle _playerCastle;
        
        [SerializeField] private GameObject _asteroidRain;
        [SerializeField] private GameObject _skipTutorialCanvas;
        [SerializeField] private GameObject _skipStoryCanvas;
        [SerializeField] private AiAgentProfile _playerAIProfile;

        protected override BattleCombatType _battleCombatType
        {
            get { return BattleCombatType.Tutorial; }
        }

        public override void Awake()
        {
            base.Awake();
            // Points the shared base-class Instance at this tutorial manager.
            BattleManagerBase.Instance = this;

            Mode = GameMode.TutorialBattle;
            
            // The skip-tutorial button shows only for developer accounts, and skip-story follows
            // the feature flag.
            _skipTutorialCanvas.SetActive(GenericManager<PlayerManager>.Instance.PlayerData.IsDeveloper);
            _skipStoryCanvas.SetActive(GenericManager<FeatureManager>.Instance.GetSkipStory());
        }

        private void OnEnable()
        {
            PlayFabManager.OnPlayerDataChanged += OnPlayerDataChanged;
        }

        private void OnDisable()
        {
            PlayFabManager.OnPlayerDataChanged -= OnPlayerDataChanged;
        }

        private void OnPlayerDataChanged()
        {
            // Unity's == null is also true for a destroyed object, so this stops the refresh after
            // the canvas is gone.
            if (_skipTutorialCanvas == null)
                return;
            
            _skipTutorialCanvas.SetActive(GenericManager<PlayerManager>.Instance.PlayerData.IsDeveloper);
            _skipStoryCanvas.SetActive(GenericManager<FeatureManager>.Instance.GetSkipStory());
        }

        public void SkipTutorial()
        {
            // Only developer accounts can skip. Skipping returns to the kingdom and ends the
            // first-time experience.
            if (GenericManager<PlayerManager>.Instance.PlayerData.IsDeveloper)
            {
                BackToKingdom();
                GenericManager<TutorialManager>.Instance.EndFirstTimeExperience();
            }
        }
        
        public void SkipStory()
        {
            // Stops the pending intro coroutines so no dialogue or battle step fires after
            // leaving. It then closes any open dialogue. Setting ActivateFirstTutorial to 1 makes
            // FirstTimeAutoBattleController run its tutorial in the next battle, since it only
            // acts on a nonzero flag.
            StopAllCoroutines();
            GenericManager<DialogueManager>.Instance.DialogueEnd();
            BackToKingdom();
            GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial = 1;
        }

        private IEnumerator LeftIslandAnimationTime(float time)
        {
            yield return new WaitForSeconds(time);
            
            // The first dialogue reports back to OnTutorialDialogueProgressing, which starts the
            // crash sequence.
            GenericManager<DialogueManager>.Instance.StartDialogue(DialogueType.TutorialDialogue1, OnTutorialDialogueProgressing);
            GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTETutorialDialogue1Start);
        }
        
        private IEnumerator RightIslandAnimationTime(float time)
        {
            yield return new WaitForSeconds(time);
            
            // No callback is passed, so the step after the second dialogue is driven by
            // WaitForSecondDialogue instead.
            GenericManager<DialogueManager>.Instance.StartDialogue(DialogueType.TutorialDialogue2, null);
            GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTETutorialDialogue2Start);
        }
        
        private IEnumerator WaitForSecondDialogue(float time)
        {
            yield return new WaitForSeconds(time);

            // Waits for the second dialogue to close before setting SecondDialogue. The null call
            // then starts the battle in the same pass through OnTutorialDialogueProgressing.
            yield return new WaitWhile(() => GenericManager<DialogueManager>.Instance.DialogueRunning);
            
            _firstTutorialState = FirstTutorialState.SecondDialogue;
            OnTutorialDialogueProgressing(null);
        }

        private IEnumerator WaitAndReturnToKingdom(float time)
        {
            yield return new WaitForSeconds(time);
            BackToKingdom();
        }

        protected override void InitializeBattle()
        {
            // The player's island uses the player's current theme, and the opponent's island uses
            // OpponentsIslandTheme.
            _leftIslandController.Initialize(CastleDirection.LeftToRight, GenericManager<PlayerManager>.Instance.CurrentThemeData.IslandTheme, Mode);
            _rightIslandController.Initialize(CastleDirection.RightToLeft, OpponentsIslandTheme, Mode);
            CreateCastles();
            InitializeEnvironment(GenericManager<PlayerManager>.Instance.CurrentThemeData.IslandTheme, OpponentsIslandTheme);
        }

        private void OnTutorialDialogueProgressing(DialogueConfiguration.DialogueLine line)
        {
            // The checks below are separate ifs, not else-ifs, so one call can pass through
            // several stages. A call in SecondDialogue becomes BattleStart and immediately sets
            // CountdownExit.
            if (line == null)
            {
                if (_firstTutorialState == FirstTutorialState.FirstDialogue)
                {
                    // The same 4.5 seconds times the collision effects, the enemy's sail-in, both
                    // crashes and the wait before the battle. The second dialogue starts earlier,
                    // at 3 seconds, before the islands hit.
                    float time = 4.5f;
                    
                    SetEnvironmentCollisionEffects(true, true, time);
                    _rightIslandController.EnterToScene(IslandEntryType.SailingOffscreen, time, true, 4.5f);
                    _leftIslandController.CrashAfterTime(time);
                    _rightIslandController.CrashAfterTime(time);
                    
                    StartCoroutine(RightIslandAnimationTime(3));
                    StartCoroutine(WaitForSecondDialogue(time));

                    _firstTutorialState = FirstTutorialState.OpponentComesIn;
                }

                if (_firstTutorialState == FirstTutorialState.SecondDialogue)
                {
                    GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTETutorialBattleEnter);
                    _firstTutorialState = FirstTutorialState.BattleStart;
                }
                
                
                if (_firstTutorialState == FirstTutorialState.BattleStart)
                {
                    BattleState = BattleState.CountdownExit;
                }
                
                // ThirdDialogue is set only by TrackEndConditions, so this runs after the closing
                // dialogue. It moves to PlayerIsAnnihilated, which no check above handles, so
                // later calls do nothing.
                if (_firstTutorialState == FirstTutorialState.ThirdDialogue)
                {
                    BattleState = BattleState.BeginBattleOver;
                    _firstTutorialState = FirstTutorialState.PlayerIsAnnihilated;
                    Instantiate(_asteroidRain);
                }
            }
        }

        public override void ExitState()
        {
            base.ExitState();
        }
        
        public override void Countdown()
        {
            // Only the first call does anything, because the state leaves LeftIslandComesIn below.
            // The 3-second sail-in matches the 3-second wait before the first dialogue.
            if (_firstTutorialState == FirstTutorialState.LeftIslandComesIn)
            {
                float time = 3;
            
                _leftIslandController.EnterToScene(IslandEntryType.Sailing, time, false, 0.1f);
                _leftIslandController.HaltAfterTime(time);
            
                _battleEnvironmentController.SetApproachWaves(true, false, time);
            
                StartCoroutine(LeftIslandAnimationTime(3));
            
                _firstTutorialState = FirstTutorialState.FirstDialogue;
                // _enemyCastle is already set here, because CreateCastles assigns it before
                // switching to Countdown.
                _enemyCastleRoomCountAtStart = _enemyCastle.Rooms.Count;
            }
        }
        
        protected override void BeginBattleOver()
        {
            ChangeBattleState(BattleState.BattleOver);
            GenericManager<AnalyticsManager>.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTETutorialBattleComplete);
            
            // Leaves 8 seconds for the end sequence before returning to the kingdom.
            StartCoroutine(WaitAndReturnToKingdom(8f));
        }

        protected override void CreateCastles()
        {
            // PlayerCastle
            Castle playerCastle = Instantiate(_prefabList.GetFromAllPrefabs(AllPrefabs.Castle), 
                _leftCastleSpawnPoint.transform.position,
                Quaternion.identity).GetComponent<Castle>();

            // Slot 0 is the player's left castle (CastleA), and slot 1 is the enemy's right castle
            // (CastleB).
            Castles[0] = playerCastle;
            Castles[0].ID = CastleID.CastleA;
            _castleATextAsset = _castleTextAssets.GetPlayerIntroCastle();
            CastleSaveLoader.LoadCastleFromTextAsset(_castleATextAsset, Castles[0]);
            Castles[0].transform.parent = _leftCastleSpawnPoint.transform;
            Castles[0].SetRemainingWeapons();
            Castles[0].ShowInterior();
            
            // Enemy Castle
            GameObject enemyCastleObject = Instantiate(_prefabList.GetFromAllPrefabs(AllPrefabs.Castle), _rightCastleSpawnPoint.transform.position, Quaternion.identity);
            Castle enemyCastle = enemyCastleObject.GetComponent<Castle>();
            Castles[1] = enemyCastleObject.GetComponent<Castle>();
            Castles[1].ID = CastleID.CastleB;
            _castleBTextAsset = _castleTextAssets.GetEnemyIntroCastle();
            CastleSaveLoader.LoadCastleFromTextAsset(_castleBTextAsset, Castles[1]);
            Castles[1].transform.parent = _rightCastleSpawnPoint.transform;
            Castles[1].SetRemainingWeapons();

            // The opponent is identified by the enemy castle asset's name.
            _opponent = new MatchmakingOpponent { OpponentIdentifier = _castleBTextAsset.name };

            _playerCastle = playerCastle;
            _enemyCastle = enemyCastle;
            
            // The enemy's AI profile is a random Tier1 bot. The player's castle is also AI-driven,
            // using the serialized _playerAIProfile.
            AiAgentProfile profile = GenericManager<StateManager>.Instance.ConfigurationPreset.BotProfileAssets.GetRandomSpecificTierAI(Tier.Tier1);
            
            _aiPlayerAgentA.AssignCastle(playerCastle, enemyCastle);
            _aiPlayerAgentA.AssignProfile(_playerAIProfile);
            _aiPlayerAgentB.AssignCastle(enemyCastle, playerCastle);
            _aiPlayerAgentB.AssignProfile(profile);

            // Weapons get 100000 health and rooms 10000 HP, so the player's castle survives the
            // scripted battle.
            foreach (var weapon in _playerCastle.Weapons)
            {
                weapon.HealthOverride = 100000;
            }
            
            foreach (var room in _playerCastle.Rooms)
            {
                room.RoomHP = 10000f;
            }
            
            FlipAndPositionCastles();
            // Switching to Countdown comes last because Countdown reads _enemyCastle.Rooms.
            ChangeBattleState(BattleState.Countdown);
        }

        public override void TrackEndConditions()
        {
            // The battle ends once the enemy can no longer attack or its throne room is destroyed.
            // Battle controls are then hidden and the player's weapon deselected before the
            // closing dialogue.
            if (!_enemyCastle.HasOffence || _enemyCastle.ThroneRoom.Destroyed)
            {
                _battle_UIControl_Canvas.SetActive(false);
                _playerCastle.CurrentWeapon.Selected = false;
                
                _firstTutorialState = FirstTutorialState.ThirdDialogue;
                GenericManager<DialogueManager>.Instance.StartDialogue(DialogueType.TutorialDialogue3, OnTutorialDialogueProgressing);
                ChangeBattleState(BattleState.BattleEnd);
            }
        }
        
        protected override IEnumerator SetBattleResult(float time, BattleResultState resultState)
        {
            // The result starts as Wait, and a draw is checked at once. The passed result is
            // applied after the delay only if nothing set a result meanwhile. Example: if
            // GameIsDraw is true, the result stays Draw even when resultState is Win.
            BattleResultState = BattleResultState.Wait;
            
            if (GameIsDraw(BattleResultState.NotDefined))
            {
                BattleResultState = BattleResultState.Draw;
            }
            
            yield return new WaitForSeconds(time);

            if (BattleResultState == BattleResultState.Wait)
            {
                BattleResultState = resultState;
            }
        }
        
        public void RestartBattle()
        {
            GenericManager<TransitionManager>.Instance.OrderTransition(0.5f, 1f);
            GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.ToBattle);
        }
        
        /// <summary>
        /// The tutorial battle grants no rewards.
        /// </summary>
        protected override void GiveRewards(BattleResultState state)
        {
        }
    }
}

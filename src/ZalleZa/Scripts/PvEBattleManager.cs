/*
 * Runs one stage of a multistage PvE quest in which AI agents are assigned to both castles and the
 * human agent is disabled. Awake resolves the active quest, its progression and the current stage.
 * InitializeBattle then builds the islands and castles, starts the stage's opening dialogue, and
 * starts a countdown coroutine that waits for both the sail-in time and the shared
 * _startDialogueCompleted flag. During battle, TrackEndConditions starts a SetBattleResult
 * coroutine, which settles the result and may play a closing dialogue before entering
 * BeginBattleOver. DisplayBattleRewards grants stage rewards on victory, then either sends the
 * player to the kingdom after the last stage or leaves MoveToNextBattle to reload the battle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityUtilities;
using TMPro;

namespace SiegeCastles
{
    public class PvEBattleManager : BattleManagerBase, IStateManager
    {
        [Header("PvEBattleManager")]
        [SerializeField] private GameObject ToNextBattleButton;
        [SerializeField] private TextMeshProUGUI ToNextBattleButtonText;
        [SerializeField] private TextMeshProUGUI BattleEndText;

        [SerializeField] private AiAgentProfile _enemyAIProfile;
        [SerializeField] private AiAgentProfile _playerAIProfile;
        
        private MultistageBattleQuestData _questData;
        /// <summary>
        /// Chosen in Awake by the progression's CurrentStageIndex; it supplies the opening and
        /// closing dialogues, the opponent castle JSON and the rewards read later in the battle.
        /// </summary>
        private BattleQuestStage _questStage;
        private QuestProgression _questProgression;
        private QuestIdentifier _questIdentifier;

        private GameObject _castleA;
        private Castle _castleAScript;
        private GameObject _castleB;
        private Castle _castleBScript;
        
        /// <summary>
        /// Set by InitializeBattle when the stage has no opening dialogue, or by
        /// OnBattleStartDialogueProgressing when that dialogue ends; PvECountdownOverTimer will not
        /// leave the countdown until it is true.
        /// </summary>
        private bool _startDialogueCompleted = false;

        protected override BattleCombatType _battleCombatType => BattleCombatType.Debug;
        public override void Awake()
        {
            base.Awake();
            Instance = this;
            Mode = GameMode.PvE;
            
            // Order matters: the identifier selects both the quest data and the progression, and
            // the progression's current index selects which stage this battle plays.
            _questIdentifier = GenericManager<PlayerManager>.Instance.ActiveBattleQuest;
            _questData = QuestDataStore.Reference.GetQuestDataOrDefault<MultistageBattleQuestData>(_questIdentifier);
            _questProgression = GenericManager<QuestManager>.Instance.GetQuestProgressionOrDefault(_questIdentifier);
            _questStage = _questData.BattleQuestStages[_questProgression.CurrentStageIndex];
        }

        protected override void InitializeBattle()
        {
            // The opponent island is always given the Autumn theme; only the player's island
            // follows the player's chosen theme.
            OpponentsIslandTheme = IslandTheme.Autumn;
            IslandTheme playerIslandTheme = GenericManager<PlayerManager>.Instance.CurrentThemeData.IslandTheme;
            _leftIslandController.Initialize(CastleDirection.LeftToRight, playerIslandTheme, Mode);
            _rightIslandController.Initialize(CastleDirection.RightToLeft, OpponentsIslandTheme, Mode);

            CreateCastles();
            InitializeEnvironment(playerIslandTheme, OpponentsIslandTheme);

            // With no opening dialogue the flag is set at once, so the countdown ends as soon as
            // the 4.5-second sail-in finishes.
            if (_questStage.BattleStartDialogue != DialogueType.Undefined)
                GenericManager<DialogueManager>.Instance.StartDialogue(_questStage.BattleStartDialogue, OnBattleStartDialogueProgressing);
            else
            {
                _startDialogueCompleted = true;
            }
            
            StartCoroutine(PvECountdownOverTimer(4.5f));
        }
        
        /// <summary>
        /// Dialogue callback: a non-null line means the dialogue is still running, and a null line
        /// is treated as its end.
        /// </summary>
        private void OnBattleStartDialogueProgressing(DialogueConfiguration.DialogueLine line)
        {
            if (line != null)
            {
                return;
            }
            
            _startDialogueCompleted = true;
        }
        
        /// <summary>
        /// Same null-means-finished rule as the opening dialogue; here the end of the closing
        /// dialogue is what moves the battle to BeginBattleOver.
        /// </summary>
        private void OnBattleEndDialogueProgressing(DialogueConfiguration.DialogueLine line)
        {
            if (line != null)
            {
                return;
            }
            
            ChangeBattleState(BattleState.BeginBattleOver);
        }

        public override void ExitState()
        {
            base.ExitState();
        }

        /// <summary>
        /// Both islands sail in and crash over the same duration, then the coroutine waits out that
        /// time and polls the dialogue flag each frame. Example: with time 4.5 and a dialogue
        /// ending at 7 s, CountdownExit happens at about 7 s; with a dialogue ending at 2 s it
        /// happens at 4.5 s.
        /// </summary>
        IEnumerator PvECountdownOverTimer(float time)
        {
            _leftIslandController.EnterToScene(IslandEntryType.Sailing, time, collideInstantly: true, time);
            _rightIslandController.EnterToScene(IslandEntryType.Sailing, time, collideInstantly: true, time);
            
            _leftIslandController.CrashAfterTime(time);
            _rightIslandController.CrashAfterTime(time);
            

            SetEnvironmentCollisionEffects(true, true, time);

            yield return new WaitForSeconds(time);

            while (!_startDialogueCompleted)
            {
                yield return null;
            }

            ChangeBattleState(BattleState.CountdownExit);
        }

        protected override void GiveRewards(BattleResultState state)
        {
            
        }

        public override void Countdown()
        {
            
        }

        protected override void CreateCastles()
        {
            // Castle A is the player's side, built from the player's current blueprint at the left
            // spawn and stored at index 0, which TrackEndConditions maps to defeat.
            _castleA = Instantiate(_prefabList.GetFromAllPrefabs(AllPrefabs.Castle), _leftCastleSpawnPoint.transform.position, Quaternion.identity);
            _castleAScript = _castleA.GetComponent<Castle>();
            Castles[0] = _castleAScript;
            Castles[0].ID = CastleID.CastleA;
            GenericManager<CastleSaveLoader>.Instance.LoadCastleFromPlayerManager(GenericManager<PlayerManager>.Instance.PlayerData.CurrentCastleBlueprint, Castles[0], true);
            Castles[0].transform.parent = _leftCastleSpawnPoint.transform;
            Castles[0].SetRemainingWeapons();
            Castles[0].ShowInterior();

            // Castle B is the opponent, loaded from the stage's raw JSON at the right spawn point.
            _castleB = Instantiate(_prefabList.GetFromAllPrefabs(AllPrefabs.Castle), _rightCastleSpawnPoint.transform.position, Quaternion.identity);
            _castleBScript = _castleB.GetComponent<Castle>();
            Castles[1] = _castleB.GetComponent<Castle>();
            Castles[1].ID = CastleID.CastleB;
            CastleSaveLoader.LoadCastleFromRawJson(_questStage.RawOpponentData, Castles[1]);
            Castles[1].transform.parent = _rightCastleSpawnPoint.transform;
            Castles[1].SetRemainingWeapons();
            Castles[1].ShowInterior(false);
            
            // Each agent receives its own castle first and the enemy castle second; agent A plays
            // the player's castle with the player profile, so no human input drives castle A.
            _aiPlayerAgentB.AssignCastle(_castleBScript, _castleAScript);
            _aiPlayerAgentB.AssignProfile(_enemyAIProfile);
            
            _aiPlayerAgentA.AssignCastle(_castleAScript, _castleBScript);
            _aiPlayerAgentA.AssignProfile(_playerAIProfile);
            
            _aiPlayerAgentA.gameObject.SetActive(true);
            _humanPlayerAgent.gameObject.SetActive(false);
            
            // Runs only after both castles are instantiated and parented to their spawn points.
            FlipAndPositionCastles();
        }
        
        protected override void OnBattle()
        {
            // Debug keys force an immediate result with a zero-second wait.
            if (Utility.GetDebugKeyDown("v"))
                StartCoroutine(SetBattleResult(0f, BattleResultState.Victory));
            if (Utility.GetDebugKeyDown("d"))
                StartCoroutine(SetBattleResult(0f, BattleResultState.Defeat));

            TrackBattleDebug();
            TrackEndConditions();

            // A draw is not kept in PvE: it is turned into a defeat and the battle-over state is
            // entered straight away.
            if (BattleResultState == BattleResultState.Draw || BattleResultState == BattleResultState.Defeat)
            {
                BattleResultState = BattleResultState.Defeat;
                ChangeBattleState(BattleState.BeginBattleOver);
            }
        }

        public override void TrackEndConditions()
        {
            // While a result coroutine is stored, no new checks start; this test runs only on
            // entry, not inside the loop below.
            if (_battleResultResolutionCoroutine is not null)
                return;

            foreach (Castle castle in Castles)
            {
                // Index 0 is the player's castle, so its loss gives Defeat and any other castle's
                // loss gives Victory; a castle counts as lost when its throne room is destroyed or
                // it has no offence left, and the result lands after 3 seconds.
                BattleResultState state = castle == Castles[0] ? BattleResultState.Defeat : BattleResultState.Victory;
                float time = 3f;

                if (castle.ThroneRoom.Destroyed)
                    _battleResultResolutionCoroutine = StartCoroutine(SetBattleResult(time, state));
                else if (!castle.HasOffence)
                    _battleResultResolutionCoroutine = StartCoroutine(SetBattleResult(time, state));
            }
        }

        /// <summary>
        /// Fades the music, stops both AI agents and holds BattleResultState at Wait during the
        /// delay. Each frame GameIsDraw is checked, and a draw sets Defeat and ends the wait early;
        /// time 3 at 60 fps is about 180 checks. If the state is still Wait afterwards, the
        /// requested result is applied.
        /// </summary>
        protected override IEnumerator SetBattleResult(float time, BattleResultState resultState)
        {
            FadeBattleMusicOff();

            BattleResultState = BattleResultState.Wait;
            _aiPlayerAgentA.Active = false;
            _aiPlayerAgentB.Active = false;
            float timer = 0f;

            while (timer < time)
            {
                timer += Time.deltaTime;

                if (GameIsDraw(resultState))
                {
                    BattleResultState = BattleResultState.Defeat;
                    break;
                }
                yield return null;
            }

            if (BattleResultState == BattleResultState.Wait)
                BattleResultState = resultState;
            
            // Only a victory with a closing dialogue hands BeginBattleOver to
            // OnBattleEndDialogueProgressing; every other case enters it now.
            if (BattleResultState == BattleResultState.Victory && _questStage.BattleEndDialogue != DialogueType.Undefined)
                GenericManager<DialogueManager>.Instance.StartDialogue(_questStage.BattleEndDialogue, OnBattleEndDialogueProgressing);
            else
            {
                ChangeBattleState(BattleState.BeginBattleOver);
            }
        }

        protected override void OnBattleOverVictory()
        {
            // The animator receives the enum's integer value so its transitions can branch on the
            // outcome.
            _rewardEffect.GetComponent<Animator>().SetInteger("end_condition", (int)BattleResultState.Victory);

            DisplayBattleRewards();
            // Banner sprite index 0 is used for victory; defeat uses index 2.
            _victoryBanner.sprite = _victoryBannerSpriteList.GetByIndex(0);
            var battleWonText = GenericManager<TranslationService>.Instance.Get(LocalizationKey.BattleEndVictory.ToString());
            _battleResultText.text = battleWonText;
            var audioPoolObject = GenericManager<AudioManager>.Instance.GetAudioPoolObject(AudioType.BattleEndThemeNormalVictory);
            // UnloadClips is called only when the audio manager returned a pool object.
            audioPoolObject?.component.UnloadClips();
        }

        protected override void OnBattleOverDraw()
        {
            // Draws reuse the defeat screen.
            OnBattleOverDefeat();
        }

        protected override void OnBattleOverDefeat()
        {
            _rewardEffect.GetComponent<Animator>().SetInteger("end_condition", (int)BattleResultState.Defeat);

            DisplayBattleRewards();
            _victoryBanner.sprite = _victoryBannerSpriteList.GetByIndex(2);
            var battleLostText = GenericManager<TranslationService>.Instance.Get(LocalizationKey.BattleEndDefeat.ToString());
            _battleResultText.text = battleLostText;
            var audioPoolObject = GenericManager<AudioManager>.Instance.GetAudioPoolObject(AudioType.BattleEndThemeNormalDefeat);
        }
        
        protected override void DisplayBattleRewards()
        {
            SetBattleEndCanvasActive(true);

            // Victory shows the next-battle and continue texts; any other result shows the retry
            // and to-map texts.
            var resultTextLKey = BattleResultState == BattleResultState.Victory ? LocalizationKey.BTN_NextBattle : LocalizationKey.BTN_RetryCurrentBattle;
            GenericManager<TranslationService>.Instance.Set(BattleEndText, resultTextLKey);
            
            var buttonTextLKey = BattleResultState == BattleResultState.Victory ? LocalizationKey.UI_Continue : LocalizationKey.BTN_ToMap;
            GenericManager<TranslationService>.Instance.Set(ToNextBattleButtonText, buttonTextLKey);
            
            if (BattleResultState == BattleResultState.Victory)
            {
                // Each stage reward is added to the inventory, and the same list is then queued
                // into the rewards popup in its generic form before AdvanceQuest is called for
                // this quest.
                List<RewardItemBase> questRewards = _questStage.Rewards;
                foreach (var reward in questRewards)
                {
                    reward.AddRewardToInventory();
                }
                var T = new Queue<GenericRewardItem>(questRewards.Select(item => item.AsGenericRewardItem()));
                GenericManager<PopupManager>.Instance.GenericRewardsPopup.SetRewards(T, null);
                GenericManager<PopupManager>.Instance.GenericRewardsPopup.LoadReward();
                GenericManager<QuestManager>.Instance.AdvanceQuest(_questIdentifier);
            }

            // Read after AdvanceQuest: a won stage whose stage index is past the last one (for
            // example index 3 with 3 stages) hides the end canvas, flags quest rewards to show on
            // return and moves to the kingdom instead of offering another battle.
            if (_questProgression.CurrentStageIndex > _questData.Stages.Count - 1 &&
                BattleResultState == BattleResultState.Victory)
            {
                SetBattleEndCanvasActive(false);
                GenericManager<PlayerManager>.Instance.ShowQuestRewardsOnReturn = true;
                GenericManager<TransitionManager>.Instance.OrderTransition(0.5f, 1);
                GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.ToKingdom);
            }
        }

        public void MoveToNextBattle()
        {
            // Reloads the PvE battle state, whose Awake reads the quest progression again to pick
            // the stage; the battle result is not checked here.
            GenericManager<TransitionManager>.Instance.OrderTransition(0.5f, 1);
            GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.ToPvEBattle);
        }
    }
}

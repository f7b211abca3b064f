/*
 * Runs an automatic battle in which AI agents control both castles. InitializeBattle builds the
 * player's castle from its saved blueprint and the opponent's castle from raw JSON, then starts
 * the countdown. TrackEndConditions starts SetBattleResult once a throne room falls or a castle
 * has no offence left. The result is reported to matchmaking once per battle, using the match id
 * returned by ReportMatchStart and guarded by _sentMatchResult. GiveRewards stores boosted payouts
 * that DisplayBattleRewards then animates, so GiveRewards must run first. Rematch and repeat tear
 * down troops, projectiles, castles and debris, then rebuild both castles, reusing _opponent while
 * it is still set.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;
using Random = UnityEngine.Random;

namespace SiegeCastles
{
    public class AutoBattleManager : BattleManagerBase, IStateManager
    {
        /// <summary>
        /// Price shown in the rematch confirmation popup; RematchBattle passes it negated, so a
        /// cost of 3 appears as -3.
        /// </summary>
        readonly int _rematchCost = 3;
        
        [Space(20)]
        [Header("AutoBattleManager")]
        [SerializeField] AiAgentProfile _playerAIProfile;

        [SerializeField] PlayerBattleAvatarController _playerAvatar = default;
        [SerializeField] PlayerBattleAvatarController _opponentAvatar = default;

        [SerializeField] TextMeshProUGUI _battleDebugDetailsText = default;

        [SerializeField] GameObject _botIndicator = default;

        [SerializeField] PlayAdOnRematch _playAdOnRematch = default;
        [SerializeField] GameObject _rematchButton = default;
        [SerializeField] GameObject _rebeatButton = default;

        [SerializeField] GameObject _RewardContentRight = default;
        [SerializeField] TextMeshProUGUI _goldRewardText = default;
        [SerializeField] TextMeshProUGUI _moonstoneRewardText = default;
        [SerializeField] TextMeshProUGUI _scrapRewardText = default;
        
        protected override BattleCombatType _battleCombatType => BattleCombatType.Auto;

        [SerializeField] LayerMask _debriLayers;
        
        /// <summary>
        /// Root objects and Castle components of both castles, filled by CreateCastles and cleared
        /// away by DestroyCastles; castle A is the player, castle B the opponent.
        /// </summary>
        GameObject _castleA;
        Castle _castleAScript;

        GameObject _castleB;
        Castle _castleBScript;

        /// <summary>
        /// Set by GiveRewards only when a boosted battle is active, and read by
        /// DisplayBattleRewards to start the count-up animations, so they must be filled before the
        /// display runs.
        /// </summary>
        private int _boostedBattleRewardMoonstone;
        private int _boostedBattleRewardScrap;
        private int _boostedBattleRewardGold;
        
        // match reporting
        int _activeMatchResultId;
        /// <summary>
        /// True once a result has been sent for the current match, which stops SetBattleResult and
        /// OnApplicationQuit from both reporting; RepeatBattle clears it for the next round.
        /// </summary>
        bool _sentMatchResult;

        // interstitialAd
        bool _moveToNextBattleInterstitialPending;

        // rematching
        bool _rematch;
        /// <summary>
        /// _rematch marks a paid rematch, which stops CreateCastles from asking matchmaking for a
        /// new opponent; _repeat makes CreateCastles re-run FlipAndPositionCastles, because a
        /// repeat skips InitializeBattle. Only OnBattleOverVictory clears both.
        /// </summary>
        bool _repeat;
        
        /// <summary>
        /// Value applied to weapon and room health by the private HealthOverride(Castle); zero or
        /// less means no override.
        /// </summary>
        float _healthOverride;
        
        public override void Awake()
        {
            base.Awake();
            // Registers this object as the shared battle manager instance, then points the rematch
            // ad script on the payment popup back at this manager so the ad flow can reach it.
            Instance = this;
            Mode = GameMode.Skirmish;

            _playAdOnRematch = GenericManager<PopupManager>.Instance.PaymentConfirmationPopup.RematchAdScript;
            _playAdOnRematch.SetBattleManager(this);
        }

        protected override void InitializeBattle()
        {
            // Castles must exist before their power scores are stored and before they can be
            // flipped into position for the two islands.
            CreateCastles();
            StorePowerScores();
            OpponentsIslandTheme = _opponent.OpponentTheme;
            
            _leftIslandController.Initialize(CastleDirection.LeftToRight, GenericManager<PlayerManager>.Instance.CurrentThemeData.IslandTheme, Mode);
            _rightIslandController.Initialize(CastleDirection.RightToLeft, OpponentsIslandTheme, Mode);
            FlipAndPositionCastles();
            
            ChangeBattleState(BattleState.Countdown);

            // Battle points are only set when there is no cached opponent from matchmaking.
            if (GenericManager<MatchmakingManager>.Instance.CachedOpponent == null)
            {
                SetBattlePointsToBattle();
            }
            
            InitializeEnvironment(GenericManager<PlayerManager>.Instance.CurrentThemeData.IslandTheme, OpponentsIslandTheme);
            // Countdown ends through this timer, not through the empty Countdown override.
            StartCoroutine(CountdownOverTimer(4.5f));
        }

        public override void ExitState()
        {
            base.ExitState();
            // Clears the points spent on this battle so they are not carried into the next state.
            _battlePointsInBattle = 0;
        }

        protected override void GiveRewards(BattleResultState state)
        {
            base.GiveRewards(state);

            // Boosted rewards: gold and gems are computed with a second argument of 0, while scrap
            // uses the opponent's power score _powerScoreB. Gems go through AddHardCurrency rather
            // than GiveResource.
            if (GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.BoostedBattleActivated)
            {
                _boostedBattleRewardGold = GenericManager<ResourceManager>.Instance.GetBoostedBattleRewards(ResourceType.Gold, 0);
                GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.Gold, _boostedBattleRewardGold, "Reward", BattleSource, false);

                _boostedBattleRewardMoonstone = GenericManager<ResourceManager>.Instance.GetBoostedBattleRewards(ResourceType.Gems, 0);
                GenericManager<ResourceManager>.Instance.AddHardCurrency(_boostedBattleRewardMoonstone, "Reward", BattleSource);

                _boostedBattleRewardScrap = GenericManager<ResourceManager>.Instance.GetBoostedBattleRewards(ResourceType.Scrap, _powerScoreB);
                GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.Scrap, _boostedBattleRewardScrap, "Reward", BattleSource, false);
            }
   
            // During the first tutorial, the player gets the experience amount the ResourceManager
            // reports as required, when it is positive.
            if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1)
            {
                int requiredExpForLevelUp = GenericManager<ResourceManager>.Instance.RequiredExperienceForNextLevel(1);
                if (requiredExpForLevelUp > 0)
                {
                    GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.Experience, requiredExpForLevelUp, "Reward", BattleSource, false);
                }
            }
        }

        protected override void DisplayBattleRewards()
        {
            if (_rewardContent != null)
            {
                _rewardContent.SetActive(true);
            }

            string text = GenericManager<TranslationService>.Instance.Get(LocalizationKey.BattleEndWinStreak);
            _winStreakText.text = string.Format(text, GenericManager<PlayerManager>.Instance.PlayerData.WinStreak);

            // The right-hand reward panel only appears for boosted battles.
            _RewardContentRight.SetActive(GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.BoostedBattleActivated);
            
            // Each animation starts at the current total minus the reward and counts up by the
            // reward. For example, 50 chest points after a reward of 10 starts at 40 and adds 10.
            // Spirit works in reverse: it starts at current plus spent and counts down by the
            // spent amount.
            StartCoroutine(AnimateReward(_chestRewardText, 9, GenericManager<PlayerManager>.Instance.PlayerResourceData.ChestPoints - _rewardChestPoints, "+", GreenTextColor, _rewardChestPoints, GetMaxTextOrEmpty(GenericManager<PlayerManager>.Instance.PlayerResourceData.ChestPoints, GenericManager<ResourceManager>.Instance.MaxTreasurePoints())));
            StartCoroutine(AnimateReward(_experienceRewardText, 32, GenericManager<PlayerManager>.Instance.PlayerResourceData.Experience - _rewardExperience, "+", GreenTextColor, _rewardExperience, ""));
            StartCoroutine(AnimateReward(_spiritConsumptionText, 36, GenericManager<PlayerManager>.Instance.PlayerResourceData.SpiritPoints + _battlePointsInBattle, "-", RedTextColor, -_battlePointsInBattle, ""));
            
            if (GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.BoostedBattleActivated)
            {
                // Clearing the flag here makes the boost apply to a single battle. It is why
                // GiveRewards, which reads the same flag, has to run before this method.
                GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.BoostedBattleActivated = false;
                StartCoroutine(AnimateReward(_goldRewardText, 30, GenericManager<PlayerManager>.Instance.PlayerResourceData.Gold - _boostedBattleRewardGold, "+", LightBlueTextColor, _boostedBattleRewardGold, ""));
                StartCoroutine(AnimateReward(_moonstoneRewardText, 31, GenericManager<PlayerManager>.Instance.PlayerResourceData.Gems - _boostedBattleRewardMoonstone, "+", LightBlueTextColor, _boostedBattleRewardMoonstone, ""));
                StartCoroutine(AnimateReward(_scrapRewardText, 47, GenericManager<PlayerManager>.Instance.PlayerResourceData.Scrap - _boostedBattleRewardScrap, "+", LightBlueTextColor, _boostedBattleRewardScrap, ""));
            }

            // For each sprite glyph in the win-streak text, the centre of its four corners (with z
            // dropped) becomes the start point of the matching resource animator map. The sprite
            // indices 9, 32 and 36 are the same values passed to the first three AnimateReward
            // calls.
            foreach (TMP_CharacterInfo c in _winStreakText.GetTextInfo(_winStreakText.text).characterInfo)
            {
                if (c.spriteAsset)
                {
                    var pos = ( c.bottomRight + c.bottomLeft + c.topLeft + c.topRight ) / 4;
                    pos.z = 0;

                    switch(c.spriteIndex)
                    {
                        case 32:
                            _resourceAnimatorMaps[1].startPoint.anchoredPosition = pos;
                            break;
                            
                        case 9:
                            _resourceAnimatorMaps[0].startPoint.anchoredPosition = pos;
                            break;

                        case 36:
                            _resourceAnimatorMaps[2].startPoint.anchoredPosition = pos;
                            break;
                    }
                }
            }

            // Fly-in animations play only for rewards above zero, so a battle with no chest
            // points, experience or gold shows none of those.
            if (_rewardChestPoints > 0)
            {
                GenericManager<PopupManager>.Instance.ResourceAnimator.Play(_rewardChestPoints, ResourceType.ChestPoints, GetAnimatorMap(ResourceType.ChestPoints));
            }

            if (_rewardExperience > 0)
            {
                GenericManager<PopupManager>.Instance.ResourceAnimator.Play(_rewardExperience, ResourceType.Experience, GetAnimatorMap(ResourceType.Experience));
            }

            if (_rewardGold > 0)
            {
                GenericManager<PopupManager>.Instance.ResourceAnimator.Play(_rewardGold, ResourceType.Gold, GetAnimatorMap(ResourceType.Gold));
            }
        }
        
        /// <summary>
        /// Empty override, so Countdown calls on this manager do nothing; the countdown is driven
        /// by CountdownOverTimer and PrepareCastles instead.
        /// </summary>
        public override void Countdown()
        {
        }

        protected override void CreateCastles()
        {
            // Castle A is a clone of the player's current blueprint and is parented under the left
            // spawn point after loading.
            _castleA = Instantiate(_prefabList.GetFromAllPrefabs(AllPrefabs.Castle), _leftCastleSpawnPoint.transform.position, Quaternion.identity);
            _castleAScript = _castleA.GetComponent<Castle>();
            Castles[0] = _castleAScript;
            Castles[0].ID = CastleID.CastleA;
            GenericManager<CastleSaveLoader>.Instance.LoadCastleFromPlayerManager(GenericManager<PlayerManager>.Instance.PlayerData.CurrentCastleBlueprint, Castles[0], clone: true);

            _castleA.transform.parent = _leftCastleSpawnPoint.transform;

            Castles[0].SetRemainingWeapons();
            Castles[0].ShowInterior();

            _castleB = Instantiate(_prefabList.GetFromAllPrefabs(AllPrefabs.Castle), _rightCastleSpawnPoint.transform.position, Quaternion.identity);
            _castleBScript = _castleB.GetComponent<Castle>();
            Castles[1] = _castleB.GetComponent<Castle>();
            Castles[1].ID = CastleID.CastleB;

            // Opponent choice: an _opponent that is already set is kept, which is how rematch and
            // repeat face the same castle. Otherwise the cached matchmaking opponent is used, and
            // outside a rematch a new opponent is requested from the player's power score and win
            // streak.
            if (_opponent == null)
            {
                if (GenericManager<MatchmakingManager>.Instance.CachedOpponent != null)
                {
                    _opponent = GenericManager<MatchmakingManager>.Instance.CachedOpponent;
                }
                else if(!_rematch)
                {
                    _opponent = GenericManager<MatchmakingManager>.Instance.GetOpponent(_castleAScript.GetPowerScore(), GenericManager<PlayerManager>.Instance.PlayerData.WinStreak);
                }
            }
            CastleSaveLoader.LoadCastleFromRawJson(_opponent.RawCastleData, Castles[1]);

            _castleB.transform.parent = _rightCastleSpawnPoint.transform;

            Castles[1].SetRemainingWeapons();
            Castles[1].ShowInterior(false);

            var opponentPowerScore = _castleBScript.GetPowerScore();
            // The opponent's AI profile is picked at random from the bot profiles for its power
            // score tier and the player's win streak, so it can change between repeats.
            var opponentProfile = GenericManager<StateManager>.Instance.ConfigurationPreset.BotProfileAssets.GetRandomSpecificTierAI(opponentPowerScore, GenericManager<PlayerManager>.Instance.PlayerData.WinStreak);

            _aiPlayerAgentA.AssignCastle(_castleAScript, _castleBScript);
            _aiPlayerAgentA.AssignProfile(_playerAIProfile);

            _aiPlayerAgentB.AssignCastle(_castleBScript, _castleAScript);
            _aiPlayerAgentB.AssignProfile(opponentProfile);
            
            // In the first tutorial, every player weapon gets a health override of 100000.
            if(GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 1)
            {
                foreach (var w in _castleAScript.Weapons)
                {
                    w.HealthOverride = 100000;
                }
            }

            var playerData = GenericManager<PlayerManager>.Instance.PlayerData;
            var powerScoreA = _castleAScript.GetPowerScore();
            _playerAvatar.UpdateContent(playerData.PlayerLevel, KingdomDataStore.AvatarDataByType(playerData.CurrentAvatarType), playerData.PlayerName, powerScoreA);
            if (_challengeResult != null)
            {
                _challengeResult.SetPlayer1(playerData.PlayerName, powerScoreA);
            }

            var powerScoreB = _castleBScript.GetPowerScore();
            _opponentAvatar.UpdateContent(_opponent.OpponentLevel, KingdomDataStore.AvatarDataByType(_opponent.OpponentAvatar), _opponent.OpponentName, powerScoreB);
            if (_challengeResult != null)
            {
                _challengeResult.SetPlayer2(_opponent.OpponentName, powerScoreB);
            }

            _castleAScript.ActiveAvatar = playerData.CurrentAvatarType;
            _castleBScript.ActiveAvatar = _opponent.OpponentAvatar;

            // Json.NET serialization of the player's saved castle for the current blueprint, sent
            // with the opponent's raw castle data when the match start is reported.
            var serializedCastle = JsonConvert.SerializeObject(GenericManager<SaveLoadManager>.Instance.CurrentPlayerCastles.PlayerCastlesData[GenericManager<PlayerManager>.Instance.PlayerData.CurrentCastleBlueprint]);
            _battleDebugDetailsText.text = "Version " + Application.version;
            // The callback may arrive later. Until it succeeds, _activeMatchResultId keeps its
            // previous value, and that value is what ReportMatchResult will send. On a rematch,
            // the version text is rewritten from SaveLoadManager.GameVersion.
            GenericManager<MatchmakingManager>.Instance.ReportMatchStart((success, matchResultId) => {
                if (_rematch)
                    _battleDebugDetailsText.text = "Version " + GenericManager<SaveLoadManager>.Instance.GameVersion;

                if (success)
                {
                    _activeMatchResultId = matchResultId;
                    _battleDebugDetailsText.text += string.Format(" Match ID {0}", _activeMatchResultId);
                }
            }, _opponent.PlayerId, serializedCastle, _opponent.RawCastleData);

            if (_opponent.OpponentType == BattleOpponentType.Bot && _botIndicator != null)
            {
                _botIndicator.SetActive(true);
            }
            
            // A repeat rebuilds castles without going through InitializeBattle, so the castles
            // have to be flipped and positioned here.
            if (_repeat)
            {
                FlipAndPositionCastles();
            }
        }
        
        // tracks the castles to determine when the battle is over
        public override void TrackEndConditions()
        {
            // The stored coroutine handle ensures the result is resolved only once per battle;
            // RepeatBattle clears it.
            if (_battleResultResolutionCoroutine != null)
            {
                return;
            }

            for (var i = 0; i < Castles.Length; i++)
            {
                var castle = Castles[i];
                // If castle 0 (the player) loses its throne room or has no offence left, the
                // outcome is Defeat; for castle 1 it is Victory. In both cases the outcome is
                // settled after a 3 second window.
                var resultStateForOpponent = castle == Castles[0] ? BattleResultState.Defeat : BattleResultState.Victory;
                var time = 3f;

                if (castle.ThroneRoom.Destroyed)
                {
                    _battleResultResolutionCoroutine = StartCoroutine(SetBattleResult(time, resultStateForOpponent));
                }
                else if (!castle.HasOffence)
                {
                    _battleResultResolutionCoroutine = StartCoroutine(SetBattleResult(time, resultStateForOpponent));
                }
            }
        }
        
        void OnApplicationQuit()
        {
            // The flag ensures quitting after a result was already sent does not report a second
            // one.
            if (_sentMatchResult)
            {
                return;
            }

            Debug.Log($"Quit the game during battle - sending defeat request");
            _sentMatchResult = true;
            GenericManager<MatchmakingManager>.Instance.ReportMatchResult((success, matchResultId) => {
            }, _activeMatchResultId, BattleResultState.Defeat);
            // Quitting mid-battle is reported as a defeat and also resets the local win streak.
            GenericManager<PlayerManager>.Instance.PlayerData.WinStreak = 0;
        }

        protected override IEnumerator SetBattleResult(float time, BattleResultState resultState)
        {
            FadeBattleMusicOff();
            BattleResultState = BattleResultState.Wait;
            float timer = 0.0f;
            // Waits frame by frame for up to time seconds, about 180 frames for 3 seconds at 60
            // fps. If GameIsDraw becomes true during that window, the state becomes Draw and the
            // wait ends early.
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

            // Only when no draw was found does the pending outcome take effect.
            if (BattleResultState == BattleResultState.Wait)
            {
                BattleResultState = resultState;
            }

            if (!_sentMatchResult)
            {
                // match results
                _sentMatchResult = true;
                GenericManager<MatchmakingManager>.Instance.ReportMatchResult((success, matchResultId) => {
                }, _activeMatchResultId, BattleResultState);
            }
        }

        public void NextBattle()
        {
            // Blocks repeated taps while an interstitial ad is pending, until MoveToNextBattle
            // clears the flag.
            if (_moveToNextBattleInterstitialPending)
            {
                return;
            }
            
            _moveToNextBattleInterstitialPending = true;
            if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 0)
            {
                // MoveToNextBattle is passed as both callbacks, so the transition goes ahead
                // whichever one the ad manager calls. During the first tutorial no ad is
                // attempted.
                GenericManager<AdManager>.Instance.AttemptToShowInterstitial(InterstitialAdSource.NextBattle, MoveToNextBattle, MoveToNextBattle);
            }
            else
            {
                MoveToNextBattle();
            }
        }

        void MoveToNextBattle()
        {
            _moveToNextBattleInterstitialPending = false;
            
            GenericManager<TransitionManager>.Instance.OrderTransition(0.5f, 1f);
            // Requests the ToAutoBattle state after a 0.5 and 1 second transition.
            GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.ToAutoBattle);
        }

        public void RematchBattle()
        {
            var description = GenericManager<TranslationService>.Instance.Get(LocalizationKey.RewindConfirmationDescription);

            // On confirmation, the popup calls SetUpReMatch; the cost is passed as a negative
            // amount.
            GenericManager<PopupManager>.Instance.PaymentConfirmationPopup.Show(-_rematchCost, 0, 0, SetUpReMatch, null, productType: "Rematch", confirmText: description, inventoryItemId: "");
        }

        public void RepeatBattle()
        {
            // Resets the per-match guards so the next round can report and resolve a fresh result.
            _repeat = true;
            _sentMatchResult = false;
            BattleResultState = BattleResultState.NotDefined;
            SetBattleEndCanvasActive(false);
            _rewardEffect.SetActive(false);

            GenericManager<StateManager>.Instance.ChangeCurrentState(GameState.BeginBattle);
            GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.StayInCurrentState);
            // Clearing the handle lets TrackEndConditions start a new result coroutine for the
            // rebuilt castles.
            _battleResultResolutionCoroutine = null;

            // Troops and projectiles are gathered from the castle scripts, so they must be removed
            // before DestroyCastles. DestroyCastles also schedules CountdownExit 2.5 seconds
            // later, after which CreateCastles rebuilds.
            RemoveActiveTroopsAndProjectiles();

            DestroyCastles();
            ClearDebris();
            CreateCastles();
        }

        void ClearDebris()
        {
            var list = FindObjectsOfType<GameObject>();
            foreach (var go in list)
            {
                // A layer is in the mask when OR-ing its bit leaves the mask unchanged. For
                // example, with mask 0b0110, layer 2 gives bit 0b0100 and the OR is unchanged, so
                // the object is destroyed; layer 0 gives 0b0111, so it is kept.
                if ((_debriLayers | (1 << go.layer)) == _debriLayers)
                {
                    Debug.Log(go.name);
                    Destroy(go);
                }
            }
        }

        // override / intercept base to enable showing the rematch button
        protected override void OnBattleOverVictory()
        {
            // After a victory, rematch is never offered; repeat is offered only against a cached
            // opponent. Both rematch and repeat flags are cleared here.
            _rematchButton.SetActive(false);
            if (GenericManager<MatchmakingManager>.Instance.CachedOpponent != null)
            {
                ShowRepeatButton();
            }
            
            _rematch = false;
            _repeat = false;
            base.OnBattleOverVictory();
        }

        // override / intercept base to enable showing the rematch button
        protected override void OnBattleOverDraw()
        {
            // After a draw or a defeat, a matchmade opponent gets the paid rematch button, while a
            // cached opponent gets the repeat button instead.
            if (GenericManager<MatchmakingManager>.Instance.CachedOpponent == null)
            {
                ShowRematchButton();
            }
            else
            {
                ShowRepeatButton();
            }

            base.OnBattleOverDraw();
        }

        // override / intercept base to enable showing the rematch button
        protected override void OnBattleOverDefeat()
        {
            if (GenericManager<MatchmakingManager>.Instance.CachedOpponent == null)
            {
                ShowRematchButton();
            }
            else
            {
                ShowRepeatButton();
            }

            base.OnBattleOverDefeat();
        }
        
        void ShowRematchButton()
        {
            // The rematch button stays hidden during the first tutorial.
            if (GenericManager<PlayerManager>.Instance.PlayerData.ActivateFirstTutorial == 0)
            {
                _rematchButton.SetActive(true);
            }
        }

        void ShowRepeatButton()
        {
            if (_rebeatButton == null)
            {
                Debug.LogError("Repeat button not set in battle");
            }
            _rebeatButton?.SetActive(true);
        }

        public void SetUpReMatch()
        {
            var powerscoreA = Castles[0].GetPowerScore();
            var powerscoreB = Castles[1].GetPowerScore();

            // Any result other than Defeat is priced as a Draw. The chest points computed for that
            // result are taken back from the player, while the experience figure is only stored in
            // _rewardExperience.
            if (BattleResultState == BattleResultState.Defeat)
            {
                _rewardChestPoints = GenericManager<ResourceManager>.Instance.ChestPointsGainedFromBattle(BattleResultState.Defeat, _battlePointsInBattle);
                _rewardExperience = GenericManager<ResourceManager>.Instance.ExperienceGainedFromBattle(BattleResultState.Defeat, powerscoreA, powerscoreB);
            }
            else 
            {
                _rewardChestPoints = GenericManager<ResourceManager>.Instance.ChestPointsGainedFromBattle(BattleResultState.Draw, _battlePointsInBattle);
                _rewardExperience = GenericManager<ResourceManager>.Instance.ExperienceGainedFromBattle(BattleResultState.Draw, powerscoreA, powerscoreB);
            }

            GenericManager<ResourceManager>.Instance.TakeResource(ResourceType.ChestPoints, _rewardChestPoints, "Subtraction", "Rematch", false);

            // Closes the confirmation popup if it is still showing before the battle is rebuilt.
            if (GenericManager<PopupManager>.Instance.PaymentConfirmationPopup.gameObject.activeInHierarchy)
            {
                GenericManager<PopupManager>.Instance.PaymentConfirmationPopup.Close();
            }

            // Set before RepeatBattle so CreateCastles keeps the current opponent and uses the
            // rematch version text.
            _rematch = true;
            RepeatBattle();

        }

        /// <summary>
        /// Delay between tearing castles down and leaving the countdown, giving the rebuilt castles
        /// time before the battle resumes.
        /// </summary>
        IEnumerator PrepareCastles(float time = 2.5f)
        {
            yield return new WaitForSeconds(time);
            CountdownExit();
        }
                
        void DestroyCastles()
        {
            // Each room is destroyed explicitly, then the castle root. Unity's Destroy takes
            // effect at the end of the frame, and the fields keep pointing at the destroyed
            // objects until CreateCastles reassigns them.
            if (_castleA != null)
            {
                foreach(var room in _castleAScript.Rooms)
                {
                    Destroy(room.gameObject);
                }
                Destroy(_castleA.gameObject);
            }

            if (_castleB != null)
            {
                foreach (var room in _castleBScript.Rooms)
                {
                    Destroy(room.gameObject);
                }
                Destroy(_castleB.gameObject);
            }

            StartCoroutine(PrepareCastles(2.5f));
        }

        void RemoveActiveTroopsAndProjectiles()
        {
            // Collects all five projectile lists of both castles into one list so a single pass
            // can clean them up.
            var flyingProjectiles = new List<Projectile>();
            flyingProjectiles.AddRange(_castleAScript.FlyingBallistaProjectiles);
            flyingProjectiles.AddRange(_castleAScript.FlyingCannonProjectiles);
            flyingProjectiles.AddRange(_castleAScript.FlyingCatapultProjectiles);
            flyingProjectiles.AddRange(_castleAScript.FlyingStarCallerProjectiles);
            flyingProjectiles.AddRange(_castleAScript.FlyingTrebuchetProjectiles);
            flyingProjectiles.AddRange(_castleBScript.FlyingBallistaProjectiles);
            flyingProjectiles.AddRange(_castleBScript.FlyingCannonProjectiles);
            flyingProjectiles.AddRange(_castleBScript.FlyingCatapultProjectiles);
            flyingProjectiles.AddRange(_castleBScript.FlyingStarCallerProjectiles);
            flyingProjectiles.AddRange(_castleBScript.FlyingTrebuchetProjectiles);

            foreach (var projectile in flyingProjectiles)
            {
                // Entries that are missing or already destroyed are skipped, so stale references
                // in the lists do no harm.
                if (projectile == null || projectile.gameObject == null || projectile.gameObject.IsDestroyed())
                    continue;
                
                //non-attached projectiles
                if (projectile.gameObject.activeInHierarchy && projectile.transform.parent == null)
                {
                    Destroy(projectile.gameObject);
                }
            }

            
            var allTroops = new List<BaseTrooper>();
            allTroops.AddRange(_castleAScript.AttackingTrooper);
            allTroops.AddRange(_castleBScript.AttackingTrooper);
            // Only troops that are active in the hierarchy are destroyed.
            foreach (var troop in allTroops)
            {
                if (troop.gameObject.activeInHierarchy)
                {
                    Destroy(troop.gameObject);
                }
            }
        }

        public void HealthOverride(float health)
        {
            // Stores the value only; the private HealthOverride(Castle) is what applies it to a
            // castle.
            _healthOverride = health;
        }
        
        
        void HealthOverride(Castle castle)
        {
            // With a positive override, every weapon's HealthOverride and every room's RoomHP is
            // set to the same value; null castles and values of zero or less change nothing.
            if (castle != null)
            {
                if (_healthOverride > 0)
                {
                    foreach (var weapon in castle.Weapons)
                    {
                        weapon.HealthOverride = _healthOverride;
                    }
                    foreach (var room in castle.Rooms)
                    {
                        room.RoomHP = _healthOverride;
                    }
                }
            }
        }
    }
}

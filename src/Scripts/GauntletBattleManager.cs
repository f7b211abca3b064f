/*
 * Runs gauntlet mode: a chain of AI-versus-AI battles. The player's saved castle on the left faces
 * enemy castles on the right, taken in order from the gauntlet configuration. During battle,
 * TrackEndConditions checks both castles and starts SetBattleResult. That coroutine waits, clears
 * troops and projectiles, and on victory runs StartNextBattle, which pays the round reward and
 * loads the next enemy while keeping the player's castle as it stands. A defeat or draw ends the
 * run, and the end screen lists the rewards collected. A rewarded-ad continue rebuilds the player
 * castle and replays the lost enemy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ApprienUnitySDK;
using TMPro;

using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
    public class GauntletBattleManager : BattleManagerBase, IStateManager
    {
        #region Variables and Inspector Access
        [SerializeField] 
        private AiAgentProfile _enemyAIProfile;
        [SerializeField]
        private AiAgentProfile _playerAIProfile;
        [SerializeField] 
        private bool _botBattle;
        [SerializeField] 
        [Space]
        private GameObject _roundWonCanvas;
        [SerializeField] 
        private TMP_Text _castlesDefeated;
        [SerializeField]
        protected GauntletConfiguration _gauntletConfig;
        
        /// <summary>
        /// Victories in the current run. Shown after each win, on the end screen and in analytics.
        /// </summary>
        private int _roundsWon;
        private bool _rewardableGame;
        private ResourceType _gauntletRewardResource;
        private int _gauntletRewardAmount;
        /// <summary>
        /// Total amount won per ResourceType in this run. Filled only when the game is rewardable.
        /// </summary>
        private Hashtable _rewardsEarned = new Hashtable();
        /// <summary>
        /// When false, CreateCastles keeps the current player castle with whatever damage it has
        /// taken. It is set false after each win and back to true by the ad continue.
        /// </summary>
        private bool _reloadPlayerCastle = true;
        /// <summary>
        /// Index into the configured gauntlet castles for the current enemy. It also selects that
        /// round's reward type and amount.
        /// </summary>
        [Space]
        private int _enemyCastleIndex;
    
        private GameObject _castleA;
        private Castle _castleAScript;
        private GameObject _castleB;
        private Castle _castleBScript;
        [SerializeField]
        private ParticleSystem _castleDestructionParticles; 
        
        /// <summary>
        /// Set by the first SetBattleResult to run and cleared only when the next round starts, so
        /// end conditions resolve once per battle.
        /// </summary>
        private bool _battleEnding;
        /// <summary>
        /// Rewarded-ad continues left, read from the feature manager in Awake.
        /// </summary>
        private int _adRetrysLeft;
        [SerializeField]
        private GameObject _continueByWatchingAdButton;

        #endregion

        #region Overrides
        protected override BattleCombatType _battleCombatType => BattleCombatType.Debug;
        
        public override void Awake()
        {
            base.Awake();
            // Replaces the shared battle manager instance after the base setup, so code that reads
            // BattleManagerBase.Instance reaches this manager.
            BattleManagerBase.Instance = this;
            Mode = GameMode.Gauntlet;
            _rewardableGame = UnityUtilities.GenericManager<PlayerManager>.Instance.GauntletModeRewarded;
            _adRetrysLeft = GenericManager<FeatureManager>.Instance.GetGauntletContinueCount();
        }

        protected override void InitializeBattle()
        {
            OpponentsIslandTheme = IslandTheme.Autumn;
            var playerTheme = GenericManager<PlayerManager>.Instance.CurrentThemeData.IslandTheme;
            _leftIslandController.Initialize(CastleDirection.LeftToRight, playerTheme, Mode);
            _rightIslandController.Initialize(CastleDirection.RightToLeft, OpponentsIslandTheme, Mode);
            
            CreateCastles();
            GenericManager<AnalyticsManager>.Instance.SendAnalyticsGauntletStart(_castleAScript.GetPowerScore(),_rewardableGame);
            
            InitializeEnvironment(playerTheme, OpponentsIslandTheme);
            // The castles must exist before the analytics call reads castle A's power score. The
            // countdown then ends after 4.5 seconds.
            StartCoroutine(CountdownOverTimer(4.5f));
        }

        public override void ExitState()
        {
            base.ExitState();
            _battlePointsInBattle = 0;
        }
        
        protected override void GiveRewards(BattleResultState state)
        {
        }

        public override void Countdown()
        {
            // currently there are no gauntlet specific actions needed
        }
        
        protected override void CreateCastles()
        {
            // Castle A is rebuilt from the player's current blueprint only when a reload is
            // requested. Between won rounds it is left in place.
            if (_reloadPlayerCastle)
            {
                
                if (_castleA != null)
                {
                    // Each room is destroyed along with the castle object itself.
                    foreach (var room in _castleAScript.Rooms)
                    {
                        Destroy(room.gameObject);
                    }
                    Destroy(_castleA.gameObject);
                }
                _castleA = Instantiate(_prefabList.GetFromAllPrefabs(AllPrefabs.Castle), _leftCastleSpawnPoint.transform.position, Quaternion.identity);
                        
                _castleAScript = _castleA.GetComponent<Castle>();
                
                Castles[0] = _castleAScript;
                Castles[0].ID = CastleID.CastleA;
                
                
                
                
                GenericManager<CastleSaveLoader>.Instance.LoadCastleFromPlayerManager(
                    GenericManager<PlayerManager>.Instance.PlayerData.CurrentCastleBlueprint, Castles[0],true);
                Castles[0].transform.parent = _leftCastleSpawnPoint.transform;
            
                Castles[0].SetRemainingWeapons();
                Castles[0].ShowInterior();
            }
            
            // Delete castle B has already been created and needs to be destroyed
            if (_castleB != null)
            {
                // Before the next enemy castle spawns, the previous one is destroyed and a
                // destruction particle effect plays.
                _castleDestructionParticles.Play();
                foreach (var room in _castleBScript.Rooms)
                {
                    Destroy(room.gameObject);
                }
            
                Destroy(_castleB.gameObject);
            }
            // Create a new castle from prefab
            _castleB = Instantiate(_prefabList.GetFromAllPrefabs(AllPrefabs.Castle), _rightCastleSpawnPoint.transform.position, Quaternion.identity);
            // store castle script
            _castleBScript = _castleB.GetComponent<Castle>();
            Castles[1] = _castleB.GetComponent<Castle>();
            Castles[1].ID = CastleID.CastleB;
            
            // Load castle
            _castleBTextAsset = _gauntletConfig.GetGauntletCastle(_enemyCastleIndex);

            // The enemy layout comes from the text asset at the current index. For example, index
            // 2 loads the third configured castle.
            CastleSaveLoader.LoadCastleFromTextAsset(_castleBTextAsset, Castles[1]);
            Castles[1].transform.parent = _rightCastleSpawnPoint.transform;
            
            Castles[1].SetRemainingWeapons();
            Castles[1].ShowInterior(false);

            // Both sides are driven by AI agents, and castle A uses the player profile. The human
            // agent is switched off, so the player does not aim or fire in this mode.
            _aiPlayerAgentB.AssignCastle(_castleBScript, _castleAScript);
            _aiPlayerAgentB.AssignProfile(_enemyAIProfile);
            
            _aiPlayerAgentA.AssignCastle(_castleAScript, _castleBScript);
            _aiPlayerAgentA.AssignProfile(_playerAIProfile);  
            
            _aiPlayerAgentA.gameObject.SetActive(true);
            _humanPlayerAgent.gameObject.SetActive(false);
         
            FlipAndPositionCastles();
            
            // Reward type and amount are read for the enemy just loaded. They are paid out if this
            // round is won.
            _gauntletRewardResource = _gauntletConfig.GetGauntletRewardType(_enemyCastleIndex);
            _gauntletRewardAmount = _gauntletConfig.GetGauntletRewardAmount(_enemyCastleIndex);
        }

        protected override void OnBattle()
        {
            // Debug keys v and d force a victory or a defeat with no delay.
            if (Utility.GetDebugKeyDown("v"))
            {
                StartCoroutine(SetBattleResult(0, BattleResultState.Victory)); 
            }

            if (Utility.GetDebugKeyDown("d"))
            {
                StartCoroutine(SetBattleResult(0, BattleResultState.Defeat)); 
            }

            TrackBattleDebug();
            TrackEndConditions();
            
            // Only a draw or a defeat moves to battle over. A victory goes on through
            // StartNextBattle, started from SetBattleResult.
            if ((BattleResultState == BattleResultState.Draw) || (BattleResultState == BattleResultState.Defeat))
            {
                ChangeBattleState(BattleState.BeginBattleOver);
            }
        }

        public override void TrackEndConditions()
        {
            if (_battleEnding) return;

            foreach (var castle in Castles)
            {
                // If Castles[0] falls, the result is defeat; if any other castle falls, it is
                // victory. A castle falls when its throne room is destroyed or it has no offence
                // left.
                BattleResultState state = castle == Castles[0] ? BattleResultState.Defeat : BattleResultState.Victory;

                float time =  2f;
                if (castle.ThroneRoom.Destroyed)
                {
                    // StartCoroutine runs the coroutine up to its first yield at once, so
                    // _battleEnding is already set when the next castle is checked. If both
                    // castles fall in the same frame, the later call exits and the defeat from
                    // Castles[0] stands.
                    _battleResultResolutionCoroutine = StartCoroutine(SetBattleResult(time, state));
                }else
                if (!castle.HasOffence) _battleResultResolutionCoroutine = StartCoroutine(SetBattleResult(time, state));
            }
        }

        protected override IEnumerator SetBattleResult(float time, BattleResultState resultState)
        {
            if (_battleEnding) yield break;
            FadeBattleMusicOff();
            
            _battleEnding = true;

            // The AI agents stop at once, and the state stays Wait during the delay, while the
            // outcome can still become a draw.
            _aiPlayerAgentA.Active = false;
            _aiPlayerAgentB.Active = false;
            BattleResultState = BattleResultState.Wait;
            float timer = 0;
            // Each frame of the delay checks for a draw. With time 2, a draw found after 1 second
            // ends the wait early as Draw.
            while (timer<time)
            {
                timer += Time.deltaTime;
                if (GameIsDraw(resultState))
                {
                    BattleResultState = BattleResultState.Draw;
                    break;
                }
                yield return null;
            }
            RemoveActiveTroopsAndProjectiles();
            
            
            // fast forward
            if (BattleResultState == BattleResultState.Wait)
            {
                // Wait still being set means no draw was found, so the requested result applies.
                BattleResultState = resultState; 
            }

            if (BattleResultState == BattleResultState.Victory)
            {
                StartCoroutine(StartNextBattle());
            }
        }

        private IEnumerator StartNextBattle()
        {
            // Incremented first so the reward text and analytics show the new count.
            _roundsWon += 1;
            if (_rewardableGame)
            {
                var icon = GetRewardIcon(_gauntletRewardResource);
                
                // Gems go through the hard currency call. Every other resource type goes through
                // GiveResource, tagged with the battle source.
                if (_gauntletRewardResource == ResourceType.Gems)
                {
                    GenericManager<ResourceManager>.Instance.AddHardCurrency(_gauntletRewardAmount, "Reward", "Gauntlet");
                }
                else
                {
                    GenericManager<ResourceManager>.Instance.GiveResource(_gauntletRewardResource, _gauntletRewardAmount,
                        "Gauntlet", BattleSource);
                }

                _castlesDefeated.text = GenericManager<TranslationService>.Instance.Get(LocalizationKey.GauntletModeRoundsWon.ToString()) + " " + _roundsWon.ToString() + "\n+" + _gauntletRewardAmount + " "+ icon;

                // Amounts add up per resource. For example, two 50-gold rounds leave 100 under
                // Gold.
                if (_rewardsEarned.Contains(_gauntletRewardResource))
                {
                    var val = (int)_rewardsEarned[_gauntletRewardResource];
                    _rewardsEarned[_gauntletRewardResource] = val + _gauntletRewardAmount;
                }
                else
                {
                    _rewardsEarned.Add(_gauntletRewardResource, _gauntletRewardAmount);
                }
            }
            else
            {
                _castlesDefeated.text = GenericManager<TranslationService>.Instance.Get(LocalizationKey.GauntletModeRoundsWon.ToString()) + " " + _roundsWon.ToString();
            }
  
             
            _roundWonCanvas.SetActive(true);

            GenericManager<AnalyticsManager>.Instance.SendAnalyticsGauntletWin(_roundsWon);

            
            // The round-won banner stays up for 3 seconds before the next enemy loads against the
            // kept player castle.
            yield return new WaitForSeconds(3);
            _reloadPlayerCastle = false;
            RestartGauntletBattle();
        }
        

        private void RestartGauntletBattle()
        {
            //Next Castle
            if (_enemyCastleIndex < _gauntletConfig.Castles.Length - 1)
            {
                // Reached only while another enemy remains. With five configured castles, indices
                // 0 to 3 advance here, and a win at index 4 falls through to the end canvas. The
                // result state and ending flag are reset so the new battle can resolve its own
                // end.
                BattleResultState = BattleResultState.NotDefined;
                _battleEnding = false;
                SetBattleEndCanvasActive(false);
                _rewardEffect.SetActive(false);
                
            
                GenericManager<StateManager>.Instance.ChangeCurrentState(GameState.Battle);
                GenericManager<StateManager>.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                // The index is raised before CreateCastles so the new enemy and its reward are the
                // ones loaded.
                _enemyCastleIndex += 1;
                CreateCastles();
                StartCoroutine(PrepareCastles());
                return;
            }
            // No enemies left: the end canvas opens with the reward effect, and the streak text is
            // emptied.
            SetBattleEndCanvasActive(true);
            _winStreakText.text = "";
            _rewardEffect.SetActive(true);
        }

        public void RewardedAdContinue()
        {
            if (_adRetrysLeft <= 0) return;
            _reloadPlayerCastle = true;
            // The index steps back so RestartGauntletBattle's increment lands on the same enemy.
            // Losing at index 2 goes to 1 and back to 2, and the player castle is rebuilt from its
            // blueprint.
            _enemyCastleIndex -= 1;
            RestartGauntletBattle();
            _adRetrysLeft -= 1;
            SetBattleEndCanvasActive(false);
        }

        private IEnumerator PrepareCastles(float time=2.5f)
        {
            _roundWonCanvas.SetActive(false);
            // The round-won canvas hides at once. After the delay (2.5 seconds by default),
            // CountdownExit starts the battle.
            yield return new WaitForSeconds(time);
            
            CountdownExit();
        }

        #region Overrides /// OverrideForBalanceDuplicates
        
        private void RemoveActiveTroopsAndProjectiles()
        {
            List<Projectile> listOfProjectiles = new List<Projectile>();
            // Castle A carries over between rounds, so its arcane shield and black hole interiors
            // are reset here.
            foreach (var interior in _castleAScript.Interiors)
            {
                if (interior.InteriorType == RoomInterior.ArcaneShield)
                {
                    ((ArcaneBubble)interior).ResetInterior();
                }
                if (interior.InteriorType == RoomInterior.BlackHole)
                {
                    ((BlackHole)interior).ResetInterior();
                }
            }
            
            listOfProjectiles.AddRange(_castleAScript.FlyingBallistaProjectiles);
            listOfProjectiles.AddRange(_castleAScript.FlyingCannonProjectiles);
            listOfProjectiles.AddRange(_castleAScript.FlyingCatapultProjectiles);
            listOfProjectiles.AddRange(_castleAScript.FlyingStarCallerProjectiles);
            listOfProjectiles.AddRange(_castleAScript.FlyingTrebuchetProjectiles);
            listOfProjectiles.AddRange(_castleBScript.FlyingBallistaProjectiles);
            listOfProjectiles.AddRange(_castleBScript.FlyingCannonProjectiles);
            listOfProjectiles.AddRange(_castleBScript.FlyingCatapultProjectiles);
            listOfProjectiles.AddRange(_castleBScript.FlyingStarCallerProjectiles);
            listOfProjectiles.AddRange(_castleBScript.FlyingTrebuchetProjectiles);

            // A projectile is destroyed only if it is still alive, active in the hierarchy and has
            // no parent.
            foreach (var p in listOfProjectiles)
            {
                if (p == null) continue;
                if (p.gameObject == null) continue;
                if (p.gameObject.IsDestroyed()) continue;
                if (p.gameObject.activeInHierarchy == false) continue;
                if (p.transform.parent != null) continue;
                Destroy(p.gameObject);
            }
            List<BaseTrooper> listOfTroopers = new List<BaseTrooper>();
            listOfTroopers.AddRange(_castleAScript.AttackingTrooper);
            listOfTroopers.AddRange(_castleBScript.AttackingTrooper);

            foreach (var t in listOfTroopers)
            {
                // Each active attacker is destroyed. If its garrison still stands, the garrison
                // gets one troop back, so castle A's garrisons keep their count into the next
                // round.
                if (t.gameObject.activeInHierarchy)
                {
                    if (!t.SpawnerGarrison.Destroyed)
                    {
                        t.SpawnerGarrison.TroopsLeft += 1;
                    }
                    
                    Destroy(t.gameObject);
                }
            }
            
            // Castle A's garrison displays are refreshed to show the troops just returned.
            foreach (var interior in _castleAScript.Interiors)
            {
                if (interior.IsGarrison)
                {
                    ((Garrison)interior).UpdateStatusDisplay();
                }
            }
            
            
            // Cleared after the loops so the lists hold no destroyed objects.
            _castleAScript.AttackingTrooper.Clear();
            _castleAScript.FlyingBallistaProjectiles.Clear();
            _castleAScript.FlyingCannonProjectiles.Clear();
            _castleAScript.FlyingCatapultProjectiles.Clear();
            _castleAScript.FlyingTrebuchetProjectiles.Clear();
            _castleAScript.FlyingStarCallerProjectiles.Clear();
            
            _castleBScript.FlyingBallistaProjectiles.Clear();
            _castleBScript.FlyingCannonProjectiles.Clear();
            _castleBScript.FlyingCatapultProjectiles.Clear();
            _castleBScript.FlyingTrebuchetProjectiles.Clear();
            _castleBScript.FlyingStarCallerProjectiles.Clear();
        }
        
        protected override void OnBattleOverVictory()
        {
            // end_condition 1 selects the victory effect; the defeat path uses 2.
            _rewardEffect.GetComponent<Animator>().SetInteger("end_condition",1);
            DisplayBattleRewards();
            _victoryBanner.sprite = _victoryBannerSpriteList.GetByIndex(0);
            string btlRes = GenericManager<TranslationService>.Instance.Get(LocalizationKey.BattleEndVictory.ToString());
            _battleResultText.text = btlRes;
            
            var result = GenericManager<AudioManager>.Instance.GetAudioPoolObject(AudioType.BattleEndThemeNormalVictory);
            if (result != null)
            {
                result.component.UnloadClips();
            }
        }
        
        protected override void OnBattleOverDraw()
        {
            // A draw is shown exactly like a defeat.
            OnBattleOverDefeat();
        }
        
        protected override void OnBattleOverDefeat()
        {
            _rewardEffect.GetComponent<Animator>().SetInteger("end_condition",2);
            DisplayBattleRewards();
            _victoryBanner.sprite = _victoryBannerSpriteList.GetByIndex(2);
            string btlRes = GenericManager<TranslationService>.Instance.Get(LocalizationKey.BattleEndDefeat.ToString());
            _battleResultText.text = btlRes;
            
            var result = GenericManager<AudioManager>.Instance.GetAudioPoolObject(AudioType.BattleEndThemeNormalDefeat);
            int roundWonAmount = _roundsWon;
            GenericManager<AnalyticsManager>.Instance.SendAnalyticsGauntletEnd(_roundsWon, GenericRewardType.Gems.ToString(), roundWonAmount);
        }
        
        protected override void DisplayBattleRewards()
        {
            string rewardText = "";
            if (_rewardableGame)
            {
                // Each earned resource becomes a line "+ amount icon". Hashtable key order is not
                // fixed, so the lines may come in any order.
                foreach (var key in _rewardsEarned.Keys)
                {
                    var val = (int)_rewardsEarned[key];
                    var resource = (ResourceType)key;
                    var resourceIcon = GetRewardIcon(resource);
                    rewardText += "+ " + val +" " + resourceIcon + "\n";
                }  
                _winStreakText.text = GenericManager<TranslationService>.Instance.Get(LocalizationKey.BattleEndRewardText) + "\n" +
                                      rewardText + "\n" + GenericManager<TranslationService>.Instance.Get(LocalizationKey.GauntletModeRoundsWon.ToString()) + " " + _roundsWon.ToString(); 
            }
            else
            {
                _winStreakText.text =GenericManager<TranslationService>.Instance.Get(LocalizationKey.GauntletModeRoundsWon.ToString()) + " " + _roundsWon.ToString(); 
            }
        }
        
        private string GetRewardIcon(ResourceType rs)
        {
            // Returns a TextMeshPro inline sprite tag with a leading space for listed resource
            // types. Any other type gets an empty string, so the amount shows without an icon.
            switch (rs)
            {
                case ResourceType.Gold:
                    return " <sprite=30>";
                case ResourceType.Gems:
                    return " <sprite=31>";
                case ResourceType.ChestPoints:
                    return " <sprite=9>";
                case ResourceType.SpiritPoints:
                    return " <sprite=36>";
                case ResourceType.Experience:
                    return " <sprite=32>";
                case ResourceType.Scrap:
                    return " <sprite=47>";
                default:
                    return "";
            }
        }
        #endregion
        #endregion
    }
}

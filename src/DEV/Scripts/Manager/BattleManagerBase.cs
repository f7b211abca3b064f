/*
 * Runs a battle scene as a state machine driven from Update. After the first second, each frame
 * reads the global GameState from StateManager and calls BeginState, RunState or ExitState.
 * RunState then steps BattleState through Countdown, CountdownExit, OnBattle, BeginBattleOver and
 * BattleOver. Subclasses supply castle creation, the countdown, end-condition tracking and result
 * coroutines; once they set BattleResultState to a final value, OnBattle moves to BeginBattleOver.
 * That step grants chest points and experience, updates the win streak, animates reward text and
 * sends analytics. Castles[0] is the player's side (score A) and Castles[1] the opponent's (score
 * B), while a looping coroutine re-rolls the wind.
 */
using System;
using System.Collections;
using System.Linq;
using GameAnalyticsSDK;
using PlayFab;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityUtilities;
using Random = UnityEngine.Random;
using TMPro;

namespace SiegeCastles
{
    /// <summary>
    /// Abstract base for the battle scene managers. A subclass must provide the combat type, battle
    /// initialization, castle creation, the countdown, end-condition tracking and the timed result
    /// coroutine; the rest of the flow is shared here.
    /// </summary>
    public abstract class BattleManagerBase : MonoBehaviour, IStateManager
    {
        #region Members

        /// <summary>
        /// Shared static reference; CountdownOverTimer changes the battle state through it rather
        /// than through this.
        /// </summary>
        public static BattleManagerBase Instance;

        /// <summary>
        /// Values placed inside TextMeshPro rich-text color tags by GetChangeWithSignOrEmpty; a
        /// color name and a hex RGBA string are both accepted there.
        /// </summary>
        protected const string RedTextColor = "red";
        protected const string GreenTextColor = "green";
        protected const string LightBlueTextColor = "#00EAFFFF";

        /// <summary>
        /// Copy of StateManager's current state, refreshed on every Update after the first second
        /// and serialized so it shows in the inspector.
        /// </summary>
        [SerializeField]
        protected GameState _state;
        /// <summary>
        /// Written by subclass result logic; OnBattle leaves the fight once this is anything other
        /// than NotDefined or Wait.
        /// </summary>
        public BattleResultState BattleResultState;

        [Tooltip("Defines Gamemode, dont worry, code will fill this based which BattleManager we have")]
        public GameMode Mode;

        [Header("UI References")]
        [SerializeField]
        protected SpriteList _victoryBannerSpriteList;
        [SerializeField]
        protected Text _windText;
        [SerializeField]
        protected GameObject _battle_UIControl_Canvas;
        [SerializeField]
        protected GameObject _battleEndCanvas;

        /// <summary>
        /// FormerlySerializedAs keeps inspector references that were saved under the old field
        /// name.
        /// </summary>
        [FormerlySerializedAs("GoldRewardText")]
        public TextMeshProUGUI _winStreakText;
        public TextMeshProUGUI _chestRewardText;
        public TextMeshProUGUI _experienceRewardText;
        public TextMeshProUGUI _spiritConsumptionText;
        [SerializeField]
        protected GameObject _rewardEffect;
        [SerializeField]
        protected TextMeshProUGUI _battleResultText;
        [SerializeField]
        protected Image _victoryBanner;
        [SerializeField]
        protected Button _nextBattleButton;
        [SerializeField]
        protected GameObject _rewardContent;

        [Header("Island References")]
        [SerializeField]
        protected Transform _leftCastleSpawnPoint;
        [SerializeField]
        protected Transform _rightCastleSpawnPoint;
        [SerializeField]
        protected IslandController _leftIslandController;
        [SerializeField]
        protected IslandController _rightIslandController;
        [SerializeField]
        protected BattleEnvironmentController _battleEnvironmentController;

        [Space(10)]
        [SerializeField]
        protected ResourceAnimator.ResourceAnimatorMap[] _resourceAnimatorMaps;

        [Header("AI References")]
        [Tooltip("Give Reference to human player agent")]
        [SerializeField]
        protected HumanPlayerAgent _humanPlayerAgent;
        [Tooltip("Give Reference to AI player agent, A Castle")]
        [SerializeField]
        protected AIPlayerAgentBase _aiPlayerAgentA;
        [Tooltip("Give Reference to AI player agent, B Castle")]
        [SerializeField]
        protected AIPlayerAgentBase _aiPlayerAgentB;
        public Vector2 AimPosOrigin;
        [HideInInspector]
        public Transform FireButtonTransform;

        [SerializeField]
        protected Camera _rewardCamera;

        [SerializeField]
        protected CastleTextAssets _castleTextAssets;

        [Header("Temporary Opponents IslandTheme")]
        public IslandTheme OpponentsIslandTheme;

        /// <summary>
        /// Seconds since Awake. Update uses it to hold the state machine for the first second, and
        /// analytics reports it as time played.
        /// </summary>
        protected float _battleTime;

        protected TextAsset _castleATextAsset;
        protected TextAsset _castleBTextAsset;

        [SerializeField]
        protected PrefabList _prefabList;

        [Header("Wind")]
        protected IEnumerator _windChangeCoroutine;
        /// <summary>
        /// The x part of a random unit vector, so it lies in [-1, 1] and its sign gives the wind's
        /// side.
        /// </summary>
        protected float _windDirection;

        [SerializeField]
        [Tooltip("Effects the overall power of the wind. Constant")]
        protected float WindScale;

        [SerializeField]
        protected float _windChangeBaseTime = 8.0f;
        [SerializeField]
        [Tooltip("Random deviation from Wind Change Base Time, either + or -")]
        protected float _windChangeRandomTime = 3.0f;

        // Reward compabilities
        protected int _battlePointsInBattle;
        protected int _rewardChestPoints;
        protected int _rewardExperience;
        /// <summary>
        /// GiveRewards here grants no gold; DisplayBattleRewards animates gold only when this is
        /// above zero.
        /// </summary>
        protected int _rewardGold;

        /// <summary>
        /// Makes sure InitializeBattle runs only once, even though BeginState runs on every frame
        /// of the BeginBattle state.
        /// </summary>
        protected bool _initialized;
        public BattleState BattleState;

        [Space(20)]
        public ChallengeResult _challengeResult;

        /// <summary>
        /// Makes FadeBattleMusicOff take effect only once per battle.
        /// </summary>
        protected bool _battleMusicFaded;

        /// <summary>
        /// Signed wind force: for example, direction -0.6 with WindScale 10 gives -6. The setter is
        /// empty, so assigning to this property has no effect.
        /// </summary>
        public float WindPower {
            get { return _windDirection * WindScale; }
            private set { }
        }

        /// <summary>
        /// Two slots: index 0 gives power score A and the player analytics, and index 1 is the
        /// opponent.
        /// </summary>
        public Castle[] Castles = new Castle[2];

        protected int _powerScoreA;
        protected int _powerScoreB;

        public const string BattleSource = "Battle";
        protected MatchmakingOpponent _opponent;
        private RandomAudioClip _randomAudioWind;
        protected Coroutine _battleResultResolutionCoroutine;
        private Guid _matchGuid = Guid.NewGuid();
        /// <summary>
        /// Set after the first CountdownExit so that in Gauntlet mode the player's rooms are
        /// connected only once for the life of this manager.
        /// </summary>
        private bool _gauntletPlayerRoomsConnected;

        #endregion

        #region Methods

        #region Awake

        /// <summary>
        /// Reports a level start to Unity Analytics with the scene name and build index. It sends
        /// the game's own battle-start event only when the analytics manager, the player manager
        /// and the current theme data all exist. It then resets the battle clock and gives the
        /// opponent the Grass theme when none was chosen.
        /// </summary>
        public virtual void Awake()
        {
            var loadedScene = SceneManager.GetActiveScene();
            AnalyticsEvent.LevelStart(loadedScene.name, loadedScene.buildIndex, null);

            if (AnalyticsManager.Instance != null && PlayerManager.Instance != null && PlayerManager.Instance.CurrentThemeData != null)
            {
                AnalyticsManager.Instance.SendAnalyticsBattleStart(this._battleCombatType, PlayerManager.Instance.CurrentThemeData.IslandTheme);
            }

            this._battleTime = 0.0f;

            if (this.OpponentsIslandTheme == IslandTheme.None)
            {
                this.OpponentsIslandTheme = IslandTheme.Grass;
            }

        }

        protected abstract BattleCombatType _battleCombatType { get; }

        protected abstract void InitializeBattle();

        protected abstract void CreateCastles();

        protected abstract IEnumerator SetBattleResult(float time, BattleResultState resultState);

        /// <summary>
        /// Raises the target power score by 5% per win-streak step before asking for the closest
        /// stored castle. For example, streak 10 and score 1000 give 1000 × 1.5 = 1500. The
        /// division is in floats, so odd streaks still count.
        /// </summary>
        protected TextAsset GetEnemyCastle(int winstreak, int powerScore)
        {
            powerScore = Mathf.RoundToInt(powerScore * (1.0f + winstreak / 20.0f));
            return GenericManager<CastleSaveLoader>.Instance.GetClosestCastle(powerScore);
        }

        #endregion

        #region Updates

        protected virtual void Update()
        {
            this._battleTime += Time.deltaTime;

            // The whole state machine stays idle for about the first second after the scene loads.
            if (this._battleTime < 1.0f)
            {
                return;
            }
            
            this._state = StateManager.Instance.CurrentState;

            switch (this._state)
            {
                case GameState.BeginBattle:
                    this.BeginState();
                    break;

                case GameState.Battle:
                    this.RunState();
                    break;

                case GameState.ExitBattle:
                    this.ExitState();
                    break;
            }
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Sails both islands in over the given number of seconds and crashes them together at the
        /// end of it, with the matching approach waves. After the wait it moves the battle to
        /// CountdownExit.
        /// </summary>
        protected virtual IEnumerator CountdownOverTimer(float time)
        {
            this._leftIslandController.EnterToScene(IslandEntryType.Sailing, time, true, time);
            this._rightIslandController.EnterToScene(IslandEntryType.Sailing, time, true, time);
            this._leftIslandController.CrashAfterTime(time);
            this._rightIslandController.CrashAfterTime(time);
            const bool CastleASailing = true;
            const bool CastleBSailing = true;
            this.SetEnvironmentCollisionEffects(CastleASailing, CastleBSailing, time);

            yield return new WaitForSeconds(time);

            Instance.ChangeBattleState(BattleState.CountdownExit);
        }
        protected virtual void InitializeEnvironment(IslandTheme theme, IslandTheme opponentTheme)
        {
            this._battleEnvironmentController.Initialize(theme, opponentTheme, this.Mode);
        }

        protected virtual void SetEnvironmentCollisionEffects(bool island_A_Sailing, bool island_B_Sailing, float time)
        {
            this._battleEnvironmentController.SetIslandCollision(time);
            this._battleEnvironmentController.SetApproachWaves(island_A_Sailing, island_B_Sailing, time);
        }

        /// <summary>
        /// Must run after both Castles entries exist. The saved scores are later used for
        /// experience rewards and for battle-end analytics.
        /// </summary>
        protected void StorePowerScores()
        {
            this._powerScoreA = this.Castles[0].GetPowerScore();
            this._powerScoreB = this.Castles[1].GetPowerScore();
        }

        /// <summary>
        /// Stakes spirit points for the battle. The full default is taken when the player has
        /// enough. If the player has less but more than zero, all of it is taken; with default 5
        /// and a balance of 3, 3 are taken. With zero or less, nothing is taken and the constant
        /// minimum is used instead.
        /// </summary>
        protected virtual void SetBattlePointsToBattle()
        {
            var defaultBattlePoints = GenericManager<ResourceManager>.Instance.GetSpiritPointsToBattle();

            if (GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.SpiritPoints >= defaultBattlePoints)
            {
                this._battlePointsInBattle = defaultBattlePoints;
                GenericManager<ResourceManager>.Instance.TakeResource(ResourceType.SpiritPoints, defaultBattlePoints, "Subtraction", BattleSource);
            }
            else if (GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.SpiritPoints < defaultBattlePoints && GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.SpiritPoints > 0)
            {
                this._battlePointsInBattle = GenericManager<SaveLoadManager>.Instance.CurrentPlayerResources.SpiritPoints;
                GenericManager<ResourceManager>.Instance.TakeResource(ResourceType.SpiritPoints, this._battlePointsInBattle, "Subtraction", BattleSource);
            }
            else
            {
                this._battlePointsInBattle = Constants.Reference.MinimumBattlePointsToBattle;
            }
        }

        public virtual void BeginStateActivations()
        {
            this._battle_UIControl_Canvas.SetActive(true);
        }

        /// <summary>
        /// Called on every frame while the global state is BeginBattle. When no transition is
        /// running, it switches the global state to Battle, so the camera, music and transition
        /// setup below happens on that single frame.
        /// </summary>
        public virtual void BeginState()
        {
            this.BeginStateActivations();
            this.SetBattleEndCanvasActive(false);

            this._windChangeCoroutine = this.ChangeWind();
            StartCoroutine(this._windChangeCoroutine);

            if (!this._initialized)
            {
                this._initialized = true;
                InitializeBattle();
            }

            if (!TransitionManager.Instance.InTransition)
            {
                // Pinch zoom preparation
                TransitionManager.Instance.PinchZoom.Reset();
                TransitionManager.Instance.PinchZoom.enabled = true;
                PopupManager.Instance.AlwaysOnlinePopup.ToggleAutoActive(FeatureManager.Instance.ShouldForceOnline(AlwaysOnlineLocation.Battle));

                StateManager.Instance.ChangeCurrentState(GameState.Battle);
                StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);

                var cameraA = TransitionManager.Instance.MainCamera;
                var screenRatioMax = 16f / 9f;
                var screenRatioMin = 4f / 3f;
                // Maps the main camera's aspect, clamped between 4:3 and 16:9, to a 0–1 blend. At
                // 4:3 this gives a shift of 7 and a field of view of 45, and at 16:9 a shift of 0
                // and 38. An aspect of 1.5 gives a blend of 0.375, a shift of about 4.38 and a
                // field of view of about 42.4.
                float screenRatioLerp = (Mathf.Clamp(cameraA.aspect, screenRatioMin, screenRatioMax) - screenRatioMin) / (screenRatioMax - screenRatioMin);
                float shiftMax = 7f;
                float shiftMin = 00f;
                float fovMax = 45f;
                float fovMin = 38f;
                float shiftValue = Mathf.Lerp(shiftMax, shiftMin, screenRatioLerp);
                float fovValue = Mathf.Lerp(fovMax, fovMin, screenRatioLerp);
                TransitionManager.Instance.OrderOffScreenCameraShift(new Vector3(0f, shiftValue, TransitionManager.Instance.MainCamera.transform.position.z), fovValue);
                AudioManager.Instance.PlayMusic(MusicType.BattleMusic, 5.0f);
                TransitionManager.Instance.OrderTransition(0.5f, 0.0f);
            }
        }

        #endregion
        #region Exits
        /// <summary>
        /// Loads the scene that matches StateManager.NextState, but only when no transition is
        /// running. Otherwise nothing happens and Update calls this again on the next frame. Only
        /// the Kingdom path stops the wind coroutine and unloads the cached wind clips.
        /// </summary>
        public virtual void ExitState()
        {
            if (StateManager.Instance.NextState == NextGameState.ToKingdom && !TransitionManager.Instance.InTransition)
            {
                StopCoroutine(this._windChangeCoroutine);

                if (_randomAudioWind != null)
                {
                    _randomAudioWind.UnloadClips();
                }

                StateManager.Instance.ChangeCurrentState(GameState.BeginKingdom);
                StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                StateManager.Instance.SCLoadScene("Kingdom");
            }
            else if (StateManager.Instance.NextState == NextGameState.ToBattle && !TransitionManager.Instance.InTransition)
            {
                StateManager.Instance.ChangeCurrentState(GameState.BeginBattle);
                StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                // BattleSource is the string "Battle", so this reloads the scene of that name.
                StateManager.Instance.SCLoadScene(BattleSource);
            }
            else if (StateManager.Instance.NextState == NextGameState.ToAutoBattle && !TransitionManager.Instance.InTransition)
            {
                StateManager.Instance.ChangeCurrentState(GameState.BeginBattle);
                StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                StateManager.Instance.SCLoadScene("AutoBattle");
            }
            else if (StateManager.Instance.NextState == NextGameState.ToDebugBattle && !TransitionManager.Instance.InTransition)
            {
                StateManager.Instance.ChangeCurrentState(GameState.BeginBattle);
                StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);             
                StateManager.Instance.SCLoadScene("DebugBattleNewAI");
            }
            else if (StateManager.Instance.NextState == NextGameState.ToGauntletBattle && !TransitionManager.Instance.InTransition)
            {
                StateManager.Instance.ChangeCurrentState(GameState.BeginBattle);
                StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                StateManager.Instance.SCLoadScene("GauntletBattle");
            }
            else if (StateManager.Instance.NextState == NextGameState.ToPvEBattle && !TransitionManager.Instance.InTransition)
            {
                StateManager.Instance.ChangeCurrentState(GameState.BeginBattle);
                StateManager.Instance.ChangeNextState(NextGameState.StayInCurrentState);
                StateManager.Instance.SCLoadScene("PvEBattle");
            }
        }
        #endregion

        #region Battle Run

        /// <summary>
        /// Any pending next state, such as the one BackToKingdom sets, switches the global state to
        /// ExitBattle and skips the battle step for this frame. BattleOverExit has no case here, so
        /// the battle idles once it gets there.
        /// </summary>
        public void RunState()
        {
            if (StateManager.Instance.NextState != NextGameState.StayInCurrentState)
            {
                StateManager.Instance.ChangeCurrentState(GameState.ExitBattle);
                return;
            }
            
            switch (this.BattleState)
            {
                case BattleState.Countdown:
                    this.Countdown();
                    break;

                case BattleState.CountdownExit:
                    this.CountdownExit();
                    break;

                case BattleState.OnBattle:
                    this.OnBattle();
                    break;

                case BattleState.BeginBattleOver:
                    this.BeginBattleOver();
                    break;

                case BattleState.BattleOver:
                    this.BattleOver();
                    break;
            }
        }
        public abstract void Countdown();
        /// <summary>
        /// Makes the two castles face each other. If castle A faces Right, it keeps its place and B
        /// is mirrored only when B also faces Right. If A faces Left, the two swap spawn points and
        /// are reparented under them, and B is mirrored when it faces Left so it points right
        /// toward A.
        /// </summary>
        public virtual void FlipAndPositionCastles()
        {
            if (Castles[0].CastleDirection == CastleDirection.Right) //right castle
            {
                if (Castles[1].CastleDirection == CastleDirection.Left)
                {
                    Castles[1].transform.localScale = new Vector3(1, 1, 1); // normal
                }
                else
                {
                    Castles[1].transform.localScale = new Vector3(-1, 1, 1); // flip
                }
            }
            else //left castle
            {
                if (Castles[1].CastleDirection == CastleDirection.Left)
                {
                    Castles[1].transform.localScale = new Vector3(-1, 1, 1); // flip
                    Castles[0].transform.position = _rightCastleSpawnPoint.transform.position;
                    Castles[1].transform.position = _leftCastleSpawnPoint.transform.position;
                    Castles[0].transform.parent = _rightCastleSpawnPoint.transform;
                    Castles[1].transform.parent = _leftCastleSpawnPoint.transform;
                }
                else
                {
                    Castles[1].transform.localScale = new Vector3(1, 1, 1); // normal
                    Castles[0].transform.position = _rightCastleSpawnPoint.transform.position;
                    Castles[1].transform.position = _leftCastleSpawnPoint.transform.position;
                    Castles[0].transform.parent = _rightCastleSpawnPoint.transform;
                    Castles[1].transform.parent = _leftCastleSpawnPoint.transform;
                }
            }
        }
        /// <summary>
        /// Readies both castles and their default weapons and links each room to the one below it.
        /// It then turns on both AI agents and pinch zoom before the fight begins. Because it sets
        /// OnBattle at the end, it runs only once per countdown.
        /// </summary>
        protected virtual void CountdownExit()
        {
            this.Castles[0].InitializeCastleForBattle();
            this.Castles[1].InitializeCastleForBattle();

            this.Castles[0].SetDefaultCurrentWeapon();
            this.Castles[1].SetDefaultCurrentWeapon();

            foreach (var castleRoom in Castles[0].Rooms)
            {
                // In Gauntlet mode the loop breaks at once after the first pass, so the player's
                // rooms are not linked a second time; other modes link them on every pass.
                if (Mode == GameMode.Gauntlet)
                {
                    if(_gauntletPlayerRoomsConnected)
                    {
                        break;
                    }
                }

                castleRoom.ConnectToRoomBelow();
            }
            _gauntletPlayerRoomsConnected = true;

            foreach (var castleRoom in Castles[1].Rooms)
            {
                castleRoom.ConnectToRoomBelow();
            }

            this._aiPlayerAgentA.Initialize();
            this._aiPlayerAgentB.Initialize();
            this._aiPlayerAgentA.Active = true;
            this._aiPlayerAgentB.Active = true;

            // Pinch zoom preparation
            TransitionManager.Instance.PinchZoom.enabled = true;

            this.ChangeBattleState(BattleState.OnBattle);
        }

        public abstract void TrackEndConditions();
        /// <summary>
        /// Debug keys: v, d and t start the result coroutine with zero delay as a victory, defeat
        /// or draw. f and s raise or lower the time scale by 1, and the time scale never goes below
        /// 0.
        /// </summary>
        protected void TrackBattleDebug()
        {
            if (Utility.GetDebugKeyDown("v"))
            {
                StartCoroutine(this.SetBattleResult(0, BattleResultState.Victory));
            }

            if (Utility.GetDebugKeyDown("d"))
            {
                StartCoroutine(this.SetBattleResult(0, BattleResultState.Defeat));
            }

            if (Utility.GetDebugKeyDown("t"))
            {
                StartCoroutine(this.SetBattleResult(0, BattleResultState.Draw));
            }

            if (Utility.GetDebugKeyDown("f"))
            {
                Time.timeScale += 1;
            }
            if (Utility.GetDebugKeyDown("s"))
            {
                Time.timeScale -= 1;
                if (Time.timeScale <= 0)
                    Time.timeScale = 0;
            }
        }

        /// <summary>
        /// Runs every frame of the fight. The subclass's end-condition check may set
        /// BattleResultState, and a final value moves the battle on at the end of this same frame.
        /// </summary>
        protected virtual void OnBattle()
        {
            this.TrackBattleDebug();

            this.TrackEndConditions();

            if (this.BattleResultState != BattleResultState.NotDefined &&
                this.BattleResultState != BattleResultState.Wait)
            {
                this.ChangeBattleState(BattleState.BeginBattleOver);
            }
        }

        /// <summary>
        /// Decides whether an outcome counts as a draw. It does when both thrones are destroyed, or
        /// when both thrones stand but neither side has offence. It also does when a pending
        /// Victory comes with the player's own throne lost, or a pending Defeat with the opponent's
        /// throne lost. For example, pendingState Victory with castle A's throne destroyed returns
        /// true.
        /// </summary>
        protected virtual bool GameIsDraw(BattleResultState pendingState = BattleResultState.NotDefined)
        {
            var castleA = this.Castles[0];
            var castleB = this.Castles[1];

            var bHasOffenceA = castleA.HasOffence;
            var bHasOffenceB = castleB.HasOffence;
            var bHasThroneA = !castleA.ThroneRoom.Destroyed;
            var bHasThroneB = !castleB.ThroneRoom.Destroyed;

            if (!bHasThroneA && !bHasThroneB)
            {
                return true;
            }

            if (!bHasOffenceA && !bHasOffenceB && bHasThroneA && bHasThroneB)
            {
                return true;
            }

            if (pendingState == BattleResultState.Victory && !bHasThroneA)
            {
                return true;
            }

            if (pendingState == BattleResultState.Defeat && !bHasThroneB)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fades the music to nothing over 4 seconds; the flag makes later calls do nothing.
        /// </summary>
        protected void FadeBattleMusicOff()
        {
            if (!this._battleMusicFaded)
            {
                this._battleMusicFaded = true;
                AudioManager.Instance.PlayMusic(MusicType.None, 4.0f);
            }
        }

        /// <summary>
        /// Does nothing without an opponent. Otherwise it counts the match, sends the result with
        /// the opponent's details, and saves. It sends a further event that depends on the opponent
        /// type. Both castles are identified by an MD5 hash of their raw data, and the player's
        /// castle comes from the current blueprint.
        /// </summary>
        protected virtual void SendBattleEndAnalytics()
        {
            if (this._opponent == null)
            {
                return;
            }

            SaveLoadManager.Instance.CurrentPlayerData.MatchesPlayed++;

            AnalyticsManager.Instance.SendAnalyticsBattleResult(this._battleCombatType, this.BattleResultState,
                new AnalyticsManager.BattleParticipant
                {
                    PowerScore = this._powerScoreB,
                    Level = this._opponent.OpponentLevel,
                    Name = this._opponent.OpponentName,
                    CastleHash = this._opponent.RawCastleData.CreateMD5(),
                    IslandTheme = this._opponent.OpponentTheme,
                    IsPlayer = this._opponent.OpponentType == BattleOpponentType.PvP,
                    ArtificialIntelligenceId = _aiPlayerAgentB.AgentProfile.BotName
                }, this._powerScoreA, GenericManager<CastleSaveLoader>.Instance.GetRawCastleJsonOrDefault(GenericManager<PlayerManager>.Instance.PlayerData.CurrentCastleBlueprint).CreateMD5(), this._battleTime);

            SaveLoadManager.Instance.Save();

            if (this._opponent.OpponentType == BattleOpponentType.AI)
            {
                var battleEndEventProps = new System.Collections.Generic.Dictionary<string, object>
                {
                    { "Seconds_Played", this._battleTime },
                    { "Battle_Result", this.BattleResultState.ToString()},
                    { "Player_Castle_Size", Castles[0].Rooms.Count },
                    { "Player_Castle_Weapons", Castles[0].Weapons.Count },
                    { "Bot_Castle", _opponent.OpponentIdentifier },
                    { "Island_Theme", PlayerManager.Instance.CurrentThemeData.IslandTheme.ToString() }
                };

                var openingLoadedScene = SceneManager.GetActiveScene();
                AnalyticsEvent.LevelComplete(openingLoadedScene.name, openingLoadedScene.buildIndex, battleEndEventProps);

                AnalyticsManager.Instance.SendAnalyticsBattleEnd(this._battleCombatType, this.BattleResultState, _opponent.OpponentIdentifier, this._battleTime);
            }
            else if (this._opponent.OpponentType == BattleOpponentType.PvP)
            {
                AnalyticsManager.Instance.SendAnalyticsPvPBattleEnd(this._battleCombatType, this.BattleResultState, this._powerScoreA, this._powerScoreB);
            }
        }

        /// <summary>
        /// Chest points come from the given state and the staked spirit points. Experience uses the
        /// BattleResultState field and both stored power scores. Each amount is kept in a field so
        /// DisplayBattleRewards can animate it afterwards.
        /// </summary>
        protected virtual void GiveRewards(BattleResultState state)
        {
             
            this._rewardChestPoints = GenericManager<ResourceManager>.Instance.ChestPointsGainedFromBattle(state,
                this._battlePointsInBattle);
            GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.ChestPoints, this._rewardChestPoints, "Reward", BattleSource);

            this._rewardExperience = GenericManager<ResourceManager>.Instance.ExperienceGainedFromBattle(
                this.BattleResultState, this._powerScoreA, this._powerScoreB);
            GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.Experience, this._rewardExperience, "Reward", BattleSource);
        }

        /// <summary>
        /// Runs once, because it sets BattleOver before returning. It swaps the fight UI for the
        /// end canvas and lines the reward camera up with the main camera, 1.65 times its
        /// orthographic size. It grants rewards and shows the next-battle button only when there is
        /// no cached challenge opponent. It then applies the result-specific handler, may hand off
        /// to the tutorial, and sends analytics last.
        /// </summary>
        protected virtual void BeginBattleOver()
        {
            if (this._rewardContent != null)
            {
                this._rewardContent.SetActive(false);
            }

            if (this._challengeResult != null)
            {
                this._challengeResult.HideResult();
            }

            GenericManager<SaveLoadManager>.Instance.CurrentBehaviourData.HasBattledInThisSession = true;

            this.SetBattleEndCanvasActive(true);

            this._battle_UIControl_Canvas.SetActive(false);

            if (this._rewardEffect != null)
            {
                this._rewardEffect.SetActive(true);
                var cameraA = TransitionManager.Instance.MainCamera;
                this._rewardCamera.orthographicSize = cameraA.orthographicSize * 1.65f;
                this._rewardCamera.transform.position = cameraA.transform.position;
            }

            if (GenericManager<MatchmakingManager>.Instance.CachedOpponent == null)
            {
                this.GiveRewards(this.BattleResultState);

                if (this._nextBattleButton != null)
                {
                    this._nextBattleButton.gameObject.SetActive(true);
                }
            }
            else
            {
                if (this._nextBattleButton != null)
                {
                    this._nextBattleButton.gameObject.SetActive(false);
                }
            }

            if (this.BattleResultState == BattleResultState.Victory)
            {
                this.OnBattleOverVictory();
            }
            else if (this.BattleResultState == BattleResultState.Defeat)
            {
                this.OnBattleOverDefeat();
            }
            else if (this.BattleResultState == BattleResultState.Draw)
            {
                this.OnBattleOverDraw();
            }
            
            this.ChangeBattleState(BattleState.BattleOver);

            // Wait for tutorial completion.
            if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1)
            {
                StartCoroutine(WaitForTutorial());
            }

            this.SendBattleEndAnalytics();
        }

        /// <summary>
        /// Hides the tutorial's next-battle button and waits one frame before moving the tutorial
        /// state on.
        /// </summary>
        IEnumerator WaitForTutorial()
        {
            FirstTimeAutoBattleController.Instance.ToNextBattleButton.gameObject.SetActive(false);
            yield return null;
            TutorialManager.Instance.TutorialState = TutorialState.TapToReturnKingdomFromBattle;
        }

        /// <summary>
        /// Returns a raised, larger "(MAX)" tag once the current value reaches or passes the
        /// maximum; below the maximum it returns an empty string.
        /// </summary>
        protected string GetMaxTextOrEmpty(int currentPoints, int maxPoints)
        {
            if (currentPoints < maxPoints)
                return "";
            else
                return "<voffset=3><size=40>(MAX)</size></voffset>";
        }
        
        /// <summary>
        /// Builds " + &lt;color=green&gt;N&lt;/color&gt;" style text, where N is the change as
        /// formatted by FloatStringCache.
        /// </summary>
        private string GetChangeWithSignOrEmpty(string changeColor, string sign, int change)
        {
            return " " + sign + " <color=" + changeColor + ">" + FloatStringCache.Get(change, 0, '.') + "</color>";
        }

        /// <summary>
        /// Combines a TextMeshPro sprite tag for the icon, the signed, colored change and the
        /// optional suffix.
        /// </summary>
        protected string MakeBattleRewardText(int spriteIndex, int currentValue, string sign, string changeColor, int change, string suffix = "")
        {
            string gContents = GetChangeWithSignOrEmpty(changeColor, sign, change);
            return "<sprite=" + FloatStringCache.Get(spriteIndex, 0, '.') + "> " + gContents + " " + suffix;
        }

        /// <summary>
        /// Rewards are already in the player's totals, so each animation starts from the total
        /// before the change. For example, 40 chest points after a reward of 10 starts from 30, and
        /// spirit adds the stake back. Each resource animator's start point is then moved onto the
        /// matching sprite in the win-streak text, and the flying icons play only for positive
        /// rewards.
        /// </summary>
        protected virtual void DisplayBattleRewards()
        {
            if (this._rewardContent != null)
            {
                this._rewardContent.SetActive(true);
            }

            var finalWinStreakValue = GenericManager<TranslationService>.Instance.Get(LocalizationKey.BattleEndWinStreak);
            _winStreakText.text = string.Format(finalWinStreakValue, GenericManager<PlayerManager>.Instance.PlayerData.WinStreak);

            StartCoroutine(AnimateReward(_chestRewardText,
                                        (int)SpriteAssetType.Treasure,
                                        GenericManager<PlayerManager>.Instance.PlayerResourceData.ChestPoints - this._rewardChestPoints,
                                        "+",
                                        GreenTextColor,
                                        this._rewardChestPoints,
                                        GetMaxTextOrEmpty(GenericManager<PlayerManager>.Instance.PlayerResourceData.ChestPoints,
                                                          GenericManager<ResourceManager>.Instance.MaxTreasurePoints())));

            StartCoroutine(AnimateReward(_experienceRewardText,
                                        (int)SpriteAssetType.EXPMedal,
                                        GenericManager<PlayerManager>.Instance.PlayerResourceData.Experience - this._rewardExperience,
                                        "+",
                                        GreenTextColor,
                                        this._rewardExperience));

            StartCoroutine(AnimateReward(_spiritConsumptionText,
                                         (int)SpriteAssetType.Spirit,
                                         GenericManager<PlayerManager>.Instance.PlayerResourceData.SpiritPoints + this._battlePointsInBattle,
                                         "-",
                                         RedTextColor,
                                         -this._battlePointsInBattle));
            
            foreach (TMP_CharacterInfo charInfo in _winStreakText.GetTextInfo(_winStreakText.text).characterInfo)
            {
                if (charInfo.spriteAsset)
                {
                    // The mean of the sprite's four corners gives its center in the text's local
                    // space.
                    Vector3 centerPos = (charInfo.bottomRight + charInfo.bottomLeft + charInfo.topLeft + charInfo.topRight) / 4f;
                    centerPos.z = 0.0f; // For some reason this becomes something when scale is messed up. Also, no need for z-position.
                    switch (charInfo.spriteIndex)
                    {
                        case (int)SpriteAssetType.EXPMedal:
                            this._resourceAnimatorMaps[1].startPoint.anchoredPosition = centerPos;
                            break;
                        case (int)SpriteAssetType.Treasure:
                            this._resourceAnimatorMaps[0].startPoint.anchoredPosition = centerPos;
                            break;
                        case (int)SpriteAssetType.Spirit:
                            this._resourceAnimatorMaps[2].startPoint.anchoredPosition = centerPos;
                            break;
                    }
                }
            }

            // Resource animation launches.
            if (this._rewardChestPoints > 0)
            {
                GenericManager<PopupManager>.Instance.ResourceAnimator.Play(this._rewardChestPoints, ResourceType.ChestPoints, GetAnimatorMap(ResourceType.ChestPoints));
            }
            if (this._rewardExperience > 0)
            {
                GenericManager<PopupManager>.Instance.ResourceAnimator.Play(this._rewardExperience, ResourceType.Experience, GetAnimatorMap(ResourceType.Experience));
            }
            if (this._rewardGold > 0)
            {
                GenericManager<PopupManager>.Instance.ResourceAnimator.Play(this._rewardGold, ResourceType.Gold, GetAnimatorMap(ResourceType.Gold));
            }
        }

        /// <summary>
        /// Counts the shown change up from 0 to |change| on an ease-in-out curve, refreshing every
        /// 0.05 s after a first pause of 0.5 s. The duration is |change| × 0.05 s clamped to 1–2 s:
        /// a change of 10 takes 1 s, 30 takes 1.5 s and 100 takes 2 s. The final line always shows
        /// the full |change|.
        /// </summary>
        protected System.Collections.IEnumerator AnimateReward(TextMeshProUGUI text, int spriteIndex, int currentValue, string sign, string changeColor, int change, string suffix = "")
        {
            int startValue = currentValue;

            int endValue = currentValue + change;

            float time = 0.0f;

            float durationSeconds = Mathf.Clamp(Mathf.Abs(change) * 0.05f, 1f, 2f);
            float refreshIntervalSeconds = 0.05f;

            // Bool for first time update, it should delay a bit.
            bool firstUpdate = true;

            AnimationCurve curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

            while (time < durationSeconds)
            {
                float timeRatio = Mathf.Clamp01(time / durationSeconds);

                // Ease in out time characteristics        
                timeRatio = curve.Evaluate(timeRatio);

                int displayValue = Mathf.RoundToInt(Mathf.Lerp(0, Mathf.Abs(change), timeRatio));
                int realValue = Mathf.RoundToInt(Mathf.Lerp(startValue, endValue, timeRatio));

                // Texts are updated with values.
                text.text = MakeBattleRewardText(spriteIndex, realValue, sign, changeColor, displayValue, suffix);

                if (firstUpdate)
                {
                    yield return new WaitForSeconds(0.5f);
                    firstUpdate = false;
                }
                time += refreshIntervalSeconds;
                yield return new WaitForSeconds(refreshIntervalSeconds);
            }

            text.text = MakeBattleRewardText(spriteIndex, currentValue, sign, changeColor, Mathf.Abs(change), suffix);
        }

        /// <summary>
        /// Returns the first map whose resourceType matches, or the type's default when none does.
        /// </summary>
        protected ResourceAnimator.ResourceAnimatorMap GetAnimatorMap(ResourceType resourceType)
        {
            return _resourceAnimatorMaps.FirstOrDefault(x => x.resourceType.Equals(resourceType));
        }

        /// <summary>
        /// Victory sets the end animation to 1. Without a challenge opponent, it adds to the win
        /// streak and shows the rewards; otherwise the challenge result is shown. The longest
        /// streak can only be passed by one, since the streak grows by one, so adding one keeps the
        /// two equal.
        /// </summary>
        protected virtual void OnBattleOverVictory()
        {
            this._rewardEffect.GetComponent<Animator>().SetInteger("end_condition", 1);

            if (GenericManager<MatchmakingManager>.Instance.CachedOpponent == null)
            {
                GenericManager<PlayerManager>.Instance.PlayerData.WinStreak++;
                if (GenericManager<PlayerManager>.Instance.PlayerData.WinStreak >
                    GenericManager<PlayerManager>.Instance.PlayerData.LongestWinStreak)
                {
                    GenericManager<PlayerManager>.Instance.PlayerData.LongestWinStreak++;
                }
                this.DisplayBattleRewards();
            }
            else
            {
                if (this._challengeResult != null)
                {
                    this._challengeResult.ShowResult(this.BattleResultState);
                }
            }

            // Visual visibilities & assets
            this._victoryBanner.sprite = this._victoryBannerSpriteList.GetByIndex(0);
            GenericManager<TranslationService>.Instance.Set(this._battleResultText, LocalizationKey.BattleEndVictory);

            // Audio event(s) starts
            var chW = GenericManager<AudioManager>.Instance.GetAudioPoolObject(AudioType.BattleEndThemeNormalVictory);
            if (chW != null)
            {
                chW.component.UnloadClips();
            }
        }

        /// <summary>
        /// Draw sets the end animation to 3 and resets the win streak when there is no challenge
        /// opponent. It uses banner index 1.
        /// </summary>
        protected virtual void OnBattleOverDraw()
        {
            this._rewardEffect.GetComponent<Animator>().SetInteger("end_condition", 3);

            if (GenericManager<MatchmakingManager>.Instance.CachedOpponent == null)
            {
                GenericManager<PlayerManager>.Instance.PlayerData.WinStreak = 0;
                this.DisplayBattleRewards();
            }
            else
            {
                if (this._challengeResult != null)
                {
                    this._challengeResult.ShowResult(this.BattleResultState);
                }
            }

            // Visual visibilities & assets
            this._victoryBanner.sprite = this._victoryBannerSpriteList.GetByIndex(1);
            GenericManager<TranslationService>.Instance.Set(this._battleResultText, LocalizationKey.BattleEndDraw);

            // Audio event(s) start
            var chW = GenericManager<AudioManager>.Instance.GetAudioPoolObject(AudioType.BattleEndThemeNormalDraw);
            if (chW != null)
            {
                chW.component.UnloadClips();
            }
        }

        /// <summary>
        /// Defeat sets the end animation to 2 and resets the win streak when there is no challenge
        /// opponent. It uses banner index 2.
        /// </summary>
        protected virtual void OnBattleOverDefeat()
        {
            this._rewardEffect.GetComponent<Animator>().SetInteger("end_condition", 2);

            if (GenericManager<MatchmakingManager>.Instance.CachedOpponent == null)
            {
                GenericManager<PlayerManager>.Instance.PlayerData.WinStreak = 0;
                this.DisplayBattleRewards();
            }
            else
            {
                if (this._challengeResult != null)
                {
                    this._challengeResult.ShowResult(this.BattleResultState);
                }
            }

            // Visual visibilities & assets
            this._victoryBanner.sprite = this._victoryBannerSpriteList.GetByIndex(2);
            GenericManager<TranslationService>.Instance.Set(this._battleResultText, LocalizationKey.BattleEndDefeat);

            // Audio event(s) starts
            var chW = GenericManager<AudioManager>.Instance.GetAudioPoolObject(AudioType.BattleEndThemeNormalDefeat);
        }

        /// <summary>
        /// Resets the end-animation integer to 0 if the effect is showing, so the animator's
        /// transition fires only once. It then parks the battle in BattleOverExit until a next
        /// state is requested.
        /// </summary>
        protected virtual void BattleOver()
        {
            if (this._rewardEffect != null && this._rewardEffect.activeSelf)
            {
                this._rewardEffect.GetComponent<Animator>().SetInteger("end_condition", 0);
            }

            this.ChangeBattleState(BattleState.BattleOverExit);
        }
        /// <summary>
        /// Loops until it is stopped, picking a new direction and then waiting the base time plus
        /// or minus the random spread. The wind audio component is cached on the first pass in
        /// which one is found, so ExitState can unload its clips.
        /// </summary>
        protected IEnumerator ChangeWind()
        {
            while (true)
            {
                this._windDirection = Random.insideUnitCircle.normalized.x;
                var chW = GenericManager<AudioManager>.Instance.GetAudioPoolObject(AudioType.BattleEnvironmentEffectWindDirectionChange);
                if (_randomAudioWind == null && chW != null)
                {
                    this._randomAudioWind = chW.component;
                }
                
                var nextRandomDelay = this._windChangeBaseTime + Random.Range(-this._windChangeRandomTime, this._windChangeRandomTime);

                yield return new WaitForSeconds(nextRandomDelay);
            }
        }

        /// <summary>
        /// Outside the first tutorial it may show an interstitial ad, then starts the fade. In
        /// user-based matchmaking without a challenge opponent, leaving before BattleOverExit
        /// resets the win streak. Setting NextState to ToKingdom makes RunState switch to
        /// ExitBattle, and ExitState then loads the Kingdom scene.
        /// </summary>
        public virtual void BackToKingdom()
        {
            print("BackToKingdom");

            if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 0)
            {
                GenericManager<AdManager>.Instance.AttemptToShowInterstitial(InterstitialAdSource.ReturnToKingdom);
            }            
            GenericManager<TransitionManager>.Instance.OrderTransition(0.50f, 1.0f);

            if (GenericManager<MatchmakingManager>.Instance.CachedOpponent == null && this.BattleState != BattleState.BattleOverExit && this.Mode == GameMode.UserBasedMatchMaking)
            {
                GenericManager<PlayerManager>.Instance.PlayerData.WinStreak = 0;
            }
            
            StateManager.Instance.ChangeNextState(NextGameState.ToKingdom);
            GenericManager<PlayerManager>.Instance.EndQuestBattle();
        }
#endregion

#region Battle Utilities

        /// <summary>
        /// Only stores the value; it takes effect on the next RunState.
        /// </summary>
        public void ChangeBattleState(BattleState newBattleState)
        {
            this.BattleState = newBattleState;
        }

        public void SetTutorialOpponent(int index)
        {
            this._opponent = GenericManager<MatchmakingManager>.Instance.GetTutorialOpponent(index);
        }

        /// <summary>
        /// Grants the experience needed for the next level after level − 1, and only when that
        /// amount is positive.
        /// </summary>
        public void ForceToLevel(int level)
        {
            int expForFakeOpponent = GenericManager<ResourceManager>.Instance.RequiredExperienceForNextLevel(level - 1);
            if (expForFakeOpponent > 0)
            {
                GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.Experience, expForFakeOpponent, "Reward", BattleSource);
            }
        }

        /// <summary>
        /// Does nothing when no end canvas is assigned.
        /// </summary>
        public virtual void SetBattleEndCanvasActive(bool value)
        {
            if (this._battleEndCanvas != null)
            {
                this._battleEndCanvas.SetActive(value);
            }
        }
#endregion
#endregion
    }

}

/*
 * Routes gameplay, economy, advertising and error events to several analytics backends: PlayFab
 * through PlayFabManager, GameAnalytics design, progression, resource and ad events, AppsFlyer
 * in-app events, Facebook app events, and Firebase for ironSource ad impressions. Public methods
 * check ShouldSendAnalytics before sending anything, then build a PlayFab parameter dictionary and
 * usually a GameAnalytics key. That key comes from a GameAnalyticsEvent enum name: its underscores
 * become colons, and FormatEventKey replaces its digit placeholders with runtime values. Awake
 * subscribes OnLogReceived to Unity's log callback, so errors and exceptions become PlayFab
 * "error" events, and OnDestroy removes that subscription. Tutorial deduplication is the only
 * persistent state involved, and it lives in the SentProgressionEvents list of SaveLoadManager's
 * current BehaviourData.
 */
using GameAnalyticsSDK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using AppsFlyerSDK;
using Facebook.Unity;
using Firebase.Analytics;
using PlayFab.ClientModels;
using PlayFab.DataModels;
using PlayFab.EconomyModels;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityUtilities;
using Object = UnityEngine.Object;

namespace SiegeCastles
{
  /// <summary>
  /// Persistent singleton that every gameplay system calls to report events; it holds no fields of
  /// its own apart from the constant below.
  /// </summary>
  public class AnalyticsManager : ImmortalSingletonBase<AnalyticsManager>
  {
    /// <summary>
    /// Exact length of the stack trace sent with each error event. OnLogReceived pads shorter
    /// traces with spaces and cuts longer ones to this length.
    /// </summary>
    private const int MaxStacktraceSize = 500;
    
    /// <summary>
    /// Read through to SaveLoadManager on every access, so it always reflects whichever
    /// BehaviourData is currently loaded there; SendTutorialProgressionEvent mutates it through
    /// this property.
    /// </summary>
    public BehaviourData BehaviourData => SaveLoadManager.Instance.CurrentBehaviourData;

    /// <summary>
    /// Gate checked by the public senders. It is false while PlayFabManager has no instance, for
    /// developer accounts, and until the privacy policy is accepted; otherwise true.
    /// </summary>
    public bool ShouldSendAnalytics
    {
      get
      {
        // Checked first because SendPlayFabAnalytics dereferences PlayFabManager.Instance without
        // its own check.
        if (PlayFabManager.Instance == null)
        {
          return false;
        }
        if (SaveLoadManager.Instance.CurrentPlayerData.IsDeveloper)
        {
          return false;
        }
        if (!SaveLoadManager.Instance.IsPrivacyPolicyAccepted())
        {
          return false;
        }

        return true;
      }
    }

    private void Awake()
    {
      // When InitializeSingleton returns false, the method returns before subscribing, so that
      // instance never receives log callbacks.
      if (!InitializeSingleton(this))
        return;

      // Subscribes to Unity's global log stream; every Debug.Log, Debug.LogError and unhandled
      // exception on this thread passes through OnLogReceived while the subscription exists.
      Application.logMessageReceived += OnLogReceived;
    }

    private void OnDestroy()
    {
      // Unsubscribing a handler that was never added is a no-op for a C# event, so this is
      // harmless even for an instance whose Awake returned early.
      Application.logMessageReceived -= OnLogReceived;
    }

    /// <summary>
    /// Tags the GameAnalytics session as developer or normal user via custom dimension 01. Because
    /// of the gate, nothing is set when ShouldSendAnalytics is false, and that includes developer
    /// accounts.
    /// </summary>
    public void SetDimensions(bool isDeveloper)
    {
      if (!ShouldSendAnalytics)
      {
        return;
      }
      GameAnalytics.SetCustomDimension01(isDeveloper ? GameAnalyticsCustomDimension01Values.DeveloperUser.ToString() : GameAnalyticsCustomDimension01Values.NormalUser.ToString());
    }

    private void OnLogReceived(string logString, string stacktrace, LogType type)
    {
      // Passes only Error and Exception log types through; Assert, Log and Warning are ignored.
      if (type != LogType.Assert && type != LogType.Log && type != LogType.Warning)
      {
        // Checked inside the type filter, so ordinary logs never touch the singletons read by
        // ShouldSendAnalytics.
        if (!ShouldSendAnalytics)
        {
          return;
        }

        // Produces exactly 500 characters: a 120-character trace gains 380 trailing spaces, an
        // 800-character trace keeps its first 500, and a null trace becomes 500 spaces.
        string truncatedStacktrace = stacktrace?.PadRight(MaxStacktraceSize).Substring(0, MaxStacktraceSize) ?? new string(' ', MaxStacktraceSize);
        var name = "error";
        var parameters = new Dictionary<string, object>()
        {
          {
            "Message", logString
          },
          {
            "StackTrace", truncatedStacktrace
          }
        };
        // Goes straight to PlayFab; error events are not forwarded to GameAnalytics, AppsFlyer or
        // Facebook.
        SendPlayFabAnalytics(name, parameters);
      }
    }

    /// <summary>
    /// Reports the current session as a Unity Analytics LevelQuit event for the active scene,
    /// carrying session length and days since first play.
    /// </summary>
    public void SendSessionLength()
    {
      if (!ShouldSendAnalytics)
      {
        return;
      }
      // Whole seconds since the session start stored in SaveLoadManager; the cast truncates, so
      // 59.9 seconds becomes 59.
      int sessionLength = (int)(TimeManager.GetCurrentTime() - SaveLoadManager.Instance.SessionStartedTimestamp).TotalSeconds;
      // Whole days since the player's first session; 2.7 days becomes 2, and anything under 24
      // hours is day 0.
      int dayIndex = (int)(TimeManager.GetCurrentTime() - PlayerManager.Instance.PlayerData.FirstTimePlayingTimestamp).TotalDays;
      Dictionary<string, object> parameters = new Dictionary<string, object> {{"Session_length", sessionLength}, {"Day_index", dayIndex}};
      var sceneStatistics = SceneManager.GetActiveScene();
      // Uses the active scene's name and build index as the level identity, so the result depends
      // on which scene is loaded when this is called.
      AnalyticsEvent.LevelQuit(sceneStatistics.name, sceneStatistics.buildIndex, parameters);
    }

    /// <summary>
    /// Has no gate of its own; callers must check ShouldSendAnalytics first, which also guarantees
    /// PlayFabManager.Instance is not null. A null parameters argument is passed through unchanged.
    /// </summary>
    private void SendPlayFabAnalytics(string name, Dictionary<string, object> parameters = null)
    {
      PlayFabManager.Instance.SendAnalyticsEvent(name, parameters);
    }

    private void SendFirebaseAnalytics(string name, Dictionary<string, string> parameters = null)
    {
    }
    
    /// <summary>
    /// Ungated wrapper around AppsFlyer.sendEvent; every caller checks ShouldSendAnalytics before
    /// reaching it.
    /// </summary>
    private void SendAppsFlyerAnalytics(string type, Dictionary<string, string> parameters = null)
    {
      AppsFlyer.sendEvent(type, parameters);
    }

    /// <summary>
    /// Builds the AppsFlyer ad_watched payload. It is reached only from SendAnalyticsAdShown, after
    /// that method has passed the gate.
    /// </summary>
    private void SendAppsFlyerAdEventAnalytics(AdvertisementType adType, string adSource, string sdkName)
    {
      // Calling ToString on the string arguments throws NullReferenceException when adSource or
      // sdkName is null, so both must be set.
      var adMediation = new Dictionary<string, string>()
      {
        {"ad_type", adType.ToString()},
        {"ad_source", adSource.ToString()},
        {"sdk_name", sdkName.ToString()}
      };
      
      SendAppsFlyerAnalytics("ad_watched", adMediation);
      Debug.Log("Sending ad_watched event to AppsFlyer for watched ad");
    }

    /// <summary>
    /// Login goes to three backends: PlayFab as "log_in", GameAnalytics as the key built from
    /// Log_In, and AppsFlyer as its standard login event.
    /// </summary>
    public void SendAnalyticsLogin()
    {
      if(!ShouldSendAnalytics) {return;}
      var loginName = "log_in";
      SendPlayFabAnalytics(loginName);
      GameAnalytics.NewDesignEvent(GetGameAnalyticsEventKey(GameAnalyticsEvent.Log_In));
      SendAppsFlyerAnalytics(AFInAppEvents.LOGIN);
    }

    /// <summary>
    /// Reports the chosen social-login option to AppsFlyer as a registration, to PlayFab as
    /// "social_login", and to GameAnalytics.
    /// </summary>
    public void SendAnalyticsSocialLogin(SocialLoginConfirmationOption option)
    {
      if(!ShouldSendAnalytics) {return;}
      var appFlyerRegistrationEventName = AFInAppEvents.COMPLETE_REGISTRATION;
      var appFlyerRegistrationParameters = new Dictionary<string, string>()
      {
        {AFInAppEvents.REGSISTRATION_METHOD, option.ToString()}
      };
      SendAppsFlyerAnalytics(appFlyerRegistrationEventName, appFlyerRegistrationParameters);
      var name = "social_login";
      var parameters = new Dictionary<string, object>()
      {
        {"Confirmation", option.ToString()}
      };
      SendPlayFabAnalytics(name, parameters);
      // SocialLogin_0 becomes "SocialLogin:0", and the next line replaces the 0 with the option
      // name, giving "SocialLogin:<option>".
      string socialLoginEventName = GetGameAnalyticsEventKey(GameAnalyticsEvent.SocialLogin_0);
      socialLoginEventName = FormatEventKey(socialLoginEventName, option.ToString());
      GameAnalytics.NewDesignEvent(socialLoginEventName);
    }
    
    /// <summary>
    /// Forwards the enum's name to the string overload, so both overloads share the same
    /// deduplication list.
    /// </summary>
    public void SendTutorialProgressionEvent(GameAnalyticsProgression progression)
    {
      SendTutorialProgressionEvent(progression.ToString());
    }
    
    /// <summary>
    /// Sends each tutorial step at most once per BehaviourData, to PlayFab, GameAnalytics, Facebook
    /// and AppsFlyer.
    /// </summary>
    public void SendTutorialProgressionEvent(string progression)
    {
      if (!ShouldSendAnalytics)
      {
        return;
      }

      // Deduplication check; a repeat call with the same step name returns without sending
      // anything.
      if (BehaviourData.SentProgressionEvents.Contains(progression))
      {
        return;
      }
      
      // The step is recorded before any backend call, so an exception in a later send still leaves
      // it marked as sent.
      BehaviourData.SentProgressionEvents.Add(progression);
      var name = progression.ToString();
      // Uses PlayFabManager's unique-event path instead of SendPlayFabAnalytics, and passes no
      // parameters.
      PlayFabManager.Instance.SendUniqueAnalyticsEvent(name, null);
      // Always reported as Complete under "FTUE" / "Tutorial" / step; there is no Start or Fail
      // variant.
      GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "FTUE", "Tutorial", progression);
      FacebookManager.LogAppEvent("FTUE", GAProgressionStatus.Complete.ToString(), "Tutorial", progression);
      var appsFlyerName = AFInAppEvents.TUTORIAL_COMPLETION;
      var appsFlyerParameters = new Dictionary<string, string>()
      {
        {AFInAppEvents.SUCCESS, GAProgressionStatus.Complete.ToString()},
        {AFInAppEvents.TUTORIAL_ID, progression.ToString()},
        {"af_content", SceneManager.GetActiveScene().name}
      };
      SendAppsFlyerAnalytics(appsFlyerName, appsFlyerParameters);
    }

    public void SendAnalyticsBattleStart(BattleCombatType battleCombatType, IslandTheme theme)
    {
      if(!ShouldSendAnalytics) {return;}
      // The key "Battle0:Start:PlayerTheme:1" has its 0 replaced by the combat type and its 1 by
      // the theme, giving "Battle<type>:Start:PlayerTheme:<theme>".
      var battleStartEventName = GetGameAnalyticsEventKey(GameAnalyticsEvent.Battle0_Start_PlayerTheme_1);
      battleStartEventName = FormatEventKey(battleStartEventName, battleCombatType.ToString(), theme.ToString());
      GameAnalytics.NewDesignEvent(battleStartEventName);
    }

    /// <summary>
    /// Describes one side of a battle. SendAnalyticsBattleResult places the whole struct, not its
    /// fields, as the Defender parameter.
    /// </summary>
    public struct BattleParticipant
    {
      public int PowerScore;
      public int Level;
      public bool IsPlayer;
      public string Name;
      public IslandTheme IslandTheme;
      public string ArtificialIntelligenceId;
      public string CastleHash;
    }

    /// <summary>
    /// Reports a finished battle to PlayFab only, together with a snapshot of the player's
    /// resources and level at the time of the call.
    /// </summary>
    public void SendAnalyticsBattleResult(BattleCombatType battleCombatType, BattleResultState battleResultState,
      BattleParticipant defender, int powerScore, string castleHash, float duration)
    {
      if(!ShouldSendAnalytics) {return;}
      // Read once so that all resource fields below come from the same data object.
      PlayerResourceData playerResourceData = PlayerManager.Instance.PlayerResourceData;

      string name = "battle_result";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"Defender", defender},
        {"Duration", duration},
        {"CurrentExperience", playerResourceData.Experience},
        {"CurrentFood", playerResourceData.SpiritPoints},
        {"CurrentLevel", PlayerManager.Instance.PlayerData.PlayerLevel},
        {"PowerScore", powerScore},
        {"CastleHash", castleHash},
        {"CurrentChestPoints", playerResourceData.ChestPoints},
        {"BattleResult", battleResultState.ToString()},
        {"BattleCombatType", battleCombatType.ToString()}
      };

      SendPlayFabAnalytics(name, parameters);
    }

    /// <summary>
    /// Sends two GameAnalytics design events: one carrying seconds played as its value, and one
    /// keyed by bot name.
    /// </summary>
    public void SendAnalyticsBattleEnd(BattleCombatType battleCombatType, BattleResultState resultState, string botName, float secondsPlayed)
    {
      if(!ShouldSendAnalytics) {return;}
      // "Battle0:1:SecondsPlayed" becomes "Battle<type>:<result>:SecondsPlayed" once
      // FormatEventKey substitutes the combat type and the result.
      string battleEndedEventName = GetGameAnalyticsEventKey(GameAnalyticsEvent.Battle0_1_SecondsPlayed);
      battleEndedEventName = FormatEventKey(battleEndedEventName, battleCombatType.ToString(), resultState.ToString());
      GameAnalytics.NewDesignEvent(battleEndedEventName, secondsPlayed);
      // The variable is reused; this key gains a third placeholder, giving
      // "Battle<type>:<result>:BotName:<botName>".
      battleEndedEventName = GetGameAnalyticsEventKey(GameAnalyticsEvent.Battle0_1_BotName_2);
      battleEndedEventName = FormatEventKey(battleEndedEventName, battleCombatType.ToString(), resultState.ToString(), botName);
      GameAnalytics.NewDesignEvent(battleEndedEventName);
    }
    
    /// <summary>
    /// Records the player-to-opponent power ratio as the value of a GameAnalytics event keyed by
    /// combat type and result.
    /// </summary>
    public void SendAnalyticsPvPBattleEnd(BattleCombatType battleCombatType, BattleResultState resultState, int playerPowerScore, int opponentPowerScore)
    {
      if(!ShouldSendAnalytics) {return;}
      // Float division: 1200 against 1000 gives 1.2. An opponent score of 0 does not throw; it
      // yields Infinity, or NaN when both scores are 0.
      var value = (float) playerPowerScore / opponentPowerScore;
      string battleEndedEventName = GetGameAnalyticsEventKey(GameAnalyticsEvent.Battle0_1_PvP);
      battleEndedEventName = FormatEventKey(battleEndedEventName, battleCombatType.ToString(), resultState.ToString());
      GameAnalytics.NewDesignEvent(battleEndedEventName, value);
    }
    
    /// <summary>
    /// Sends the gauntlet start to PlayFab and to FacebookManager, which receives the power score
    /// and rewarded flag as strings.
    /// </summary>
    public void SendAnalyticsGauntletStart(int playerPowerScore, bool rewardedGame)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "gauntlet_start";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"PlayerPowerScore", playerPowerScore},
        {"RewardedGame", rewardedGame}
      };

      SendPlayFabAnalytics(name, parameters);
      FacebookManager.LogAppEvent("gauntlet_start", playerPowerScore.ToString(), "GauntletScene", rewardedGame.ToString());
    }

    /// <summary>
    /// Sends the reached stage to PlayFab and Facebook. The Facebook call passes an empty string as
    /// its last argument.
    /// </summary>
    public void SendAnalyticsGauntletWin(int gauntletStage)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "gauntlet_win";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"GauntletStage", gauntletStage}
      };

      SendPlayFabAnalytics(name, parameters);
      FacebookManager.LogAppEvent("gauntlet_win", gauntletStage.ToString(), "GauntletScene", "");
    }

    /// <summary>
    /// The Facebook call joins reward type and amount with a space, so "Gold" and 50 become "Gold
    /// 50".
    /// </summary>
    public void SendAnalyticsGauntletEnd(int gauntletWins, string rewardType, int rewardAmount)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "gauntlet_end";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"GauntletWins", gauntletWins},
        {"RewardedGame", rewardType},
        {"RewardAmount", rewardAmount}
      };

      SendPlayFabAnalytics(name, parameters);
      FacebookManager.LogAppEvent("gauntlet_end", gauntletWins.ToString(), "GauntletScene", rewardType + " " + rewardAmount);
    }

    /// <summary>
    /// Thin entry point. SendJobEvent repeats the gate, so the check here only skips the call
    /// early.
    /// </summary>
    public void SendAnalyticsJobStarted(Job job)
    {
      if(!ShouldSendAnalytics) {return;}
      SendJobEvent(job, GAProgressionStatus.Start);
    }

    public void SendAnalyticsJobEnded(Job job)
    {
      if(!ShouldSendAnalytics) {return;}
      SendJobEvent(job, GAProgressionStatus.Complete);
    }

    /// <summary>
    /// Shared body for job start and end: skipped for JobIdentifier.None, otherwise sent to PlayFab
    /// as "job_event" and to GameAnalytics as a progression event.
    /// </summary>
    private void SendJobEvent(Job job, GAProgressionStatus status)
    {
      if(!ShouldSendAnalytics) {return;}
      // Jobs with no identifier are not reported to either backend.
      if (job.JobIdentifier == JobIdentifier.None)
      {
        return;
      }

      PlayerResourceData playerResourceData = PlayerManager.Instance.PlayerResourceData;

      string name = "job_event";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"Progress", status.ToString()},
        {"Type", job.JobType.ToString() },
        {"Id", job.JobIdentifier.ToString() },
        {"Level", PlayerManager.Instance.PlayerData.PlayerLevel},
        {"Gems", playerResourceData.Gems},
        {"Gold", playerResourceData.Gold}
      };

      SendPlayFabAnalytics(name, parameters);
      // Progression hierarchy is "Job" / job type / job identifier, with the status passed in by
      // the caller.
      GameAnalytics.NewProgressionEvent(status, "Job", job.JobType.ToString(), job.JobIdentifier.ToString());
    }

    public void SendAnalyticsCastleBuildingStarted()
    {
      if(!ShouldSendAnalytics) {return;}
      GameAnalytics.NewDesignEvent(GetGameAnalyticsEventKey(GameAnalyticsEvent.Castle_Building));
    }

    /// <summary>
    /// Reports a soft-currency offer purchase to PlayFab with a resource snapshot, and to
    /// GameAnalytics with the gold cost as the event value.
    /// </summary>
    public void SendAnalyticsSoftCurrencyOfferPurchased(SoftCurrencyProductOffer softCurrencyProductOffer)
    {
      if(!ShouldSendAnalytics) {return;}
      PlayerResourceData playerResourceData = PlayerManager.Instance.PlayerResourceData;
      string name = "gold_offer_purchased";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"GoldBeforePurchase", playerResourceData.Gold + softCurrencyProductOffer.SoftCurrencyCost},
        {"Gems", playerResourceData.Gems},
        {"Level", PlayerManager.Instance.PlayerData.PlayerLevel},
        {"RemainingSeconds", (softCurrencyProductOffer.StartTime.Add(softCurrencyProductOffer.Duration) - TimeManager.GetCurrentTime()).TotalSeconds},
        {"ProductCost", softCurrencyProductOffer.SoftCurrencyCost},
        {"PurchasedProduct", softCurrencyProductOffer.Product.ToString()},
      };

      SendPlayFabAnalytics(name, parameters);
      string softCurrencyOfferPurchasedEventName = GetGameAnalyticsEventKey(GameAnalyticsEvent.SoftCurrencyOffer_Purchased_0);
      // "SoftCurrencyOffer:Purchased:0" becomes "SoftCurrencyOffer:Purchased:<product>".
      softCurrencyOfferPurchasedEventName = FormatEventKey(softCurrencyOfferPurchasedEventName, softCurrencyProductOffer.Product.ToString());
      GameAnalytics.NewDesignEvent(softCurrencyOfferPurchasedEventName, softCurrencyProductOffer.SoftCurrencyCost);
    }

    /// <summary>
    /// Reports a new player level to PlayFab, GameAnalytics and AppsFlyer.
    /// </summary>
    public void SendAnalyticsLevelUp(int newLevel)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "level_up";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"Level", newLevel},
      };
      SendPlayFabAnalytics(name, parameters);
      string levelIncreasedEventName = GetGameAnalyticsEventKey(GameAnalyticsEvent.LevelUp_0);
      // With newLevel 12 the key becomes "LevelUp:12".
      levelIncreasedEventName = FormatEventKey(levelIncreasedEventName, newLevel.ToString());
      GameAnalytics.NewDesignEvent(levelIncreasedEventName);
      
      // AppsFlyer SDK 
      var appsFlyerName = AFInAppEvents.LEVEL_ACHIEVED;
      var appsFlyerParameters = new Dictionary<string, string>()
      {
        {AFInAppEvents.LEVEL, newLevel.ToString()},
        {AFInAppEvents.SCORE, SaveLoadManager.Instance.CurrentPlayerResources.Experience.ToString()}
      };
      SendAppsFlyerAnalytics(appsFlyerName, appsFlyerParameters);
    }

    /// <summary>
    /// Reports a merged inventory item to PlayFab by type and identifier, and to GameAnalytics
    /// keyed by identifier.
    /// </summary>
    public void SendAnalyticsMerge(InventoryItem item)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "merge_item";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"ItemType", item.ItemType.ToString()},
        {"ItemIdentifier", item.Identifier}
      };
      SendPlayFabAnalytics(name, parameters);
      string mergeEventName = GetGameAnalyticsEventKey(GameAnalyticsEvent.Item_Merge_0);
      // "Item:Merge:0" becomes "Item:Merge:<identifier>".
      mergeEventName = FormatEventKey(mergeEventName, item.Identifier.ToString());
      GameAnalytics.NewDesignEvent(mergeEventName);
    }
    
    /// <summary>
    /// Reports an ad request. GameAnalytics gets both a design event and a Request ad event for the
    /// same attempt.
    /// </summary>
    public void SendAnalyticsAdAttemptedToShow(AdvertisementType adType, string adSource, string sdkName)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "ad_attempted";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"AdvertisementSource", adSource},
        {"AdvertisementType", adType.ToString()}
      };
      SendPlayFabAnalytics(name, parameters);
      GameAnalytics.NewDesignEvent(AdEventKey(GameAnalyticsEvent.Advertisement_0_1_AttemptedToShow, adType, adSource));
      // ConvertToGaAdType throws for unsupported types, and by then the PlayFab and design events
      // have already been sent.
      GameAnalytics.NewAdEvent(GAAdAction.Request, ConvertToGaAdType(adType), sdkName, adSource);
    }

    /// <summary>
    /// Maps the game's ad types onto GameAnalytics ad types. Only Interstitial and Rewarded are
    /// mapped; any other value throws ArgumentOutOfRangeException.
    /// </summary>
    private GAAdType ConvertToGaAdType(AdvertisementType advertisementType)
    {
      switch (advertisementType)
      {
        case AdvertisementType.Interstitial:
          return GAAdType.Interstitial;
        case AdvertisementType.Rewarded:
          return GAAdType.RewardedVideo;
        default:
          throw new ArgumentOutOfRangeException(nameof(advertisementType), advertisementType, null);
      }
    }

    /// <summary>
    /// Builds the key shared by the ad events: placeholder 0 becomes the ad type and 1 becomes the
    /// source. For example, "Advertisement:0:1:Shown" becomes
    /// "Advertisement:Rewarded:&lt;source&gt;:Shown".
    /// </summary>
    private string AdEventKey(GameAnalyticsEvent gaEvent, AdvertisementType adType, string adSource)
    {
      string advertisementEventName = GetGameAnalyticsEventKey(gaEvent);
      return FormatEventKey(advertisementEventName, adType.ToString(), adSource);
    }
    
    /// <summary>
    /// Converts an ironSource impression into a Firebase "ad_impression" event; the platform and
    /// currency are fixed strings.
    /// </summary>
    public  void SendIronSourceAdEventToFirebase(IronSourceImpressionData impressionData)
    {
      if(!ShouldSendAnalytics) {return;}
      // With null impression data no Firebase event is sent, but the log line below still runs.
      if (impressionData != null)
      {
        Parameter[] AdParameters = {
          new Parameter("ad_platform", "ironSource"),
          new Parameter("ad_source", impressionData.adNetwork),
          new Parameter("ad_unit_name", impressionData.adUnit),
          new Parameter("ad_format", impressionData.instanceName),
          new Parameter("currency", "USD"),
          new Parameter("value", impressionData.revenue.ToString()) };
        FirebaseAnalytics.LogEvent("ad_impression", AdParameters); 
      }
      Debug.Log("Sending impression success event to Firebase for watched ad");  
    }
    
    /// <summary>
    /// Reports a shown ad to PlayFab, Facebook, GameAnalytics (design and Show ad events) and
    /// AppsFlyer.
    /// </summary>
    public void SendAnalyticsAdShown(AdvertisementType adType, string adSource, string sdkName)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "ad_shown";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"AdvertisementSource", adSource},
        {"AdvertisementType", adType.ToString()}
      };
      SendPlayFabAnalytics(name, parameters);
      string advertisementEventName = AdEventKey(GameAnalyticsEvent.Advertisement_0_1_Shown, adType, adSource);
      Debug.Log($"Advertisement {adType} from source {adSource} with sdk {sdkName} shown");
      // The Facebook key swaps colons back to underscores, then removes the 11 characters after
      // the first two. "Advertisement_Rewarded_<source>_Shown" therefore becomes
      // "Ad_Rewarded_<source>_Shown".
      FB.LogAppEvent(TransformToFacebookAnalyticsKey(advertisementEventName).Remove(2, 11), 1);
      GameAnalytics.NewDesignEvent(advertisementEventName);
      GameAnalytics.NewAdEvent(GAAdAction.Show, ConvertToGaAdType(adType), sdkName, adSource);
      // AppsFlyer receives the ad_watched event only for shown ads; the attempted, failed and
      // clicked paths do not send it.
      SendAppsFlyerAdEventAnalytics(adType, adSource, sdkName);
    }

    /// <summary>
    /// Reports an ad load failure. No source is known at this point, so the key uses only the ad
    /// type and the GameAnalytics placement is "Undefined".
    /// </summary>
    public void SendAnalyticsAdFailedToLoad(AdvertisementType adType, string message, string sdkName)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "ad_load_failed";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"ErrorMessage", message},
        {"AdvertisementType", adType.ToString()}
      };
      SendPlayFabAnalytics(name, parameters);
      string advertisementEventName = GetGameAnalyticsEventKey(GameAnalyticsEvent.Advertisement_0_FailedToLoad);
      advertisementEventName = FormatEventKey(advertisementEventName, adType.ToString());
      string errorMessage = CreateAdErrorMessage(adType, sdkName, message);
      // Debug.LogError also fires Application.logMessageReceived, so OnLogReceived sends an
      // additional PlayFab "error" event carrying this message.
      Debug.LogError(errorMessage);
      // The same text goes to GameAnalytics as a Warning-severity error event.
      GameAnalytics.NewErrorEvent(GAErrorSeverity.Warning, errorMessage);
      GameAnalytics.NewDesignEvent(advertisementEventName);
      GameAnalytics.NewAdEvent(GAAdAction.Undefined, ConvertToGaAdType(adType), sdkName, "Undefined");
    }

    /// <summary>
    /// Formats the shared failure text used by both the load-failed and show-failed paths.
    /// </summary>
    private string CreateAdErrorMessage(AdvertisementType adType, string sdkName, string originalMessage)
    {
      return $"Unable to show an ad {adType.ToString()} from sdk {sdkName} due to an error: {originalMessage}";
    }

    /// <summary>
    /// Reports a failed ad show. It builds the same message as the load-failed path, and the same
    /// extra PlayFab error event results from Debug.LogError.
    /// </summary>
    public void SendAnalyticsAdShowFailed(AdvertisementType adType, string adSource, string message, string sdkName)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "ad_show_failed";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"ErrorMessage", message},
        {"AdvertisementType", adType.ToString()},
        {"AdvertisementSource", adSource}
      };
      SendPlayFabAnalytics(name, parameters);
      string advertisementEventName = AdEventKey(GameAnalyticsEvent.Advertisement_0_1_ShowFailed, adType, adSource);
      string errorMessage = CreateAdErrorMessage(adType, sdkName, message);
      Debug.LogError(errorMessage);
      GameAnalytics.NewErrorEvent(GAErrorSeverity.Warning, errorMessage);
      GameAnalytics.NewDesignEvent(advertisementEventName);
      GameAnalytics.NewAdEvent(GAAdAction.FailedShow, ConvertToGaAdType(adType), sdkName, adSource);
    }

    /// <summary>
    /// Reports an ad click to PlayFab, Facebook, and GameAnalytics (design and Clicked ad events).
    /// </summary>
    public void SendAnalyticsAdvertisementClicked(AdvertisementType adType, string adSource, string sdkName)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "ad_clicked";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"AdvertisementType", adType.ToString()},
        {"AdvertisementSource", adSource}
      };
      SendPlayFabAnalytics(name, parameters);
      string advertisementEventName = AdEventKey(GameAnalyticsEvent.Advertisement_0_1_Clicked, adType, adSource);
      Debug.Log($"Advertisement {adType.ToString()} from source {adSource} with sdk {sdkName} clicked");
      // Unlike the shown path, this Facebook key keeps the full "Advertisement" prefix, for
      // example "Advertisement_Rewarded_<source>_Clicked".
      FB.LogAppEvent(TransformToFacebookAnalyticsKey(advertisementEventName), 1);
      GameAnalytics.NewDesignEvent(advertisementEventName);
      GameAnalytics.NewAdEvent(GAAdAction.Clicked, ConvertToGaAdType(adType), sdkName, adSource);
    }

    /// <summary>
    /// The game's own two-state status, used by SendAnalyticsBuilding; the job path uses
    /// GAProgressionStatus instead.
    /// </summary>
    public enum ProgressionStatus
    {
      /// <summary>
      /// The start.
      /// </summary>
      Start,

      /// <summary>
      /// The complete.
      /// </summary>
      Complete
    }

    /// <summary>
    /// One rolled chest reward. Arrays of it are placed in PlayFab parameters as they are, and only
    /// Id is used in GameAnalytics keys.
    /// </summary>
    public struct ChestReward
    {
      public ChestRewardClaimType ClaimType;
      public string Id;
    }

    /// <summary>
    /// Sends one PlayFab event and one generic GameAnalytics and Facebook open event, then one
    /// GameAnalytics event per reward.
    /// </summary>
    public void SendAnalyticsChestOpen(ChestType chestType, ChestReward[] chestRewards)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "chest_open";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"ChestType", chestType.ToString()},
        {"ChestRewards", chestRewards},
        {"CurrentGems", PlayerManager.Instance.PlayerResourceData.Gems},
        {"PlayerLevel", PlayerManager.Instance.PlayerData.PlayerLevel},
      };

      SendPlayFabAnalytics(name, parameters);
      var chestOpenEventName = GetGameAnalyticsEventKey(GameAnalyticsEvent.Chest_Open);
      GameAnalytics.NewDesignEvent(chestOpenEventName);
      // "Chest:Open" is turned back into "Chest_Open" for Facebook.
      FB.LogAppEvent(TransformToFacebookAnalyticsKey(chestOpenEventName), 1);
      // An empty array sends only the open events; a null array throws here, after the PlayFab,
      // GameAnalytics and Facebook sends above have already happened.
      foreach (ChestReward chestReward in chestRewards)
      {
        chestOpenEventName = GetGameAnalyticsEventKey(GameAnalyticsEvent.Chest_Offer_0);
        // "Chest:Offer:0" becomes "Chest:Offer:<reward id>" for each reward.
        chestOpenEventName = FormatEventKey(chestOpenEventName, chestReward.Id);
        GameAnalytics.NewDesignEvent(chestOpenEventName);
      }
    }

    /// <summary>
    /// Chooses one event name from the chest type and reuses it in three forms: colon-separated for
    /// GameAnalytics, and lower-case for PlayFab and Firebase.
    /// </summary>
    public void SendAnalyticsChestPurchase(ChestType type, ChestProduct product, int cost, ChestReward[] chestRewards)
    {
      if(!ShouldSendAnalytics) {return;}
      string eventName;
      // Rewarded chests use "Chest_Rewarded"; every other chest type uses "Chest_Purchase".
      if (type == ChestType.Rewarded)
      {
        eventName = "Chest_Rewarded";
      }
      else
      {
        eventName = "Chest_Purchase";
      }
      string gaEvent = GetGameAnalyticsEventKey(eventName);
      // Appends rather than substitutes: "Chest:Purchase" becomes "Chest:Purchase:<product>".
      gaEvent = AdToEventKey(gaEvent, product.ToString());
      GameAnalytics.NewDesignEvent(gaEvent);
      
      // ToLower maps "Chest_Purchase" to "chest_purchase" and "Chest_Rewarded" to
      // "chest_rewarded".
      string playFabEventName = eventName.ToLower();
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"ChestProduct", product.ToString()},
        {"ChestCost", cost},
        {"ChestRewards", chestRewards},
        {"CurrentGems", PlayerManager.Instance.PlayerResourceData.Gems},
      };
      
      SendPlayFabAnalytics(playFabEventName, parameters);
      
      var firebaseName = eventName.ToLower();
      var firebaseParameter = new Dictionary<string, string>()
      {
        { "ChestProduct", product.ToString()},
        { "ChestCost", cost.ToString()}
      };
      SendFirebaseAnalytics(firebaseName, firebaseParameter);
    }

    /// <summary>
    /// Mirrors SendAnalyticsChestOpen for rerolls, with its own PlayFab name and GameAnalytics
    /// keys.
    /// </summary>
    public void SendAnalyticsChestReroll(ChestType chestType, ChestReward[] chestRewards)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "chest_reroll";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"ChestType", chestType.ToString()},
        {"ChestRewards", chestRewards},
        {"CurrentGems", PlayerManager.Instance.PlayerResourceData.Gems},
        {"PlayerLevel", PlayerManager.Instance.PlayerData.PlayerLevel},
      };

      SendPlayFabAnalytics(name, parameters);
      var chestRerollEventName = GetGameAnalyticsEventKey(GameAnalyticsEvent.Chest_Reroll);
      GameAnalytics.NewDesignEvent(chestRerollEventName);
      FB.LogAppEvent(TransformToFacebookAnalyticsKey(chestRerollEventName), 1);
      foreach (ChestReward chestReward in chestRewards)
      {
        chestRerollEventName = GetGameAnalyticsEventKey(GameAnalyticsEvent.Chest_RerollOffer_0);
        // "Chest:RerollOffer:0" becomes "Chest:RerollOffer:<reward id>" for each reward.
        chestRerollEventName = FormatEventKey(chestRerollEventName, chestReward.Id);
        GameAnalytics.NewDesignEvent(chestRerollEventName);
      }
    }

    /// <summary>
    /// Reports a claimed chest reward by its name key. The adReward flag decides which
    /// GameAnalytics key is used.
    /// </summary>
    public void SendAnalyticsChestClaimItem(bool adReward, RewardItemBase item)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "chest_claim";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"Reward", item.GetNameKey().ToString()},
        {"Level", PlayerManager.Instance.PlayerData.PlayerLevel},
        {"Gems", PlayerManager.Instance.PlayerResourceData.Gems}
      };

      SendPlayFabAnalytics(name, parameters);
      // Ad-funded claims become "Chest:AdClaim:<name>"; the others become "Chest:Claim:<name>".
      GameAnalyticsEvent gaEvent = adReward ? GameAnalyticsEvent.Chest_AdClaim_0 : GameAnalyticsEvent.Chest_Claim_0;
      string chestJobEventName = GetGameAnalyticsEventKey(gaEvent);
      chestJobEventName = FormatEventKey(chestJobEventName, item.GetNameKey().ToString());
      GameAnalytics.NewDesignEvent(chestJobEventName);
    }

    public void SendAnalyticsChestMenuOpen()
    {
      if(!ShouldSendAnalytics) {return;}
      GameAnalytics.NewDesignEvent(GetGameAnalyticsEventKey(GameAnalyticsEvent.Chest_Menu_Open));
    }
    
    /// <summary>
    /// "Chest:RewardPosition:0:1" becomes "Chest:RewardPosition:&lt;position&gt;:&lt;claim
    /// type&gt;".
    /// </summary>
    public void SendAnalyticsChestRewardPosition(ChestRewardPosition chestRewardPosition, ChestRewardClaimType claimType)
    {
      if(!ShouldSendAnalytics) {return;}
      string chestRewardPositionEventName = GetGameAnalyticsEventKey(GameAnalyticsEvent.Chest_RewardPosition_0_1);
      chestRewardPositionEventName = FormatEventKey(chestRewardPositionEventName, chestRewardPosition.ToString(), claimType.ToString());
      GameAnalytics.NewDesignEvent(chestRewardPositionEventName);
    }

    /// <summary>
    /// Reports spending as a PlayFab event and a GameAnalytics Sink resource event; the amount is
    /// expected to be positive.
    /// </summary>
    public void SendAnalyticsResourceSpent(string currencyType, int positiveCurrencyAmount, string sourceType, string sourceId)
    {
      // Spending tagged "CHEAT" in either source field is dropped before the gate is evaluated.
      if (sourceType == "CHEAT" || sourceId == "CHEAT"){
        return;
      }
      // A zero amount sends nothing.
      if (!ShouldSendAnalytics || positiveCurrencyAmount == 0) {return;}
      string name = "currency_spent";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"CurrencyType", currencyType},
        {"CurrencyAmount", positiveCurrencyAmount},
        {"CurrencyOriginType", sourceType},
        {"CurrencyOriginId", sourceId}
      };
      SendPlayFabAnalytics(name, parameters);
      GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, currencyType, positiveCurrencyAmount, sourceType, sourceId);
    }
    
    /// <summary>
    /// Counterpart of SendAnalyticsResourceSpent for income, reported as a Source flow. Here the
    /// gate and the zero check run before the CHEAT filter.
    /// </summary>
    public void SendAnalyticsResourceGained(string currencyType, int currencyAmount, string sourceType, string sourceId)
    {
      if(!ShouldSendAnalytics || currencyAmount == 0) {return;}
      if (sourceType == "CHEAT" || sourceId == "CHEAT"){
        return;
      }
      string name = "resource_gained";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"CurrencyType", currencyType},
        {"CurrencyAmount", currencyAmount},
        {"CurrencyOriginType", sourceType},
        {"CurrencyOriginId", sourceId}
      };
      SendPlayFabAnalytics(name, parameters);
      GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, currencyType, currencyAmount, sourceType, sourceId);
    }

    /// <summary>
    /// Reports a store visit together with the current gems, gold and soft-currency offer. The
    /// offer is read from ProductManager, so its CurrentSoftCurrencyProductOffer must not be null.
    /// </summary>
    public void SendAnalyticsStoreEntered()
    {
      if(!ShouldSendAnalytics) {return;}
      PlayerResourceData playerResourceData = PlayerManager.Instance.PlayerResourceData;
      SoftCurrencyProductOffer offer = ProductManager.Instance.CurrentSoftCurrencyProductOffer;

      string name = "store_entered";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
          {"CurrentGems", playerResourceData.Gems},
          {"CurrentGold", playerResourceData.Gold},
          {"CurrentSoftCurrencyProductRemainingSeconds", offer.HasBeenPurchased ? 0 :(offer.StartTime.Add(offer.Duration) - TimeManager.GetCurrentTime()).TotalSeconds},
          {"CurrentSoftCurrencyProduct", offer.Product.ToString()},
          {"CurrentSoftCurrencyProductPurchased", offer.HasBeenPurchased},
          {"CurrentSoftCurrencyProductCost", offer.SoftCurrencyCost}
      };
      SendPlayFabAnalytics(name, parameters);
      string storeEntered = GetGameAnalyticsEventKey(GameAnalyticsEvent.Store_Entered);
      // "Store:Entered" is converted back to "Store_Entered" for Facebook.
      FB.LogAppEvent(TransformToFacebookAnalyticsKey(storeEntered), 1);
      GameAnalytics.NewDesignEvent(GetGameAnalyticsEventKey(GameAnalyticsEvent.Store_Entered));
    }

    public void SendAnalyticsForumOpened()
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "forum_opened";
      SendPlayFabAnalytics(name);
      GameAnalytics.NewDesignEvent(GetGameAnalyticsEventKey(GameAnalyticsEvent.Forum_Entered));
    }
    
    public void SendAnalyticsFeedbackOpened()
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "feedback_opened";
      SendPlayFabAnalytics(name);
      GameAnalytics.NewDesignEvent(GetGameAnalyticsEventKey(GameAnalyticsEvent.Feedback_Entered));
    }
    
    /// <summary>
    /// Sends the win count both as a PlayFab parameter and as the GameAnalytics event value.
    /// </summary>
    public void SendAnalyticsAfkRewardShown(int wins)
    {
      if(!ShouldSendAnalytics) {return;}
      var eventName = "afk_reward_shown";
      Dictionary<string, object> parameters = new() 
      {
          {"Wins", wins}
      };
      SendPlayFabAnalytics(eventName, parameters);
      GameAnalytics.NewDesignEvent(GetGameAnalyticsEventKey(GameAnalyticsEvent.AfkReward_Shown), wins);
    }

    public void SendAnalyticsCreditsOpened()
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "credits_opened";
      SendPlayFabAnalytics(name);
      GameAnalytics.NewDesignEvent(GetGameAnalyticsEventKey(GameAnalyticsEvent.Credits_Entered));
    }

    /// <summary>
    /// The confirmation methods below share one shape: a PlayFab event carrying the product type
    /// and a currency balance, then a GameAnalytics key ending in the product type.
    /// </summary>
    public void SendAnalyticsHardCurrencyConfirmationShown(string productType)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "hc_confirmation_shown";
      Dictionary<string, object> parameters = new Dictionary<string, object>()
      {
        {"ProductType", productType},
        {"CurrentGems", PlayerManager.Instance.PlayerResourceData.Gems},
      };
      SendPlayFabAnalytics(name, parameters);
      string hardCurrencyConfirmationShownName = GetGameAnalyticsEventKey(GameAnalyticsEvent.HardCurrency_Confirmation_Shown_0);
      // For example, "HardCurrency:Confirmation:Shown:0" becomes
      // "HardCurrency:Confirmation:Shown:<productType>". A null productType throws here, after the
      // PlayFab event is sent.
      hardCurrencyConfirmationShownName = FormatEventKey(hardCurrencyConfirmationShownName, productType.ToString());
      GameAnalytics.NewDesignEvent(hardCurrencyConfirmationShownName);
    }
    
    /// <summary>
    /// Scrap variant; its snapshot is the current Scrap balance rather than gems or gold.
    /// </summary>
    public void SendAnalyticsScrapCurrencyConfirmationShown(string productType)
    {
      if(!ShouldSendAnalytics) {return;}
      var name = "scrap_confirmation_shown";
      var parameters = new Dictionary<string, object>()
      {
        {"ProductType", productType},
        {"CurrentScrap", PlayerManager.Instance.PlayerResourceData.Scrap},
      };
      SendPlayFabAnalytics(name, parameters);
      string scrapCurrencyConfirmationShownName = GetGameAnalyticsEventKey(GameAnalyticsEvent.ScrapCurrency_Confirmation_Shown_0);
      scrapCurrencyConfirmationShownName = FormatEventKey(scrapCurrencyConfirmationShownName, productType.ToString());
      GameAnalytics.NewDesignEvent(scrapCurrencyConfirmationShownName);
    }

    /// <summary>
    /// Soft-currency variant; its snapshot is the current Gold balance.
    /// </summary>
    public void SendAnalyticsSoftCurrencyConfirmationShown(string productType)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "sc_confirmation_shown";
      Dictionary<string, object> parameters = new Dictionary<string, object>()
      {
        {"ProductType", productType},
        {"CurrentGold", PlayerManager.Instance.PlayerResourceData.Gold},
      };
      SendPlayFabAnalytics(name, parameters);
      string softCurrencyConfirmationShownName = GetGameAnalyticsEventKey(GameAnalyticsEvent.SoftCurrency_Confirmation_Shown_0);
      softCurrencyConfirmationShownName = FormatEventKey(softCurrencyConfirmationShownName, productType.ToString());
      GameAnalytics.NewDesignEvent(softCurrencyConfirmationShownName);
    }
    
    /// <summary>
    /// The PlayFab name and the key both mark a declined soft-currency confirmation.
    /// </summary>
    public void SendAnalyticsSoftCurrencyConfirmationDeclined(string productType)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "sc_confirmation_declined";
      Dictionary<string, object> parameters = new Dictionary<string, object>()
      {
        {"ProductType", productType},
        {"CurrentGold", PlayerManager.Instance.PlayerResourceData.Gold},
      };
      SendPlayFabAnalytics(name, parameters);
      string softCurrencyConfirmationDeclinedName = GetGameAnalyticsEventKey(GameAnalyticsEvent.SoftCurrency_Confirmation_Declined_0);
      softCurrencyConfirmationDeclinedName = FormatEventKey(softCurrencyConfirmationDeclinedName, productType.ToString());
      GameAnalytics.NewDesignEvent(softCurrencyConfirmationDeclinedName);
    }
    
    /// <summary>
    /// This method's GameAnalytics key is built from SoftCurrency_Confirmation_Declined_0, and its
    /// PlayFab snapshot is Gold.
    /// </summary>
    public void SendAnalyticsScrapCurrencyConfirmationDeclined(string productType)
    {
      if(!ShouldSendAnalytics) {return;}
      var name = "srap_confirmation_declined";
      var parameters = new Dictionary<string, object>()
      {
        {"ProductType", productType},
        {"CurrentGold", PlayerManager.Instance.PlayerResourceData.Gold},
      };
      SendPlayFabAnalytics(name, parameters);
      string softCurrencyConfirmationDeclinedName = GetGameAnalyticsEventKey(GameAnalyticsEvent.SoftCurrency_Confirmation_Declined_0);
      softCurrencyConfirmationDeclinedName = FormatEventKey(softCurrencyConfirmationDeclinedName, productType.ToString());
      GameAnalytics.NewDesignEvent(softCurrencyConfirmationDeclinedName);
    }

    /// <summary>
    /// The PlayFab name and the key both mark a confirmed soft-currency purchase prompt.
    /// </summary>
    public void SendAnalyticsSoftCurrencyConfirmationConfirmed(string productType)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "sc_confirmation_confirmed";
      Dictionary<string, object> parameters = new Dictionary<string, object>()
      {
        {"ProductType", productType},
        {"CurrentGold", PlayerManager.Instance.PlayerResourceData.Gold},
      };
      SendPlayFabAnalytics(name, parameters);
      string softCurrencyConfirmationConfirmedName = GetGameAnalyticsEventKey(GameAnalyticsEvent.SoftCurrency_Confirmation_Confirmed_0);
      softCurrencyConfirmationConfirmedName = FormatEventKey(softCurrencyConfirmationConfirmedName, productType.ToString());
      GameAnalytics.NewDesignEvent(softCurrencyConfirmationConfirmedName);
    }
    
    /// <summary>
    /// The PlayFab name and key are scrap-specific, while the snapshot parameter is Gold.
    /// </summary>
    public void SendAnalyticsScrapCurrencyConfirmationConfirmed(string productType)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "scrap_confirmation_confirmed";
      Dictionary<string, object> parameters = new Dictionary<string, object>()
      {
        {"ProductType", productType},
        {"CurrentGold", PlayerManager.Instance.PlayerResourceData.Gold},
      };
      SendPlayFabAnalytics(name, parameters);
      string softCurrencyConfirmationConfirmedName = GetGameAnalyticsEventKey(GameAnalyticsEvent.ScrapCurrency_Confirmation_Confirmed_0);
      softCurrencyConfirmationConfirmedName = FormatEventKey(softCurrencyConfirmationConfirmedName, productType.ToString());
      GameAnalytics.NewDesignEvent(softCurrencyConfirmationConfirmedName);
    }

    public void SendAnalyticsHardCurrencyConfirmationDeclined(string productType)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "hc_confirmation_declined";
      Dictionary<string, object> parameters = new Dictionary<string, object>()
      {
        {"ProductType", productType},
        {"CurrentGems", PlayerManager.Instance.PlayerResourceData.Gems},
      };
      SendPlayFabAnalytics(name, parameters);
      string hardCurrencyConfirmationDeclinedName = GetGameAnalyticsEventKey(GameAnalyticsEvent.HardCurrency_Confirmation_Declined_0);
      hardCurrencyConfirmationDeclinedName = FormatEventKey(hardCurrencyConfirmationDeclinedName, productType.ToString());
      GameAnalytics.NewDesignEvent(hardCurrencyConfirmationDeclinedName);
    }
    
    /// <summary>
    /// The gem balance is sent under GemsBeforePurchase, read at the moment this method runs.
    /// </summary>
    public void SendAnalyticsHardCurrencyConfirmationConfirmed(string productType)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "hc_confirmation_confirmed";
      Dictionary<string, object> parameters = new Dictionary<string, object>()
      {
        {"ProductType", productType},
        {"GemsBeforePurchase", PlayerManager.Instance.PlayerResourceData.Gems},
      };
      SendPlayFabAnalytics(name, parameters);
      string hardCurrencyConfirmationConfirmedName = GetGameAnalyticsEventKey(GameAnalyticsEvent.HardCurrency_Confirmation_Confirmed_0);
      hardCurrencyConfirmationConfirmedName = FormatEventKey(hardCurrencyConfirmationConfirmedName, productType.ToString());
      GameAnalytics.NewDesignEvent(hardCurrencyConfirmationConfirmedName);
    }

    /// <summary>
    /// Reports a press on the insufficient-gems prompt, with the current gem balance.
    /// </summary>
    public void SendAnalyticsInsufficientHardCurrencyPressed(string productType)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "hc_insufficient_pressed";
      Dictionary<string, object> parameters = new Dictionary<string, object>()
      {
        {"ProductType", productType},
        {"CurrentGems", PlayerManager.Instance.PlayerResourceData.Gems},
      };
      SendPlayFabAnalytics(name, parameters);
      string insufficientHardCurrencyName = GetGameAnalyticsEventKey(GameAnalyticsEvent.HardCurrency_Insufficient_Pressed_0);
      insufficientHardCurrencyName = FormatEventKey(insufficientHardCurrencyName, productType.ToString());
      GameAnalytics.NewDesignEvent(insufficientHardCurrencyName);
    }
    
    /// <summary>
    /// Reports a press on the insufficient-gold prompt; the PlayFab name is
    /// "sc_confirmation_pressed".
    /// </summary>
    public void SendAnalyticsInsufficientSoftCurrencyPressed(string productType)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "sc_confirmation_pressed";
      Dictionary<string, object> parameters = new Dictionary<string, object>()
      {
        {"ProductType", productType},
        {"CurrentGold", PlayerManager.Instance.PlayerResourceData.Gold},
      };
      SendPlayFabAnalytics(name, parameters);
      string insufficientSoftCurrencyName = GetGameAnalyticsEventKey(GameAnalyticsEvent.SoftCurrency_Insufficient_Pressed_0);
      insufficientSoftCurrencyName = FormatEventKey(insufficientSoftCurrencyName, productType.ToString());
      GameAnalytics.NewDesignEvent(insufficientSoftCurrencyName);
    }

    /// <summary>
    /// Reads the purchased product's store type, price, currency, product type and id from the
    /// Unity IAP purchase arguments.
    /// </summary>
    public void SendAnalyticsPurchase(PurchaseEventArgs purchaseEventArgs)
    {
      if(!ShouldSendAnalytics) {return;}
      var product = purchaseEventArgs.purchasedProduct;
      var storeType = UnityUtilities.GenericManager<ProductManager>.Instance.PurchaseHandler.GetCurrentStoreType();
      // decimal.ToInt32 truncates toward zero, so a price of 4.99 becomes 499 and 4.995 also
      // becomes 499.
      var realCurrencyInCents = decimal.ToInt32(product.metadata.localizedPrice * 100); // What is sent to the store
      var isoCurrencyCode = product.metadata.isoCurrencyCode; // What currency has been charged
      var productType = product.definition.type.ToString();
      var productId = product.definition.id;
    }
    
    /// <summary>
    /// Turns an enum member into its GameAnalytics key through the string overload, for example
    /// Store_Entered into "Store:Entered".
    /// </summary>
    private string GetGameAnalyticsEventKey(GameAnalyticsEvent analyticsEvent)
    {
      string eventName = analyticsEvent.ToString();
      return GetGameAnalyticsEventKey(eventName);
    }

    private string GetGameAnalyticsEventKey(string eventPrefix)
    {
      // Replaces every underscore with the colon that separates GameAnalytics design-event levels.
      return eventPrefix.Replace('_', ':');
    }

    /// <summary>
    /// Inverse of the colon mapping for Facebook keys: "Chest:Open" becomes "Chest_Open". Any
    /// underscores inside inserted values also stay as underscores.
    /// </summary>
    private string TransformToFacebookAnalyticsKey(string analyticsEvent)
    {
      return analyticsEvent.Replace(':', '_');
    }
    
    /// <summary>
    /// Replaces each index digit with the value at that index, going in order over the whole
    /// string, so every occurrence of a digit is replaced, including one inside a value inserted
    /// earlier. With ("Battle0:1", "Arena", "Win") the result is "BattleArena:Win".
    /// </summary>
    private string FormatEventKey(string eventKey, params string[] values)
    {
      for (int i = 0; i < values.Length; ++i)
      {
        eventKey = eventKey.Replace(i.ToString(), values[i]);
      }
      return eventKey;
    }
    
    /// <summary>
    /// Appends each value after a colon instead of substituting, so ("Chest:Purchase", "Big") gives
    /// "Chest:Purchase:Big". With no values the key is returned unchanged.
    /// </summary>
    private string AdToEventKey(string eventKey, params string[] values)
    {
      for (int i = 0; i < values.Length; ++i)
      {
        eventKey += ":" + values[i];
      }
      return eventKey;
    }

    /// <summary>
    /// Sends the TimeSpan object itself as the parameter value, not a number of seconds.
    /// </summary>
    public void SendAnalyticsCastleBuilding(TimeSpan timeSpent)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "castle_built";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"TimeSpent", timeSpent}
      };

      SendPlayFabAnalytics(name, parameters);
    }

    public void SendNotificationPressedAnalytics(string notificationType)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "notification_pressed";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"NotificationType", notificationType}
      };

      SendPlayFabAnalytics(name, parameters);
    }

    /// <summary>
    /// Sends a castle hash computed by the caller; nothing is hashed here.
    /// </summary>
    public void SendAnalyticsCastleChanged(string castleMd5Hash)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "castle_changed";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"Hash", castleMd5Hash}
      };

      SendPlayFabAnalytics(name, parameters);
    }

    /// <summary>
    /// Chest report to PlayFab only, with rarity as an integer.
    /// </summary>
    public void SendAnalyticsChest(ChestType chestType, int rarity, ChestReward[] chestRewards)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "chest";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"ChestType", chestType.ToString()},
        {"ChestRarity", rarity},
        {"ChestRewards", chestRewards},
        {"CurrentGems", PlayerManager.Instance.PlayerResourceData.Gems}
      };

      SendPlayFabAnalytics(name, parameters);
    }

    /// <summary>
    /// Uses the same "job_event" name and parameter keys as SendJobEvent, so building upgrades and
    /// jobs land in one PlayFab event stream.
    /// </summary>
    public void SendAnalyticsBuilding(ProgressionStatus status, JobType jobType, BuildingData buildingData)
    {
      if(!ShouldSendAnalytics) {return;}
      PlayerResourceData playerResourceData = PlayerManager.Instance.PlayerResourceData;

      string name = "job_event";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"Progress", status.ToString()},
        {"Type", jobType.ToString() },
        {"Id", $"{buildingData.BuildingType.ToString()}-Upgrade-{buildingData.UpgradeLevel}-Tier-{buildingData.Tier}" },
        {"Level", PlayerManager.Instance.PlayerData.PlayerLevel},
        {"Gems", playerResourceData.Gems},
        {"Gold", playerResourceData.Gold}
      };

      SendPlayFabAnalytics(name, parameters);
    }

    /// <summary>
    /// Button clicks always use the Rewarded ad type, and the rewarded-ad source name becomes both
    /// the PlayFab source and key placeholder 1.
    /// </summary>
    public void SendAnalyticsRewardedAdButtonClicked(RewardedAdSource rewardedAdSource)
    {
      if(!ShouldSendAnalytics) {return;}
      string name = "ad_button_clicked";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"AdvertisementSource", rewardedAdSource.ToString()}
      };
      SendPlayFabAnalytics(name, parameters);
      string advertisementEventName = AdEventKey(GameAnalyticsEvent.Advertisement_0_1_ButtonClicked, AdvertisementType.Rewarded, rewardedAdSource.ToString());
      Debug.Log($"Clicked advertisement button {AdvertisementType.Rewarded.ToString()} from source {rewardedAdSource.ToString()}");
      GameAnalytics.NewDesignEvent(advertisementEventName);
    }

    /// <summary>
    /// When no remaining time is supplied it is TimeSpan.Zero, which reaches the string dictionary
    /// as "00:00:00".
    /// </summary>
    public void SendBundleAnalytics(StoreProductFeatureData featureData, TimeSpan remainingTime = default)
    {
      if(!ShouldSendAnalytics) {return;}
      var eventName = "bundle_purchased";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"BundleId", featureData.Product.GetId()},
        {"VariantId", featureData.VariantId},
        {"RemainingTime", remainingTime}
      };

      SendPlayFabAnalytics(eventName, parameters);

      var firebaseName = "bundle_purchased";
      Dictionary<string, string> parametersFirebase = new Dictionary<string, string>
      {
        {"BundleId", featureData.Product.GetId()},
        {"VariantId", featureData.VariantId},
        {"RemainingTime", remainingTime.ToString()}
      };

      SendFirebaseAnalytics(firebaseName, parametersFirebase);
    }
    
    public void SendRatingToAnalytics()
    {
      if(!ShouldSendAnalytics) {return;}
      // The same dictionary instance is passed to both backends below.
      var parameters = new Dictionary<string, string>()
      {
        {"Value", "1" }
      };
      
      SendFirebaseAnalytics("rating", parameters);
      SendAppsFlyerAnalytics("rating", parameters);
    }

    /// <summary>
    /// Reports quest progress to PlayFab; a null progression sends nothing.
    /// </summary>
    public void SendQuestAnalytics(QuestProgression progression)
    {
      if(!ShouldSendAnalytics) {return;}
      if (progression == null)
      {
        return;
      }
      var eventName = "quest_progress";
      Dictionary<string, object> parameters = new Dictionary<string, object>
      {
        {"QuestIdentifier", progression.QuestIdentifier.ToString()},
        {"QuestStatus", progression.QuestStatus.ToString()},
        {"CurrentStageIndex", progression.CurrentStageIndex}
      };

      SendPlayFabAnalytics(eventName, parameters);
    }
    
    /// <summary>
    /// CHEAT-sourced coupons are filtered before the gate, as in SendAnalyticsResourceSpent.
    /// </summary>
    public void SendAnalyticsCouponClaimed(string bundleId, List<string> items, string sourceType, string sourceId)
    {
      if (sourceType == "CHEAT" || sourceId == "CHEAT"){
        return;
      }
      if(!ShouldSendAnalytics) { return;}
      
      var eventName = "coupon_claimed";
      
      Dictionary<string, object> eventParameters = new Dictionary<string, object>
      {
        {"BundleItemID", bundleId},
        {"OriginType", sourceType},
        {"OriginId", sourceId}
      };
      // Numbers the items in list order, so ["A", "B"] adds ReceivedItem_0 = A and ReceivedItem_1
      // = B. Duplicate items are fine because each key is unique, but a null list throws when the
      // loop starts.
      int i = 0;
      foreach (var item in items)
      {
        eventParameters.Add($"ReceivedItem_{i++}", item);
      }

      SendPlayFabAnalytics(eventName, eventParameters);
    }
    
    /// <summary>
    /// Reports one gained inventory item by name, to PlayFab only.
    /// </summary>
    public void SendAnalyticsInventoryItemGained(string item)
    {
      if(!ShouldSendAnalytics) {return;}
      var eventName = "inventory_item_gained";

      Dictionary<string, object> eventParameters = new Dictionary<string, object>
      {
        {"InventoryItemName", item}
      };
      
      SendPlayFabAnalytics(eventName, eventParameters);
    }
  }
}

/*
 * Connects the game to PlayFab through one long-lived instance. Initialize sets the title and logs
 * in through a platform object. The login callback caches currency, tags, title data, cloud save
 * records and the experiment treatment, then starts fetches for currency, segments, tags,
 * inventory and catalog. Most later calls read these caches, and most network methods check login
 * first and report through a PlayFabResponse callback built by HandleResponse. Analytics events
 * queue in the saved BehaviourData and Update sends them one at a time, while cloud saves go out
 * as one JSON blob plus a version number and incoming records raise OnCloudSaveLoaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Serialization;
using UnityUtilities;

namespace SiegeCastles
{
	public class PlayFabManager : ImmortalSingletonBase<PlayFabManager>
	{
		public delegate void LoginEvent(PlayFabResponse<LoginResult> response);

		public delegate void SegmentsEvent(IReadOnlyList<GetSegmentResult> segmentResults);

		public delegate void InventoryEvent(IReadOnlyList<ItemInstance> inventoryResults);

		public delegate void TitleDataEvent();

		public delegate void PlayerDataChanged();

		/// <summary>
		/// Raised by SetUserData with the decoded save dictionary, which is null when no save
		/// record exists or it fails to parse, and the version from GetCurrentCloudSaveVersion.
		/// </summary>
		public static Action<(IReadOnlyDictionary<string, string>, ulong)> OnCloudSaveLoaded;

		/// <summary>
		/// Raised after each successful tag fetch with whether the player now carries the Alpha
		/// tag.
		/// </summary>
		public static Action<bool> OnAlphaTester;
		
		[Header("PlayFab User info")]
		[FormerlySerializedAs("UserId")] public string PlayFabId;

		public string UserNameFull;

		/// <summary>
		/// Tags are stored without their dotted prefix, so a server tag whose last segment is Alpha
		/// matches here.
		/// </summary>
		public bool IsAlphaTester => HasTag("Alpha");

		/// <summary>
		/// Set only after a successful login has filled the caches and started the follow-up
		/// fetches; a failed attempt leaves it unchanged.
		/// </summary>
		public bool IsInitialized { get; private set; }

		private const int MaxAnalyticsBufferSize = 100;

		/// <summary>
		/// Local copy of the player's PlayFab user data records, merged key by key in SetUserData
		/// and read by the cloud save and user entry getters.
		/// </summary>
		private readonly Dictionary<string, UserDataRecord> _userData = new Dictionary<string, UserDataRecord>();
		/// <summary>
		/// True while one analytics event is in flight, so Update never sends two at once.
		/// </summary>
		private bool _analyticsEventSending;
		/// <summary>
		/// Earliest time Update may send the next analytics event, pushed one second ahead at each
		/// send.
		/// </summary>
		private DateTime _nextAnalyticsCallTimestamp;
		private List<CatalogItem> _catalogItems = new List<CatalogItem>();
		private List<GetSegmentResult> _segments = new List<GetSegmentResult>();
		private List<ItemInstance> _inventoryItems = new List<ItemInstance>();
		private Dictionary<string, string> _titleData = new Dictionary<string, string>();
		private List<string> _userTags = new List<string>();
		private Dictionary<string, int> _userVirtualCurrency = new Dictionary<string, int>();
		/// <summary>
		/// Version of the most recent cloud save the server confirmed, which keeps the reported
		/// version from going backwards when the cached record is older.
		/// </summary>
		private ulong _lastSuccessfulLocalToCloudVersion;
		private TreatmentAssignment _clientTreatmentAssignment;
		/// <summary>
		/// Reset from the configuration in Initialize and decremented on each failed login.
		/// </summary>
		private int _connectRetries;
		private PlayFabPlatform _platform;
		private string CloudSaveVersionKey => "SaveVersion";
		public const string PlayFabSource = "PlayfabSync";
		private const string CloudSaveKey = "SaveData";

		public IReadOnlyList<CatalogItem> CatalogItems => _catalogItems;

		/// <summary>
		/// Decodes the SaveData record as a string-to-string dictionary of save sections, returning
		/// null when the record is absent or its JSON can't be parsed.
		/// </summary>
		public IReadOnlyDictionary<string, string> GetUserDataOrDefault()
		{
			UserDataRecord record;
            
			if (_userData.TryGetValue(CloudSaveKey, out record))
			{
				try
				{
					return JsonConvert.DeserializeObject<Dictionary<string, string>>(record.Value);
				}
				catch (Exception e)
				{
					Debug.LogWarning($"Couldn't deserialize cloud saves with message {e.Message}. Value: {record.Value}.");
				}
			}

			return null;
		}

		/// <summary>
		/// Drops the local record cache first so GetUserDataOrDefault and
		/// GetCurrentCloudSaveVersion stop returning the old save, then uploads an empty save at
		/// version 0.
		/// </summary>
		public void ClearCloudSave()
		{
			_userData.Clear();
			SaveDataToCloud(new Dictionary<string, string>(), 0, GenericManager<SaveLoadManager>.Instance.SerializerSettings);
		}

		/// <summary>
		/// Returns the larger of the cached server version and the last version this session
		/// uploaded. For example, a cached record of 5 after a successful upload of 7 gives 7. A
		/// missing or unparsable record falls back to the uploaded version alone.
		/// </summary>
		public ulong GetCurrentCloudSaveVersion()
		{
			UserDataRecord record;
            if (_userData.TryGetValue(CloudSaveVersionKey, out record))
            {
	            try
	            {
		            var value = ulong.Parse(record.Value);
		            return value > _lastSuccessfulLocalToCloudVersion ? value : _lastSuccessfulLocalToCloudVersion;
	            }
	            catch (Exception e)
	            {
		            Debug.LogWarning($"Problem deserializing cloud save version. Value: {record} . Message {e.Message}");
	            }
            }

            return _lastSuccessfulLocalToCloudVersion;
		}

		public bool IsLoggedIn => PlayFabSettings.staticPlayer.IsClientLoggedIn();
		public BehaviourData BehaviourData => GenericManager<SaveLoadManager>.Instance.CurrentBehaviourData;

		/// <summary>
		/// Requires a live instance, a logged-in PlayFab client and some network reachability;
		/// Update does nothing unless all three hold.
		/// </summary>
		public static bool HasServerConnection => 
			Instance != null 
			&& Instance.IsLoggedIn 
			&& Application.internetReachability != NetworkReachability.NotReachable;

		private PlayFabConfiguration _configuration => GenericManager<StateManager>.Instance.ConfigurationPreset.PlayFabConfiguration;

		/// <summary>
		/// Treats the last four characters of the display name as a numeric suffix and returns the
		/// rest, so Knight1234 gives Knight.
		/// </summary>
		public string UserName
		{
			get
			{
				if (string.IsNullOrEmpty(UserNameFull))
				{
					return "";
				}

				return UserNameFull.Substring(0, UserNameFull.Length - 4);
			}
		}

		/// <summary>
		/// The last four characters of the display name, so Knight1234 gives 1234.
		/// </summary>
		public string UserDigits
		{
			get
			{
				if (string.IsNullOrEmpty(UserNameFull))
				{
					return "";
				}

				return UserNameFull.Substring(UserNameFull.Length - 4);
			}
		}

		/// <summary>
		/// Uses the display name without its suffix only when that part is non-empty and all four
		/// suffix characters are digits. For example Knight1234 gives Knight, but KnightAbcd falls
		/// back to the locally stored player name.
		/// </summary>
		public string PlayerName
		{
			get
			{
				if (UserName.Length <= 0 || !UserDigits.All(char.IsNumber))
				{
					return GenericManager<PlayerManager>.Instance.PlayerData.PlayerName;
				}

				return UserName;
			}
		}

		/// <summary>
		/// Created lazily on first use and reused afterwards; the platform object receives this
		/// manager and handles login, account linking and receipt validation.
		/// </summary>
		public PlayFabPlatform Platform
		{
			get
			{
				if (_platform == null)
				{
					_platform = new PlayFabPlatformEditor(this);
				}

				return _platform;
			}
		}

		public IEnumerable<GetSegmentResult> Segments => _segments;

		public static bool TagsRetrieved { get; private set; }

		public static bool InventoryRetrieved { get; private set; }

		public static bool CatalogRetrieved { get; private set; }

		private void Awake()
		{
			InitializeSingleton(this);
		}
        
		/// <summary>
		/// Drains the analytics queue at most one event per second with only one request
		/// outstanding. The event is removed before sending, and a failed send appends it to the
		/// end of the queue, so failures rotate behind newer events instead of blocking them.
		/// </summary>
		private void Update()
		{
			if (!HasServerConnection)
			{
				return;
			}

			// With analytics turned off the queue is emptied every frame, so nothing queued is
			// sent later.
			if (!GenericManager<AnalyticsManager>.Instance.ShouldSendAnalytics)
			{
				BehaviourData.UnsentEvents.Clear();
			}
            
			var currentTime = TimeManager.GetCurrentTime();
			if (!_analyticsEventSending && _nextAnalyticsCallTimestamp < currentTime && BehaviourData.UnsentEvents.Count > 0)
			{
				var nextEvent = BehaviourData.UnsentEvents[0];
				BehaviourData.UnsentEvents.RemoveAt(0);
				// A null entry is discarded without starting a send or moving the timestamp.
				if (nextEvent == null)
				{
					return;
				}
				
				_analyticsEventSending = true;
				_nextAnalyticsCallTimestamp = currentTime.AddSeconds(1);
				PlayFabClientAPI.WritePlayerEvent(nextEvent, _ =>
				{
					_analyticsEventSending = false;
					Debug.Log($"Analytics event {nextEvent.EventName} sent");
				}, error =>
				{
					_analyticsEventSending = false;
					Debug.Log($"Unable to send player event {nextEvent.EventName} due to an error {error.GenerateErrorReport()}");
					BehaviourData.UnsentEvents.Add(nextEvent);
				});
			}
		}

		private string GetPlatformName()
		{
			return "Windows";
		}

		/// <summary>
		/// Queues an event rather than sending it; Update sends it later. The caller's parameter
		/// dictionary is changed in place, and because Dictionary.Add throws on a repeated key it
		/// must not already contain Platform.
		/// </summary>
		public void SendAnalyticsEvent(string name, Dictionary<string, object> parameters = null)
		{
			Debug.Log($"Analytics event {name} {JsonConvert.SerializeObject(parameters)}");
			parameters ??= new Dictionary<string, object>();

			parameters.Add("Platform", GetPlatformName());

			// Keeps at most 100 queued events by dropping the oldest before adding, so a long
			// offline session loses its earliest events first.
			if (BehaviourData.UnsentEvents.Count >= MaxAnalyticsBufferSize)
			{
				BehaviourData.UnsentEvents.RemoveAt(0);
			}
            
			BehaviourData.UnsentEvents.Add(new WriteClientPlayerEventRequest
			{
				EventName = name,
				Body = parameters,
				Timestamp = TimeManager.GetCurrentTime()
			});
		}

		/// <summary>
		/// Needs both a PlayFab login and an authenticated social account; each missing
		/// precondition is reported through the callback with a ConnectionError before any request
		/// is made.
		/// </summary>
		public void TryLinkSocialAccountToCurrentUser(Action<PlayFabResponse<PlayFab.SharedModels.PlayFabResultCommon>> callback = null)
		{
			if (HandleNotLoggedIn(callback, nameof(TryLinkSocialAccountToCurrentUser)))
			{
				return;
			}
			
			if (!GenericManager<SocialManager>.Instance.IsAuthenticated)
			{
				var playFabError = new PlayFabError
								   {
									   Error = PlayFabErrorCode.ConnectionError,
									   ApiEndpoint = nameof(TryLinkSocialAccountToCurrentUser),
									   HttpCode = 0,
									   HttpStatus = "Not authenticated",
									   ErrorMessage = "Unable to link unauthenticated account"
								   };
				FailResponse(playFabError, callback);
				return;
			}
			
			Platform.LinkSocial(result =>
			{
				if (result.Success)
				{
					SuccessResponse(result.Data, callback);
				}
				else
				{
					FailResponse(result.Error, callback);
				}
			}, false);
		}

		/// <summary>
		/// Sends each event name at most once per saved BehaviourData, tracked in SentUniqueEvents,
		/// and never for developer accounts. The name is recorded before queuing, so a later send
		/// failure does not allow a second attempt through this method.
		/// </summary>
		public void SendUniqueAnalyticsEvent(string name, Dictionary<string, object> parameters)
		{
			if (GenericManager<SaveLoadManager>.Instance.CurrentPlayerData.IsDeveloper)
			{
				return;
			}
			if (!BehaviourData.SentUniqueEvents.Contains(name))
			{
				BehaviourData.SentUniqueEvents.Add(name);
				SendAnalyticsEvent(name, parameters);
			}
		}

		/// <summary>
		/// Non-generic helpers pass a bool as the result, so HandleResponse treats it as non-null.
		/// </summary>
		private void SuccessResponse(Action<PlayFabResponse<bool>> callback = null)
		{
			HandleResponse(true, null, callback);
		}

		private void FailResponse(PlayFabError playFabError, Action<PlayFabResponse<bool>> callBack = null)
		{
			HandleResponse(false, playFabError, callBack);
		}

		private void SuccessResponse<T>(T response, Action<PlayFabResponse<T>> callback = null)
		{
			HandleResponse(response, null, callback);
		}

		/// <summary>
		/// An expired session or entity token triggers Initialize, which starts a new login when
		/// the configuration allows it, before the failure is passed to the caller.
		/// </summary>
		private void FailResponse<T>(PlayFabError playFabError, Action<PlayFabResponse<T>> callBack = null)
		{
			if (playFabError != null)
			{
				if (playFabError.Error == PlayFabErrorCode.ExpiredAuthToken
					 || playFabError.Error == PlayFabErrorCode.EntityTokenExpired)
				{
					Initialize();
				}
			}

			HandleResponse(default(T), playFabError, callBack);
		}

		/// <summary>
		/// Selects the title for the configured environment, resets the retry counter and logs in
		/// only when LoginOnAwake is set. It is also invoked again after failed logins and expired
		/// tokens.
		/// </summary>
		public void Initialize()
		{
			var environment = _configuration.GetEnvironment(_configuration.Environment);
			if (environment != null)
			{
				PlayFabSettings.TitleId = _configuration.GetEnvironment(_configuration.Environment).TitleId = environment.TitleId;
				Debug.Log($"TitleId : {PlayFabSettings.TitleId}");
			}
			
			_connectRetries = _configuration.ConnectRetries;

			if (_configuration.LoginOnAwake)
			{
				Platform.Login(OnLoginAttempted);
			}
		}

		public static event LoginEvent OnLogin;
		public static event SegmentsEvent OnSegments;
		public static event InventoryEvent OnInventoryUpdated;
		public static event TitleDataEvent OnTitleData;
		public static event PlayerDataChanged OnPlayerDataChanged;

		/// <summary>
		/// On success, fills the caches from the combined login payload in order: identity,
		/// currency, account creation time, display name and tags, title data, then user data. It
		/// then syncs the name and starts the follow-up fetches. On failure it schedules another
		/// Initialize after ConnectInterval. OnLogin and OnPlayerDataChanged fire in both cases.
		/// </summary>
		private void OnLoginAttempted(PlayFabResponse<LoginResult> response)
		{
			if (response.Success)
			{
				PlayFabId = response.Data.PlayFabId;
				var playerCombinedInfo = response.Data.InfoResultPayload;
				_clientTreatmentAssignment = response.Data.TreatmentAssignment;
				_userVirtualCurrency = playerCombinedInfo.UserVirtualCurrency;
				GenericManager<SaveLoadManager>.Instance.CurrentBehaviourData.FirstLoginTimestamp = playerCombinedInfo.AccountInfo.Created;

				if (response.Data.InfoResultPayload.PlayerProfile != null)
				{
					UserNameFull = response.Data.InfoResultPayload.PlayerProfile.DisplayName;
					
					if (response.Data.InfoResultPayload.PlayerProfile.Tags != null && response.Data.InfoResultPayload.PlayerProfile.Tags.Count > 0)
					{
						// Keeps only the part after the last dot of each tag; a tag with no dot is
						// kept whole because LastIndexOf returns -1.
						_userTags = response.Data.InfoResultPayload.PlayerProfile.Tags
						                    .Select(x => x.TagValue.Substring(x.TagValue.LastIndexOf('.') + 1))
						                    .ToList();
					}
				}
				
				_titleData = response.Data.InfoResultPayload.TitleData;

				if (playerCombinedInfo.UserData != null)
				{
					SetUserData(playerCombinedInfo.UserData);
				}
				
				Debug.Log($"Logged in as {PlayFabId} + {UserName} + {UserDigits}");
				
				GenericManager<AnalyticsManager>.Instance.SendAnalyticsLogin();

				// With no display name on the server the local name is uploaded; otherwise the
				// server name overwrites the local one.
				if (string.IsNullOrEmpty(UserName))
				{
					var defaultUserName = GenericManager<PlayerManager>.Instance.PlayerData.PlayerName;
					SetPlayerName(defaultUserName);
				}
				else
				{
					GenericManager<PlayerManager>.Instance.PlayerData.PlayerName = UserName;
				}
				
				FetchVirtualCurrencyBalance();
				FetchSegments();
				FetchPlayerTags();
				UpdateInventoryFromPlayfab();
				FetchCatalog();
				IsInitialized = true;
			}
			else
			{
				Debug.Log("Trying to reconnect");
				_connectRetries--;
				Invoke(nameof(Initialize), _configuration.ConnectInterval);
			}

			OnLogin?.Invoke(response);
			OnPlayerDataChanged?.Invoke();
		}

		/// <summary>
		/// Merges incoming records over the cache, so keys missing from a partial response keep
		/// their earlier values. It then decodes the save and reports it through OnCloudSaveLoaded,
		/// even when the decoded save is null.
		/// </summary>
		private void SetUserData(Dictionary<string, UserDataRecord> userData)
		{
			foreach (var item in userData)
			{
				_userData[item.Key] = item.Value;
			}

			if (userData.TryGetValue(CloudSaveKey, out var result))
			{
				Debug.Log($"Received user data {result.Value}");
			}

			var saveDataDictionary = GetUserDataOrDefault();

			if (saveDataDictionary != null)
			{
				// Looks for a SaveData entry inside the decoded save dictionary and reports its
				// size as UTF-16 bytes, two per ordinary character, so 1000 characters report
				// 2000.
				if (saveDataDictionary.TryGetValue(CloudSaveKey, out var content))
				{
					SendAnalyticsEvent("save_data_size",  new Dictionary<string, object>
					{
						["SizeBytes"] = System.Text.Encoding.Unicode.GetByteCount(content)
					});
				} 
			}
			
			OnCloudSaveLoaded?.Invoke((saveDataDictionary, GetCurrentCloudSaveVersion()));
		}

		/// <summary>
		/// An empty id means the logged-in player. On error it reports the failure and retries
		/// after ConnectInterval through Invoke, which uses the default arguments and so always
		/// fetches the current player's tags without a callback.
		/// </summary>
		public void FetchPlayerTags(string playFabId = "", Action<PlayFabResponse<GetPlayerTagsResult>> callback = null)
		{
			if (HandleNotLoggedIn(callback, nameof(FetchPlayerTags)))
			{
				return;
			}

			if (string.IsNullOrEmpty(playFabId))
			{
				playFabId = PlayFabId;
			}

			var getRequest = new GetPlayerTagsRequest
							 {
								 PlayFabId = playFabId
							 };

			PlayFabClientAPI.GetPlayerTags(getRequest, result =>
			{
				// Replaces the whole tag list, stripping each tag's prefix up to its last dot as
				// the login path does.
				_userTags = result.Tags
				                  .Select(x => x.Substring(x.LastIndexOf('.') + 1))
				                  .ToList();

				if (GenericManager<PlayerManager>.Instance.PlayerData.IsDeveloper)
				{
					Debug.Log("Current user is a developer user");
				}
				
				OnAlphaTester?.Invoke(IsAlphaTester);
				
				TagsRetrieved = true;
				OnPlayerDataChanged?.Invoke();
				SuccessResponse(result, callback);
			}, error =>
			{
				FailResponse(error, callback);
				Invoke(nameof(FetchPlayerTags), _configuration.ConnectInterval);
			});
		}

		public bool HasTag(string tag)
		{
			return _userTags.Contains(tag);
		}
		
		/// <summary>
		/// Refetches every user data record and routes it through SetUserData, so OnCloudSaveLoaded
		/// fires again. A missing login is ignored silently.
		/// </summary>
		public void FetchUserData()
		{
			if (HandleNotLoggedIn<bool>(_ => { }, nameof(FetchUserData)))
			{
				return;
			}
			var request = new GetUserDataRequest
						  {
							  PlayFabId = PlayFabId
						  };

			PlayFabClientAPI.GetUserData(request, res =>
			{
				SetUserData(res.Data);
			}, err =>
			{
				FailResponse(err);
			});
		}

		/// <summary>
		/// Listeners get OnSegments on failure too, with whatever segments were cached before.
		/// </summary>
		private void FetchSegments()
		{
			if (HandleNotLoggedIn<bool>(_ => { }, nameof(FetchSegments)))
			{
				return;
			}
			
			PlayFabClientAPI.GetPlayerSegments(new GetPlayerSegmentsRequest
			{
			},
				result =>
				{
					_segments = result.Segments;
					OnSegments?.Invoke(_segments);
				},
				error =>
				{
					Debug.LogError("Couldn't get player segments due to an error: " + error.ErrorMessage);
					OnSegments?.Invoke(_segments);
				});
		}

		/// <summary>
		/// Refreshes the cached inventory from the server without setting InventoryRetrieved and
		/// without a completion callback.
		/// </summary>
		public void AddToInventory()
		{
			if (HandleNotLoggedIn<bool>(_ => { }, nameof(AddToInventory)))
			{
				return;
			}
			
			PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest
			{
			},
				result =>
				{
					_inventoryItems = result.Inventory;
					OnInventoryUpdated?.Invoke(_inventoryItems);
				},
				error =>
				{
					Debug.LogError("Couldn't get player inventory due to an error: " + error.ErrorMessage);
					OnInventoryUpdated?.Invoke(_inventoryItems);
				});
		}

		/// <summary>
		/// The optional callback runs after OnInventoryUpdated on both success and failure, so
		/// callers can wait on it without checking the outcome.
		/// </summary>
		public void UpdateInventoryFromPlayfab(Action onInventoryUpdated = null)
		{
			if (HandleNotLoggedIn<bool>(_ => { }, nameof(UpdateInventoryFromPlayfab)))
			{
				return;
			}
			
			PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest
			{
			},
				result =>
				{
					_inventoryItems = result.Inventory;
					InventoryRetrieved = true;
					OnInventoryUpdated?.Invoke(_inventoryItems);
					onInventoryUpdated?.Invoke();
				},
				error =>
				{
					Debug.LogError("Couldn't get player inventory due to an error: " + error.ErrorMessage);
					OnInventoryUpdated?.Invoke(_inventoryItems);
					onInventoryUpdated?.Invoke();
				});
		}

		/// <summary>
		/// On success the server's returned name replaces the cached full name, and the local
		/// player name is set from the part without the four-character suffix.
		/// </summary>
		public void SetPlayerName(string playerName, Action<PlayFabResponse<UpdateUserTitleDisplayNameResult>> callback = null)
		{
			if (HandleNotLoggedIn(callback, nameof(SetPlayerName)))
			{
				return;
			}
			
			var request = new UpdateUserTitleDisplayNameRequest
			{
				DisplayName = playerName
			};
			PlayFabClientAPI.UpdateUserTitleDisplayName(request,
				result =>
				{
					UserNameFull = result.DisplayName;
					GenericManager<PlayerManager>.Instance.PlayerData.PlayerName = UserName;
					OnPlayerDataChanged?.Invoke();
					SuccessResponse(result, callback);
				}, error =>
				{
					FailResponse(error, callback);
				});
		}

		/// <summary>
		/// Replaces the whole title data cache, so keys the server no longer sends disappear.
		/// </summary>
		public void GetTitleData(Action<PlayFabResponse<bool>> callback = null)
		{
			if (HandleNotLoggedIn(callback, nameof(GetTitleData)))
			{
				return;
			}
			
			PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(), result =>
			{
				_titleData = result.Data;
				SuccessResponse(callback);
				OnTitleData?.Invoke();
			}, error =>
			{
				FailResponse(error, callback);
			});
		}
		
		/// <summary>
		/// Each title data value is parsed as JSON of type T, so an int key needs a value such as
		/// 5. A missing key or a value that fails with a JsonException returns the default.
		/// </summary>
		public T GetTitleDataValueOrDefault<T>(string key, T defaultValue = default)
		{
			if (!_titleData.ContainsKey(key))
			{
				return defaultValue;
			}

			try
			{
				return JsonConvert.DeserializeObject<T>(_titleData[key]);
			}
			catch (JsonException e)
			{
				Debug.LogWarning(e.Message);
				return defaultValue;
			}
		}

		public void ValidateReceipt(Product product, Action<PlayFabResponse<bool>> callback = null)
		{
			Platform.ValidateReceipt(product, callback);
		}

		/// <summary>
		/// The cache takes the balance the server returns, not the local balance plus amount.
		/// </summary>
		public void AddVirtualCurrency(string id, int amount, Action<PlayFabResponse<ModifyUserVirtualCurrencyResult>> callback = null)
		{
			if (HandleNotLoggedIn(callback, nameof(AddVirtualCurrency)))
			{
				return;
			}
			
			var request = new AddUserVirtualCurrencyRequest
						  {
							  VirtualCurrency = id,
							  Amount = amount
						  };

			PlayFabClientAPI.AddUserVirtualCurrency(request, result =>
			{
				_userVirtualCurrency[result.VirtualCurrency] = result.Balance;
				OnPlayerDataChanged?.Invoke();
				SuccessResponse(result, callback);
			}, error =>
			{
				FailResponse(error, callback);
			});
		}

		/// <summary>
		/// Returns true when not logged in, after passing a synthetic ConnectionError named after
		/// the calling method to the callback. Callers must return at once when it is true.
		/// </summary>
		private bool HandleNotLoggedIn<T>(Action<PlayFabResponse<T>> callback, string methodName)
		{
			if (!IsLoggedIn)
			{
				HandleResponse(default(T), new PlayFabError
				{
					Error = PlayFabErrorCode.ConnectionError,
					ApiEndpoint = methodName,
					HttpCode = 0,
					HttpStatus = "Not logged in",
					ErrorMessage = "Unable to connect as the player is not logged in"
				}, callback);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Tags the server transaction with the amount as a negative string, so 25 becomes -25, and
		/// with the purchased item id when one is given.
		/// </summary>
		public void SubtractVirtualCurrency(string id, int amount, string purchasedItemId = "", Action<PlayFabResponse<ModifyUserVirtualCurrencyResult>> callback = null)
		{
			if (HandleNotLoggedIn(callback, nameof(SubtractVirtualCurrency)))
			{
				return;
			}
			var changeKeyValue = new Dictionary<string, string>
												 {
													 { "HCChange", "-" + amount }
												 };
			if (!string.IsNullOrEmpty(purchasedItemId))
			{
				changeKeyValue.Add("PurchasedItemID", purchasedItemId);
			}
			var request = new SubtractUserVirtualCurrencyRequest
			              {
				              VirtualCurrency = id,
				              Amount = amount,
				              CustomTags = changeKeyValue
			              };
			PlayFabClientAPI.SubtractUserVirtualCurrency(request, result =>
			{
				_userVirtualCurrency[result.VirtualCurrency] = result.Balance;
				OnPlayerDataChanged?.Invoke();
				SuccessResponse(result, callback);
			}, error =>
			{
				FailResponse(error, callback);
			});
		}

		/// <summary>
		/// Replaces the whole currency dictionary with the server's, so currencies missing from the
		/// response read as 0 afterwards.
		/// </summary>
		public void FetchVirtualCurrencyBalance(Action<PlayFabResponse<bool>> callback = null)
		{
			if (HandleNotLoggedIn(callback, nameof(FetchVirtualCurrencyBalance)))
			{
				return;
			}
			
			var getCombine = new GetPlayerCombinedInfoRequestParams
							 {
								 GetUserVirtualCurrency = true
							 };

			var request = new GetPlayerCombinedInfoRequest
						  {
							  InfoRequestParameters = getCombine
						  };

			PlayFabClientAPI.GetPlayerCombinedInfo(request, result =>
			{
				_userVirtualCurrency = result.InfoResultPayload.UserVirtualCurrency;
				OnPlayerDataChanged?.Invoke();
				SuccessResponse(callback);
			}, error =>
			{
				FailResponse(error, callback);
			});
		}

		/// <summary>
		/// Compares against the absolute amount, so -50 and 50 need the same balance. A currency
		/// missing from the cache is never enough; with a balance of 30, an amount of 50 gives
		/// false.
		/// </summary>
		public bool HasEnoughCurrency(string currency, int amount)
		{
			return _userVirtualCurrency.ContainsKey(currency) && !(_userVirtualCurrency[currency] < Mathf.Abs(amount));
		}

		public int GetVirtualCurrencyBalance(string id)
		{
			if (!_userVirtualCurrency.ContainsKey(id))
			{
				return 0;
			}

			return _userVirtualCurrency[id];
		}

		public bool HasItemInInventory(string id)
		{
			foreach (var item in _inventoryItems)
			{
				if (item.ItemId == id)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Adds an item to the local cache only, without any server call, and returns false when an
		/// item with that id is already present.
		/// </summary>
		public bool AddToInventory(string id)
		{
			bool alreadyAdded = _inventoryItems.Exists((o) => o.ItemId == id);
			if (!alreadyAdded)
			{
				var newItem = new ItemInstance
							  {
								  ItemId = id
							  };

				_inventoryItems.Add(newItem);
				return true;
			}

			return false;
		}

		public bool HasAtLeastOneItemInInventory(List<string> ids)
		{
			foreach (var id in ids)
			{
				if (HasItemInInventory(id))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Runs without a login check and passes the raw result or error straight to the two
		/// callbacks, which must both be non-null.
		/// </summary>
		public void UseRedeemCoupon(string couponCode, Action<RedeemCouponResult> success, Action<PlayFabError> failure)
		{
			var catalogVersion = "default";

			PlayFabClientAPI.RedeemCoupon(new RedeemCouponRequest
			                              {
				                              CatalogVersion = catalogVersion,
				                              CouponCode = couponCode
			                              }, 
				result =>
				{
					success(result);
				},
				error =>
				{
					failure(error);
				});
		}

		public CatalogItem GetCatalogItemOrDefault(string itemID)
		{
			return _catalogItems.FirstOrDefault(item => item.ItemId == itemID);
		}

		/// <summary>
		/// Failures are only logged; CatalogRetrieved stays unchanged and no retry is scheduled.
		/// </summary>
		public void FetchCatalog()
		{
			PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest
			{
				CatalogVersion = "default"
			},
			OnGetCatalogSuccess, error =>
			{
				Debug.LogError("Couldn't get title catalog due to an error: " + error.ErrorMessage);
			});
		}

		/// <summary>
		/// Refills the existing list in place, so the list returned by CatalogItems keeps showing
		/// current contents.
		/// </summary>
		private void OnGetCatalogSuccess(GetCatalogItemsResult result)
		{
			CatalogRetrieved = true;
			_catalogItems.Clear();
			foreach (var item in result.Catalog)
			{
				_catalogItems.Add(item);
			}
		}

		// It's recommended highly to set the values to default since in some instances the value might not be retrieved due to network connection issues
		public T GetTreatmentValueOrDefault<T>(string variableName, T defaultValue = default)
		{
			if (_clientTreatmentAssignment?.Variables == null || _clientTreatmentAssignment.Variables.Count == 0)
			{
				Debug.Log($"Treatment variables have not been set. Couldn't retrieve variable {variableName}");
				return defaultValue;
			}
			
			// Matches the variable name exactly and case-sensitively, then parses its value as
			// JSON of type T.
			var variable = _clientTreatmentAssignment.Variables.SingleOrDefault(x => x.Name.Equals(variableName));
			if (variable == null)
			{
				Debug.Log($"No treatment variable found {variableName}");
				return defaultValue;
			}

			T result;
			try
			{
				result = JsonConvert.DeserializeObject<T>(variable.Value);
			}
			catch (Exception e)
			{
				Debug.LogError($"Unable to parse treatment value with name {variable.Name} to type {typeof(T)}. Content: {variable.Value} . Original exception message: {e.Message}");
				return defaultValue;
			}

			return result;
		}

		public void ExecuteCloudScript(CloudScriptCall endpoint, Action<PlayFabResponse<ExecuteCloudScriptResult>> callback = null)
		{
			if (HandleNotLoggedIn(callback, nameof(ExecuteCloudScript)))
			{
				return;
			}
			
			PlayFabClientAPI.ExecuteCloudScript(endpoint.ToCloudScriptRequest(), result =>
			{
				SuccessResponse(result, callback);
			}, error =>
			{
				FailResponse(error, callback);
			});
		}

		/// <summary>
		/// Success is set from whether the result is non-null, not from the error. Any error is
		/// logged before the callback runs, and the same response is returned to the caller.
		/// </summary>
		public PlayFabResponse<T> HandleResponse<T>(T result = default(T), PlayFabError error = null, Action<PlayFabResponse<T>> callback = null)
		{
			var response = new PlayFabResponse<T>(result != null, result, error);
			if (error != null)
			{
				Debug.Log($"Error during PlayFab request {error.GenerateErrorReport()}");
			}

			if (callback != null)
			{
				callback(response);
			}

			return response;
		}

		/// <summary>
		/// Returns the default when the key is absent; a value that is not valid JSON for T throws,
		/// because no exception is caught here.
		/// </summary>
		public T GetUserEntryOrDefault<T>(string key)
		{
			if (!_userData.TryGetValue(key, out var record))
			{
				return default;
			}
			
			var content = JsonConvert.DeserializeObject<T>(record.Value);
			return content;
		}

		/// <summary>
		/// Stores the save as two records, the JSON blob and the version number as text. The last
		/// uploaded version is recorded only after the server confirms, so
		/// GetCurrentCloudSaveVersion never counts a failed upload.
		/// </summary>
		public void SaveDataToCloud(Dictionary<string, string> saveData, ulong version, JsonSerializerSettings serializerSettings, Action<PlayFabResponse<bool>> callback = null)
		{
			if (HandleNotLoggedIn(callback, nameof(SaveDataToCloud)))
			{
				return;
			}
			
			Debug.Log("Saving to cloud");
			// Empties the analytics queue inside the save before serializing, so queued events are
			// not written to the cloud. This changes the caller's dictionary.
			RemoveUnsentEvents(saveData, serializerSettings);
			var content = JsonConvert.SerializeObject(saveData);
			var saveRequest = new UpdateUserDataRequest
							  {
								  Data = new Dictionary<string, string> 
								  {
									  { CloudSaveKey, content },
									  { CloudSaveVersionKey, version.ToString() }
								  }
							  };

			PlayFabClientAPI.UpdateUserData(saveRequest, _ =>
			{
				Debug.Log($"Successfully saved version {version} to cloud");
				SuccessResponse(callback);
				_lastSuccessfulLocalToCloudVersion = version;
			}, err =>
			{
				FailResponse(err, callback);
			});
		}

		/// <summary>
		/// Round-trips the ANALYTICS entry through BehaviourData with the caller's serializer
		/// settings and writes it back with UnsentEvents empty; saves without that entry are left
		/// as they are.
		/// </summary>
		private void RemoveUnsentEvents(Dictionary<string, string> saveData, JsonSerializerSettings serializerSettings)
		{
			if (saveData.TryGetValue("ANALYTICS", out var behaviourData))
			{
				var behaviourDataDeserialized = JsonConvert.DeserializeObject<BehaviourData>(behaviourData, serializerSettings);
				behaviourDataDeserialized.UnsentEvents.Clear();
				saveData["ANALYTICS"] = JsonConvert.SerializeObject(behaviourDataDeserialized, serializerSettings);
			}
		}

		/// <summary>
		/// An empty display name is replaced by the cached full name before the request. On error,
		/// the failure is reported and a tag fetch is scheduled after ConnectInterval.
		/// </summary>
		public void GetAccountInfo(string playFabId = "", string titleDisplayName="", Action<PlayFabResponse<GetAccountInfoResult>> callback = null)
		{
			if (string.IsNullOrEmpty(titleDisplayName))
			{
				titleDisplayName = UserNameFull;
			}
			
			var getAccountInfoRequest = new GetAccountInfoRequest
								 {
									 TitleDisplayName = titleDisplayName,
									 PlayFabId = playFabId
								 };

			PlayFabClientAPI.GetAccountInfo(getAccountInfoRequest, result =>
			{
				SuccessResponse(result, callback);
			}, error =>
			{
				FailResponse(error, callback);
				Invoke(nameof(FetchPlayerTags), _configuration.ConnectInterval);
			});
		}
	}
}

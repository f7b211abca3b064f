/*
 * Runs the chest screen. The player spends chest points to open a chest of some rarity, picks
 * rewards from the slots, rerolls them or accepts them, and the screen also shows chests that were
 * bought outright. Persistent state lives in the saved ChestData and is saved after each change.
 * Two local lists mirror the current session's picks, and GetReward reads a reward list that
 * InitializeRewardSlots must fill first. OnEnable resets the view, picks a rarity and calls
 * Initialize. OpenChest, SelectSlot and AcceptRewards move a chest through open, pick and claim,
 * while Purchase sets IsPurchased, which turns most handlers into no-ops or a plain close.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
	public class Chest : MonoBehaviour
	{
		public static Chest Instance;
		/// <summary>
		/// Not cached: every access reads the save manager's current chest, so a reload or reset is
		/// picked up at once.
		/// </summary>
		public ChestData ChestData => SaveLoadManager.Instance.CurrentChestData;
		public Button AcceptRewardsButton;
		public Button RerollRewardsButton;
		[SerializeField] private Animator _rewardSlotsAnimator;
		[SerializeField] private Animator _chestAnimator;
		[SerializeField] private GameObject _chestButton;
		[SerializeField] private TextMeshProUGUI _chestPointsBarText;
		[SerializeField] private TextMeshProUGUI _rerollButtonText;
		[SerializeField] private GraphicRaycaster _graphicRaycaster;
		[SerializeField] private TextMeshProUGUI _infoText;
		[SerializeField] private TreasureSelection _treasureSelection;
		[SerializeField] private GameObject _purchaseLabel;
		[SerializeField] private TextMeshProUGUI _purchaseLabelText;
		[SerializeField] public GameObject _buttonsPanel;
		public List<RewardSlot> RewardSlots;
		/// <summary>
		/// Wrappers picked this session, from clicks or replayed saved picks; AcceptRewards grants
		/// exactly these, and Initialize and ResetChestView empty it.
		/// </summary>
		private List<RewardItemWrapper> _acceptedRewards = new List<RewardItemWrapper>();
		private List<RewardSlot> _selectedRewardSlots = new List<RewardSlot>();
		/// <summary>
		/// Rebuilt from the current loot table by InitializeRewardSlots; GetReward searches it, so
		/// GetReward needs a prior InitializeRewardSlots call.
		/// </summary>
		private List<RewardItemBase> _allUniqueRewards { get; set; }
		private Color _chestPointsBarTextOriginalColor;
		private float _chestPointsBarTextOriginalFontSize;
		/// <summary>
		/// Lets Update refresh the reroll label once per wall-clock second instead of every frame.
		/// </summary>
		private int _lastSecond;
		public const string ChestSource = nameof(Chest);

		/// <summary>
		/// Set by Purchase; while true, OnEnable, SelectSlot and CheckForUnclaimedRewards return
		/// early and AcceptRewards only closes the screen.
		/// </summary>
		[HideInInspector] public bool IsPurchased = false;

		private JsonSerializerSettings SerializerSettings = new JsonSerializerSettings()
		{
			TypeNameHandling = TypeNameHandling.Auto
		};

		private void Awake()
		{
			Instance = this;
			// Kept so OnDisable can restore the points text after the insufficient-resources
			// effect changes its color and size.
			_chestPointsBarTextOriginalColor = _chestPointsBarText.color;
			_chestPointsBarTextOriginalFontSize = _chestPointsBarText.fontSize;
			// Subtracting the current alpha leaves alpha at zero, hiding the text until
			// WaitForRewards fades it in.
			_infoText.color -= new Color(0, 0, 0, _infoText.color.a);
			// Saves only when Validate returns true, and only once migrations are finished.
			if (SaveLoadManager.Instance.MigrationsDone && ChestData.Validate())
			{
				SaveLoadManager.Instance.Save();
			}
		}

		private void OnEnable()
		{
			// A purchased chest is laid out by Purchase before activation; returning keeps that
			// layout instead of resetting it.
			if (IsPurchased)
			{
				return;
			}
			// Passing false clears slots and buttons without firing the animator triggers.
			ResetChestView(false);
			SelectHighestRarityAvailable();
			Initialize();
			if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1)
			{
				TutorialManager.Instance.TutorialState = TutorialState.TapToOpenChest;
			}
		}

		private void OnDisable()
		{
			_chestPointsBarText.color = _chestPointsBarTextOriginalColor;
			_chestPointsBarText.fontSize = _chestPointsBarTextOriginalFontSize;
			VisualEffects.Instance.EndInsufficientResourceEffect();
			ResetChestView(false);
		}

		private void Update()
		{
			// Checked every frame so the reroll count refills as soon as the refresh time passes.
			if (SaveLoadManager.Instance.MigrationsDone && ChestData.ShouldRefreshRerolls(TimeManager.GetCurrentTime()))
			{
				ChestData.ResetRerolls();
			}
			// For example, times at 12:00:04.9 and 12:00:05.0 differ in Second, so the label
			// updates once when 4 changes to 5.
			int currentSecond = TimeManager.GetCurrentTime().Second;
			if (currentSecond != _lastSecond)
			{
				SetRerollButtonText();
				_lastSecond = currentSecond;
			}
			// Debug key shortcuts for granting points or currency and for dumping the chest data.
			if (Utility.GetDebugKeyDown("p"))
			{
				ResourceManager.Instance.GiveResource(ResourceType.ChestPoints, 100, "CHEAT", "CHEAT");
			}
			if (Utility.GetDebugKeyDown("o"))
			{
				print(JsonConvert.SerializeObject(ChestData, Formatting.Indented));
			}
			if (Utility.GetDebugKeyDown("i"))
			{
				ResourceManager.Instance.AddHardCurrency(10, "CHEAT", "CHEAT");
			}
			if (Utility.GetDebugKeyDown("u"))
			{
				ResourceManager.Instance.SubtractHardCurrency(10, "CHEAT", "CHEAT");
			}
			if (Utility.GetDebugKeyDown("e"))
			{
				PopupManager.Instance.ErrorMessagePopup.ShowPopup(LocalizationKey.AdvertisementCouldNotLoad);
			}
		}

		private void InitializeRewardSlots()
		{
			// Flattens the loot table of the current rarity into one reward per entry; GetReward
			// and every slot lookup below rely on this list.
			_allUniqueRewards = ChestData.GetLootTable().GetUniqueLootTableItems().Select(item => item.Item.RewardItem).ToList();

			// Loops over the rolled rewards, so RewardSlots needs at least as many entries as
			// Rewards has.
			for (int rewardIndex = 0; rewardIndex < ChestData.Rewards.Count; rewardIndex++)
			{
				RewardSlot slot = RewardSlots[rewardIndex];
				RewardItemBase itemReward = GetReward(ChestData.Rewards[rewardIndex].RewardType, ChestData.Rewards[rewardIndex].Tier);
				TextMeshProUGUI itemText = slot.GetComponentInChildren<TextMeshProUGUI>();
				Image itemIcon = slot.GetComponent<Image>();
				string buttonKey = itemReward.GetNameKey().ToString();
				// The unlock callback flags the reward as bought with hard currency and then
				// selects it; the other callback does nothing.
				slot.Initialize(
					PopupManager.Instance.PaymentConfirmationPopup,
					PopupManager.Instance.ErrorMessagePopup,
					ResourceManager.Instance.HardCurrencyCostForChestRewardUnlock(itemReward),
					() => { ChestData.Rewards[slot.SlotIndex].HCReward = true; SelectSlot(slot); },
					_ => { },
					buttonKey,
					itemReward.GetNameKey());

				TranslationService.Instance.Set(itemText, itemReward.GetNameKey());
				itemIcon.sprite = itemReward.GetSprite();
			}
		}

		private void SelectHighestRarityAvailable()
		{
			// Once a chest is open its rarity stays fixed until it is reset.
			if (ChestData.Opened)
			{
				return;
			}

			if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1)
			{
				return;
			}

			// Picks the costliest table the player can afford. With 250 points and costs 0, 100
			// and 300, index 1 wins. A cost of 0 never beats the starting 0, and ties keep the
			// earlier index, so 0 is the fallback.
			ChestData.Rarity = 0;
			int cost = 0;

			for (int i = 0; i < StateManager.Instance.ConfigurationPreset.ChestLootTables.Length; i++)
			{
				ChestLootTable lootTable = StateManager.Instance.ConfigurationPreset.ChestLootTables[i];
				if (SaveLoadManager.Instance.CurrentPlayerResources.ChestPoints >= lootTable.TreasureCosts &&
					lootTable.TreasureCosts > cost)
				{
					cost = lootTable.TreasureCosts;
					ChestData.Rarity = i;
				}
			}
		}

		/// <summary>
		/// Clears the session picks and hides the buttons, then shows the already-open state with
		/// the saved picks or the closed chest button.
		/// </summary>
		public void Initialize()
		{
			Instance = this;

			_acceptedRewards.Clear();
			_selectedRewardSlots.Clear();

			AcceptRewardsButton.interactable = false;
			RerollRewardsButton.interactable = false;
			AcceptRewardsButton.gameObject.SetActive(false);
			RerollRewardsButton.gameObject.SetActive(false);
			_treasureSelection.gameObject.SetActive(false);

			if (ChestData.Opened)
			{
				_chestButton.SetActive(false);
				_chestAnimator.SetTrigger("AlreadyOpen");
				_rewardSlotsAnimator.SetTrigger("ShowRewards");
				// No extra wait: the chest is already open, so the open animation is skipped.
				StartCoroutine(WaitForRewards());
				if (ChestData.SelectedSlotIndices.Count > 0)
				{
					LockSelectedSlots();
				}
				InitializeOpenedChest();
			}
			else
			{
				// Rarity choice is hidden during the first tutorial.
				if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 0)
				{
					_treasureSelection.gameObject.SetActive(true);
				}
				_chestButton.SetActive(true);
			}
		}

		/// <summary>
		/// Example: 3 rerolls allowed and 1 used shows the reroll label with 2/3; when none remain,
		/// the label shows the time until rerolls refresh.
		/// </summary>
		private void SetRerollButtonText()
		{
			int rerollTotal = FeatureManager.Instance.GetChestRerollCount();

			int remainingRerolls = rerollTotal - ChestData.Reroll;

			if (remainingRerolls == 0)
			{
				_rerollButtonText.text = ChestData.GetRemainingTime(TimeManager.GetCurrentTime()).GetPrettyTime();
				return;
			}

			string rewardChestText = TranslationService.Instance.Get(LocalizationKey.RewardChestReroll);

			_rerollButtonText.text = $"{rewardChestText} {remainingRerolls}/{rerollTotal}";
		}

		/// <summary>
		/// Fades in the info text when nothing is picked yet and enables reroll only while rerolls
		/// remain; once a pick exists, it enables accept instead.
		/// </summary>
		private IEnumerator WaitForRewards(float additionalWait = 0)
		{
			AcceptRewardsButton.interactable = false;
			RerollRewardsButton.interactable = false;
			if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1)
			{
				TutorialManager.Instance.TutorialState = TutorialState.WaitingForChest;
			}

			// AnimateChestOpen passes 1 second so the buttons wait for the open animation.
			yield return new WaitForSeconds(additionalWait);

			if (ChestData.SelectedSlotIndices.Count <= 0)
			{
				_infoText.color -= new Color(0, 0, 0, _infoText.color.a);

				while (_infoText.color.a < 1)
				{
					// Alpha rises by 0.7 per second, so a fade from zero takes about 1.43 seconds.
					_infoText.color += new Color(0, 0, 0, 0.7f * Time.deltaTime);
					yield return null;
				}
				if (ChestData.Reroll < FeatureManager.Instance.GetChestRerollCount())
				{
					RerollRewardsButton.interactable = true;
				}
			}
			else
			{
				AcceptRewardsButton.interactable = true;
			}

			AcceptRewardsButton.gameObject.SetActive(true);
			RerollRewardsButton.gameObject.SetActive(true);

			// In the tutorial, reroll is always hidden and accept stays hidden until every slot is
			// picked.
			if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1)
			{
				if (ChestData.SelectedSlotIndices.Count < RewardSlots.Count)
				{
					TutorialManager.Instance.TutorialState = TutorialState.TapToChooseChestReward;
					AcceptRewardsButton.gameObject.SetActive(false);
				}
				RerollRewardsButton.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Disabling the raycaster blocks input during the open animation; GoToKingdom also refuses
		/// while it is disabled.
		/// </summary>
		private IEnumerator WaitForPurchase()
		{
			AcceptRewardsButton.gameObject.SetActive(false);
			RerollRewardsButton.gameObject.SetActive(false);
			_graphicRaycaster.enabled = false;

			//We need to wait for the open chest animation
			yield return new WaitForSeconds(1.0f);

			AcceptRewardsButton.gameObject.SetActive(true);
			AcceptRewardsButton.gameObject.SetActive(true);
			AcceptRewardsButton.interactable = true;
			_graphicRaycaster.enabled = true;
		}

		/// <summary>
		/// Replays saved slot indices with force, which skips the claimed check and analytics but
		/// refills the local lists and marks the slots selected.
		/// </summary>
		private void LoadSelectedSlots()
		{
			foreach (int loadedSelectedSlot in ChestData.SelectedSlotIndices)
			{
				RewardSlot slot = RewardSlots[loadedSelectedSlot];
				SelectSlot(slot, true);
			}
		}

		public void OpenChest()
		{
			// Already open chests ignore further taps.
			if (ChestData.Opened)
			{
				return;
			}

			if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1)
			{
				AnalyticsManager.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTEChestOpen);
			}

			ChestLootTable lootTable = ChestData.GetLootTable();
			// Points are checked against the chosen table; if they are short, only the
			// insufficient-resources effect plays.
			if (SaveLoadManager.Instance.CurrentPlayerResources.ChestPoints >= lootTable.TreasureCosts)
			{
				_chestButton.SetActive(false);
				_treasureSelection.gameObject.SetActive(false);
				// Open must come before InitializeOpenedChest, which reads the newly rolled
				// Rewards.
				ChestData.Open();

				InitializeOpenedChest();
				AnimateChestOpen();

				ResourceManager.Instance.TakeResource(
					ResourceType.ChestPoints,
					lootTable.TreasureCosts,
					"Subtraction",
					ChestSource);

				bool isTutorial = PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1;
				// Claim type precedence: tutorial, then hard currency, then ad, then gold.
				AnalyticsManager.Instance.SendAnalyticsChestOpen(ChestType.Normal, ChestData.Rewards.Select(r => new AnalyticsManager.ChestReward
				{
					ClaimType = isTutorial ? ChestRewardClaimType.Tutorial
						: r.HCReward ? ChestRewardClaimType.HardCurrencyReward
						: r.AdReward ? ChestRewardClaimType.AdReward
						: ChestRewardClaimType.GoldReward,
					Id = GetReward(r.RewardType, r.Tier).GetNameKey().ToString()
				}).ToArray());

				SaveLoadManager.Instance.Save();
			}
			else
			{
				StartCoroutine(VisualEffects.Instance.InsufficientResourcesEffect(_chestPointsBarText));
			}
		}

		/// <summary>
		/// Builds a throwaway ChestData that is not written to the save. All three rewards are
		/// opened, marked claimed and granted at once, so the player only views them and closes the
		/// screen.
		/// </summary>
		public void Purchase(int rarity, ChestProductInfo productInfo = null)
		{
			IsPurchased = true;
			EscapeButton.IsPressable = false;
			gameObject.SetActive(true);
			_chestButton.SetActive(false);
			_buttonsPanel.SetActive(false);
			_purchaseLabel.SetActive(true);
			_infoText.gameObject.SetActive(false);
			_treasureSelection.SetGlowActive(false);

			ChestData chestData = new ChestData{ Rarity = rarity };

			ChestLootTable lootTable;
			int cost = 0;
			ChestProduct productId = ChestProduct.None;
			ChestType chestType = ChestType.Normal;

			if (productInfo != null)
			{
				lootTable = productInfo.LootTable;
				// Writes the product label into the loot table object taken from the product info.
				lootTable.TreasureLabel = productInfo.Label;
				chestData.LootTable = lootTable;
				productId = productInfo.Product;
				cost = productInfo.Cost;
				// A positive cost counts as a hard currency purchase, and zero as a video ad
				// chest.
				chestType = productInfo.Cost > 0 ? ChestType.HardCurrency : ChestType.Videoad;
			}
			else
			{
				lootTable = chestData.GetLootTable();
			}

			chestData.Open();
			// Assumes exactly three reward slots, and at least three rolled rewards.
			for (int slotIndex = 0; slotIndex < 3; slotIndex++)
			{
				chestData.AddSelectedRewardSlotIndex(slotIndex);
				chestData.Rewards[slotIndex].Claimed = true;
			}

			List<RewardItemBase> allUniqueRewards = lootTable.GetUniqueLootTableItems().Select(item => item.Item.RewardItem).ToList();
			foreach (RewardItemWrapper accepted in chestData.Rewards)
			{
				// Every rolled reward must match an entry in the table, because Find returns null
				// otherwise.
				allUniqueRewards.Find(reward => reward.RewardType == accepted.RewardType && reward.Tier == accepted.Tier).AcceptItem();
			}

			for (int rewardIndex = 0; rewardIndex < chestData.Rewards.Count; rewardIndex++)
			{
				RewardSlot slot = RewardSlots[rewardIndex];
				ChestRewardType rewardType = chestData.Rewards[rewardIndex].RewardType;
				int Tier = chestData.Rewards[rewardIndex].Tier;
				RewardItemBase itemReward = allUniqueRewards.Find(item => item.RewardType == rewardType && item.Tier == Tier);
				string buttonKey = itemReward.GetNameKey().ToString();
				slot.Initialize(
					PopupManager.Instance.PaymentConfirmationPopup,
					PopupManager.Instance.ErrorMessagePopup,
					ResourceManager.Instance.HardCurrencyCostForChestRewardUnlock(itemReward),
					() => SelectSlot(slot),
					_ => { },
					buttonKey,
					itemReward.GetNameKey());
				TextMeshProUGUI itemText = slot.GetComponentInChildren<TextMeshProUGUI>();
				Image itemIcon = slot.GetComponent<Image>();

				itemText.text = TranslationService.Instance.Get(itemReward.GetNameKey());
				itemIcon.sprite = itemReward.GetSprite();
				// Shows the slot as selected directly; its callback would do nothing here because
				// IsPurchased is set.
				slot.Select();
			}

			_purchaseLabelText.text = TranslationService.Instance.Get(lootTable.TreasureLabel);

			AnalyticsManager.Instance.SendAnalyticsChestPurchase(chestType, productId, cost, _acceptedRewards.Select(r => new AnalyticsManager.ChestReward
			{
				ClaimType = r.HCReward ? ChestRewardClaimType.HardCurrencyReward
					: ChestRewardClaimType.GoldReward,
				Id = GetReward(r.RewardType, r.Tier).GetNameKey().ToString()
			}).ToArray());
			AnimatePurchase();
		}

		/// <summary>
		/// Refuses to reroll unless the chest is open, nothing is claimed and rerolls remain.
		/// </summary>
		public void RerollRewards()
		{
			if (!ChestData.Opened)
			{
				Debug.LogError("Attempting to reroll an unopened chest");
				return;
			}
			if (ChestData.Rewards.Any(reward => reward.Claimed))
			{
				Debug.LogError("Attempting to reroll chest with claimed items");
				return;
			}
			if (!ChestData.CanReroll())
			{
				Debug.LogError("Attempting to reroll chest but ran out of rerolls");
				return;
			}

			bool isTutorial = PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1;
			// Analytics is sent before RerollChest, so it reports the rewards being replaced.
			AnalyticsManager.Instance.SendAnalyticsChestReroll(ChestType.Normal, ChestData.Rewards.Select(r => new AnalyticsManager.ChestReward
			{
				ClaimType = isTutorial ? ChestRewardClaimType.Tutorial
					: r.HCReward ? ChestRewardClaimType.HardCurrencyReward
					: r.AdReward ? ChestRewardClaimType.AdReward
					: ChestRewardClaimType.GoldReward,
				Id = GetReward(r.RewardType, r.Tier).GetNameKey().ToString()
			}).ToArray());

			ChestData.RerollChest();
			SaveLoadManager.Instance.Save();
			// Reset followed by ShowRewards replays the reveal animation.
			_rewardSlotsAnimator.SetTrigger("Reset");
			_rewardSlotsAnimator.SetTrigger("ShowRewards");
			SetRerollButtonText();

			StartCoroutine(WaitForRewards());
			// Slot contents refresh half a second later, while the button timing starts at once.
			StartCoroutine(WaitForReroll(0.5f));
		}

		private IEnumerator WaitForReroll(float wait = 0)
		{
			yield return new WaitForSeconds(wait);
			InitializeOpenedChest();
		}

		private IEnumerator WaitForChest(float wait = 0)
		{
			yield return new WaitForSeconds(wait);
			Initialize();
		}

		/// <summary>
		/// Hides the chest and slots and runs the two transition calls around the wait before
		/// deactivating the screen.
		/// </summary>
		private IEnumerator WaitForClose(float wait = 0)
		{
			_rewardSlotsAnimator.SetTrigger("Reset");
			_chestAnimator.SetTrigger("CloseChest");
			AcceptRewardsButton.gameObject.SetActive(false);

			TransitionManager.Instance.OrderTransition(0.5f, 1);

			yield return new WaitForSeconds(wait);

			TransitionManager.Instance.OrderTransition(0.5f, 0);

			gameObject.SetActive(false);
		}

		private void InitializeOpenedChest()
		{
			InitializeRewardSlots();
			LoadSelectedSlots();
		}

		/// <summary>
		/// Returns null when no matching reward was loaded.
		/// </summary>
		public RewardItemBase GetReward(ChestRewardType rewardType, int Tier)
		{
			return _allUniqueRewards.Find(item => item.RewardType == rewardType && item.Tier == Tier);
		}

		/// <summary>
		/// For a normal chest, grants every picked reward, reports it, resets and saves the chest
		/// data, then reopens a fresh chest 2.5 seconds later outside the tutorial.
		/// </summary>
		public void AcceptRewards()
		{
			if (IsPurchased)
			{
				StartCoroutine(WaitForClose(0.5f));
			}
			else
			{
				if (!ChestData.Opened)
				{
					return;
				}

				_acceptedRewards.ForEach(item =>
				{
					GetReward(item.RewardType, item.Tier).AcceptItem();
				});

				_acceptedRewards.ForEach(item =>
				{
					AnalyticsManager.Instance.SendAnalyticsChestClaimItem(item.AdReward, GetReward(item.RewardType, item.Tier));
				});

				bool isTutorial = PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1;
				AnalyticsManager.Instance.SendAnalyticsChest(ChestType.Normal, ChestData.Rarity, _acceptedRewards.Select(r => new AnalyticsManager.ChestReward
				{
					ClaimType = isTutorial ? ChestRewardClaimType.Tutorial
						: r.HCReward ? ChestRewardClaimType.HardCurrencyReward
						: r.AdReward ? ChestRewardClaimType.AdReward
						: ChestRewardClaimType.GoldReward,
					Id = GetReward(r.RewardType, r.Tier).GetNameKey().ToString()
				}).ToArray());

				// The reset is saved right away, so the granted rewards cannot be claimed again
				// after a reload.
				ChestData.Reset();
				ResetChestView(false);

				SaveLoadManager.Instance.Save();
				_rewardSlotsAnimator.SetTrigger("Reroll");

				if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1)
				{
					TutorialManager.Instance.TutorialState = TutorialState.ChestRewardsAccepted;
					AnalyticsManager.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTEChestRewardsAccepted);
				}

				if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 0)
				{
					StartCoroutine(WaitForChest(2.5f));
				}
			}
		}

		/// <summary>
		/// Locks every slot not in the session's picked list.
		/// </summary>
		private void LockSelectedSlots()
		{
			foreach (RewardSlot slot in RewardSlots)
			{
				if (!_selectedRewardSlots.Contains(slot))
				{
					slot.Lock();
				}
			}
		}

		/// <summary>
		/// Marks the slot's reward claimed, records it in the save and the session lists, and
		/// updates the buttons. force bypasses the already-claimed check and skips the position
		/// analytics.
		/// </summary>
		public void SelectSlot(RewardSlot slot, bool force = false, bool adReward = false)
		{
			if (IsPurchased)
			{
				return;
			}

			if (ChestData.Rewards[slot.SlotIndex].Claimed && !force)
			{
				return;
			}

			ChestData.Rewards[slot.SlotIndex].Claimed = true;
			// An ad flag, once set, stays set even if a later call passes false.
			ChestData.Rewards[slot.SlotIndex].AdReward = adReward || ChestData.Rewards[slot.SlotIndex].AdReward;
			ChestRewardClaimType claimType = ChestData.Rewards[slot.SlotIndex].AdReward ? ChestRewardClaimType.AdReward : ChestRewardClaimType.GoldReward;

			if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1)
			{
				claimType = ChestRewardClaimType.Tutorial;
				if (ChestData.SelectedSlotIndices.Count < RewardSlots.Count)
				{
					TutorialManager.Instance.TutorialState = TutorialState.TapToUnlockChestReward;
				}
			}

			if (!force)
			{
				AnalyticsManager.Instance.SendAnalyticsChestRewardPosition((ChestRewardPosition)slot.SlotIndex, claimType);
			}

			slot.Select();
			ChestData.AddSelectedRewardSlotIndex(slot.SlotIndex);
			SaveLoadManager.Instance.Save();

			_selectedRewardSlots.Add(slot);
			_acceptedRewards.Add(ChestData.Rewards[slot.SlotIndex]);

			// Hides the info prompt once a pick exists.
			_infoText.color -= new Color(0, 0, 0, _infoText.color.a);

			AcceptRewardsButton.interactable = true;
			// After any pick, reroll is disabled, since RerollRewards refuses chests with claimed
			// items.
			RerollRewardsButton.interactable = false;

			// The tutorial advances only after every slot is picked.
			if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1 && ChestData.SelectedSlotIndices.Count >= RewardSlots.Count)
			{
				TutorialManager.Instance.TutorialState = TutorialState.TapToClaimChestRewards;
				AnalyticsManager.Instance.SendTutorialProgressionEvent(GameAnalyticsProgression.FTEChestRewardSelected);
			}
		}

		/// <summary>
		/// A click picks the slot and then locks all the others.
		/// </summary>
		public void SlotClick(RewardSlot slot)
		{
			SelectSlot(slot);
			LockSelectedSlots();
		}

		private void AnimateChestOpen()
		{
			_chestAnimator.SetTrigger("OpenChest");
			StartCoroutine(WaitForRewards(1));
		}

		private void AnimatePurchase()
		{
			_chestAnimator.SetTrigger("OpenChest");
			StartCoroutine(WaitForPurchase());
		}

		public void CloseChest()
		{
			_chestAnimator.SetTrigger("CloseChest");
		}

		/// <summary>
		/// Clears the session picks, unlocks all slots and restores the normal layout, which ends
		/// purchased mode; the animators are reset only when requested.
		/// </summary>
		public void ResetChestView(bool resetRewardSlotsAnimator = true)
		{
			_acceptedRewards.Clear();
			_selectedRewardSlots.Clear();
			RewardSlots.ForEach(slot => slot.Unlock());

			AcceptRewardsButton.gameObject.SetActive(false);
			RerollRewardsButton.gameObject.SetActive(false);
			_buttonsPanel.SetActive(true);
			AcceptRewardsButton.interactable = false;
			RerollRewardsButton.interactable = false;

			if (resetRewardSlotsAnimator)
			{
				_rewardSlotsAnimator.SetTrigger("Reset");
				_chestAnimator.SetTrigger("CloseChest");
			}

			_infoText.gameObject.SetActive(true);
			_purchaseLabel.SetActive(false);
			EscapeButton.IsPressable = true;
			IsPurchased = false;
		}

		/// <summary>
		/// Outside the tutorial, an opened chest prompts about unclaimed rewards instead of
		/// leaving.
		/// </summary>
		public void CheckForUnclaimedRewards()
		{
			if (IsPurchased)
			{
				return;
			}

			if (PlayerManager.Instance.PlayerData.ActivateFirstTutorial == 1)
			{
				TutorialManager.Instance.TutorialState = TutorialState.ReturnToKingdomFromChest;
			}
			else if (ChestData.Opened)
			{
				PopupManager.Instance.UnclaimedRewardsPopup.ShowPopup();
				return;
			}

			GoToKingdom();
		}

		/// <summary>
		/// Leaves only when no chest is open and input is not blocked by the purchase animation.
		/// </summary>
		public void GoToKingdom()
		{
			if (ChestData.Opened)
			{
				return;
			}

			if (!_graphicRaycaster.enabled)
			{
				return;
			}

			StateManager.Instance.ChangeNextState(NextGameState.ToKingdom);
		}

		public void GoToBuilding()
		{
			StateManager.Instance.ChangeNextState(NextGameState.ToBuilding);
		}
	}
}

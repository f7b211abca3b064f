/*
 * Fills the detail panel for a multistage battle quest: story text, fragment collection before the
 * quest starts, per-stage progress icons after it starts, and the label and interactability of the
 * parent panel's advance button. A quest counts as started here when QuestProgression is non-null.
 * UpdateContent runs the fragment, task and button updates in turn, and OnAdvanceQuestPressed acts
 * on at most one press per enable.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
	public class QuestDetailPanelMultistageBattle : QuestDetailPanelContentBase
	{
		[SerializeField]
		private TextMeshProUGUI _questStory = null;

		// Fragment Display

		[SerializeField]
		private TextMeshProUGUI _fragmentsOwned = null;

		[SerializeField]
		private TextMeshProUGUI _fragmentsRemaining = null;

		[SerializeField]
		private TextMeshProUGUI _currentTaskText = null;

		[SerializeField]
		private System.Collections.Generic.List<Image> _mapFragmentImages = null;

		// Progress Display
		[SerializeField]
		private GameObject _fragmentsCollectedRoot = null;

		[SerializeField]
		private GameObject _stageProgressDisplay = null;

		[SerializeField]
		private GameObject _stageProgressIconContainer = null;

		/// <summary>
		/// Stage icons are created on demand and kept between updates; the list only grows, and
		/// surplus icons are hidden rather than destroyed.
		/// </summary>
		private System.Collections.Generic.List<QuestDetailProgressDisplayIcon> _progressDisplayIcons = new System.Collections.Generic.List<QuestDetailProgressDisplayIcon>();

		// Quest Advance Button

		private bool _canAdvance = false;

		public override QuestMode QuestMode { get { return QuestMode.MultistageBattle; } }
		public MultistageBattleQuestData TypedQuestData { get { return (MultistageBattleQuestData)QuestData; } }

		private void OnEnable()
		{
			// Re-arms the single-press guard each time the panel is shown.
			_canAdvance = true;
		}

		public override void OnAdvanceQuestPressed()
		{
			if (_canAdvance)
			{
				// Cleared before acting, so further taps are ignored until the panel is disabled
				// and enabled again.
				_canAdvance = false;

				// A quest that can be neither started nor completed launches a quest battle and
				// switches to the PvE battle state; otherwise AdvanceQuest is called.
				if (!GenericManager<QuestManager>.Instance.CanStartQuest(QuestIdentifier)
					&& !GenericManager<QuestManager>.Instance.CanCompleteQuest(QuestIdentifier))
				{
					GenericManager<PlayerManager>.Instance.StartQuestBattle(QuestIdentifier);

					KingdomStateManager.Instance.GoToPvEBattle();
				}
				else
				{
					GenericManager<QuestManager>.Instance.AdvanceQuest(QuestIdentifier);
				}
			}
		}

		public override void UpdateContent()
		{
			Debug.Log("QuestDetailPanelMultistageBattle UpdateContent");
			GenericManager<TranslationService>.Instance.Set(_questStory, TypedQuestData.QuestStoryLocalizationKey);

			UpdateFragmentDisplay();
			UpdateTaskDisplay();
			UpdateQuestAdvanceButton();
		}

		private void UpdateFragmentDisplay()
		{
			bool questStarted = QuestProgression != null;
			// The collected-fragments area is shown only before the quest starts.
			_fragmentsCollectedRoot.SetActive(!questStarted);

			// Reset the quest image fragments to full
			foreach (Image questImage in _mapFragmentImages)
			{
				questImage.color = Color.white;
			}

			if (!questStarted)
			{
				QuestFragmentRequirement fragmentRequirement = GenericManager<QuestManager>.Instance.
					GetQuestRequirementOrDefault<QuestFragmentRequirement>(QuestIdentifier, QuestRequirement.Fragments);
				int fragmentsOwned = GenericManager<QuestManager>.Instance.GetFragmentsOwned(fragmentRequirement.FragmentType);
				int fragmentsRequired = fragmentRequirement.Amount;

				int fragmentsRemaining = fragmentsRequired - fragmentsOwned;

				if (fragmentsRemaining > 0)
				{
					// Gray out the quest image fragments to reflect how many more are needed
					int numFragmentImages = _mapFragmentImages.Count;

					// Grays from the end of the list: with 5 images and 3 fragments remaining,
					// indices 4, 3 and 2 drop to half alpha; Min caps the loop when more fragments
					// remain than there are images.
					for (int i = 0; i < Mathf.Min(numFragmentImages, fragmentsRemaining); i++)
					{
						_mapFragmentImages[numFragmentImages - 1 - i].color = new Color(1f, 1f, 1f, 0.5f);
					}
				}

				_fragmentsOwned.text = fragmentsOwned.ToString();
				// This label receives the required total, not the difference computed above.
				_fragmentsRemaining.text = fragmentsRequired.ToString();
			}
		}

		private void UpdateTaskDisplay()
		{
			bool questStarted = QuestProgression != null;
			bool canCompleteQuest = GenericManager<QuestManager>.Instance.CanCompleteQuest(QuestIdentifier);

			// The task text is hidden once the quest can be completed.
			_currentTaskText.gameObject.SetActive(!canCompleteQuest);

			LocalizationKey currentTaskLocalizationKey = (questStarted ? LocalizationKey.QuestDetailCurrentTaskSubmitFragments : LocalizationKey.QuestDetailFragmentsOwnedPrefix);
			GenericManager<TranslationService>.Instance.Set(_currentTaskText, currentTaskLocalizationKey);

			_stageProgressDisplay.SetActive(questStarted);

			if (questStarted)
			{
				UpdateProgressDisplay();
			}
		}

		private void UpdateProgressDisplay()
		{
			// One icon per stage plus an optional reward slot: 3 stages with the reward stage
			// shown need 4 icons.
			int numStagesIncludingRewardStage = TypedQuestData.Stages.Count;

			if (TypedQuestData.DisplayProgressRewardStage)
			{
				++numStagesIncludingRewardStage;
			}

			// Zero or negative when enough icons already exist, in which case nothing is created.
			int iconsToAdd = numStagesIncludingRewardStage - _progressDisplayIcons.Count;

			for (int i = 0; i < iconsToAdd; ++i)
			{
				GameObject progressDisplayIconGameObject = Instantiate(QuestDataStore.Reference.QuestDetailProgressDisplayIconPrefab);
				progressDisplayIconGameObject.transform.SetParent(_stageProgressIconContainer.transform, false);
				_progressDisplayIcons.Add(
					progressDisplayIconGameObject.GetComponent<QuestDetailProgressDisplayIcon>());
			}

			int currentIndex = 0;

			foreach (QuestDetailProgressDisplayIcon icon in _progressDisplayIcons)
			{
				bool activate = currentIndex < TypedQuestData.Stages.Count;
				icon.gameObject.SetActive(activate);

				if (activate)
				{
					// With CurrentStageIndex 1 and 3 stages, icons 0, 1 and 2 become Completed,
					// Active and Upcoming; icons past the stage count are hidden here.
					var status = (currentIndex == QuestProgression.CurrentStageIndex
						? QuestProgressDisplayStatus.Active
						: (currentIndex < QuestProgression.CurrentStageIndex
							? QuestProgressDisplayStatus.Completed
							: QuestProgressDisplayStatus.Upcoming));

					// BattleQuestStages is read at the same index as Stages, so it needs at least
					// Stages.Count entries.
					icon.Refresh(status, TypedQuestData.BattleQuestStages[currentIndex].QuestProgressDisplayIcon);
				}

				++currentIndex;
			}

			if (TypedQuestData.DisplayProgressRewardStage)
			{
				// The reward icon sits right after the stage icons and becomes Active only once
				// CurrentStageIndex equals the stage count; it is never marked Completed.
				var icon = _progressDisplayIcons[TypedQuestData.Stages.Count];
				var status = QuestProgression.CurrentStageIndex == TypedQuestData.Stages.Count
					? QuestProgressDisplayStatus.Active
					: QuestProgressDisplayStatus.Upcoming;
				icon.gameObject.SetActive(true);
				icon.Refresh(status, QuestProgressDisplayIcon.Treasure);
			}
		}

		private void UpdateQuestAdvanceButton()
		{
			bool questStarted = QuestProgression != null;
			// Before the quest starts the button is enabled only when CheckQuestRequirements
			// passes; once started it is enabled regardless.
			bool canAdvanceQuest = questStarted
				|| GenericManager<QuestManager>.Instance.CheckQuestRequirements(QuestIdentifier, false);

			_detailPanel.SetAdvanceButtonInteractable(canAdvanceQuest);

			LocalizationKey buttonTextKey;
			if (!questStarted)
			{
				buttonTextKey = LocalizationKey.QuestDetailStageButtonStartQuest;
			}
			else if (GenericManager<QuestManager>.Instance.CanCompleteQuest(QuestIdentifier))
			{
				buttonTextKey = LocalizationKey.QuestDetailStageButtonClaimRewards;
			}
			else
			{
				buttonTextKey = LocalizationKey.QuestDetailStageButtonBattle;
			}

			GenericManager<TranslationService>.Instance.Set(
				_detailPanel.QuestAdvanceButtonText, buttonTextKey);
		}
	}
}

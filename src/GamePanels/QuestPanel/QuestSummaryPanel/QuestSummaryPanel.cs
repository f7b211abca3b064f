/*
 * Keeps the quest tracker in step with QuestManager. While enabled it subscribes to quest updates,
 * and each update or toggle rebuilds its state through UpdateContents. That method destroys rows
 * for completed quests, adds rows for tracked quests in identifier order up to a display cap, and
 * refreshes every row. It also sets the notification icon and the title, and may open the detail
 * panel of one quest that can be completed. The expanded state lives in
 * PlayerData.QuestPanelToggle, and taps on the panel or a row open the quest detail panel.
 */
using System.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityUtilities;

namespace SiegeCastles
{
	public class QuestSummaryPanel : MonoBehaviour
	{
		[SerializeField]
		private GameObject _summaryPanel = null;

		[SerializeField]
		private GameObject _notificationIcon = null;

		[SerializeField]
		private TextMeshProUGUI _panelTitle = null;

		[SerializeField]
		private GameObject _questSummaryRowPrefab = null;

		[SerializeField]
		private RectTransform _questSummaryRowsRoot = null;
		
		[SerializeField]
		private GameObject _namePlate = null;

		private List<QuestSummaryRow> _questRows = new List<QuestSummaryRow>();

		private void OnEnable()
		{
			bool panelOpen = GenericManager<PlayerManager>.Instance.PlayerData.QuestPanelToggle;
			_summaryPanel.SetActive(panelOpen);

			// Subscribed here and removed in OnDisable, so each enable adds exactly one handler.
			GenericManager<QuestManager>.Instance.OnQuestUpdated += OnQuestUpdated;

			UpdateContents();
		}

		private void OnDisable()
		{
			GenericManager<QuestManager>.Instance.OnQuestUpdated -= OnQuestUpdated;
		}

		public void OnQuestUpdated(QuestIdentifier quest)
		{
			UpdateContents();
		}

		public void UpdateContents()
		{
			bool showQuestNotificationIcon = false;

			// Remove any quest rows that have been completed

			foreach (QuestSummaryRow questRow in _questRows)
			{
				QuestProgression questProgression = GenericManager<QuestManager>.Instance.GetQuestProgressionOrDefault(questRow.QuestIdentifier);

				if (questProgression != null && questProgression.QuestStatus == QuestStatus.Completed)
				{
					// Destroy takes effect at the end of the frame, so the row list can still be
					// iterated; its entries are pruned separately below.
					Destroy(questRow.gameObject);
				}
			}

			// Pruning after the loop avoids changing the list during the foreach, which would
			// throw.
			_questRows.RemoveAll(row => GenericManager<QuestManager>.Instance.GetQuestStatus(row.QuestIdentifier) == QuestStatus.Completed);

			// Add a row for every quest with an active progression that does not currently have a row

			IEnumerable<QuestProgression> progressionsToTrack = GenericManager<QuestManager>.Instance.GetTrackedQuests().
				OrderBy(quest => (int)quest.QuestIdentifier);

			foreach(QuestProgression questProgression in progressionsToTrack)
			{
				// The icon lights for any tracked quest that can be started or completed,
				// including ones left without a row by the cap.
				if (GenericManager<QuestManager>.Instance.CanStartQuest(questProgression.QuestIdentifier)
				|| GenericManager<QuestManager>.Instance.CanCompleteQuest(questProgression.QuestIdentifier))
				{
					showQuestNotificationIcon = true;
				}

				bool rowCreated = _questRows.Find(row => row.QuestIdentifier == questProgression.QuestIdentifier) != null;

				// Rows stop being added once the count equals MaxDisplayedQuestsInTracker.
				if (!rowCreated && _questRows.Count != QuestDataStore.Reference.MaxDisplayedQuestsInTracker)
				{
					GameObject questRowObject = Instantiate(_questSummaryRowPrefab);
					questRowObject.transform.SetParent(_questSummaryRowsRoot, false);

					var questSummaryRow = questRowObject.GetComponent<QuestSummaryRow>();
					questSummaryRow.Initialize(this, questProgression.QuestIdentifier);

					_questRows.Add(questSummaryRow);
				}
			}

			_notificationIcon.SetActive(showQuestNotificationIcon);

			foreach(var questRow in _questRows)
			{
				questRow.UpdateContents();
			}
			
			// The name plate appears only while the panel is collapsed.
			_namePlate.SetActive(!GenericManager<PlayerManager>.Instance.PlayerData.QuestPanelToggle);

			LocalizationKey titleKey = _questRows.Count == 0
				? LocalizationKey.QuestTrackerTitleNoActiveQuests
				: LocalizationKey.QuestTrackerTitleActiveQuests;
			GenericManager<TranslationService>.Instance.Set(_panelTitle, titleKey);

			if (GenericManager<PlayerManager>.Instance.ShowQuestRewardsOnReturn)
			{
				// Cleared before opening, so the popup is offered once each time the flag is set;
				// it opens the first active quest that can be completed.
				GenericManager<PlayerManager>.Instance.ShowQuestRewardsOnReturn = false;
				
				var questProgressionCanBeCompleted = GenericManager<QuestManager>.Instance
					.GetActiveQuests().FirstOrDefault(questProgression => 
						GenericManager<QuestManager>.Instance.CanCompleteQuest(questProgression.QuestIdentifier));

				if (questProgressionCanBeCompleted != null)
				{
					OpenQuestPopup(questProgressionCanBeCompleted.QuestIdentifier);
				}
			}
		}

		public void OnToggleQuestSummary()
		{
			GenericManager<PlayerManager>.Instance.PlayerData.QuestPanelToggle = !GenericManager<PlayerManager>.Instance.PlayerData.QuestPanelToggle;
			_summaryPanel.SetActive(GenericManager<PlayerManager>.Instance.PlayerData.QuestPanelToggle);
			UpdateContents();
		}

		public void OnQuestSummaryPanelTapped()
		{
			// Opens the first row in list order; with no rows the tap does nothing.
			var questRow = _questRows.FirstOrDefault();

			if (questRow == null)
			{
				return;
			}

			OpenQuestPopup(questRow.QuestIdentifier);
		}

		public void OnQuestSummaryRowTapped(QuestIdentifier rowQuestIdentifier)
		{
			OpenQuestPopup(rowQuestIdentifier);
		}

		private void OpenQuestPopup(QuestIdentifier quest)
		{
			KingdomCanvasController.Instance.OpenQuestDetailPanel(quest);
		}
	}
}

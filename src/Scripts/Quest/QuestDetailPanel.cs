/*
 * Quest detail popup that picks the content controller matching the quest's mode and delegates
 * rendering and the advance button to it. OpenPopup sets the quest identity and data.
 * UpdateContent reloads progression and closes the popup once the quest is completed. While
 * enabled, updates for the shown quest trigger a refresh.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
	public class QuestDetailPanel : PanelControllerBase
	{
		[Header("Quest Detail Panel")]
		[SerializeField] private TextMeshProUGUI _questTitle;

		public Button QuestAdvanceButton;
		public Image QuestAdvanceButtonBaseColor;
		public TextMeshProUGUI QuestAdvanceButtonText;

		[SerializeField] private List<QuestDetailPanelContentBase> _questDetailControllers;

		public QuestIdentifier QuestIdentifier { get; private set; }
		public BaseQuestData QuestData { get; private set; }
		public QuestProgression QuestProgression { get; private set; }

		private QuestDetailPanelContentBase _activeQuestDetailPanel;

		private void Awake()
		{
			// Each content controller gets its back-reference here, before any OpenPopup.
			Initialize();
		}

		private void OnEnable()
		{
			// Registered with the UI master and subscribed to quest updates only while enabled.
			UIMasterController.Instance.PanelControllers.Add(this);

			GenericManager<QuestManager>.Instance.OnQuestUpdated += OnQuestUpdated;
		}

		private void OnDisable()
		{
			UIMasterController.Instance.PanelControllers.Remove(this);

			GenericManager<QuestManager>.Instance.OnQuestUpdated -= OnQuestUpdated;
		}

		public void OnQuestUpdated(QuestIdentifier quest)
		{
			if (quest == QuestIdentifier)
			{
				UpdateContent();
			}
		}

		private void Initialize()
		{
			foreach (var controller in _questDetailControllers)
			{
				controller.Initialize(this);
			}
		}

		public void OpenPopup(QuestIdentifier quest)
		{
			// Activated before the lookups so OnEnable subscribes; every failure path deactivates
			// it again. UpdateContent also requires the object to be active.
			gameObject.SetActive(true);

			QuestIdentifier = quest;
			QuestData = QuestDataStore.Reference.GetQuestDataOrDefault(QuestIdentifier);

			if (QuestData == null)
			{
				Debug.LogError(string.Format("Could not open quest details - quest data not found in quest data store for identifier {0}", QuestIdentifier));
				gameObject.SetActive(false);
				return;
			}

			// The first controller with a matching QuestMode is used, so with duplicates the
			// earlier list entry wins.
			_activeQuestDetailPanel = _questDetailControllers.FirstOrDefault(controller => controller.QuestMode == QuestData.QuestMode);
			if (_activeQuestDetailPanel == null)
			{
				Debug.LogError(string.Format("Could not find quest panel content for quest mode {0}. Make sure to add a panel that maps to that quest mode in QuestDetailPanel", QuestData.QuestMode));
				gameObject.SetActive(false);
				return;
			}

			UpdateContent();
		}

		public void ClosePopup()
		{
			gameObject.SetActive(false);
		}

		public void OnAdvanceQuestPressed()
		{
			_activeQuestDetailPanel.OnAdvanceQuestPressed();
		}

		public override void UpdateContent()
		{
			// Hidden panels skip the refresh.
			if (gameObject.activeSelf == false)
			{
				return;
			}

			QuestProgression = GenericManager<QuestManager>.Instance.GetQuestProgressionOrDefault(QuestIdentifier);

			// A null progression counts as not completed.
			if (QuestProgression != null && QuestProgression.QuestStatus == QuestStatus.Completed)
			{
				ClosePopup();
				return;
			}

			GenericManager<TranslationService>.Instance.Set(_questTitle, QuestData.QuestTitle);

			// All controllers are hidden, then only the active one is shown and refreshed.
			foreach (var controller in _questDetailControllers)
			{
				controller.gameObject.SetActive(false);
			}

			_activeQuestDetailPanel.gameObject.SetActive(true);
			_activeQuestDetailPanel.UpdateContent();
		}

		public override void UpdateEverySecond()
		{
		}

		/// <summary>
		/// Shows or hides the button instead of changing whether it is interactable.
		/// </summary>
		public void SetAdvanceButtonInteractable(bool active)
		{
			QuestAdvanceButton.gameObject.SetActive(active);
		}
	}
}

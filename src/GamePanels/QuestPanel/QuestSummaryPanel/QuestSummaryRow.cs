/*
 * Shows one quest's row in the tracker. Initialize binds the parent panel and identifier and looks
 * up the quest data, disabling the row when none is found. UpdateContents then sets the title and
 * icon and calls UpdateTracker. UpdateTracker shows at most one state: a done icon when the quest
 * can be completed, a stage counter when it has started, a new icon when requirements pass, or a
 * fragment counter when the requirement check with true passes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityUtilities;

namespace SiegeCastles
{
	public class QuestSummaryRow : MonoBehaviour
	{
		[SerializeField]
		private Image _questIcon = null;

		[SerializeField]
		private TextMeshProUGUI _questTitle = null;

		[SerializeField]
		private TextMeshProUGUI _progressText = null;

		[SerializeField]
		private GameObject _progressIconBase = null;

		[SerializeField]
		private GameObject _doneIcon = null;

		[SerializeField]
		private GameObject _newIcon = null;

		public QuestIdentifier QuestIdentifier { get; private set; }

		private QuestSummaryPanel _parentPanel = null;

		private BaseQuestData _questData = null;

		public void Initialize(QuestSummaryPanel panel, QuestIdentifier identifier)
		{
			_parentPanel = panel;
			QuestIdentifier = identifier;

			_questData = QuestDataStore.Reference.GetQuestDataOrDefault(identifier);

			if (_questData == null)
			{
				Debug.LogError("Could not find quest data for quest identifier " + identifier);
				gameObject.SetActive(false);
			}
		}

		public void UpdateContents()
		{
			// Rows whose data lookup failed skip every update.
			if (_questData == null)
			{
				return;
			}

			GenericManager<TranslationService>.Instance.Set(_questTitle, _questData.QuestTitle);
			_questIcon.sprite = _questData.QuestTrackerIcon;

			UpdateTracker();
		}

		private void UpdateTracker()
		{
			// Every indicator is hidden first so a state from a previous update never lingers.
			_doneIcon.SetActive(false);
			_newIcon.SetActive(false);
			_progressIconBase.SetActive(false);
			_progressText.gameObject.SetActive(false);

			if (GenericManager<QuestManager>.Instance.CanCompleteQuest(QuestIdentifier))
			{
				_progressIconBase.SetActive(true);
				_doneIcon.SetActive(true);
			}
			else if (GenericManager<QuestManager>.Instance.GetQuestStatus(QuestIdentifier) == QuestStatus.Started)
			{
				QuestProgression questProgression = GenericManager<QuestManager>.Instance.GetQuestProgressionOrDefault(QuestIdentifier);

				string icon = "";
				// The stage icon is appended only before the last stage: with 4 stages at index 1
				// and an icon id of 7 the text is '2/4 <sprite=7>', while index 3 gives just
				// '4/4'.
				if (questProgression.CurrentStageIndex < _questData.Stages.Count - 1)
				{
					int iconId = _questData.Stages[questProgression.CurrentStageIndex].QuestSummaryTrackerIcon;
					if (iconId > 0)
					{
						// A TextMeshPro sprite tag; ids of zero or below add nothing.
						icon = $" <sprite={iconId}>";
					}
				}

				_progressText.gameObject.SetActive(true);
				_progressText.text = $"{questProgression.CurrentStageIndex + 1}/{_questData.Stages.Count}{icon}";
			}
			else if (GenericManager<QuestManager>.Instance.CheckQuestRequirements(QuestIdentifier, false))
			{
				_progressIconBase.SetActive(true);
				_newIcon.SetActive(true);
			}
			else if (GenericManager<QuestManager>.Instance.CheckQuestRequirements(QuestIdentifier, true))
			{
				int fragmentsOwned = 0;
				int fragmentsRequired = 0;

				var questFragmentRequirement = GenericManager<QuestManager>.Instance.
					GetQuestRequirementOrDefault<QuestFragmentRequirement>(QuestIdentifier, QuestRequirement.Fragments);

				if (questFragmentRequirement != null)
				{
					fragmentsOwned = GenericManager<QuestManager>.Instance.GetFragmentsOwned(questFragmentRequirement.FragmentType);
					fragmentsRequired = questFragmentRequirement.Amount;
				}
				else
				{
					// Without the requirement the counter falls back to 0/0.
					Debug.LogError($"Fragment requirement for expected but not found, quest identifier {QuestIdentifier}");
				}

				_progressText.gameObject.SetActive(true);
				_progressText.text = $"{fragmentsOwned}/{fragmentsRequired} <sprite=40>";
			}
		}

		public void OnQuestSummaryRowTapped()
		{
			// Forwards the tap so the parent opens this quest's detail panel.
			_parentPanel.OnQuestSummaryRowTapped(QuestIdentifier);
		}
	}
}

/*
 * Base class for mode-specific quest detail content. QuestDetailPanel calls Initialize, then
 * UpdateContent, and forwards advance presses. The protected properties read through the panel
 * each time, so they always reflect the quest currently open.
 */
using UnityEngine;

namespace SiegeCastles
{
	public abstract class QuestDetailPanelContentBase : MonoBehaviour
	{
		public abstract QuestMode QuestMode { get; }

		/// <summary>
		/// Null until Initialize runs; the protected properties depend on it.
		/// </summary>
		protected QuestDetailPanel _detailPanel;
		protected BaseQuestData QuestData { get { return _detailPanel.QuestData; } }
		protected QuestProgression QuestProgression { get { return _detailPanel.QuestProgression; } }
		protected QuestIdentifier QuestIdentifier { get { return _detailPanel.QuestIdentifier; } }

		public void Initialize(QuestDetailPanel detailPanel)
		{
			_detailPanel = detailPanel;
		}

		public abstract void OnAdvanceQuestPressed();
		public abstract void UpdateContent();
	}
}

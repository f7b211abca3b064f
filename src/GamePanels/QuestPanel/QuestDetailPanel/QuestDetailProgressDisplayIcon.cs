/*
 * Shows one stage slot in the quest progress row. The edge highlight appears only when the slot is
 * Active and the checkmark only when it is Completed. The base is opaque only when Active and half
 * transparent otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
	public class QuestDetailProgressDisplayIcon : MonoBehaviour
	{
		[SerializeField]
		private Image _iconBase = null;

		[SerializeField]
		private Image _progressIcon = null;

		[SerializeField]
		private Image _edgeHighlight = null;

		[SerializeField]
		private Image _checkmark = null;

		public void Refresh(QuestProgressDisplayStatus status, QuestProgressDisplayIcon icon)
		{
			Color transparentWhite = new Color(1.0f, 1.0f, 1.0f, 0.5f);

			_edgeHighlight.gameObject.SetActive(status == QuestProgressDisplayStatus.Active);
			_checkmark.gameObject.SetActive(status == QuestProgressDisplayStatus.Completed);
			_iconBase.color = status == QuestProgressDisplayStatus.Active ? Color.white : transparentWhite;

			// The stage sprite is dimmed for Upcoming, full for Active and fully transparent for
			// any other status, such as Completed.
			_progressIcon.color = status switch
				{
					QuestProgressDisplayStatus.Upcoming => transparentWhite,
					QuestProgressDisplayStatus.Active => Color.white,
					_ => Color.clear,
				};
			_progressIcon.sprite = QuestDataStore.Reference.GetQuestProgressIconOrDefault(icon);
		}
	}
}

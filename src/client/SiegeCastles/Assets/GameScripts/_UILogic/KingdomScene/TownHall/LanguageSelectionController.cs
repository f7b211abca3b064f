/*
 * Language picker that starts on the current language and switches language whenever the selected
 * index changes.
 */
using System.Linq;
using UnityUtilities;

namespace SiegeCastles
{
	public class LanguageSelectionController : BaseSelectPanelController
	{
		private void OnEnable()
		{
			// Pairs each translation with its index to find the current language. First throws if
			// the current language is missing from the list.
			var translation = GenericManager<TranslationService>.Instance.AvailableTranslations
				.Select( ( t, i ) => new { Index = i, Element = t } )
				.First( both => both.Element.LanguageType == GenericManager<TranslationService>.Instance.CurrentLanguage );

			_selectedIndex = translation.Index;
			UpdateUIToTranslation( translation.Element );
		}

		private void UpdateUIToTranslation( TranslationAssetMapping translations )
        {
			UpdateUI();
		}

		protected override void UpdateUI()
        {
			// The arrows appear only when more than one translation exists. GetMaxLength returns
			// that same count as the selection range.
			_selectionArrows.SetActive( GenericManager<TranslationService>.Instance.AvailableTranslations.Count > 1 );
		}

		protected override void OnValueChanged()
		{
			var translations = GenericManager<TranslationService>.Instance.AvailableTranslations[_selectedIndex];
			GenericManager<TranslationService>.Instance.ChangeLanguage( translations.LanguageType );
			UpdateUIToTranslation( translations );
		}

		protected override int GetMaxLength()
		{
			return GenericManager<TranslationService>.Instance.AvailableTranslations.Count;
		}

	}
}

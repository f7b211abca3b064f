/*
 * Shows a merge's scrap refund as a number prefixed with a plus sign and resizes its text box at
 * once.
 */
using SiegeCastles;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
    public class ScrapDisplay : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI _text;

        ContentSizeFitter _sizeFitter;
        public ContentSizeFitter SizeFitter 
        { 
            get 
            {
                if (_sizeFitter == null)
                {
                    // Found on the text's object, not on this one; if that object has none, this
                    // stays null and Refresh does nothing.
                    _sizeFitter = _text.GetComponent<ContentSizeFitter>();
                }
                return _sizeFitter;
            } 
        }
 
        public void Show(int scrap)
        {
            _text.text = FloatStringCache.GetWithPrefixSuffix(scrap, 0, "+");

            // Activates the object only when needed, then re-lays out so the new width applies in
            // the same frame.
            if(!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            Refresh();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Refresh()
        {
            if(SizeFitter != null)
            {
                // Turning the fitter off and on around a forced rebuild makes it resize to the new
                // text immediately instead of waiting for the next layout pass.
                SizeFitter.enabled = false;
                SizeFitter.SetLayoutHorizontal();
                LayoutRebuilder.ForceRebuildLayoutImmediate(SizeFitter.transform as RectTransform);
                SizeFitter.enabled = true;
            }
        }
    }
}

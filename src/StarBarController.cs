using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SiegeCastles
{
    /// <summary>
    /// Controller in charge to shows the correct amount or tire of task upgrade in the current buildings
    /// </summary>
    public class StarBarController : MonoBehaviour
    {
        [SerializeField] private List<Image> _stars = new List<Image>();

        [SerializeField] private List<Sprite> _sprites = new List<Sprite>();

        private Dictionary<StarType, Sprite> _starSprites = new Dictionary<StarType, Sprite>();

        /// <summary>
        /// True until Initialize has filled _starSprites. DisplayStars uses it to build the map on
        /// first use.
        /// </summary>
        private bool _initializeDictionary = true;
        
        /// <summary>
        /// Initialize all the variable content and variables
        /// </summary>
        public void Initialize()
        {
            // _sprites needs at least six entries in the order Empty, Tier1 to Tier5. Add throws
            // on a repeated key, so Initialize can run only once per instance.
            _starSprites.Add(StarType.Empty, _sprites[0]);
            _starSprites.Add(StarType.Tier1, _sprites[1]);
            _starSprites.Add(StarType.Tier2, _sprites[2]);
            _starSprites.Add(StarType.Tier3, _sprites[3]);
            _starSprites.Add(StarType.Tier4, _sprites[4]);
            _starSprites.Add(StarType.Tier5, _sprites[5]);
            _initializeDictionary = false;
        }
        /// <summary>
        /// Get the correct StartType depending on the Tier number
        /// </summary>
        /// <param name="tier">Tier number</param>
        /// <returns>StarType to represent in the UI</returns>
        public StarType GetCorrectStarType(int tier)
        {
            // Any tier outside 1 to 5, including 0 and negatives, maps to Empty.
            StarType starType = StarType.Empty;
            switch (tier)
            {
                 case 1:
                    starType = StarType.Tier1;
                    break;
                 case 2:
                    starType = StarType.Tier2;
                    break;
                 case 3:
                    starType = StarType.Tier3;
                    break;
                 case 4:
                    starType = StarType.Tier4;
                    break;
                 case 5:
                    starType = StarType.Tier5;
                    break;
                 default:
                     break;
            }
            
            return starType;
        }
        
        /// <summary>
        /// Displays in the UI a determinate amount of star with a determinate type
        /// </summary>
        /// <param name="starAmount">The amount of stars to display</param>
        /// <param name="starType">The specific type of star to display</param>
        public void DisplayStars(int starAmount, StarType starType)
        {
            if (_initializeDictionary)
            {
                Initialize();
            }
            int maxThreshold = starAmount;

            // Clamped to the number of star images, so 7 requested with 5 images fills 5. Zero or
            // a negative count fills none.
            if (maxThreshold > _stars.Count)
            {
                maxThreshold = _stars.Count;
            }
            // All stars are reset first so a smaller count clears stars filled by an earlier call.
            foreach (Image star in _stars)
            {
                star.sprite = _starSprites[StarType.Empty];
            }

            for (int i = 0; i < maxThreshold; i++)
            {
                _stars[i].sprite = _starSprites[starType];
            }
        }
    }
}

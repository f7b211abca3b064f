/*
 * Store category rules for an event: category id, active flag and two item id lists.
 */
using Newtonsoft.Json;

namespace SiegeCastles
{
    public class StoreEventCategoryRules
    {
        public string StoreEventCategoryID;
        public bool Active;
        public string[] HideIfOwnedAnyItemIDs, ShowIfOwnedAnyItemIDs;
    }
}

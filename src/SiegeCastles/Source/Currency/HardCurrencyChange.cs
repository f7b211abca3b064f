/*
 * Serializable record of one hard-currency change. Its two callbacks are NonSerialized, so they
 * are null after a serialization round trip.
 */
using System;

namespace SiegeCastles
{
    [Serializable]
    public struct HardCurrencyChange
    {
        #region Fields

        public int Amount;
        public Guid Guid;
        public string SourceType;
        public string SourceId;

        [NonSerialized]
        public Action OnSuccess;

        [NonSerialized]
        public Action OnAttemptFail;

        public string InventoryItemID;

        #endregion
    }
}

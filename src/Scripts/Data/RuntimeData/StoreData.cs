/*
 * Holds the player's store state: purchase flags, the current soft-currency offer, timed bundles,
 * expired product ids and chest-offer ad progress. StoreProducts is skipped by JSON, so it must be
 * filled at runtime before any lookup by order number or id can succeed. Expiry and activity
 * checks read the saved id lists. Time-based checks all read TimeManager.GetCurrentTime, so
 * repeated calls can give different results.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SiegeCastles
{
    [Serializable]
    public class StoreData
    {
        public bool HasPurchases;
        public bool HasBundlePurchases;

        public DateTime CurrentSoftCurrencyOfferStartTimeStamp;
        public SoftCurrencyProduct CurrentSoftCurrencyOffer;
        public bool CurrentSoftCurrencyOfferHasBeenPurchased;
        public int CurrentSoftCurrencyOfferPrice;
        public bool CurrentSoftCurrencyOfferHasBeenSeen;
        public bool CurrentSoftCurrencyOfferReRollAvailable;
        
        /// <summary>
        /// An unassigned DateTime is DateTime.MinValue, so until this is set,
        /// HasBundleIntervalFinished reports the interval as finished.
        /// </summary>
        public DateTime NextBundleInterval;

        public List<string> ExpiredProductIds = new();

        public List<TimedBundleInfo> ActiveTimedBundles = new();

        public DateTime DecorationItemStartTime;
        
        public DateTime ChestOfferStartTime;

        public int ChestOfferViewedAds;
        public int CurrentChestOfferProduct;

        /// <summary>
        /// After deserialization this list stays empty until products are added again, and until
        /// then every product lookup returns null.
        /// </summary>
        [JsonIgnore]
        public List<StoreProduct> StoreProducts = new();
        
        public List<int> DecorationItemIndexes = new();

        public StoreProduct GetBundleWithOrderNumber(int number)
        {
            foreach (StoreProduct product in StoreProducts)
            {
                if (product.BundleOrderNumber == number)
                {
                    return product;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first product that has the given order number and whose GetId value is in
        /// ExpiredProductIds, or null if none matches.
        /// </summary>
        public StoreProduct GetExpiredBundleWithOrderNumber(int number)
        {
            foreach (StoreProduct product in StoreProducts)
            {
                if (product.BundleOrderNumber == number && 
                    ExpiredProductIds.Contains(product.GetId()))
                {
                    return product;
                }
            }

            return null;
        }

        /// <summary>
        /// A second bundle with the same BundleId is refused: the method returns false and leaves
        /// the existing entry untouched.
        /// </summary>
        public bool AddActiveTimedBundle(TimedBundleInfo timedBundle)
        {
            if(!ActiveBundleExists(timedBundle.BundleId))
            {
                ActiveTimedBundles.Add(timedBundle);
                return true;
            }

            return false;
        }       
        
        public TimedBundleInfo GetActiveTimedBundle(string id)
        {
            return ActiveTimedBundles.Find(o => o.BundleId == id);
        }

        /// <summary>
        /// Returns TimeSpan.Zero both for an unknown id and for a bundle whose end time has passed.
        /// </summary>
        public TimeSpan GetRemainingTime(string Id)
        {
            var activeBundle = ActiveTimedBundles.Find(o => o.BundleId == Id);

            if(activeBundle != null)
            {
                return activeBundle.GetRemainingTime();
            }

            return TimeSpan.Zero;
        }

        public bool ActiveTimedBundleHasExpired(string id)
        {
            var activeBundle = ActiveTimedBundles.Find(o => o.BundleId == id);

            // A bundle that is not tracked counts as not expired, so ProductIsActive does not
            // exclude products that never had a timed bundle.
            return activeBundle != null && activeBundle.HasExpired();
        }

        public bool RemoveActiveTimedBundle(string id)
        {
            return ActiveTimedBundles.RemoveAll(o => o.BundleId == id) > 0;
        }

        /// <summary>
        /// All four checks must pass, and evaluation stops at the first failure. The expiry check
        /// looks up GetExpireId, while the timed-bundle check uses GetId.
        /// </summary>
        public bool ProductIsActive(StoreProduct product) => product.StartingRequirementsAreMet()
            && !ProductHasExpired(product)
            && !ActiveTimedBundleHasExpired(product.GetId())
            && product.IsValidBundle();


        public bool ActiveBundleExists(string id)
        {
            return ActiveTimedBundles.Exists(o => o.BundleId == id);
        }

        public StoreProduct GetStoreProduct(string bundleId)
        {
            return StoreProducts.Find(s => s.GetId() == bundleId);
        }

        public bool ProductHasExpired(string productId)
        {
            return ExpiredProductIds.Contains(productId);
        }

        public bool ProductHasExpired(StoreProduct product)
        {
            return ProductHasExpired(product.GetExpireId());
        }

        public bool RemoveExpiredProduct(StoreProduct product)
        {
            // Returns false when the id is not in the list; List.Remove deletes only the first
            // matching entry.
            return ExpiredProductIds.Remove(product.GetExpireId());
        }

        public TimeSpan GetCoolDownTime(DateTime now)
        {
            return NextBundleInterval - now;
        }

        public bool HasBundleIntervalFinished()
        {
            DateTime now = TimeManager.GetCurrentTime();
            TimeSpan coolDownTime = GetCoolDownTime(now);

            // Finished only once the current time is strictly past NextBundleInterval; at that
            // exact instant the cooldown is still running.
            return coolDownTime < TimeSpan.Zero;
        }

        public void MakeProductExpired(StoreProduct product)
        {
            ExpiredProductIds.Add(product.GetExpireId());
        }
        
        public TimeSpan ChestOfferRemainingTime()
        {
            DateTime currentTime = TimeManager.GetCurrentTime();
            // ChestOfferCooldown is read as hours; for example, a start of 10:00 with a cooldown
            // of 24 ends at 10:00 the next day, and the result turns negative after that.
            DateTime endTime = ChestOfferStartTime.AddHours(Constants.Reference.ChestOfferCooldown);
        
            return endTime - currentTime;
        }

        public bool ChestOfferHasExpired()
        {
            // Zero counts as expired, so the offer ends exactly at its end time.
            return ChestOfferRemainingTime() <= TimeSpan.Zero;
        }
        
        public bool ChestOfferHasCollected()
        {
            // The offer counts as collected once the viewed-ad count reaches the configured
            // number, and stays collected if the count goes higher.
            return ChestOfferViewedAds >= Constants.Reference.AdsPerChestOffer;
        }
    }

    public class TimedBundleInfo
    {
        public DateTime StartTime;
        public DateTime EndTime;
        public string BundleId;
        public string EventId;
        public bool HasOffered;
        
        public TimeSpan GetRemainingTime()
        {
            DateTime currentTime = TimeManager.GetCurrentTime();
            DateTime endTime = EndTime;
        
            // The remaining time is clamped at zero, so it is never negative and HasExpired
            // becomes true from EndTime onward.
            if(endTime < currentTime)
            {
                return TimeSpan.Zero;
            }

            return endTime.Subtract(currentTime);
        }
        
        public bool HasExpired()
        {
            return GetRemainingTime() <= TimeSpan.Zero;
        }
        
        public bool HasEventId()
        {
            return !string.IsNullOrEmpty(EventId);
        }
    }
}

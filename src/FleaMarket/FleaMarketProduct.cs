/*
 * One flea-market listing stored as a SimpleSQL row keyed by Id, where each numeric field has a
 * companion hash column. Setters write the value together with a HashHelper hash of a string built
 * from Id, the class name and the value. Checked getters recompute that hash and, on mismatch,
 * reset the field, save the row and throw. The public properties themselves skip the check.
 */
using System;
using Branovia.BitcoinDealer.App;
using Branovia.BitcoinDealer.App.Farming;
using net.branovia.miner.Helpers;
using SimpleSQL;
using Debug = UnityEngine.Debug;

namespace Branovia.BitcoinDealer.FleaMarket
{
    public class FleaMarketProduct
    {
        /// <summary>
        /// Id is part of every hashed string, so it must be set before any setter runs; changing it
        /// later makes stored hashes fail the check.
        /// </summary>
        [PrimaryKey] public int Id { get;  set; }
        public long StartTime { get;  set; }
        public string StartTimeHash { get;  set; }
        public long Duration { get;  set; }
        public string DurationHash { get;  set; }
        public int FarmId { get;  set; }
        public string FarmIdHash { get;  set; }
        public long Price { get;  set; }
        public string PriceHash { get;  set; }
        public long PriceUpdateTime { get;  set; }
        public string PriceUpdateTimeHash { get;  set; }

        public int GetFarmId()
        {
            CheckValue(FarmId, FarmIdHash, ResetFarmId);
            return FarmId;
        }

        public int SetFarmId(int farmId)
        {
            FarmId = farmId;
            FarmIdHash = HashHelper.GetHash(GetStringForHash(FarmId));
            return FarmId;
        }

        private void ResetFarmId()
        {
            FarmId = 0;
        }

        public long GetStartTime()
        {
            CheckValue(StartTime, StartTimeHash, ResetStartTime);
            return StartTime;
        }

        public void SetStartTime(long time)
        {
            StartTime = time;
            StartTimeHash = HashHelper.GetHash(GetStringForHash(StartTime));
        }

        private void ResetStartTime()
        {
            // A corrupted start time is replaced with the current UTC ticks rather than zero.
            SetStartTime(DateTime.UtcNow.Ticks);
        }

        /// <summary>
        /// Reads Duration without the hash check, so this call never throws or resets.
        /// </summary>
        public long GetUncheckedDuration()
        {
            return Duration;
        }

        public long GetDuration()
        {
            CheckValue(Duration, DurationHash, ResetDuration);
            return Duration;
        }

        public void SetDuration(long duration)
        {
            Duration = duration;
            DurationHash = HashHelper.GetHash(GetStringForHash(Duration));
        }

        private void ResetDuration()
        {
            Duration = 0;
        }

        public long GetPrice()
        {
            CheckValue(Price, PriceHash, ResetPrice);
            return Price;
        }

        public void SetPrice(long price)
        {
            Price = price;
            PriceHash = HashHelper.GetHash(GetStringForHash(Price));
        }

        /// <summary>
        /// Verifies the current price before adding, so a corrupted price throws instead of
        /// growing; the hash is then recomputed for the new sum.
        /// </summary>
        public long AddPrice(long price)
        {
            CheckValue(Price, PriceHash, ResetPrice);
            Price += price;
            PriceHash = HashHelper.GetHash(GetStringForHash(Price));
            return Price;
        }

        private void ResetPrice()
        {
            Price = 0;
        }

        public long GetPriceUpdateTime()
        {
            CheckValue(PriceUpdateTime, PriceUpdateTimeHash, ResetPriceUpdateTime);
            return PriceUpdateTime;
        }

        public void SetPriceUpdateTime(long time)
        {
            PriceUpdateTime = time;
            PriceUpdateTimeHash = HashHelper.GetHash(GetStringForHash(PriceUpdateTime));
        }

        private void ResetPriceUpdateTime()
        {
            SetPriceUpdateTime(DateTime.UtcNow.Ticks);
        }

        /// <summary>
        /// A value of zero is never checked, so a freshly created row with zeros and no hashes
        /// passes. On mismatch, the handler resets the field, the row is saved with that reset
        /// value, and a SystemException follows, so every checked getter and AddPrice can throw.
        /// </summary>
        private void CheckValue(long value, string hash, ResetValueHandler resetValueHandler)
        {
            if (value != 0 && !HashHelper.GetHash(GetStringForHash(value)).Equals(hash))
            {
                string oldHash = hash;
                string recalcHash = HashHelper.GetHash(GetStringForHash(value));
                resetValueHandler();
                BitcoinStaticContainer.BitcoinDataHelper.Save(this);
                throw new SystemException("[ERROR] Value corrupted : v=" + value + "; h=" + oldHash + "; ch=" + recalcHash + ";");
            }
        }

        /// <summary>
        /// For Id 7 and price 500 the hashed string is 7_FleaMarketProduct_500; because of
        /// GetType().Name, a subclass would produce different strings.
        /// </summary>
        private string GetStringForHash(long value)
        {
            return Id + "_" + GetType().Name + "_" + value;
        }

        /// <summary>
        /// Prints only Id, start time and duration, along with their hashes.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " | " + Id + " | " + StartTime + " | " + StartTimeHash + " | " + Duration + " | " +
                   DurationHash;
        }

        private delegate void ResetValueHandler();
    }
}

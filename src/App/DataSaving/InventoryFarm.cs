/*
 * Holds one owned farm whose type, working time left, start time, price and currency each carry a
 * hash of id, class name, farm type and value. Getters verify that hash through CheckValue, and
 * setters write value and hash together. The working clock runs while StartTime is positive:
 * SetStartTime settles elapsed time into WorkingTimeLeft and TimeInWork, while the getters project
 * elapsed time without storing it. MoneyEarned and TimeInWork have no hash.
 */
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.Library.Utils;
using net.branovia.miner.Helpers;
using SimpleSQL;
using System;

namespace Branovia.BitcoinDealer.App.DataSaving
{
    public class InventoryFarm
    {
        [PrimaryKey]
        public int Id { get; set; }

        public FarmType FarmType { get; set; }
        public string FarmTypeHash { get; set; }

        public long WorkingTimeLeft { get; set; }
        public string WorkingTimeLeftHash { get; set; }

        public long StartTime { get; set; }
        public string StartTimeHash { get; set; }

        public long Price { get; set; }
        public string PriceHash { get; set; }

        public Currency Currency { get; set; }
        public string CurrencyIdHash { get; set; }

        public long MoneyEarned { get; set; }

        public long TimeInWork { get; set; }

        private delegate void ResetValueHandler();

        public bool IsWorking()
        {
            return GetStartTime() > 0;
        }

        public FarmType GetFarmType()
        {
            CheckValue((int)FarmType, FarmTypeHash, ResetFarmType);
            return FarmType;
        }

        public FarmType SetFarmType(FarmType farmType)
        {
            FarmType = farmType;
            FarmTypeHash = HashHelper.GetHash(GetStringForHash((int)FarmType));
            return FarmType;
        }

        private void ResetFarmType()
        {
            FarmType = FarmType.None;
        }

        public long GetStartTime()
        {
            CheckValue(StartTime, StartTimeHash, ResetStartTime);
            return StartTime;
        }

        /// <summary>
        /// If the farm was already running, time since the old start is settled before the new
        /// start is stored. A positive startTime also serves as the current moment; otherwise
        /// UtcNow ticks are used. The gap is bounded by 0 and WorkingTimeLeft/TimeScale, then
        /// scaled. For example, with TimeScale 2, WorkingTimeLeft 100 and 30 ticks passed, the
        /// bound is 50, so 30 stands and 60 moves from WorkingTimeLeft to TimeInWork. Passing 0
        /// stops the clock after settling.
        /// </summary>
        public long SetStartTime(long startTime)
        {
            var oldStartTime = GetStartTime();
            if (oldStartTime > 0)
            {
                var curTime = startTime > 0 ? startTime : DateTime.UtcNow.Ticks;
                CheckValue(WorkingTimeLeft, WorkingTimeLeftHash, ResetWorkingTimeLeft);
                var passedTime = Math.Abs(MathA.Clamp(curTime - oldStartTime, 0, WorkingTimeLeft / AppConstants.TimeScale));
                AddWorkingTimeLeft(-passedTime * AppConstants.TimeScale);
                AddTimeInWork(passedTime * AppConstants.TimeScale);
            }

            StartTime = startTime;
            StartTimeHash = HashHelper.GetHash(GetStringForHash(StartTime));
            return StartTime;
        }

        /// <summary>
        /// A failed start-time check also zeroes WorkingTimeLeft, not just StartTime.
        /// </summary>
        private void ResetStartTime()
        {
            StartTime = 0;
            WorkingTimeLeft = 0;
        }

        /// <summary>
        /// With the FarmDurability purchase, the full working time of the farm's type is returned
        /// and the hash checks are skipped. Otherwise a running farm reports the stored value minus
        /// elapsed ticks times TimeScale, which is not clamped and can go below zero.
        /// </summary>
        public long GetWorkingTimeLeft()
        {
            if (BitcoinStaticContainer.PremFeaturesState.HasPurchase(PremPurchase.FarmDurability))
            {
                return FarmTypeItem.Items[FarmType].WorkingTime.Value;
            }
            var curTime = DateTime.UtcNow.Ticks;
            CheckValue(WorkingTimeLeft, WorkingTimeLeftHash, ResetWorkingTimeLeft);
            if (GetStartTime() > 0)
            {
                return WorkingTimeLeft - (curTime - GetStartTime()) * AppConstants.TimeScale;
            }
            return WorkingTimeLeft;
        }

        private long AddWorkingTimeLeft(long time)
        {
            CheckValue(WorkingTimeLeft, WorkingTimeLeftHash, ResetWorkingTimeLeft);
            WorkingTimeLeft += time;
            WorkingTimeLeftHash = HashHelper.GetHash(GetStringForHash(WorkingTimeLeft));
            return WorkingTimeLeft;
        }

        public void SetWorkingTimeLeft(long time)
        {
            WorkingTimeLeft = time;
            WorkingTimeLeftHash = HashHelper.GetHash(GetStringForHash(WorkingTimeLeft));
        }

        private void ResetWorkingTimeLeft()
        {
            WorkingTimeLeft = 0;
        }

        /// <summary>
        /// The caller supplies now; while the farm is running, the ticks since start are added
        /// after scaling by TimeScale.
        /// </summary>
        public long GetTimeInWork(long now)
        {
            if (GetStartTime() > 0)
            {
                return TimeInWork + (now - GetStartTime()) * AppConstants.TimeScale;
            }
            return TimeInWork;
        }

        private void AddTimeInWork(long timeToAdd)
        {
            TimeInWork += timeToAdd;
        }

        public long GetPrice()
        {
            CheckValue(Price, PriceHash, ResetPrice);
            return Price;
        }

        public long SetPrice(long price)
        {
            Price = price;
            PriceHash = HashHelper.GetHash(GetStringForHash(Price));
            return Price;
        }

        private void ResetPrice()
        {
            Price = 0;
        }

        public Currency GetCurrency()
        {
            CheckValue((int)Currency, CurrencyIdHash, ResetCurrencyId);
            return Currency;
        }

        public Currency SetCurrency(Currency currency)
        {
            Currency = currency;
            CurrencyIdHash = HashHelper.GetHash(GetStringForHash((int)Currency));
            return Currency;
        }

        private void ResetCurrencyId()
        {
            Currency = Currency.None;
        }

        /// <summary>
        /// Zero values are never checked. On a mismatch the field is reset, the whole farm is saved
        /// through the shared data helper, and SystemException then reports the value, stored hash
        /// and computed hash.
        /// </summary>
        private void CheckValue(long value, string hash, ResetValueHandler resetValueHandler)
        {
            if (value != 0 && !HashHelper.GetHash(GetStringForHash(value)).Equals(hash))
            {
                string h = hash;
                string ch = HashHelper.GetHash(GetStringForHash(value));
                resetValueHandler();

                BitcoinStaticContainer.BitcoinDataHelper.Save(this);

                throw new SystemException("[ERROR] Value corrupted : v=" + value + "; h=" + h + "; ch=" + ch + ";");
            }
        }
        
        /// <summary>
        /// Because Id and FarmType are part of the string, changing either leaves the other hashes
        /// stale until those values are set again, which is why new farms are re-set after
        /// numbering.
        /// </summary>
        private string GetStringForHash(long value)
        {
            return Id + "_" + GetType().Name + "_" + FarmType + "_" + value;
        }

        public override string ToString()
        {
            return base.ToString() + " | " + Id + " | " + FarmType + " | " + FarmTypeHash + " | " + WorkingTimeLeft + " | " + WorkingTimeLeftHash;
        }
    }
}

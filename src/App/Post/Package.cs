/*
 * A stored delivery package whose start time, duration reduction and farm type are each saved with
 * a hash of "Id_Package_value". The Get methods check the hash; on a mismatch they reset the
 * field, save the row and throw. Duration is not stored directly: it is a reduction from a fixed
 * base of three days, counted in DateTime ticks, so a row with a zero reduction lasts the full
 * base time. GetUncheckedDuration gives the same number without the check.
 */
using Branovia.BitcoinDealer.App.Farming;
using net.branovia.miner.Helpers;
using Newtonsoft.Json;
using SimpleSQL;

namespace Branovia.BitcoinDealer.App.Post
{
    public class Package
    {
    	[PrimaryKey]
        public int Id { get; set; }
        
        public long StartTime { get; set; }
        public string StartTimeHash { get; set; }

        public long DurationReduce { get; set; }
        public string DurationReduceHash { get; set; }

        public FarmType FarmType { get; set; }
        public string FarmTypeHash { get; set; }

        public FarmType GetFarmType()
        {
            CheckValue((int) FarmType, FarmTypeHash, ResetFarmType);
            return FarmType;
        }

        public FarmType SetFarmType(FarmType farmType)
        {
            FarmType = farmType;
            FarmTypeHash = HashHelper.GetHash(GetStringForHash((int) FarmType));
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

        public void SetStartTime(long time)
        {
            StartTime = time;
            StartTimeHash = HashHelper.GetHash(GetStringForHash(StartTime));
        }

        private void ResetStartTime()
        {
            StartTime = 0;
        }


        private long GetBaseDuration()
        {
	        // Three days in 100-ns ticks: 3*24*3600 s * 1000 ms * 10000 ticks = 2,592,000,000,000.
	        return 3L * 24 * 3600 * 1000 * 10000;
        }
        
        /// <summary>
        /// Does not check DurationReduceHash; PackageListView uses it for display.
        /// </summary>
        public long GetUncheckedDuration()
        {
            return GetBaseDuration()- DurationReduce;
        }

        public long GetDuration()
        {
	        // A reduction of 0 both means the full three days and skips the hash check.
	        CheckValue(DurationReduce, DurationReduceHash, ResetDurationReduce);
            return GetBaseDuration()- DurationReduce;
        }

        public void SetDuration(long duration)
        { 
            // Example: a duration of base minus one hour stores a reduction of 36,000,000,000
            // ticks.
            DurationReduce = GetBaseDuration() - duration;
            DurationReduceHash = HashHelper.GetHash(GetStringForHash(DurationReduce));
        }

        private void ResetDurationReduce()
        {
            DurationReduce = 0;
        }

        /// <summary>
        /// Zero values skip the check. On a mismatch the field is reset and the row saved before
        /// the exception, so the stored data no longer holds the bad value.
        /// </summary>
        private void CheckValue(long value, string hash, ResetValueHandler resetValueHandler)
        {
            if (value != 0 && !HashHelper.GetHash(GetStringForHash(value)).Equals(hash))
            {
                long valueCopy = value;
                string hashCopy = hash;
                string checkedHash = HashHelper.GetHash(GetStringForHash(value));
                resetValueHandler();
                BitcoinStaticContainer.BitcoinDataHelper.Save(this);
                throw new System.SystemException("[ERROR] Value corrupted : v=" + valueCopy + "; h=" + hashCopy + "; ch=" + checkedHash + ";");
            }
        }

        private delegate void ResetValueHandler();

        private string GetStringForHash(long value)
        {
            return Id + "_" + GetType().Name + "_" + value;
        }
        
        public override string ToString()
        {
        	return base.ToString() +" | "+ Id +" | "+ StartTime +" | "+ StartTimeHash +" | "+ DurationReduce +" | "+ DurationReduceHash;
        }
    }
}

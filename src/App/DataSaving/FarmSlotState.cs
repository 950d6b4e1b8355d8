/*
 * Records which farm occupies one farm slot, guarding FarmId with a hash of slot, type name and
 * value that GetFarmId checks and SetFarmId renews.
 */
using System;
using Branovia.BitcoinDealer.App.Farming;
using net.branovia.miner.Helpers;
using SimpleSQL;

namespace Branovia.BitcoinDealer.App.DataSaving
{
    public class FarmSlotState
    {
        [PrimaryKey]
        public FarmSlot Slot { get; set; }

        public int FarmId { get; set; }
        public string FarmIdHash { get; set; }

        private delegate void ResetValueHandler();

        public int GetFarmId()
        {
            CheckValue(FarmId, FarmIdHash, ResetFarmId);
            return FarmId;
        }

        public long SetFarmId(int id)
        {
            FarmId = id;
            FarmIdHash = HashHelper.GetHash(GetStringForHash(FarmId));
            return FarmId;
        }

        private void ResetFarmId()
        {
            FarmId = 0;
        }

        /// <summary>
        /// Zero is never checked. A nonzero value whose hash differs is reset to 0, saved through
        /// the shared data helper, and then reported by throwing SystemException.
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
        /// For slot state objects the string is the slot name, then FarmSlotState, then the value,
        /// joined by underscores.
        /// </summary>
        private string GetStringForHash(long value)
        {
            return Slot + "_" + GetType().Name + "_" + value;
        }
    }
}

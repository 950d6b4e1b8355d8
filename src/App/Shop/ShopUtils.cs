/*
 * Decides what the shop offers in each slot and whether a slot can be bought. A slot's last
 * purchase time is saved as a long under a fixed prefix plus the slot's enum name, and
 * SlotReedemed reads it back. GetBestFarmTypes and GetLockedFarmTypes build the two lists that
 * GetFarmTypeForSlot needs, and GetNewFarm turns the chosen type into a fresh inventory farm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Tasks;
using Branovia.BitcoinDealer.Library.Collections;

namespace Branovia.BitcoinDealer.App.Shop
{
    public static class ShopUtils
    {
        /// <summary>
        /// Caps the length of both farm-type lists; the slot rules below read at most six best
        /// types.
        /// </summary>
        private const int ShopFarmTypesCount = 6;

        private const string LastPurchasePrefPrefix = "ShopUtils_last_purchase_time_";

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so a slot counts as redeemed in three cases: it was
        /// bought earlier on the same UTC calendar day, it was bought at any time while the Finish
        /// task is incomplete, or it is Top2 and Finish is incomplete. A stored 0 becomes a date in
        /// year 1, which never matches today.
        /// </summary>
        public static bool SlotReedemed(ShopSlot slot)
        {
            var redeemTime = GetRedeemTime(slot);
            var lastPurchaseDate = new DateTime(redeemTime);
            var now = DateTime.UtcNow;
            return lastPurchaseDate.DayOfYear == now.DayOfYear
                   && lastPurchaseDate.Year == now.Year
                   || redeemTime > 0
                   && !TaskUtils.IsTaskCompleted(Task.Finish)
                   || slot == ShopSlot.Top2 && !TaskUtils.IsTaskCompleted(Task.Finish);
        }

        public static long GetRedeemTime(ShopSlot slot)
        {
            return BitcoinStaticContainer.BitcoinDataHelper.GetLong(LastPurchasePrefPrefix + slot);
        }

        public static void SetRedeemTime(ShopSlot slot, long time)
        {
            BitcoinStaticContainer.BitcoinDataHelper.SetLong(LastPurchasePrefPrefix + slot, time);
        }

        public static void ResetReedemTime()
        {
            // Writing zero clears both purchase checks in SlotReedemed; Top2 stays redeemed until
            // Finish is completed.
            var shopSlots = (ShopSlot[]) Enum.GetValues(typeof(ShopSlot));
            foreach (var shopSlot in shopSlots)
            {
                SetRedeemTime(shopSlot, 0);
            }
        }

        public static List<FarmType> GetBestFarmTypes()
        {
            List<FarmType> result = new List<FarmType>();
            // Walks backwards and inserts at the front, so the result is the last six unlocked
            // types in their list order: with positions 0 to 8 unlocked it returns 3 to 8.
            for (int i = FarmTypeItem.NormalFarmTypes.Count - 1; i >= 0; i--)
            {
                var farmType = FarmTypeItem.NormalFarmTypes[i];
                if (InventoryUtils.IsFarmUnlocked(farmType))
                {
                    result.Insert(0, farmType);
                    if (result.Count >= ShopFarmTypesCount)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        public static List<FarmType> GetLockedFarmTypes()
        {
            List<FarmType> result = new List<FarmType>();
            // Walks forward, so these are the first six still-locked types.
            for (int i = 0; i < FarmTypeItem.NormalFarmTypes.Count; i++)
            {
                var farmType = FarmTypeItem.NormalFarmTypes[i];
                if (!InventoryUtils.IsFarmUnlocked(farmType))
                {
                    result.Add(farmType);
                    if (result.Count >= ShopFarmTypesCount)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Take(3) is the first three best types and TakeLast(3) the last three. Each slot takes
        /// the type in its group whose numeric value has the given remainder mod 3, so if the first
        /// three were valued 10, 11 and 12, Top1 would get 11. First throws when nothing matches;
        /// the count checks return None instead.
        /// </summary>
        public static FarmType GetFarmTypeForSlot(ShopSlot slot, List<FarmType> bestFarmTypes, List<FarmType> lockedTypes)
        {
            switch (slot)
            {
                case ShopSlot.Top1:
                case ShopSlot.Top3:
                    return bestFarmTypes.Count < 5 ? FarmType.None : bestFarmTypes.Take(3).First(type => (int)
                        type % 3 == 2);
                case ShopSlot.Top2:
                    return bestFarmTypes.Count < 6 ? FarmType.None : bestFarmTypes.Take(3).First(type => (int) type % 3 == 0);
                case ShopSlot.Top4:
                    return bestFarmTypes.Take(3).First(type => (int) type % 3 == 1);
                case ShopSlot.Top5:
                    return lockedTypes.Count > 0 ? lockedTypes[0] : bestFarmTypes.Take(3).First(type => (int) type % 3 == 0);
                case ShopSlot.Top6:
                    return lockedTypes.Count > 1 ? lockedTypes[1] : bestFarmTypes.Take(3).First(type => (int) type % 3 == 1);
                case ShopSlot.Bot1:
                    return FarmType.PremType1;
                case ShopSlot.Bot2:
                    return bestFarmTypes.TakeLast(3).First(type => (int) type % 3 == 2);
                case ShopSlot.Bot3:
                    return FarmType.PremType2;
                case ShopSlot.Bot4:
                    return bestFarmTypes.TakeLast(3).First(type => (int) type % 3 == 0);
                case ShopSlot.Bot5:
                    return FarmType.PremType3;
                case ShopSlot.Bot6:
                    return bestFarmTypes.Count < 4 ? FarmType.None : bestFarmTypes.TakeLast(3).First(type => (int) type % 3 == 1);
                default:
                    throw new ArgumentOutOfRangeException("slot", slot, null);
            }
        }

        /// <summary>
        /// The new farm starts with its type's full working time and price.
        /// </summary>
        public static InventoryFarm GetNewFarm(FarmType farmType)
        {
            var inventoryFarm = new InventoryFarm();
            inventoryFarm.SetFarmType(farmType);
            var farmTypeItem = FarmTypeItem.Items[farmType];
            inventoryFarm.SetWorkingTimeLeft(farmTypeItem.WorkingTime.Value);
            inventoryFarm.SetPrice(farmTypeItem.Price.Value);
            return inventoryFarm;
        }
    }
}

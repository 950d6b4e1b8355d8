/*
 * Stores post orders and packages through the shared BitcoinDataHelper and creates new ones.
 * GetOrderDatas purges invalid stored orders as it reads. AddOrdersIfNeeded seeds three Type1
 * orders when none exist and no append time is stored; later it adds one order per two elapsed
 * hours, capped at ten in total, and records the time of each append. New orders are priced at a
 * random share of the farm's shop price, and new packages carry a fixed wait before opening.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Shop;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Post
{
    public static class PostUtils
    {
        private const string OrderAppendTime = "PostUtils_orders_append_time";

        /// <summary>
        /// Two hours in ticks: 2 × 3600 × 10,000,000 = 72,000,000,000.
        /// </summary>
        private const long AppendOrderFarmInterval = 2L * 3600L * TimeSpan.TicksPerSecond;

        private const int MaxOrdersCount = 10;
        

        public static void AddOrderData(OrderData data)
        {
            BitcoinStaticContainer.BitcoinDataHelper.Save(data);
        }

        public static void SaveOrderData(OrderData data)
        {
            BitcoinStaticContainer.BitcoinDataHelper.Save(data);
        }

        public static void RemoveOrderData(OrderData data)
        {
            BitcoinStaticContainer.BitcoinDataHelper.Delete(data);
        }

        public static List<OrderData> GetOrderDatas()
        {
            List<OrderData> list = BitcoinStaticContainer.BitcoinDataHelper.GetOrderDatas();

            // Walks backwards so RemoveAt doesn't shift entries still to be checked. Orders with
            // no farm type or zero price are dropped from both the result and storage.
            for (int i = list.Count - 1; i >= 0; --i)
            {
                OrderData orderData = list[i];
                if (orderData.FarmType == FarmType.None
                    || orderData.Price == 0)
                {
                    list.RemoveAt(i);
                    RemoveOrderData(orderData);
                }
            }

            return list;
        }

        public static OrderData GetNewOrderData(FarmType farmType)
        {
            OrderData orderData = new OrderData();
            orderData.SetPrice(
                (long)(FarmTypeItem.Items[farmType].Price.Value * UnityEngine.Random.Range(0.35f, 0.45f)));
            orderData.SetFarmType(farmType);
            return orderData;
        }

        public static void AddOrdersIfNeeded()
        {
            List<OrderData> list = GetOrderDatas();
            long timeNow = DateTime.UtcNow.Ticks;
            long passedFromLast = timeNow - BitcoinStaticContainer.BitcoinDataHelper.GetLong(OrderAppendTime);
            // passedFromLast equals timeNow only when the stored append time reads as 0.
            if (list.Count == 0
                && passedFromLast == timeNow)
            {
                for (int i = 0; i < 3; ++i)
                {
                    AddOrderData(GetNewOrderData(FarmType.Type1));
                }

                BitcoinStaticContainer.BitcoinDataHelper.SetLong(OrderAppendTime, timeNow);
            }
            else if (passedFromLast >= AppendOrderFarmInterval
                     && list.Count < MaxOrdersCount)
            {
                List<FarmType> bestFarmTypes = ShopUtils.GetBestFarmTypes();
                // Drops the last two entries of the best farm types before picking one at random
                // for each order.
                bestFarmTypes = bestFarmTypes.Take(bestFarmTypes.Count - 2).ToList();

                // One order per full interval, capped by free slots. 5 hours with 8 orders gives
                // min(2, 2) = 2, and the leftover hour is lost because the stored time becomes
                // now.
                long maybeOrderCount = Math.Min(
                    passedFromLast / AppendOrderFarmInterval,
                    MaxOrdersCount - list.Count);
                for (int i = 0; i < maybeOrderCount; ++i)
                {
                    AddOrderData(GetNewOrderData(bestFarmTypes[UnityEngine.Random.Range(0, bestFarmTypes.Count)]));
                }

                BitcoinStaticContainer.BitcoinDataHelper.SetLong(OrderAppendTime, timeNow);
            }
        }

        public static void AddPackage(Package package)
        {
            BitcoinStaticContainer.BitcoinDataHelper.Save(package);
        }

        public static void SavePackage(Package package)
        {
            BitcoinStaticContainer.BitcoinDataHelper.Save(package);
        }

        public static void RemovePackage(Package package)
        {
            BitcoinStaticContainer.BitcoinDataHelper.Delete(package);
        }

        public static List<Package> GetPackages()
        {
            return BitcoinStaticContainer.BitcoinDataHelper.GetPackages();
        }

        public static Package GetNewPackage(FarmType farmType)
        {
            Package package = new Package();
            package.SetFarmType(farmType);
            package.SetDuration(108000000000L);
            return package;
        }
    }
}

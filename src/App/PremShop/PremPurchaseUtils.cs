/*
 * Grants the contents of a premium purchase identified by its SKU. The private overload dispatches
 * on PremPurchase: packs add money or post packages, feature unlocks set a flag in
 * PremFeaturesState, and farm purchases add a new farm to the inventory. Pack entries then go
 * through ApplyPackItems, which applies each member through the same switch and stores a per-pack
 * flag in BitcoinDataHelper.
 */
using System;
using System.Linq;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Post;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Common;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.PremShop
{
    public static class PremPurchaseUtils
    {
        /// <summary>
        /// ApplyPackItems appends the PremPurchase, whose string form is the enum member name, so
        /// each pack gets its own stored flag.
        /// </summary>
        private const string PackConsumableAppliedPrefPrefix = "PremPurchaseUtils_pack_consumable_applied";

        public static void ApplyPurchase(string sku)
        {
            // The null check skips the None entry; First throws InvalidOperationException when no
            // Sku matches.
            var premPurchaseItem = PremPurchaseItem.Items.Values.First(item => item != null && item.Sku.Equals(sku));
            ApplyPurchase(premPurchaseItem);
        }

        private static void ApplyPurchase(PremPurchaseItem premPurchaseItem)
        {
            // Each case grants only the item's own effect. Prem and Vip set their own flag here
            // and get their members afterwards, while the three common packs get all their content
            // from ApplyPackItems. None and any value without a case reach default and throw.
            switch (premPurchaseItem.PremPurchase)
            {
                case PremPurchase.MoneyPack1:
                    AddMoneyCount(5000);
                    break;
                case PremPurchase.MoneyPack2:
                    AddMoneyCount(10000);
                    break;
                case PremPurchase.MoneyPack3:
                    AddMoneyCount(25000);
                    break;
                case PremPurchase.MoneyPack4:
                    AddMoneyCount(50000);
                    break;
                case PremPurchase.MoneyPack5:
                    AddMoneyCount(100000);
                    break;
                case PremPurchase.PostPackagesPack1:
                    AddPostPackagesCount(1);
                    break;
                case PremPurchase.PostPackagesPack2:
                    AddPostPackagesCount(5);
                    break;
                case PremPurchase.PostPackagesPack3:
                    AddPostPackagesCount(10);
                    break;
                case PremPurchase.PostPackagesPack4:
                    AddPostPackagesCount(50);
                    break;
                case PremPurchase.CommonPack1:
                case PremPurchase.CommonPack2:
                case PremPurchase.CommonPack3:
                    break;
                case PremPurchase.NoCommission:
                    BitcoinStaticContainer.PremFeaturesState.SetHasPurchase(PremPurchase.NoCommission, true);
                    break;
                case PremPurchase.FarmDurability:
                    BitcoinStaticContainer.PremFeaturesState.SetHasPurchase(PremPurchase.FarmDurability, true);
                    break;
                case PremPurchase.NuclearReactor:
                    BitcoinStaticContainer.PremFeaturesState.SetHasPurchase(PremPurchase.NuclearReactor, true);
                    Messenger.Broadcast("MessengerKeys_nuclear_reactor_purchased");
                    break;
                case PremPurchase.NoAd:
                    BitcoinStaticContainer.PremFeaturesState.SetHasPurchase(PremPurchase.NoAd, true);
                    break;
                case PremPurchase.Prem:
                    BitcoinStaticContainer.PremFeaturesState.SetHasPurchase(PremPurchase.Prem, true);
                    break;
                case PremPurchase.Vip:
                    BitcoinStaticContainer.PremFeaturesState.SetHasPurchase(PremPurchase.Vip, true);
                    break;
                case PremPurchase.Farm1:
                    AddFarm(FarmType.PremType1);
                    break;
                case PremPurchase.Farm2:
                    AddFarm(FarmType.PremType2);
                    break;
                case PremPurchase.Farm3:
                    AddFarm(FarmType.PremType3);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Recursion through ApplyPurchase lets a nested pack, like Prem inside CommonPack2,
            // apply its own members with its own flag.
            if (premPurchaseItem is PackPremPurchaseItem)
            {
                ApplyPackItems((PackPremPurchaseItem) premPurchaseItem);
            }
        }

        private static void AddMoneyCount(long count)
        {
            CurrencyUtils.AddMoneyCount(count);
            StaticContainer.SoundPlayer.PlaySound("19_money_get", 1f);
            Messenger.Broadcast("MessengerKeys_money_count_changed");
        }

        private static void AddPostPackagesCount(long count)
        {
            // For each package, one farm type is chosen at random from the best types. The int
            // RandomRange excludes its upper bound, so the index runs from 0 to Count - 1, and the
            // list needs at least one type whenever count is positive.
            var bestFarmTypes = ShopUtils.GetBestFarmTypes();
            for (var i = 0; i < count; i++)
            {
                PostUtils.AddPackage(PostUtils.GetNewPackage(bestFarmTypes[UnityEngine.Random.RandomRange(0, bestFarmTypes.Count)]));
            }
        }

        private static void AddFarm(FarmType farmType)
        {
            var farm =
                ShopUtils.GetNewFarm(farmType);
            InventoryUtils.AddFarm(farm);
        }

        private static void ApplyPackItems(PackPremPurchaseItem premPurchaseItem)
        {
            // A stored value above 0 means an earlier application of this pack already granted its
            // consumables.
            var applied =
                BitcoinStaticContainer.BitcoinDataHelper.GetLong(PackConsumableAppliedPrefPrefix + premPurchaseItem.PremPurchase) >
                0;
            foreach (
                var item in premPurchaseItem.PackPurchases.Select(pp => PremPurchaseItem.Items[pp]))
            {
                // Later applications skip consumables but apply non-consumables again. For
                // CommonPack1 that skips MoneyPack2 (10000 money) and PostPackagesPack1 (one
                // package), but still sets NoAd and NoCommission.
                if (!item.Consumable || !applied)
                {
                    ApplyPurchase(item);
                }
            }

            // This is set after the loop, so if any member throws, the flag stays unset and the
            // next application grants the consumables again.
            BitcoinStaticContainer.BitcoinDataHelper.SetLong(PackConsumableAppliedPrefPrefix + premPurchaseItem.PremPurchase, 1);
        }

        public static bool IsFarmPrem(FarmType farmType)
        {
            return PremPurchaseItem.Items.Values
                .Any(ppi => ppi is FarmPremPurchaseItem && ((FarmPremPurchaseItem) ppi).FarmType == farmType);
        }

        public static PremPurchaseItem GetPremPurcahseItem(FarmType farmType)
        {
            // First throws InvalidOperationException for a farm type with no premium entry, so
            // IsFarmPrem must be true first.
            return PremPurchaseItem.Items.Values
                .First(ppi => ppi is FarmPremPurchaseItem && ((FarmPremPurchaseItem) ppi).FarmType == farmType);
        } 
    }
}

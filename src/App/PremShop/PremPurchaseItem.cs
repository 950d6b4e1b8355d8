/*
 * Builds a fixed catalog of premium in-app purchases once, in the static constructor, keyed by
 * PremPurchase, with PremPurchase.None mapped to null. Each entry carries two store SKUs,
 * localization keys for name and description, two prices in cents and a consumable flag. Pack
 * entries also list the purchases they contain, and farm entries name a FarmType.
 * PremPurchaseUtils looks entries up by SKU or farm type to grant their contents. The shop dialog
 * reads SortedPurchases for what to list and PackViewItems for which entries get the pack layout.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Shop;

namespace Branovia.BitcoinDealer.App.PremShop
{
    /// <summary>
    /// Every field is readonly and exposed only through getters, so an entry cannot change after
    /// construction even though Items, the dialog and the views all hold the same instance.
    /// </summary>
    public class PremPurchaseItem
    {
        private readonly PremPurchase _premPurchase;
        /// <summary>
        /// The two SKUs can differ, as for NoAd ("no_ad" and "no_ad_miner"), but only _androidSku
        /// is exposed, through Sku.
        /// </summary>
        private readonly string _androidSku;
        private readonly string _iosSku;
        private readonly string _nameKey;
        private readonly string _descriptionKey;
        /// <summary>
        /// Per-platform prices can differ: PostPackagesPack2 is 239 in _androidPriceCents and 199
        /// in _iosPriceCents, and PriceCents reports 239.
        /// </summary>
        private readonly long _androidPriceCents;
        private readonly long _iosPriceCents;
        /// <summary>
        /// Set true for money and post-package packs and false for feature unlocks;
        /// PremPurchaseUtils.ApplyPackItems grants a pack's consumable members only on that pack's
        /// first application.
        /// </summary>
        private readonly bool _consumable;
        /// <summary>
        /// None maps to null, so code iterating Values must skip nulls, as the lookups in
        /// PremPurchaseUtils and ShopConfirmDialog do.
        /// </summary>
        public static IReadOnlyDictionary<PremPurchase, PremPurchaseItem> Items;
        /// <summary>
        /// The dialog lists exactly these 19 purchases. None, MoneyPack1 and PostPackagesPack1 are
        /// left out, though they stay reachable through Items, for example PostPackagesPack1 inside
        /// CommonPack1.
        /// </summary>
        public static readonly IReadOnlyList<PremPurchase> SortedPurchases;
        /// <summary>
        /// Prem and Vip are also PackPremPurchaseItem but are not in this list, so the dialog gives
        /// them the default row layout.
        /// </summary>
        public static readonly IReadOnlyList<PremPurchase> PackViewItems;

        /// <summary>
        /// Runs once, before the first use of any static member, so all three tables are filled
        /// before any caller reads them.
        /// </summary>
        static PremPurchaseItem()
        {
            // The collection initializer calls Add, so a repeated key throws during type
            // initialization. Each pack's member list must name purchases that have their own
            // non-null entry, because ApplyPackItems looks each one up in Items and reads its
            // Consumable flag. Prem is both a standalone entry and a member of CommonPack2, which
            // nests one pack inside another.
            var items = new Dictionary<PremPurchase, PremPurchaseItem>
            {
                {PremPurchase.None, null},
                {
                    PremPurchase.MoneyPack1,
                    new PremPurchaseItem(PremPurchase.MoneyPack1, "money_pack_1", "money_pack_1",
                        "PremPurchase_money_pack_1_name", "PremPurchase_money_pack_1_description",
                        99, 99, true)
                },
                {
                    PremPurchase.MoneyPack2,
                    new PremPurchaseItem(PremPurchase.MoneyPack2, "money_pack_2", "money_pack_2",
                        "PremPurchase_money_pack_2_name", "PremPurchase_money_pack_2_description",
                        99, 99, true)
                },
                {
                    PremPurchase.MoneyPack3,
                    new PremPurchaseItem(PremPurchase.MoneyPack3, "money_pack_3", "money_pack_3",
                        "PremPurchase_money_pack_3_name", "PremPurchase_money_pack_3_description",
                        199, 199, true)
                },
                {
                    PremPurchase.MoneyPack4,
                    new PremPurchaseItem(PremPurchase.MoneyPack4, "money_pack_4", "money_pack_4",
                        "PremPurchase_money_pack_4_name", "PremPurchase_money_pack_4_description",
                        349, 399, true)
                },
                {
                    PremPurchase.MoneyPack5,
                    new PremPurchaseItem(PremPurchase.MoneyPack5, "money_pack_5", "money_pack_5",
                        "PremPurchase_money_pack_5_name", "PremPurchase_money_pack_5_description",
                        599, 599, true)
                },
                {
                    PremPurchase.PostPackagesPack1,
                    new PremPurchaseItem(PremPurchase.PostPackagesPack1, "post_packages_pack_1", "post_packages_pack_1",
                        "PremPurchase_post_packages_pack_1_name", "PremPurchase_post_packages_pack_1_description",
                        199, 199, true)
                },
                {
                    PremPurchase.PostPackagesPack2,
                    new PremPurchaseItem(PremPurchase.PostPackagesPack2, "post_packages_pack_2", "post_packages_pack_2",
                        "PremPurchase_post_packages_pack_2_name", "PremPurchase_post_packages_pack_2_description",
                        239, 199, true)
                },
                {
                    PremPurchase.PostPackagesPack3,
                    new PremPurchaseItem(PremPurchase.PostPackagesPack3, "post_packages_pack_3", "post_packages_pack_3",
                        "PremPurchase_post_packages_pack_3_name", "PremPurchase_post_packages_pack_3_description",
                        449, 499, true)
                },
                {
                    PremPurchase.PostPackagesPack4,
                    new PremPurchaseItem(PremPurchase.PostPackagesPack4, "post_packages_pack_4", "post_packages_pack_4",
                        "PremPurchase_post_packages_pack_4_name", "PremPurchase_post_packages_pack_4_description",
                        1999, 1999, true)
                },
                {
                    PremPurchase.CommonPack1,
                    new PackPremPurchaseItem(PremPurchase.CommonPack1, "common_pack_1", "common_pack_1",
                        "PremPurchase_common_pack_1_name",
                        "PremPurchase_common_pack_1_description",
                        436, 399,
                        new [] {
                            PremPurchase.Farm1, PremPurchase.NoAd,
                            PremPurchase.MoneyPack2, PremPurchase.PostPackagesPack1,
                            PremPurchase.NoCommission,
                        })
                },
                {
                    PremPurchase.CommonPack2,
                    new PackPremPurchaseItem(PremPurchase.CommonPack2, "common_pack_2", "common_pack_2",
                        "PremPurchase_common_pack_2_name",
                        "PremPurchase_common_pack_2_description",
                        1399, 1399,
                        new [] {
                            PremPurchase.Farm2, PremPurchase.Prem,
                            PremPurchase.MoneyPack4, PremPurchase.PostPackagesPack3,
                            PremPurchase.FarmDurability
                        })
                },
                {
                    PremPurchase.CommonPack3,
                    new PackPremPurchaseItem(PremPurchase.CommonPack3, "common_pack_3", "common_pack_3",
                        "PremPurchase_common_pack_3_name",
                        "PremPurchase_common_pack_3_description",
                        3399, 3399,
                        new [] {
                            PremPurchase.Farm3, PremPurchase.Vip,
                            PremPurchase.MoneyPack5, PremPurchase.PostPackagesPack4,
                            PremPurchase.FarmDurability, PremPurchase.NuclearReactor
                        })
                },
                {
                    PremPurchase.NoCommission,
                    new PremPurchaseItem(PremPurchase.NoCommission, "no_commission", "no_commission",
                        "PremPurchase_no_commission_name",
                        "PremPurchase_no_commission_description", 99, 99, false)
                },
                {
                    PremPurchase.FarmDurability,
                    new PremPurchaseItem(PremPurchase.FarmDurability, "farm_durability", "farm_durability",
                        "PremPurchase_farm_durability_name",
                        "PremPurchase_farm_durability_description",
                        99, 99, false)
                },
                {
                    PremPurchase.NuclearReactor,
                    new PremPurchaseItem(PremPurchase.NuclearReactor, "nuclear_reactor", "nuclear_reactor",
                        "PremPurchase_nuclear_reactor_name",
                        "PremPurchase_nuclear_reactor_description", 99, 99, false)
                },
                {
                    PremPurchase.NoAd,
                    new PremPurchaseItem(PremPurchase.NoAd, "no_ad", "no_ad_miner",
                        "PremPurchase_no_ad_name",
                        "PremPurchase_no_ad_description", 99, 99, false)
                },
                {
                    PremPurchase.Prem,
                    new PackPremPurchaseItem(PremPurchase.Prem, "prem", "prem",
                        "PremPurchase_prem_name",
                        "PremPurchase_prem_description", 499, 499,
                        new [] {PremPurchase.NoCommission, PremPurchase.NoAd})
                },
                {
                    PremPurchase.Vip,
                    new PackPremPurchaseItem(PremPurchase.Vip, "vip", "vip_miner",
                        "PremPurchase_vip_name",
                        "PremPurchase_vip_description",
                        999, 999,
                        new [] {PremPurchase.NoCommission, PremPurchase.NoAd,PremPurchase.FarmDurability})
                },
                {
                    PremPurchase.Farm1,
                    new FarmPremPurchaseItem(PremPurchase.Farm1, "farm_1", "farm_1",
                        "PremPurchase_farm_1_name",
                        "PremPurchase_farm_1_description",
                        199, 199,
                        FarmType.PremType1)
                },
                {
                    PremPurchase.Farm2,
                    new FarmPremPurchaseItem(PremPurchase.Farm2, "farm_2", "farm_2",
                        "PremPurchase_farm_2_name",
                        "PremPurchase_farm_2_description",
                        349, 299,
                        FarmType.PremType2)
                },
                {
                    PremPurchase.Farm3,
                    new FarmPremPurchaseItem(PremPurchase.Farm3, "farm_3", "farm_3",
                        "PremPurchase_farm_3_name",
                        "PremPurchase_farm_3_description",
                        499, 499,
                        FarmType.PremType3)
                }
            };

            // ReadOnlyDictionary wraps the local dictionary rather than copying it; no other
            // reference to that local remains, so the contents cannot change afterwards.
            Items = new ReadOnlyDictionary<PremPurchase, PremPurchaseItem>(items);

            // This order is not the display order. PremPurchasesDialog re-sorts by PriceCents with
            // List.Sort, which is not stable, so items with equal prices need not keep this
            // relative order.
            var pumList = new List<PremPurchase>
            {
                PremPurchase.NoAd,
                PremPurchase.Farm3,
                PremPurchase.CommonPack3,
                PremPurchase.NoCommission,
                PremPurchase.MoneyPack2,
                PremPurchase.PostPackagesPack2,
                PremPurchase.FarmDurability,
                PremPurchase.NuclearReactor,
                PremPurchase.Prem,
                PremPurchase.MoneyPack3,
                PremPurchase.PostPackagesPack3,
                PremPurchase.Vip,
                PremPurchase.MoneyPack4,
                PremPurchase.Farm2,
                PremPurchase.CommonPack2,
                PremPurchase.MoneyPack5,
                PremPurchase.PostPackagesPack4,
                PremPurchase.Farm1,
                PremPurchase.CommonPack1
            };
            // AsReadOnly wraps this list instance, so reassigning pumList below leaves
            // SortedPurchases unaffected.
            SortedPurchases = pumList.AsReadOnly();

            // A fresh list is needed here, because calling Clear and Add on the previous one would
            // change SortedPurchases through its wrapper.
            pumList = new List<PremPurchase>
            {
                PremPurchase.CommonPack1,
                PremPurchase.CommonPack2,
                PremPurchase.CommonPack3
            };
            PackViewItems = pumList.AsReadOnly();
        }

        /// <summary>
        /// Stores each argument as given, with no validation of SKUs, keys or prices.
        /// </summary>
        public PremPurchaseItem(PremPurchase premPurchase, string androidSku, string iosSku, string nameKey,
            string descriptionKey, long androidPriceCents, long iosPriceCents, bool consumable)
        {
            _premPurchase = premPurchase;
            _androidSku = androidSku;
            _iosSku = iosSku;
            _nameKey = nameKey;
            _descriptionKey = descriptionKey;
            _androidPriceCents = androidPriceCents;
            _iosPriceCents = iosPriceCents;
            _consumable = consumable;
        }

        public PremPurchase PremPurchase
        {
            get { return _premPurchase; }
        }

        /// <summary>
        /// Returns _androidSku. PremPurchaseUtils.ApplyPurchase(string) and PremPurchasesDialog
        /// both use this value to identify the item.
        /// </summary>
        public string Sku
        {
            get { return _androidSku; }
        }

        public string NameKey
        {
            get { return _nameKey; }
        }

        public string DescriptionKey
        {
            get { return _descriptionKey; }
        }

        /// <summary>
        /// Returns _androidPriceCents. The dialog sorts by this value, so CommonPack1 is placed by
        /// 436 rather than by its 399 in _iosPriceCents.
        /// </summary>
        public long PriceCents
        {
            get { return _androidPriceCents; }
        }

        public bool Consumable
        {
            get { return _consumable; }
        }
    }
}

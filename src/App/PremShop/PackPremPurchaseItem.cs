/*
 * Premium purchase item that bundles other purchases and totals their separate prices.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Branovia.BitcoinDealer.App.PremShop
{
    public class PackPremPurchaseItem : PremPurchaseItem
    {
        private readonly ReadOnlyCollection<PremPurchase> _packPurchases;

        public PackPremPurchaseItem(PremPurchase premPurchase, string androidSku, string iosSku,
            string nameKey, string descriptionKey,
            long androidPriceCents, long iosPriceCents,
            PremPurchase[] packPurchases)
            : base(premPurchase, androidSku, iosSku,
                nameKey, descriptionKey,
                androidPriceCents, iosPriceCents,false)
        {
            // The array is copied into a read-only collection, so later changes to the caller's
            // array don't reach it. Null becomes an empty pack.
            if (packPurchases != null)
            {
                _packPurchases = packPurchases.ToList().AsReadOnly();
            }
            else
            {
                _packPurchases = new ReadOnlyCollection<PremPurchase>(new List<PremPurchase>());
            }
        }

        public long PackItemsPriceCents
        {
            get
            {
                // Looks up each bundled purchase in Items and sums its PriceCents, so items at 199
                // and 299 give 498 and an empty pack gives 0.
                return PackPurchases.Select(pp => Items[pp].PriceCents).Sum();
            }
        }

        public ReadOnlyCollection<PremPurchase> PackPurchases
        {
            get
            {
                return _packPurchases;
            }
        }
    }
}

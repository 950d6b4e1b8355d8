/*
 * Premium purchase item that also holds a farm type, which the shop views use to look up the
 * farm's data and currencies.
 */
using Branovia.BitcoinDealer.App.Farming;

namespace Branovia.BitcoinDealer.App.PremShop
{
    public class FarmPremPurchaseItem : PremPurchaseItem
    {
        private readonly FarmType _farmType;

        /// <summary>
        /// Forwards everything else to PremPurchaseItem, passing true as the base's final flag.
        /// </summary>
        public FarmPremPurchaseItem(PremPurchase premPurchase, string androidSku, string iosSku,
            string nameKey, string descriptionKey,
            long androidPriceCents, long iosPriceCents,
            FarmType farmType)
            : base(premPurchase, androidSku, iosSku,
                nameKey, descriptionKey,
                androidPriceCents, iosPriceCents, true)
        {
            _farmType = farmType;
        }

        public FarmType FarmType
        {
            get
            {
                return _farmType;
            }
        }
    }
}

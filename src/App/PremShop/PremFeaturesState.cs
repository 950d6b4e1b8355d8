/*
 * Keeps premium purchase flags as stored longs keyed by a prefix plus the purchase's enum name,
 * and shows the ad banner only while NoAd is not owned.
 */
using Branovia.BitcoinDealer.Library.Common;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.PremShop
{
    public class PremFeaturesState : MonoBehaviour
    {
        private const string PremPurchasePref = "PremFeaturesStateContainer_";

        private void Start()
        {
            UpdateAdState();
        }

        public bool HasPurchase(PremPurchase purchase)
        {
            // Any stored value above 0 counts as owned; SetHasPurchase writes 1 or 0.
            return StaticContainer.DataHelper.GetLong(PremPurchasePref + purchase) > 0;
        }

        public void SetHasPurchase(PremPurchase purchase, bool hasPurchase)
        {
            StaticContainer.DataHelper.SetLong(PremPurchasePref + purchase, hasPurchase ? 1 : 0);
            UpdateAdState();
        }

        private void UpdateAdState()
        {
            StaticContainer.AdsHelper.SetBannerVisible(!HasPurchase(PremPurchase.NoAd));
        }
    }
}

/*
 * Returns the shop icon for a premium purchase by indexing a serialized sprite array with the
 * PremPurchase enum's integer value.
 */
using UnityEngine;

namespace Branovia.BitcoinDealer.App.PremShop
{
    public class PremPurchaseSpritesContainer : MonoBehaviour
    {
        [Tooltip("Order by PremPurchase enum")]
        [SerializeField]
        private Sprite[] _sprites;

        public Sprite GetSprite(PremPurchase premPurchase)
        {
            return _sprites[(int) premPurchase];
        }
    }
}

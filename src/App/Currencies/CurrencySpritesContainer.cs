/*
 * Returns small and big sprites for a currency by using its enum integer value as the array index,
 * so the arrays must follow enum order, including None.
 */
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Currencies
{
    public class CurrencySpritesContainer : MonoBehaviour
    {
        [Tooltip("Order by Currency enum")]
        [SerializeField]
        private Sprite[] _smallCurrencySprites;

        [Tooltip("Order by Currency enum")]
        [SerializeField]
        private Sprite[] _bigCurrencySprites;

        public Sprite GetSmallCurrencySprite(Currency currency)
        {
            // A value past the array length throws IndexOutOfRangeException.
            return _smallCurrencySprites[(int) currency];
        }

        public Sprite GetBigCurrencySprite(Currency currency)
        {
            return _bigCurrencySprites[(int) currency];
        }
    }
}

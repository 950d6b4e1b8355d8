/*
 * Sets up a confirm dialog for one shop farm. It looks up a premium purchase for the farm's type
 * and shows either the regular shop item view, wired to onBuyClicked, or the premium purchase
 * view, wired to onPremBuyClicked, hiding the other.
 */
using System.Linq;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.Library.Dialogs;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Shop
{
    public class ShopConfirmDialog : Dialog
    {
        public delegate void BuyClickedHandler(ShopConfirmDialog dialog, FarmShopItem farmShopItem);
        
        public delegate void PremBuyClickedHandler(ShopConfirmDialog view, PremPurchaseItem prempurchaseitem);

        private FarmShopItem _item;

        public void Setup(FarmShopItem item, BuyClickedHandler onBuyClicked, PremBuyClickedHandler onPremBuyClicked)
        {
            // FirstOrDefault returns null when no entry matches, and the type check skips the null
            // None entry, so a null result selects the regular shop path.
            var premPurchaseItem =
                PremPurchaseItem.Items.Values.FirstOrDefault(
                    pp => pp is FarmPremPurchaseItem && ((FarmPremPurchaseItem) pp).FarmType == item.Farm.FarmType);

            var itemView = GetComponentInChildren<ShopItemView>();
            var premView = GetComponentInChildren<DefaultPremPurchaseView>();
            
            if (premPurchaseItem == null)
            {
                itemView.gameObject.SetActive(true);
                premView.gameObject.SetActive(false);
                itemView.SetupSprites(
                    FindObjectOfType<FarmSpritesContainer>(), FindObjectOfType<CurrencySpritesContainer>());
                // The handler ignores the view's arguments and passes this dialog with the
                // captured item.
                itemView.Setup(item, (dialog, shopItem) => onBuyClicked.Invoke(this, item));
            }
            else
            {
                itemView.gameObject.SetActive(false);
                premView.gameObject.SetActive(true);
                premView.SetupSprites(
                    FindObjectOfType<PremPurchaseSpritesContainer>(), FindObjectOfType<CurrencySpritesContainer>());
                // As above, the view's arguments are dropped in favour of this dialog and the
                // captured premium item.
                premView.SetupData(premPurchaseItem,
                    (view, purchaseItem) => onPremBuyClicked.Invoke(this, premPurchaseItem));
            }
        }
    }
}

/*
 * Shows the premium shop as a list. It builds the rows from SortedPurchases ordered by Android
 * price and acts as the adapter for the list view. It picks a pack or default layout per row and
 * starts a store purchase on a buy click, reporting success or error through
 * BitcoinDialogContainer.
 */
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.DropJump.App.Products;
using static Branovia.DropJump.App.Products.TypedListView;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.PremShop
{
    public class PremPurchasesDialog : Dialog, IListAdapter
    {
        [SerializeField] 
        private TypedListView _listView;
        private List<PremPurchaseItem> _premPurchaseItems;
        private PremPurchaseSpritesContainer _premPurchaseSpritesContainer;
        private CurrencySpritesContainer _currencySpritesContainer;

        /// <summary>
        /// Awake runs before Start, so both sprite containers are found before SetAdapter can
        /// trigger SetupView.
        /// </summary>
        private void Awake()
        {
            _premPurchaseSpritesContainer = FindObjectOfType<PremPurchaseSpritesContainer>();
            _currencySpritesContainer = FindObjectOfType<CurrencySpritesContainer>();
        }

        protected override void Start()
        {
            base.Start();

            _premPurchaseItems = PremPurchaseItem.SortedPurchases
                .Select(p => PremPurchaseItem.Items[p]).ToList();
            // The comparator sorts ascending by price: NoAd (99) against CommonPack3 (3399) gives
            // -3300, so NoAd comes first.
            _premPurchaseItems.Sort((pp1, pp2) => (int) (pp1.PriceCents - pp2.PriceCents));

            // This must follow building _premPurchaseItems, since every adapter method reads that
            // list.
            _listView.SetAdapter(this);
        }

        public int GetItemsCount()
        {
            return _premPurchaseItems.Count;
        }

        public int GetViewTypeNumber(int i)
        {
            var item = _premPurchaseItems[i];
            // Type 1 only for CommonPack1 to CommonPack3; Prem and Vip fail the PackViewItems
            // check and get type 0.
            return item is PackPremPurchaseItem &&
                   PremPurchaseItem.PackViewItems.Contains(item.PremPurchase)
                ? 1
                : 0;
        }

        public void SetupView(int position, int type, GameObject itemObject)
        {
            var item = _premPurchaseItems[position];
            if (type == 1)
            {
                var packView = itemObject.GetComponent<PackPremPurchaseView>();
                packView.SetupSprites(_premPurchaseSpritesContainer);
                // The cast holds because type 1 is returned only for PackPremPurchaseItem entries.
                packView.SetupData((PackPremPurchaseItem) item,
                    (view, ppi) => OnBuyClicked(ppi));
            }
            else
            {
                var defaultView = itemObject.GetComponent<DefaultPremPurchaseView>();
                defaultView.SetupSprites(_premPurchaseSpritesContainer, _currencySpritesContainer);
                defaultView.SetupData(item,
                    (view, ppi) => OnBuyClicked(ppi));
            }
        }

        private void OnBuyClicked(PremPurchaseItem premPurchaseItem)
        {
            // A null or empty error counts as success, which closes this dialog and opens the
            // completion dialog; any other error text is shown in a toast.
            StaticContainer.PremPurchaseHelper.MakePurchase(premPurchaseItem.Sku, error =>
            {
                if (string.IsNullOrEmpty(error))
                {
                    Hide();
                    FindObjectOfType<BitcoinDialogContainer>().ShowPremPurchaseCompletedDialog(premPurchaseItem);
                }
                else
                {
                    FindObjectOfType<BitcoinDialogContainer>().ShowToast("error_format_string", error);
                }
            });
        }
    }
}

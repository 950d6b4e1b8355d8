/*
 * A dialog that lists shop entries of mixed kinds in one typed list, with each row built by a view
 * chosen from its entry. Setup stores the entries and two purchase callbacks, then binds the list.
 * GetViewTypeNumber sorts each entry into one of three view types, and SetupView fills the
 * matching component. Buy clicks from a row go back out through the callbacks, with this dialog as
 * the first argument. The sprite containers are looked up once in Awake and must already be in the
 * scene.
 */
using System;
using UnityEngine;
using Branovia.BitcoinDealer.Library.Dialogs;
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.DropJump.App.Products;

namespace Branovia.BitcoinDealer.App.Shop
{

	public class ShopListDialog : Dialog, TypedListView.IListAdapter
	{
		[SerializeField]
		private TypedListView _listView;

        public delegate void BuyClickedHandler(ShopListDialog dialog, FarmShopItem farmShopItem);
        private BuyClickedHandler _onBuyClicked;

        public delegate void PremBuyClickedHandler(ShopListDialog dialog, PremPurchaseItem premPurchaseItem);
        private PremBuyClickedHandler _onPremBuyClicked;

        private FarmSpritesContainer _farmSpritesContainer;
        private CurrencySpritesContainer _currencySpritesContainer;
        private PremPurchaseSpritesContainer _premPurchaseSpritesContainer;

        /// <summary>
        /// Holds FarmShopItem and PremPurchaseItem objects side by side, which is why it is typed
        /// as object.
        /// </summary>
        private List<object> _items;

		void Awake()
		{
            _farmSpritesContainer = FindObjectOfType<FarmSpritesContainer>();
            _currencySpritesContainer = FindObjectOfType<CurrencySpritesContainer>();
            _premPurchaseSpritesContainer = FindObjectOfType<PremPurchaseSpritesContainer>();
		}

        public void Setup(List<object> items, BuyClickedHandler onBuyClicked, PremBuyClickedHandler onPremBuyClicked)
		{
            _items = items;
            _onBuyClicked = onBuyClicked;
            _onPremBuyClicked = onPremBuyClicked;

			_listView.SetAdapter(this);
		}


		#region IListAdapter

		public int GetItemsCount() { return _items.Count; }

		public void SetupView(int position, int type, GameObject itemObject)
		{
            // The type argument comes from GetViewTypeNumber for the same position, so each cast
            // below matches the check made there.
            var item = _items[position];

            // farm normal item
            if (type == 0 )
            {
                var shopItemView = itemObject.GetComponent<ShopItemView>();
                shopItemView.SetupSprites(_farmSpritesContainer, _currencySpritesContainer);
                shopItemView.Setup((FarmShopItem)item, OnBuyCilcked);
            }
            // pack prem item
            else if (type == 1)
            {
                var packPremView = itemObject.GetComponent<PackPremPurchaseView>();
                packPremView.SetupSprites(_premPurchaseSpritesContainer);
                packPremView.SetupData((PackPremPurchaseItem)item, (view, ppi) => OnPremBuyClicked(ppi));
            }
            // default (prem farm) item
            else
            {
                // Type 2 is reached by a FarmShopItem whose farm is premium, so the row shows the
                // premium purchase for that farm type rather than a money price.
                var defaultPremView = itemObject.GetComponent<DefaultPremPurchaseView>();
                defaultPremView.SetupSprites(_premPurchaseSpritesContainer, _currencySpritesContainer);
                defaultPremView.SetupData(PremPurchaseUtils.GetPremPurcahseItem(((FarmShopItem)item).Farm.FarmType), (view, ppi) => OnPremBuyClicked(ppi));
            }
		}

        public int GetViewTypeNumber(int position)
        {
            var item = _items[position];

            // Example: a FarmShopItem for a non-premium farm gives 0, and a PremPurchaseItem whose
            // PremPurchase is in PackViewItems gives 1. A FarmShopItem for a premium farm falls
            // through to 2.
            if (item is FarmShopItem && !PremPurchaseUtils.IsFarmPrem(((FarmShopItem)item).Farm.FarmType)) return 0;
            if (item is PremPurchaseItem && Branovia.BitcoinDealer.App.PremShop.PremPurchaseItem.PackViewItems.Contains(((PremPurchaseItem)item).PremPurchase)) return 1;

            return 2;
        }

		#endregion

        private void OnPremBuyClicked(PremPurchaseItem premPurchaseItem)
        {
            _onPremBuyClicked(this, premPurchaseItem);
        }

        private void OnBuyCilcked(ShopItemView view, FarmShopItem farmShopItem)
		{
			_onBuyClicked(this, farmShopItem);
		}
	}
}

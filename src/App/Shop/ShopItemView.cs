/*
 * Fills one row of the shop list for a normally priced farm. The row shows an icon, name,
 * description, approximate daily mining, price and a strip of icons for the currencies the farm
 * mines. SetupSprites has to run before Setup, because Setup reads the farm sprites container. The
 * row acts as its own adapter for the currency list. The buy button is wired once in Start and
 * hands the current item to the callback given to Setup.
 */
using UnityEngine;
using UnityEngine.UI;
using Branovia.BitcoinDealer.Library.View;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Inventory;

namespace Branovia.BitcoinDealer.App.Shop
{
	public class ShopItemView : MonoBehaviour, ListView.IListAdapter
	{
		[SerializeField]
		private Image _iconImage;

		[SerializeField]
		private LocalizedText _nameText;

		[SerializeField]
		private LocalizedText _descriptionText;

		[SerializeField]
		private LocalizedText _charsText;

		[SerializeField]
		private ListView _currenciesList;

		[SerializeField]
		private LocalizedText _priceText;

		[SerializeField]
		private Button _buyButton;

		public delegate void BuyClickedHandler(ShopItemView view, FarmShopItem farmShopItem);

		private BuyClickedHandler _onBuyClicked;
		private FarmSpritesContainer _farmSpritesContainer;
		private CurrencySpritesContainer _currencySpritesContainer;
		private FarmShopItem _farmShopItem;
		private FarmTypeItem _farmTypeItem;

		void Start()
		{
			// The listener reads the fields at click time, so binding the row again with Setup
			// changes what is bought without adding another listener.
			_buyButton.onClick.AddListener(() =>
			{
				_onBuyClicked(this, _farmShopItem);
			});
		}

		public void SetupSprites(FarmSpritesContainer farmSpritesContainer, CurrencySpritesContainer currencySpritesContainer)
		{
			_farmSpritesContainer = farmSpritesContainer;
			_currencySpritesContainer = currencySpritesContainer;

		}

		public void Setup(FarmShopItem farmShopItem, BuyClickedHandler onBuyCilcked)
		{
			_farmShopItem = farmShopItem;
			_onBuyClicked = onBuyCilcked;
			_farmTypeItem = FarmTypeItem.Items[farmShopItem.Farm.FarmType];

			_iconImage.sprite = _farmSpritesContainer.GetFarmSprite(_farmShopItem.Farm.FarmType, FarmViewSide.Bot);
			_nameText.SetText(_farmTypeItem.NameKey);
			_descriptionText.SetText("Farm_description");
			_charsText.SetText("money_format", InventoryUtils.GetApproximateMinePerDay(_farmTypeItem));

			_currenciesList.SetAdapter(this);

			_priceText.SetText("money_format", _farmShopItem.Price);
		}

		#region IListAdapter

		public int GetItemsCount()
		{
			// Returns zero until Setup has chosen a farm type, so the currency list can be bound
			// early without failing.
			return _farmTypeItem == null ? 0 : _farmTypeItem.CurrencyData.Count;
		}

		public void SetupView(int i, GameObject itemObject)
		{
			// Each position maps to one CurrencyData entry of the farm type, and only its small
			// currency sprite is shown.
			Currency curr = _farmTypeItem.CurrencyData[i].Currency;
			itemObject.GetComponent<Image>().sprite = _currencySpritesContainer.GetSmallCurrencySprite(curr);
		}

		#endregion

	}
}

/*
 * Shows one shop slot's farm as a sprite with either a price label or a lock icon, and reports
 * taps on it. The owner calls SetupFarm with a FarmShopItem or with null. That call picks the
 * sprite for the farm type and this view's side, shows or hides the price and lock, tints the
 * sprite, and turns the whole object on or off. OnPointerClick then raises OnClick with the item
 * from the last SetupFarm call.
 */
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.PremShop;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Branovia.BitcoinDealer.App.Currencies;
using System;
using Branovia.BitcoinDealer.App.Tasks;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library;
using System.Linq;

namespace Branovia.BitcoinDealer.App.Shop
{
	/// <summary>
	/// The SpriteRenderer this attribute demands is the one Awake caches and SetupFarm recolours.
	/// </summary>
	[RequireComponent(typeof(SpriteRenderer))]
	public class ShopFarmView : MonoBehaviour, IPointerClickHandler
	{

		[SerializeField]
		private FarmViewSide _side;

        [SerializeField]
        private LocalizedText _priceText;

        [SerializeField]
        private GameObject _lockIcon;

        [SerializeField]
        private ShopSlot _shopSlot;

		private SpriteRenderer _farmSprite;
		private FarmShopItem _farmShopItem;

		public FarmShopItem FarmShopItem {
			get {
				return _farmShopItem;
			}
		}

		public ShopSlot ShopSlot {
			get {
				return _shopSlot;
			}
		}

		public delegate void ClickHandler(ShopFarmView farmView, FarmShopItem farmShopItem);

		public event ClickHandler OnClick;

		void Awake()
		{
			_farmSprite = GetComponent<SpriteRenderer>();
		}

		public void SetupFarm(FarmSpritesContainer spritesContainer, FarmShopItem farmShopItem)
		{
			_farmShopItem = farmShopItem;
			if (farmShopItem != null) {
                _farmSprite.sprite = spritesContainer.GetFarmSprite(_farmShopItem.Farm.FarmType, _side);

				if (InventoryUtils.IsFarmUnlocked(farmShopItem.Farm.FarmType))
				{
                    _priceText.gameObject.SetActive(true);
                    _lockIcon.gameObject.SetActive(false);

                    // Normal farm types are priced in in-game money from the shop item. Other
                    // types take their price in cents from the first FarmPremPurchaseItem with the
                    // same farm type, and First throws if there is none.
                    if (FarmTypeItem.NormalFarmTypes.Contains(farmShopItem.Farm.FarmType))
                    {
                        _priceText.SetText("money_format", _farmShopItem.Price);
                    }
                    else
                    {
                        _priceText.SetText("real_money_format", PremPurchaseItem.Items.Values.First(ppi => ppi is FarmPremPurchaseItem && ((FarmPremPurchaseItem)ppi).FarmType == _farmShopItem.Farm.FarmType).PriceCents);
                    }

					_farmSprite.color = Color.white;
				}
				else
				{
                    _priceText.gameObject.SetActive(false);
                    _lockIcon.gameObject.SetActive(true);

					// Locked farms are drawn dark and slightly transparent.
					_farmSprite.color = new Color(0.2f, 0.2f, 0.2f, 0.8f);
				}

				gameObject.SetActive(true);
			} else {
				// An empty slot hides itself and resets the colour, so a later SetupFarm with an
				// item starts from white.
				gameObject.SetActive(false);
                _priceText.gameObject.SetActive(false);
                _lockIcon.gameObject.SetActive(false);

				_farmSprite.color = Color.white;
			}
		}

		#region IPointerClickHandler

		public void OnPointerClick(PointerEventData eventData)
		{
			// Passes the item stored by the last SetupFarm call.
			OnClick(this, _farmShopItem);
		}

		#endregion
	}
}

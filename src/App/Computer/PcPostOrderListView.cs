/*
 * Row view for one post order. Setup fills the icon, name, description and price from the order's
 * farm type and keeps the order and callback. The button hands the view and the order back to that
 * callback.
 */
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Post;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Computer
{
    public class PcPostOrderListView : MonoBehaviour
    {
        [SerializeField]
        private Image _farmIcon;

        [SerializeField]
        private LocalizedText _titleText;
        [SerializeField]
        private LocalizedText _descriptionText;
        [SerializeField]
        private LocalizedText _priceText;

        [SerializeField]
        private Button _orderButton;

        private OrderClickHandler _onOrderClicked;
        private OrderData _orderData;

        private void Start()
        {
            // The handler comes from Setup, so Setup must run before any click.
            _orderButton.onClick.AddListener(() => { _onOrderClicked.Invoke(this, _orderData); });
        }

        public void Setup(FarmSpritesContainer spritesContainer, OrderData orderData, OrderClickHandler onOrderClicked)
        {
            _orderData = orderData;
            _onOrderClicked = onOrderClicked;

            // The farm type's static entry supplies the sprite type, the name key and the daily
            // mining estimate shown in the description.
            var farmTypeItem = FarmTypeItem.Items[orderData.FarmType];

            _farmIcon.sprite = spritesContainer.GetFarmSprite(farmTypeItem.Type, FarmViewSide.Bot);

            _titleText.SetText(farmTypeItem.NameKey);
            // Joins the farm description and the formatted daily estimate with a single space.
            _descriptionText.SetMultiText(" ",
                new Library.Collections.Tuple<string, object[]>("Farm_description", new object[0]),
                new Library.Collections.Tuple<string, object[]>("money_format",
                    new object[] { InventoryUtils.GetApproximateMinePerDay(farmTypeItem) }));

            _priceText.SetText("money_format", orderData.Price);
        }

        public delegate void OrderClickHandler(PcPostOrderListView view, OrderData orderData);
    }
}

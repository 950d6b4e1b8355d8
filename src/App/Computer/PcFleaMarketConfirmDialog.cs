/*
 * Shows a yes/no confirmation for one inventory farm. The dialog displays the farm's icon, name, a
 * description with its approximate daily mining output, and its flea-market starting price. Setup
 * stores the farm and the yes handler and fills in the texts. The Yes button runs the handler and
 * then hides the dialog; No only hides it.
 */
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.Library.Collections;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;
using Branovia.BitcoinDealer.FleaMarket;

namespace Branovia.BitcoinDealer.App.Computer
{
    public class PcFleaMarketConfirmDialog : Dialog
    {
        public delegate void YesClickHandler();

        [SerializeField] private Image _farmIcon;
        [SerializeField] private LocalizedText _titleText;
        [SerializeField] private LocalizedText _descriptionText;
        [SerializeField] private LocalizedText _priceText;
        [SerializeField] private Button _yesButton;
        [SerializeField] private Button _noButton;

        private YesClickHandler _onYesClicked;
        private InventoryFarm _farm;

        protected override void Start()
        {
            base.Start();

            // Setup must run before Yes is clicked, because the handler stored there is called
            // directly.
            _yesButton.onClick.AddListener(
                () =>
                {
                   _onYesClicked();
                    Hide();
                }
            );

            _noButton.onClick.AddListener(Hide);
        }

        public void Setup(FarmSpritesContainer spritesContainer, InventoryFarm farm, YesClickHandler onYesClicked)
        {
            _farm = farm;
            _onYesClicked = onYesClicked;

            var farmType = _farm.GetFarmType();
            var farmItem = FarmTypeItem.Items[farmType];
            _farmIcon.sprite = spritesContainer.GetFarmSprite(farmType, FarmViewSide.Bot);
            _titleText.SetText(farmItem.NameKey);
            // The description joins two localized parts with a space: the generic farm text, and
            // the approximate per-day amount formatted as money.
            _descriptionText.SetMultiText(" ",
                new Tuple<string, object[]>("Farm_description", new object[0]),
                new Tuple<string, object[]>("money_format", new object[] { InventoryUtils.GetApproximateMinePerDay(farmItem) }));
            // The price shown comes from FleaMarketUtils.GetStartPrice for this farm.
            _priceText.SetText("money_format", FleaMarketUtils.GetStartPrice(farm));
        }
    }
}

/*
 * Shows one flea market listing and slowly raises its price while the row exists. Setup stores the
 * product, farm and completion callback. It also derives a target total growth and a random swing
 * from the farm type's price and the farm's remaining working time. Update counts frame time and,
 * every 15 seconds, calls UpPrice, which adds a random rise scaled by the real time since the last
 * saved update and then saves the product. UpdateView switches between a countdown while the
 * listing runs and a complete button once it ends, and the countdown's end event calls it again to
 * make that switch.
 */
using System;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Inventory;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.FleaMarket;
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Data;
using Branovia.BitcoinDealer.Library.Utils;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Computer
{
    public class PcFleaMarketListView : MonoBehaviour
    {
        /// <summary>
        /// One tick is 100 ns, so 15 s is 15 × 10^7 = 150,000,000 ticks. It serves both as the
        /// frame throttle and as the minimum real gap between saved price rises.
        /// </summary>
        private const long MinInterval = 15 * 1000 * 1000 * 10; // 15 sec in ticks

        [SerializeField]
        private Image _farmIcon;

        [SerializeField]
        private LocalizedText _titleText;
        [SerializeField]
        private LocalizedText _descriptionText;
        [SerializeField]
        private LocalizedText _priceText;
        [SerializeField]
        private Text _priceUpText;
        [SerializeField]
        private Image _priceUpIcon;

        [SerializeField]
        private CountdownTimer _timer;

        [SerializeField]
        private Button _completeButton;

        private CompleteClickHandler _onCompleteClicked;

        private FarmSpritesContainer _spritesContainer;
        private FleaMarketProduct _product;
        private InventoryFarm _farm;

        private ObusfactedLong _targetPriceGrow;
        private ObusfactedLong _targetPriceMagnitude;

        private long _lastUpTime;

        private void Awake()
        {
            // Subscribed once in Awake so the row flips to the complete button when the countdown
            // ends.
            _timer.OnCountdownEnd += OnCountdownEnd;
        }

        private void Start()
        {
            // Setup must run before the button is clicked, since the listener calls the handler
            // that Setup stores.
            _completeButton.onClick.AddListener(() => { _onCompleteClicked.Invoke(this, _product, _farm); });
        }

        private void OnCountdownEnd()
        {
            UpdateView();
        }

        private void Update()
        {
            // Time.deltaTime is in seconds, and multiplying by 10^7 gives ticks. This only limits
            // how often UpPrice is tried, since UpPrice makes its own check against the saved
            // update time.
            _lastUpTime += (long) (Time.deltaTime * 10000000.0); // to ticks
            if (_lastUpTime > MinInterval)
            {
                _lastUpTime = 0;
                UpPrice();
            }
        }

        public void Setup(FarmSpritesContainer spritesContainer, FleaMarketProduct product, InventoryFarm farm, CompleteClickHandler onCompleteClicked)
        {
            _spritesContainer = spritesContainer;
            _product = product;
            _farm = farm;
            _onCompleteClicked = onCompleteClicked;

            var farmTypeItem = FarmTypeItem.Items[_farm.FarmType];

            var maxPrice = farmTypeItem.Price.Value;
            var workingTime = farmTypeItem.WorkingTime.Value;

            // Growth target: the share of working time left, times 1.4, applied to maxPrice and
            // capped at maxPrice, minus the start price. Example: maxPrice 1000 with half the
            // working time left gives min(700, 1000) = 700, and with a start price of 300 the
            // target is 400.
            _targetPriceGrow = new ObusfactedLong(
                MathA.Min((long) (maxPrice * (double) _farm.GetWorkingTimeLeft() / workingTime * 1.4), maxPrice) -
                FleaMarketUtils.GetStartPrice(_farm));

            // The random swing is 40% of maxPrice, which is 400 in the example above.
            _targetPriceMagnitude = new ObusfactedLong((long) (maxPrice * 0.4));

            UpdateView();
            // Shows the saved price with no rise badge. The UpPrice call that follows then catches
            // up on the time that has passed since the last saved update.
            UpdatePrice(_product.Price, 0);
            UpPrice();
        }

        private void UpdateView()
        {
            var farmTypeItem = FarmTypeItem.Items[_farm.FarmType];

            _farmIcon.sprite = _spritesContainer.GetFarmSprite(farmTypeItem.Type, FarmViewSide.Bot);

            _titleText.SetText(farmTypeItem.NameKey);
            _descriptionText.SetMultiText(" ",
                new Library.Collections.Tuple<string, object[]>("Farm_description", new object[0]),
                new Library.Collections.Tuple<string, object[]>("money_format", new object[] { InventoryUtils.GetApproximateMinePerDay(farmTypeItem) }));

            var time = DateTime.UtcNow.Ticks;
            // The listing is still running while start plus duration lies after now, and the timer
            // counts down to that moment.
            if (_product.StartTime + _product.GetUncheckedDuration() > time)
            {
                // PRODUCT OPEN
                _timer.gameObject.SetActive(true);
                _timer.StartCountdown(_product.StartTime, _product.GetUncheckedDuration());
                _completeButton.gameObject.SetActive(false);
            }
            else
            {
                // PRODUCT CLOSED
                _timer.gameObject.SetActive(false);
                _timer.StopCountdown();
                _completeButton.gameObject.SetActive(true);
            }
        }

        public void UpPrice()
        {
            var now = DateTime.UtcNow.Ticks;
            // Time elapsed since the last saved update, capped by what remained of the duration at
            // that update, so growth stops once the duration has passed. Example: duration 1000 s,
            // last update 990 s after start and now 60 s later gives min(10, 60) = 10 s, which is
            // below 15 s, so nothing is added.
            var deltaTime = MathA.Min(_product.GetDuration() - (_product.GetPriceUpdateTime() - _product.GetStartTime()),
                now - _product.GetPriceUpdateTime());
            if (deltaTime > MinInterval)
            {
                // The rise is grow + r − magnitude, with r from MathA.Random(0, 2 × magnitude), so
                // it lies around the growth target. It is then scaled by the elapsed share of the
                // duration and clamped at 0 so the price never falls. Example: grow 400, magnitude
                // 400, r 600 and 15 s of a 1500 s duration give (400 + 600 − 400) × 0.01 = 6.
                var upValue = Math.Max(0,
                    (long) ((_targetPriceGrow.Value + MathA.Random(0, 2 * _targetPriceMagnitude.Value) -
                             _targetPriceMagnitude.Value) *
                            (deltaTime / (double) _product.GetDuration())));
                var price = _product.AddPrice(upValue);

                UpdatePrice(price, upValue);
                // Saving the update time right after the rise keeps the next call, even after the
                // dialog is reopened, from counting the same interval again.
                _product.SetPriceUpdateTime(now);
                BitcoinStaticContainer.BitcoinDataHelper.Save(_product);
            }
        }

        private void UpdatePrice(long price, long upValue)
        {
            _priceText.SetText("money_format", price);

            // The badge shows only for a positive rise. Setup passes 0, so it starts hidden.
            if (upValue > 0)
            {
                _priceUpText.gameObject.SetActive(true);
                _priceUpText.text = upValue.ToString();
                _priceUpIcon.gameObject.SetActive(true);
            }
            else
            {
                _priceUpText.gameObject.SetActive(false);
                _priceUpIcon.gameObject.SetActive(false);
            }
        }

        public delegate void CompleteClickHandler(PcFleaMarketListView view, FleaMarketProduct product,
            InventoryFarm farm);
    }
}

/*
 * Shows the player's stored packages in a list and opens them one at a time. Start loads the
 * packages through PostUtils and acts as the ListView's adapter, and each row gets this dialog as
 * its PackageListView callback. Once a package's wait has passed, OnOpenClicked starts the row's
 * animation. OnOpenBoxSpriteApplied then deletes the package from storage, grants a reduced farm
 * for farm packages and removes the row. UpdateEmptyState swaps the list for a button leading to
 * the computer location when nothing is left.
 */
using System;
using System.Collections.Generic;
using Branovia.BitcoinDealer.App.DataSaving;
using Branovia.BitcoinDealer.App.Shop;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Post
{
    public class PackagesListDialog : Dialog, ListView.IListAdapter, PackageListView.ICallback
    {
        [SerializeField]
        private GameObject _listParent;
        [SerializeField]
        private ListView _packagesList;
        [SerializeField]
        private GameMovingObject _gameMovingObject;

        [SerializeField]
        private Button _emptyListButton;

        /// <summary>
        /// Rows are indexed straight into this list, so it must match what the ListView shows. It
        /// is filled once in Start and only shrinks afterwards.
        /// </summary>
        private List<Package> _packages;

        protected override void Start()
        {
            base.Start();
            // Loaded before SetAdapter so GetItemsCount and SetupView have a list to read.
            _packages = PostUtils.GetPackages();
            _packagesList.SetAdapter(this);
            _emptyListButton.onClick.AddListener(() =>
            {
                Debug.Log("[PLD] _emptyListButton.onClick : ");

                // Stores a true flag in scene data under the computer scene's post-dialog key
                // before switching location to Comp.
                StaticContainer.SceneData.AddObject(Computer.ComputerScene.ShowPostDialogDataKey, true);
                FindObjectOfType<BitcoinCommonScene>()
                    .ChangeLocation(Map.Location.Comp);
            });

            UpdateEmptyState();
        }

        private void UpdateEmptyState()
        {
            // Either the list or the empty-state button is visible, never both. This runs again
            // after every removal so the button appears when the last package is opened.
            if (GetItemsCount() == 0)
            {
                _listParent.SetActive(false);
                _emptyListButton.gameObject.SetActive(true);
            }
            else
            {
                _listParent.SetActive(true);
                _emptyListButton.gameObject.SetActive(false);
            }
        }

        public int GetItemsCount()
        {
            return _packages.Count;
        }

        public void SetupView(int i, GameObject itemObject)
        {
            PackageListView view = itemObject.GetComponent<PackageListView>();
            // Passing this dialog as the callback lets the row report back through the
            // PackageListView.ICallback methods below.
            view.Setup(_packages[i], this);
        }

        public void OnOpenClicked(PackageListView view, Package package)
        {
            long timeNow = DateTime.UtcNow.Ticks;
            Debug.Log("[PLD] OnOpenClicked : " + package.GetStartTime()+ "; " + package.GetDuration()+ "; " + timeNow);

            // Both sides are UTC ticks, so a package started at T with duration D opens once now
            // is at least T + D. Earlier clicks only log.
            if (package.GetStartTime() + package.GetDuration() <= timeNow)
            {
                Debug.Log("[PLD] OnOpenClicked : try open");
                view.ShowAnimation();
            }
        }

        public void OnOpenBoxSpriteApplied(PackageListView view, Package package)
        {
            Vector3 position = view.transform.position;
            position.y += 2.4f;

            // The package leaves storage before any reward or animation, while its row stays until
            // one of the branches below removes it.
            PostUtils.RemovePackage(package);
            switch (package.GetFarmType())
            {
                case Farming.FarmType.None:
                    {
                        // empty, skip
                        int index = _packages.IndexOf(package);
                        // The index was read before Remove because IndexOf gives -1 once the item
                        // is gone, and OnItemRemoved needs the old position.
                        _packages.Remove(package);
                        _packagesList.OnItemRemoved(index);
                        UpdateEmptyState();
                        break;
                    }
                default:
                    {
                        // farm, default

                        // Create farm which is 40% of the original farm (in price and free worktime)
                        InventoryFarm newFarm = ShopUtils.GetNewFarm(package.FarmType);
                        // Working time and price drop to 40% and are truncated, so a farm priced
                        // 999 becomes 399.
                        newFarm.SetWorkingTimeLeft((long)(newFarm.GetWorkingTimeLeft() * 0.4));
                        newFarm.SetPrice((long)(newFarm.GetPrice() * 0.4));
                        PackageContent newContent =
                            new PackageContent(newFarm, Currencies.Currency.None, 0);

                        // The farm joins the inventory at once; the flying icon below is only
                        // visual.
                        Inventory.InventoryUtils.AddFarm(newContent.Farm);

                        if (newContent.Currency != Currencies.Currency.None && newContent.CurrencyCount > 0)
                        {
                            Currencies.CurrencyUtils.AddCurrencyCount(
                                newContent.Currency,
                                newContent.CurrencyCount);
                        }

                        GameObject newMovingObject =
                            Instantiate(
                                _gameMovingObject.gameObject,
                                GetComponent<RectTransform>());
                        Sprite sprite = FindObjectOfType<FarmSpritesContainer>()
                            .GetFarmSprite(
                                newContent.Farm.FarmType,
                                Farming.FarmViewSide.Bot);
                        newMovingObject.GetComponent<Image>().sprite = sprite;
                        newMovingObject.GetComponent<Image>().SetNativeSize();
                        float itemHeight = newMovingObject.GetComponent<RectTransform>().sizeDelta.y;

                        // With position.y 3, half-height 5 and icon height 2, the end y is 3 + 5 +
                        // 1 = 9 and the middle point is one icon height lower at 7. The end x
                        // drifts by up to 7.7 either way.
                        float height = position.y + View.ViewUtils.ScreenHalfHeight + (itemHeight / 2.0f);
                        newMovingObject.GetComponent<GameMovingObject>()
                            .Move(
                                position,
                                new Vector2(position.x, height - itemHeight),
                                new Vector2(position.x + UnityEngine.Random.Range(-7.7f, 7.7f), height),
                                () =>
                                {
                                    // When the flight ends, the icon is destroyed, the row is
                                    // removed at its current index and the content dialog shows
                                    // the granted farm.
                                    newMovingObject.SetActive(false);
                                    Destroy(newMovingObject);
                                    int pos = _packages.IndexOf(package);
                                    _packages.Remove(package);
                                    _packagesList.OnItemRemoved(pos);
                                    FindObjectOfType<BitcoinDialogContainer>().ShowPackageContentDialog(newContent);
                                    UpdateEmptyState();
                                });
                        // Shrinks the icon from full to half size on x and y while it moves.
                        newMovingObject.GetComponent<GameScalingObject>()
                            .Scale(
                                new Vector3(1.0f, 1.0f, 1.0f),
                                new Vector3(0.5f, 0.5f, 1.0f),
                                null);
                        break;
                    }
            }

            // The open sound plays for both empty and farm packages.
            StaticContainer.SoundPlayer.PlaySound("20_package_open", 1f);
        }

        public void OnOpenBoxAnimCompleted(PackageListView view, Package package)
        {
            // nothing to do
        }
    }
}

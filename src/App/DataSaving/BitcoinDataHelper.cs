/*
 * Keeps an in-memory copy of five kinds of saved game records (inventory farms, slot states,
 * orders, packages, flea-market products). It loads that copy from Data, writes every change
 * through to Data, and exports or imports it as JSON text per type. Load fills each cache and
 * records the highest id per type. Save then gives the next id to any record whose Id is 0, so
 * Load must run before new records are saved or new ids may repeat stored ones. Slot states are
 * keyed by slot rather than id, and every non-None slot gets a state on load.
 */
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Post;
using Branovia.BitcoinDealer.Library.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Branovia.BitcoinDealer.App.DataSaving
{
    public class BitcoinDataHelper : DataHelper
    {
        /// <summary>
        /// Caches keyed by Id, with slot states keyed by Slot. The Get methods read only these, so
        /// they match Data only as far as Load, Save and Delete keep the two in step.
        /// </summary>
        private readonly IDictionary<int, InventoryFarm> _inventoryFarms = new Dictionary<int, InventoryFarm>();
        private readonly IDictionary<FarmSlot, FarmSlotState> _slotStates = new Dictionary<FarmSlot, FarmSlotState>();
        private readonly IDictionary<int, OrderData> _orderDatas = new Dictionary<int, OrderData>();
        private readonly IDictionary<int, Package> _packages = new Dictionary<int, Package>();
        private readonly IDictionary<int, FleaMarket.FleaMarketProduct> _fleaMarketProducts = new Dictionary<int, FleaMarket.FleaMarketProduct>();

        /// <summary>
        /// Highest id seen per type, raised during Load and incremented when a new record is saved.
        /// Clear does not reset these, so ids issued after a Clear continue past the earlier
        /// highest.
        /// </summary>
        private int _maxFarmId;
        private int _maxOrderDataId;
        private int _maxPackageId;
        private int _maxFleaMarketProductId;

        /// <summary>
        /// Extends the base list of stored types with the five record types cached here.
        /// </summary>
        protected override List<Type> GetDatabaseTypes()
        {
            var types = base.GetDatabaseTypes();

            types.Add(typeof(InventoryFarm));
            types.Add(typeof(FarmSlotState));
            types.Add(typeof(OrderData));
            types.Add(typeof(Package));
            types.Add(typeof(FleaMarket.FleaMarketProduct));

            return types;
        }

        /// <summary>
        /// Base data loads first, then each cache is rebuilt from Data; slot states may save new
        /// records during this step.
        /// </summary>
        protected override void Load()
        {
            base.Load();

            LoadInventoryFarms();
            LoadSlotStates();
            LoadOrderData();
            LoadPackages();
            LoadFleaMarketProducts();
        }

        public override void Clear()
        {
            _inventoryFarms.Clear();
            _slotStates.Clear();
            _orderDatas.Clear();
            _packages.Clear();
            _fleaMarketProducts.Clear();

            base.Clear();
        }

        /// <summary>
        /// Adds one entry per record type, keyed by the type's full name, whose value is a JSON
        /// array of every cached record of that type; an empty cache yields an empty array.
        /// </summary>
        public override Dictionary<string, string> GetData()
        {
            var data = base.GetData();

            data[typeof(InventoryFarm).FullName] = JsonConvert.SerializeObject(_inventoryFarms.Values.ToArray());
            data[typeof(FarmSlotState).FullName] = JsonConvert.SerializeObject(_slotStates.Values.ToArray());
            data[typeof(OrderData).FullName] = JsonConvert.SerializeObject(_orderDatas.Values.ToArray());
            data[typeof(Package).FullName] = JsonConvert.SerializeObject(_packages.Values.ToArray());
            data[typeof(FleaMarket.FleaMarketProduct).FullName] = JsonConvert.SerializeObject(_fleaMarketProducts.Values.ToArray());

            return data;
        }

        /// <summary>
        /// Passes each imported record through Save, so records with Id 0 get a fresh id and the
        /// rest overwrite the cached and stored entry with the same key. Cached records that are
        /// absent from data are kept, not removed.
        /// </summary>
        public override void ApplyData(Dictionary<string, string> data)
        {
            base.ApplyData(data);

            foreach (var inventoryFarm in ReadData<InventoryFarm>(data))
            {
                Save(inventoryFarm);
            }

            foreach (var slotState in ReadData<FarmSlotState>(data))
            {
                Save(slotState);
            }

            foreach (var orderData in ReadData<OrderData>(data))
            {
                Save(orderData);
            }

            foreach (var package in ReadData<Package>(data))
            {
                Save(package);
            }

            foreach (var fleaMarketProduct in ReadData<FleaMarket.FleaMarketProduct>(data))
            {
                Save(fleaMarketProduct);
            }
        }

        #region [INVENTORY_FARMS]

        /// <summary>
        /// Rebuilds the farm cache from Data and raises _maxFarmId to the largest id found. For
        /// example, stored ids 3 and 7 give 7, so the next new farm becomes 8. For a duplicate id,
        /// the last record read wins.
        /// </summary>
        private void LoadInventoryFarms()
        {
            _inventoryFarms.Clear();

            foreach (var inventoryFarm in Data.GetData<InventoryFarm>())
            {
                if (inventoryFarm.Id > _maxFarmId)
                {
                    _maxFarmId = inventoryFarm.Id;
                }

                _inventoryFarms[inventoryFarm.Id] = inventoryFarm;
            }
        }

        /// <summary>
        /// Inserts or updates a farm in the cache and in Data; a farm with Id 0 is treated as new
        /// and is numbered first.
        /// </summary>
        public void Save(InventoryFarm farm)
        {
            if (farm.Id == 0)
            {
                // Protected values are read while Id is still 0, so their hashes are checked
                // against the old id. After the id changes they are written back through the
                // setters, which rehash them with the new Id that GetStringForHash includes.
                var farmType = farm.GetFarmType();
                var workingTimeLeft = farm.GetWorkingTimeLeft();
                var currency = farm.GetCurrency();
                var price = farm.GetPrice();

                _maxFarmId++;
                farm.Id = _maxFarmId;

                farm.SetFarmType(farmType);
                farm.SetWorkingTimeLeft(workingTimeLeft);
                farm.SetCurrency(currency);
                farm.SetPrice(price);
            }

            _inventoryFarms[farm.Id] = farm;
            Data.Save(farm);
        }

        /// <summary>
        /// Returns a new list, so callers may change the list without touching the cache, though
        /// the farm objects themselves are shared.
        /// </summary>
        public List<InventoryFarm> GetFarms()
        {
            return _inventoryFarms.Values.ToList();
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public InventoryFarm GetFarm(int id)
        {
            if (_inventoryFarms.ContainsKey(id))
            {
                return _inventoryFarms[id];
            }

            return null;
        }
        
        /// <summary>
        /// Removes the farm from the cache when present, and passes it to Data.Delete whether or
        /// not it was cached.
        /// </summary>
        public void Delete(InventoryFarm inventoryFarm)
        {
            if (_inventoryFarms.ContainsKey(inventoryFarm.Id))
            {
                _inventoryFarms.Remove(inventoryFarm.Id);
            }

            Data.Delete(inventoryFarm);
        }

        #endregion

        #region [SLOT_STATES]

        /// <summary>
        /// Loads stored slot states keyed by Slot, then creates, caches and saves an empty state
        /// (FarmId 0) for each FarmSlot value other than None that has none. GetSlotState therefore
        /// returns non-null for those slots afterwards.
        /// </summary>
        private void LoadSlotStates()
        {
            _slotStates.Clear();

            foreach (var slotState in Data.GetData<FarmSlotState>())
            {
                _slotStates[slotState.Slot] = slotState;
            }

            var slots = Enum.GetValues(typeof(FarmSlot)).Cast<FarmSlot>().Where(slot => slot != FarmSlot.None);

            foreach (var slot in slots)
            {
                if (!_slotStates.ContainsKey(slot))
                {
                    var state = new FarmSlotState { Slot = slot };
                    state.SetFarmId(0);
                    _slotStates[slot] = state;

                    Save(state);
                }
            }
        }

        /// <summary>
        /// Slot states get no generated id; saving replaces whatever state the cache holds for the
        /// same slot.
        /// </summary>
        public void Save(FarmSlotState slotState)
        {
            _slotStates[slotState.Slot] = slotState;
            Data.Save(slotState);
        }

        public List<FarmSlotState> GetSlotStates()
        {
            return _slotStates.Values.ToList();
        }

        public FarmSlotState GetSlotState(FarmSlot slot)
        {
            if (_slotStates.ContainsKey(slot))
            {
                return _slotStates[slot];
            }

            return null;
        }

        #endregion

        #region [ORDERS]

        /// <summary>
        /// Same rebuild as for farms, tracking _maxOrderDataId.
        /// </summary>
        private void LoadOrderData()
        {
            _orderDatas.Clear();

            foreach (var orderData in Data.GetData<OrderData>())
            {
                if (orderData.Id > _maxOrderDataId)
                {
                    _maxOrderDataId = orderData.Id;
                }

                _orderDatas[orderData.Id] = orderData;
            }
        }

        public void Save(OrderData orderData)
        {
            // New orders are numbered the same way as farms: farm type and price are read before
            // the id changes and set again afterwards.
            if (orderData.Id == 0)
            {
                var farmType = orderData.GetFarmType();
                var price = orderData.GetPrice();

                _maxOrderDataId++;
                orderData.Id = _maxOrderDataId;

                orderData.SetFarmType(farmType);
                orderData.SetPrice(price);
            }

            _orderDatas[orderData.Id] = orderData;
            Data.Save(orderData);
        }

        public List<OrderData> GetOrderDatas()
        {
            return _orderDatas.Values.ToList();
        }

        public OrderData GetOrderData(int id)
        {
            if (_orderDatas.ContainsKey(id))
            {
                return _orderDatas[id];
            }

            return null;
        }

        public void Delete(OrderData orderData)
        {
            if (_orderDatas.ContainsKey(orderData.Id))
            {
                _orderDatas.Remove(orderData.Id);
            }

            Data.Delete(orderData);
        }

        #endregion

        #region [PACKAGES]

        private void LoadPackages()
        {
            _packages.Clear();

            foreach (var package in Data.GetData<Package>())
            {
                if (package.Id > _maxPackageId)
                {
                    _maxPackageId = package.Id;
                }

                _packages[package.Id] = package;
            }
        }

        /// <summary>
        /// New packages keep their farm type, duration and start time through the same read,
        /// renumber and set-again steps.
        /// </summary>
        public void Save(Package package)
        {
            if (package.Id == 0)
            {
                var farmType = package.GetFarmType();
                var duration = package.GetDuration();
                var startTime = package.GetStartTime();

                _maxPackageId++;
                package.Id = _maxPackageId;    

                package.SetFarmType(farmType);
                package.SetDuration(duration);
                package.SetStartTime(startTime);
            }

            _packages[package.Id] = package;
            Data.Save(package);
        }

        public List<Package> GetPackages()
        {
            return _packages.Values.ToList();
        }

        public Package GetPackage(int id)
        {
            if (_packages.ContainsKey(id))
            {
                return _packages[id];
            }

            return null;
        }

        public void Delete(Package package)
        {
            if (_packages.ContainsKey(package.Id))
            {
                _packages.Remove(package.Id);
            }

            Data.Delete(package);
        }

        #endregion

        #region [FLEA_MARKET_PRODUCT]

        /// <summary>
        /// Same rebuild as for farms, tracking _maxFleaMarketProductId.
        /// </summary>
        private void LoadFleaMarketProducts()
        {
            _fleaMarketProducts.Clear();

            foreach (var fleaMarketProduct in Data.GetData<FleaMarket.FleaMarketProduct>())
            {
                if (fleaMarketProduct.Id > _maxFleaMarketProductId)
                {
                    _maxFleaMarketProductId = fleaMarketProduct.Id;
                }

                _fleaMarketProducts[fleaMarketProduct.Id] = fleaMarketProduct;
            }
        }

        public void Save(FleaMarket.FleaMarketProduct product)
        {
            // A new product's farm id, duration, start time, price and price update time are
            // carried across the id change through its getters and setters.
            if (product.Id == 0)
            {
                var farmId = product.GetFarmId();
                var duration = product.GetDuration();
                var startTime = product.GetStartTime();
                var price = product.GetPrice();
                var priceUpdateTime = product.GetPriceUpdateTime();

                _maxFleaMarketProductId++;
                product.Id = _maxFleaMarketProductId;

                product.SetFarmId(farmId);
                product.SetDuration(duration);
                product.SetStartTime(startTime);
                product.SetPrice(price);
                product.SetPriceUpdateTime(priceUpdateTime);
            }

            _fleaMarketProducts[product.Id] = product;
            Data.Save(product);
        }

        public List<FleaMarket.FleaMarketProduct> GetFleaMarketProducts()
        {
            return _fleaMarketProducts.Values.ToList();
        }

        public FleaMarket.FleaMarketProduct GetFleaMarketProduct(int id)
        {
            if (_fleaMarketProducts.ContainsKey(id))
            {
                return _fleaMarketProducts[id];
            }

            return null;
        }

        /// <summary>
        /// As with the other Delete methods, Data.Delete runs even if the product was not cached.
        /// </summary>
        public void Delete(FleaMarket.FleaMarketProduct product)
        {
            if (_fleaMarketProducts.ContainsKey(product.Id))
            {
                _fleaMarketProducts.Remove(product.Id);
            }

            Data.Delete(product);
        }

        #endregion
    }
}

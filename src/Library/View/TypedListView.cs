/*
 * Shows one item per adapter position, like ListView, but each position has a view type number
 * chosen by the adapter, and the item is a copy of the prefab with that index (see ListViewBase for
 * where items are made and how they are removed). SetAdapter and OnItemsChanged rebuild every item.
 */
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;

namespace Branovia.DropJump.App.Products
{
    public class TypedListView : ListViewBase
    {
        public interface IListAdapter
        {
            int GetItemsCount();

            int GetViewTypeNumber(int position);

            void SetupView(int position, int type, GameObject itemObject);
        }

        /// <summary>
        /// Index = view type number.
        /// </summary>
        [SerializeField] private GameObject[] _itemPrefabs;

        private IListAdapter _adapter;

        public void SetAdapter(IListAdapter adapter)
        {
            _adapter = adapter;
            OnItemsChanged();
        }

        public void OnItemsChanged()
        {
            // Callers may report changes before they set the adapter; there is nothing to show yet.
            if (_adapter == null)
                return;

            RemoveItems();
            for (int i = 0; i < _adapter.GetItemsCount(); i++)
            {
                int type = _adapter.GetViewTypeNumber(i);
                _adapter.SetupView(i, type, MakeItem(_itemPrefabs[type]));
            }
        }
    }
}

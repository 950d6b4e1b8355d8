/*
 * Shows one item per adapter position. Each item is a copy of the item prefab, filled by the
 * adapter's SetupView (see ListViewBase for where items are made and how they are removed).
 * SetAdapter and OnItemsChanged rebuild every item; OnItemChanged refills one; OnItemAdded appends
 * the item for the last position.
 */
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.View
{
    public class ListView : ListViewBase
    {
        public interface IListAdapter
        {
            int GetItemsCount();

            void SetupView(int position, GameObject itemObject);
        }

        [SerializeField] private GameObject _itemPrefab;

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
                AddItem(i);
            }
        }

        public void OnItemChanged(int position)
        {
            _adapter.SetupView(position, GetItem(position));
        }

        public void OnItemAdded()
        {
            AddItem(_adapter.GetItemsCount() - 1);
        }

        private void AddItem(int position)
        {
            _adapter.SetupView(position, MakeItem(_itemPrefab));
        }
    }
}

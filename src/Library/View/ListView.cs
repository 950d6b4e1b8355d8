/*
 * Shows one item per adapter position. Each item is a copy of the item prefab, made under the
 * content transform (this object's transform if none is set) and filled by the adapter's
 * SetupView. SetAdapter and OnItemsChanged rebuild every item; OnItemChanged refills one;
 * OnItemAdded appends the item for the last position; OnItemRemoved drops one item, and the items
 * after it move up one position. Only the list's own items are touched, so other children of the
 * content (such as an "add" button kept last) stay in place.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.View
{
    public class ListView : MonoBehaviour
    {
        public interface IListAdapter
        {
            int GetItemsCount();

            void SetupView(int position, GameObject itemObject);
        }

        [SerializeField] private GameObject _itemPrefab;
        [SerializeField] private Transform _content;

        private readonly List<GameObject> _items = new List<GameObject>();
        private IListAdapter _adapter;

        private Transform Content
        {
            get { return _content != null ? _content : transform; }
        }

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

            while (_items.Count > 0)
            {
                OnItemRemoved(_items.Count - 1);
            }

            for (int i = 0; i < _adapter.GetItemsCount(); i++)
            {
                AddItem(i);
            }
        }

        public void OnItemChanged(int position)
        {
            _adapter.SetupView(position, _items[position]);
        }

        public void OnItemAdded()
        {
            AddItem(_adapter.GetItemsCount() - 1);
        }

        public void OnItemRemoved(int position)
        {
            GameObject item = _items[position];
            _items.RemoveAt(position);
            // Destroy only takes effect at the end of the frame, so the item leaves the list now.
            item.SetActive(false);
            item.transform.SetParent(null);
            Destroy(item);
        }

        private void AddItem(int position)
        {
            GameObject item = Instantiate(_itemPrefab, Content);
            _items.Add(item);
            _adapter.SetupView(position, item);
        }
    }
}

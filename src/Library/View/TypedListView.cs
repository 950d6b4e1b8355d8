/*
 * Shows one item per adapter position, like ListView, but each position has a view type number
 * chosen by the adapter, and the item is a copy of the prefab with that index. Items are made under
 * the content transform (this object's transform if none is set). SetAdapter and OnItemsChanged
 * rebuild every item; OnItemRemoved drops one item, and the items after it move up one position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branovia.DropJump.App.Products
{
    public class TypedListView : MonoBehaviour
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
                int type = _adapter.GetViewTypeNumber(i);
                GameObject item = Instantiate(_itemPrefabs[type], Content);
                _items.Add(item);
                _adapter.SetupView(i, type, item);
            }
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
    }
}

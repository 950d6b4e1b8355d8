/*
 * What ListView and TypedListView share: their items, copies of prefabs made under the content
 * transform (this object's transform if none is set), kept in position order. OnItemRemoved drops
 * one item, and the items after it move up one position. Only the list's own items are touched, so
 * other children of the content (such as an "add" button kept last) stay in place.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.View
{
    public abstract class ListViewBase : MonoBehaviour
    {
        [SerializeField] private Transform _content;

        private readonly List<GameObject> _items = new List<GameObject>();

        protected GameObject GetItem(int position)
        {
            return _items[position];
        }

        protected GameObject MakeItem(GameObject prefab)
        {
            GameObject item = Instantiate(prefab, _content != null ? _content : transform);
            _items.Add(item);
            return item;
        }

        protected void RemoveItems()
        {
            while (_items.Count > 0)
            {
                OnItemRemoved(_items.Count - 1);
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

/*
 * Pool of reusable objects. Obtain hands out a free object or makes a new one with NewObject. Free
 * resets the object through IPoolable (for a GameObject, every IPoolable component on it) and keeps
 * it for reuse; once max objects are free, a freed engine object is destroyed instead.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.Collections
{
    public abstract class Pool<T>
    {
        private readonly Stack<T> _freeObjects;
        private readonly int _max;

        protected Pool(int initialCapacity, int max)
        {
            _freeObjects = new Stack<T>(initialCapacity);
            _max = max;
        }

        protected abstract T NewObject();

        public T Obtain()
        {
            return _freeObjects.Count == 0 ? NewObject() : _freeObjects.Pop();
        }

        public void Free(T obj)
        {
            if (_freeObjects.Count < _max)
            {
                Reset(obj);
                _freeObjects.Push(obj);
            }
            else if (obj is Object)
            {
                // GameObjectPool's Destroy does not override anything, so it cannot be called here.
                Object.Destroy(obj as Object);
            }
        }

        private static void Reset(T obj)
        {
            GameObject gameObject = obj as GameObject;
            if (gameObject != null)
            {
                foreach (Component component in gameObject.GetComponents<Component>())
                {
                    IPoolable poolable = component as IPoolable;
                    if (poolable != null)
                    {
                        poolable.Reset();
                    }
                }
            }
            else if (obj is IPoolable)
            {
                ((IPoolable)obj).Reset();
            }
        }
    }
}

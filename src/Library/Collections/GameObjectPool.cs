/*
 * Pool of GameObjects built on Pool<GameObject>. New entries are clones of one template,
 * instantiated under an optional parent. The shorter constructors default to an initial capacity
 * of 16 and a maximum of int.MaxValue.
 */
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.Collections
{
    public class GameObjectPool : Pool<GameObject>
    {
        private GameObject _gameObject;
        private Transform _parentTransform;

        public GameObjectPool(GameObject gameObject, Transform parentTransform = null) : this(gameObject, 16,
            int.MaxValue, parentTransform)
        {
        }

        public GameObjectPool(GameObject gameObject, int initialCapacity, Transform parentTransform = null) : this(
                gameObject, initialCapacity, int.MaxValue, parentTransform)
        {
        }

        public GameObjectPool(GameObject gameObject, int initialCapacity, int max, Transform parentTransform = null) :
            base(initialCapacity, max)
        {
            _gameObject = gameObject;
            _parentTransform = parentTransform;
        }

        protected override GameObject NewObject()
        {
            // With a null parent, the clone is created at the scene root.
            return Object.Instantiate(_gameObject, _parentTransform);
        }

        /// <summary>
        /// Virtual, so subclasses can change how a pooled object is disposed of.
        /// </summary>
        protected virtual void Destroy(GameObject poolObject)
        {
            Object.Destroy(poolObject);
        }
    }
}

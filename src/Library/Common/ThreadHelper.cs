/*
 * Lets code on any thread hand work to the main thread. Enqueue adds a closure to a locked queue,
 * and Update, which Unity calls on the main thread, drains that queue each frame by starting each
 * item as a coroutine on this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.Common
{
    public class ThreadHelper : MonoBehaviour
    {
        private volatile Queue<Action> _executionQueue = new Queue<Action>();

        void Update()
        {
            // This unlocked count check skips the lock on frames with nothing queued; the real
            // drain happens under the lock.
            if (_executionQueue.Count > 0)
            {
                lock (_executionQueue)
                {
                    while (_executionQueue.Count > 0)
                    {
                        // Items run while the lock is held, so an item that enqueues more work on
                        // the main thread has it run in this same loop.
                        _executionQueue.Dequeue().Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Enqueues the action.
        /// </summary>
        /// <param name="action">Action.</param>
        public void Enqueue(IEnumerator action)
        {
            lock (_executionQueue)
            {
                _executionQueue.Enqueue(
                    () =>
                    {
                        StartCoroutine(action);
                    });
            }
        }

        /// <summary>
        /// Enqueues the action.
        /// </summary>
        /// <param name="action">Action.</param>
        public void Enqueue(Action action)
        {
            // Wrapping the plain action lets both overloads share one queue; the action body runs
            // when its coroutine starts, during the drain.
            Enqueue(ActionWrapper(action));
        }

        IEnumerator ActionWrapper(Action action)
        {
            action();
            yield return null;
        }
    }
}

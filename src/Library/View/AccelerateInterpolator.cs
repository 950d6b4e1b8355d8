/*
 * Squares the progress value, so an animation starts slowly and speeds up: 0.5 becomes 0.25, while
 * 0 and 1 stay the same.
 */
using UnityEngine;

namespace Branovia.BitcoinDealer.Library.View
{
    /// <summary>
    ///     Returns polynomial function of parameter
    /// </summary>
    public class AccelerateInterpolator : IInterpolator
    {
        #region IInterpolator implementation

        public float Apply(float a)
        {
            return a * a;
        }

        #endregion
    }
}

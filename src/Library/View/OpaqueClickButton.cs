/*
 * Sets the Image's alpha hit-test threshold once in Start, so clicks on pixels whose alpha is
 * below the threshold (0.4 by default) are not counted as clicks on the button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.View
{
    /// <summary>
    /// Use only in Image-based Button!
    /// Modifies <see cref="Image.alphaHitTestMinimumThreshold"/>
    /// so that only pixels with alpha at or above the threshold are recognized as click points.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class OpaqueClickButton : MonoBehaviour {
        [SerializeField]
        private float _alphaThreshold = 0.4f;

	    void Start () {
            this.GetComponent<Image>().alphaHitTestMinimumThreshold = _alphaThreshold;
	    }
    }
}

/*
 * On Start, scales the camera's field of view by the screen half-height divided by 3.6, clamped
 * between 1 and about 1.296.
 */
using UnityEngine;

namespace Branovia.BitcoinDealer.App.View
{
    public class ExchangeLocationCamResizer : MonoBehaviour
    {
        private const float BaseFieldOfView = 39.1f;
        private const float BaseCameraHalfHeight = 3.6f;
        private const float MinScale = 1f;
        private const float MaxScale = 1.2961638f;

        private void Start()
        {
            // A half-height of 4.32 gives a ratio of 1.2, so the field of view becomes 46.92.
            GetComponent<Camera>().fieldOfView = BaseFieldOfView * Mathf.Clamp(ViewUtils.ScreenHalfHeight / BaseCameraHalfHeight, MinScale, MaxScale);
        }
    }
}

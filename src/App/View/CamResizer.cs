/*
 * Sets the attached camera's orthographic size once, in Start, from ViewUtils.ScreenHalfHeight;
 * resolution changes after that are not applied.
 */
using UnityEngine;
using ViewUtils = Branovia.BitcoinDealer.App.View.ViewUtils;

namespace Branovia.BitcoinDealer.App.View
{
    public class CamResizer : MonoBehaviour
    {
        private void Start()
        {
            GetComponent<Camera>().orthographicSize =
                ViewUtils.ScreenHalfHeight;
        }
    }
}

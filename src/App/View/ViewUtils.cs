/*
 * Screen-fitting constants and the camera half-height that CamResizer applies.
 */
using UnityEngine;

namespace Branovia.BitcoinDealer.App.View
{
    public static class ViewUtils
    {
        public const float MaxWidth = 15.4f;
        public const float MaxHeight = 12.8f;

        public static float ScreenHalfHeight
        {
            get
            {
                // Never below 3.6: 1920x1080 gives 4.8*13824/18432 = 3.6, and 1024x768 gives 4.8.
                return Mathf.Max(
                    3.6f,
                    4.8f * (Screen.height * MaxHeight) / (Screen.width * 9.6f)
                   );
            }
        }
    }
}

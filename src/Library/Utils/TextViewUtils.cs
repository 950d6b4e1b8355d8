/*
 * Measures texts: the width a Text needs to show its string on one line.
 */
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.Library.Utils
{
    public static class TextViewUtils
    {
        public static float GetOneLineTextWidth(Text text)
        {
            return text.preferredWidth;
        }
    }
}

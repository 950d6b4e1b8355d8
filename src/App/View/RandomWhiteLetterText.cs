/*
 * Localized text that wraps one or two letters of each longer word in white rich-text color tags,
 * picked at random every time text is applied. Words shorter than four characters pass through
 * unchanged.
 */
using System.Text;
using Branovia.BitcoinDealer.Library.View;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.View
{
    public class RandomWhiteLetterText : LocalizedText
    {
        protected override void ApplyText(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string s in text.Split(' '))
            {
                if (s.Length >= 9)
                {
                    // Integer Random.Range excludes its max, so the first white letter is at index
                    // 2 to 4 and the second at firstIndex+1 up to 6. For example, first 3 and
                    // second 5 whitens letters 3 and 5.
                    int firstIndex = Random.Range(2, 5);
                    sb.Append(s.Substring(0, firstIndex));
                    sb.Append("<color=#FFFFFFFF>" + s.Substring(firstIndex, 1) + "</color>");
                    int secondIndex = Random.Range(firstIndex + 1, 7);
                    sb.Append(s.Substring(firstIndex + 1, secondIndex - firstIndex - 1));
                    sb.Append("<color=#FFFFFFFF>" + s.Substring(secondIndex, 1) + "</color>");
                    sb.Append(s.Substring(secondIndex + 1, s.Length - secondIndex - 1));
                    Debug.Log(string.Empty);
                }
                else if (s.Length >= 4)
                {
                    // Range(1, 2) can only return 1, so four- to eight-letter words always get
                    // their second letter white.
                    int firstIndex = Random.Range(1, 2);
                    sb.Append(s.Substring(0, firstIndex));
                    sb.Append("<color=#FFFFFFFF>" + s.Substring(firstIndex, 1) + "</color>");
                    sb.Append(s.Substring(firstIndex + 1, s.Length - firstIndex - 1));
                }
                else
                {
                    sb.Append(s);
                }

                // A space follows every word, so the result ends with one extra space.
                sb.Append(" ");
            }
            Debug.Log("[RVLT] ApplyText : " + text + " | " + sb);
            base.ApplyText(sb.ToString());
        }
    }
}

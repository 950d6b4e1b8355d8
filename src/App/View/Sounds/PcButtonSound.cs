/*
 * Plays the computer click sound at full volume whenever the Button on this GameObject is clicked;
 * the listener is added in Start.
 */
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.View.Sounds
{
    [RequireComponent(typeof (Button))]
    public class PcButtonSound : MonoBehaviour
    {
        void Start()
        {
            GetComponent<Button>().onClick.AddListener(() => StaticContainer.SoundPlayer.PlaySound("08_computer_click", 1f));
        }
    }
}

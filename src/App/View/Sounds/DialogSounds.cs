/*
 * Plays open and close sounds at half volume whenever the Dialog on this GameObject is shown or
 * hidden.
 */
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.View.Sounds
{
    [RequireComponent(typeof (Dialog))]
    public class DialogSounds : MonoBehaviour
    {
        /// <summary>
        /// Registered in Awake so the handlers exist before any Start method runs.
        /// </summary>
        void Awake()
        {
            Dialog dialog = GetComponent<Dialog>();
            dialog.AddShownHandler(go =>
            {
                StaticContainer.SoundPlayer.PlaySound("14_dialog_open", 0.5f);
            });
            dialog.AddHiddenHandler(go =>
            {
                StaticContainer.SoundPlayer.PlaySound("15_dialog_close", 0.5f);
            });
        }
    }
}

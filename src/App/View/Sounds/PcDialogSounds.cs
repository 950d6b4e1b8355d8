/*
 * Works the same way as DialogSounds, but uses the computer-screen open and close sounds at full
 * volume.
 */
using Branovia.BitcoinDealer.Library;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using UnityEngine;

namespace Branovia.BitcoinDealer.App.View.Sounds
{
    [RequireComponent(typeof (Dialog))]
    public class PcDialogSounds : MonoBehaviour
    {
        /// <summary>
        /// Registered in Awake so the handlers exist before any Start method runs.
        /// </summary>
        void Awake()
        {
            Dialog dialog = GetComponent<Dialog>();
            dialog.AddShownHandler(go =>
            {
                StaticContainer.SoundPlayer.PlaySound("22_pc_dialog_open", 1f);
            });
            dialog.AddHiddenHandler(go =>
            {
                StaticContainer.SoundPlayer.PlaySound("23_pc_dialog_close", 1f);
            });
        }
    }
}

/*
 * Passes the two box-opening events on to Callback. Nothing here calls the private handlers; Unity
 * animation events invoke methods by name. Callback must be set before they fire, and
 * PackageListView sets it in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Post
{
    [RequireComponent(typeof(Image), typeof(Animation))]
    public class PackageAnimView : MonoBehaviour
    {
	    public interface ICallback
	    {
		    void OnOpenBoxSpriteApplied();
		    void OnOpenBoxAnimCompleted();
	    }

        public ICallback Callback { get; set; }

        private void OnBoxOpenSpriteApplied()
        {    
            Callback.OnOpenBoxSpriteApplied();
        }

        private void OnBoxOpenAnimCompleted()
        {
            Callback.OnOpenBoxAnimCompleted();
        }
    }
}

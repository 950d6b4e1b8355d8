/*
 * Add-row view for the flea market list: its button calls the handler given to Setup, which must
 * be set before the first click.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Computer
{
    public class PcFleaMarketNewItemListView : MonoBehaviour
    {
        [SerializeField]
        private Button _addButton;

        private AddClickHandler _onAddClicked;

        private void Start()
        {
            _addButton.onClick.AddListener(() => { _onAddClicked.Invoke(); });
        }

        public void Setup(AddClickHandler onAddClicked)
        {
            _onAddClicked = onAddClicked;
        }

        public delegate void AddClickHandler();
    }
}

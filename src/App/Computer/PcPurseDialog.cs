/*
 * Fills a list with one row per cryptocurrency and shows the dollar count as plain text, set once
 * in Start.
 */
using System.Collections.Generic;
using System.Linq;
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.Library.Common;
using Branovia.BitcoinDealer.Library.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace Branovia.BitcoinDealer.App.Computer
{
	/// <summary>
	/// Dialog that shows all bitcoins user has and
	/// the amount of dollars that he possesses.
	/// </summary>
	public class PcPurseDialog : Dialog, Library.View.ListView.IListAdapter {

        [SerializeField]
		private Text _moneyCountText;

        [SerializeField]
		private Library.View.ListView _currenciesList;

	    private CurrencySpritesContainer _spritesContainer;
	    /// <summary>
	    /// Holds only the cryptocurrencies from CurrencyItem, so dollars get no row and appear only
	    /// in the money text.
	    /// </summary>
	    private readonly List<Currency> _listCurrencies = CurrencyItem.Cryptocurrencies.ToList();

        private void Awake()
	    {
	        _spritesContainer = FindObjectOfType<CurrencySpritesContainer>();
	    }

	    protected override void Start()
	    {
	        base.Start();

	        _currenciesList.SetAdapter(this);
	        UpdateMoneyCount();
	    }

	    private void UpdateMoneyCount()
	    {
	        // The raw count is shown with ToString, without the localized money format.
	        _moneyCountText.text = CurrencyUtils.GetMoneyCount().ToString();
	    }

        public int GetItemsCount()
	    {
	        return _listCurrencies.Count;
	    }

	    public void SetupView(int i, GameObject itemObject)
	    {
	        var view = itemObject.GetComponent<PcPurseView>();
	        // Row i maps to the i-th entry in CurrencyItem.Cryptocurrencies order.
	        view.Setup(_spritesContainer, _listCurrencies[i]);
	    }
    }
}

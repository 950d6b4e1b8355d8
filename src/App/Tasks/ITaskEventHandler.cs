/*
 * Callbacks that report game actions to task tracking: clicks, farm purchase and use, currency
 * switches, deposits, currency purchases, package orders and mining. An implementer must supply
 * every method.
 */
using Branovia.BitcoinDealer.App.Currencies;
using Branovia.BitcoinDealer.App.Farming;
using Branovia.BitcoinDealer.App.Post;

namespace Branovia.BitcoinDealer.App.Tasks
{
public interface ITaskEventHandler
{
    void OnActionClicked();

    void OnFarmPurchased(FarmType farmType);
    void OnFarmApplied(FarmType farmType);

    void OnCurrencyChanged(Currency currency);

    void OnMoneyDeposited(long bankMoneyCount);

    void OnCurrencyPurchased(long moneySpent);
    void OnPackageOrdered(Package package);

    void OnCurrencyMined(FarmSlot slot, long currencyMoneyValue);
}
}

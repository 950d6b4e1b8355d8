/*
 * Shared constants: outbound store and social links, a time scale factor, and string keys for
 * app-wide change messages.
 */
namespace Branovia.BitcoinDealer.App
{
public static class AppConstants
{
    public const string AppUrl = "https://apps.example/details?id=example.cryptodealer";
    public const string VkUrl = "https://social.example/dealer_page";
    public const string FbUrl = "https://groups.example/dealer_group/";

    public const long TimeScale = 24;
}

/// <summary>
/// The keys are plain strings, so any two keys that hold the same text are treated as the same key.
/// </summary>
public static class MessengerKeys
{
    public const string MoneyCountChanged = "MessengerKeys_money_count_changed";
    public const string BankMoneyCountChanged = "MessengerKeys_bank_money_count_changed";
    public const string CurrencyCountChanged = "MessengerKeys_money_count_changed";
    public const string CurrencyRatesChanged = "MessengerKeys_currency_rates_changed";

    public const string NuclearReactorPurchased = "MessengerKeys_nuclear_reactor_purchased";
}
}

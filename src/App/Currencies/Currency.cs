/*
 * The currencies, plus Dollar. None is first, so it is the default value.
 */
namespace Branovia.BitcoinDealer.App.Currencies
{
public enum Currency
{
    None,
    Bitcoin,
    Ethereum,
    Litecoin,
    Dash,
    Monero,
    Dollar
}
}

/*
 * The game's locations. Home is first, so it is the default value.
 */
namespace Branovia.BitcoinDealer.App.Map
{
public enum Location
{
    Home,
    Map,
    Shop,
    StockExchange,
    Comp
}
}

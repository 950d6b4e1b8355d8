/*
 * The two sides of a farm view. Top is first, so it is the default value.
 */
namespace Branovia.BitcoinDealer.App.Farming
{
public enum FarmViewSide
{
    Top,
    Bot
}
}

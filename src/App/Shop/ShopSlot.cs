/*
 * Twelve shop slots, Top1 to Top6 and then Bot1 to Bot6, numbered 0 to 11 in order.
 */
namespace Branovia.BitcoinDealer.App.Shop
{
public enum ShopSlot
{
    Top1,
    Top2,
    Top3,
    Top4,
    Top5,
    Top6,
    Bot1,
    Bot2,
    Bot3,
    Bot4,
    Bot5,
    Bot6
}
}

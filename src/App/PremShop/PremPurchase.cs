/*
 * Premium purchases, grouped as money, post-package and common packs, single items and single
 * farms. None (zero) means no purchase. Values follow declaration order, so inserting a member
 * renumbers every member after it.
 */
namespace Branovia.BitcoinDealer.App.PremShop
{
public enum PremPurchase
{
    None,

    // Money Packs
    MoneyPack1,
    MoneyPack2,
    MoneyPack3,
    MoneyPack4,
    MoneyPack5,

    // Post Packages Packs
    PostPackagesPack1,
    PostPackagesPack2,
    PostPackagesPack3,
    PostPackagesPack4,

    // Common Packs
    CommonPack1,
    CommonPack2,
    CommonPack3,

    // Single Items
    NoCommission,
    FarmDurability,
    NuclearReactor,
    NoAd,
    Prem,
    Vip,

    // Single Farms
    Farm1,
    Farm2,
    Farm3,
}
}

/*
 * The farm models: thirteen bought in the shop, then three premium ones. None is first, so it is
 * the default value. The order matters: values are hashed into saved rows and index the
 * inspector arrays ordered by this enum.
 */
namespace Branovia.BitcoinDealer.App.Farming
{
public enum FarmType
{
    None,
    Type1,
    Type2,
    Type3,
    Type4,
    Type5,
    Type6,
    Type7,
    Type8,
    Type9,
    Type10,
    Type11,
    Type12,
    Type13,
    PremType1,
    PremType2,
    PremType3
}
}

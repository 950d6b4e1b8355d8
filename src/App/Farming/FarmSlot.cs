/*
 * The farm places at home. None is first, so it is the default value; every other value has a
 * saved slot state and a farm view in the Home scene.
 */
namespace Branovia.BitcoinDealer.App.Farming
{
public enum FarmSlot
{
    None,
    Home1,
    Home2,
    Home3,
    Home4,
    Home5,
    Home6,
    Home7,
    Home8,
    Home9
}
}

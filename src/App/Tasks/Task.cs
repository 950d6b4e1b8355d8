/*
 * The tutorial steps: None, then moves between locations, then screen steps with explicit numbers
 * spaced by tens or hundreds, which leaves room to insert new steps. Declaration order groups
 * steps by screen and does not match numeric order.
 */
namespace Branovia.BitcoinDealer.App.Tasks
{
public enum Task
{
    None,

    /// <summary>
    /// Members without a value take their predecessor's value plus one. MoveHome through MovePc are
    /// therefore 1 to 5, below every explicit step.
    /// </summary>
    MoveHome,
    MoveMap,
    MoveShop,
    MoveExchange,
    MovePc,

    HomeGreeting = 50,
    HomeMenuButton = 100,
    HomeMapButton = 200,
    HomeFarmSlot = 300,
    HomeElectricity = 400,

    /// <summary>
    /// These are declared among the home steps, but their numbers (2700 to 2920) place them after
    /// the shop steps.
    /// </summary>
    HomeOpenInventory = 2700,
    HomeInventoryInfo = 2800,
    HomeApplyFarms = 2900,
    HomeApplyFarmsSlot1 = 2910,
    HomeApplyFarmsSlot2 = 2920,

    HomeOpenPackagesList = 4200,
    HomePackagesListInfo = 4300,
    HomeClick = 4350,

    MapInfo = 500,
    MapHome = 600,
    MapExchange = 700,
    MapShop = 800,

    ExchangeInfo = 900,
    ExchangeLeftScreen = 1000,
    ExchangeCenterScreen = 1100,
    ExchangeRightScreen = 1200,
    ExchangeMapButton = 1300,
    ExchangeBankAccount = 1400,
    ExchangeCurrencyBitcoin = 1500,
    ExchangeCurrencyEthereum = 1600,
    ExchangeCurrencyLitecoin = 1700,
    ExchangeCurrencyDash = 1800,
    ExchangeCurrencyMonero = 1900,

    ShopInfo = 2000,
    ShopMapButton = 2200,
    ShopPremButton = 2300,
    ShopItemsListButton = 2400,
    ShopItemInfo = 2500,
    ShopBuyFarms = 2600,

    PcInfo = 3000,
    PcOpenStats = 3100,
    PcStatsInfo = 3150,

    PcChangeCurrency = 3200,
    PcCurrencyChanged = 3210,

    PcOpenBank = 3300,
    PcBankInfo = 3400,
    PcBankDeposit = 3500,

    PcOpenExchange = 3600,
    PcExchangeInfo = 3700,
    PcExchangeBuyCurrency = 3800,

    PcOpenPost = 3900,
    PcPostInfo = 4000,
    PcPostMakeOrder = 4100,

    /// <summary>
    /// At 4400, Finish has the highest value of any step.
    /// </summary>
    Finish = 4400
}
}

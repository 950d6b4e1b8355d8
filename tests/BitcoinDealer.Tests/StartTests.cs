using Xunit;

namespace BitcoinDealer.Tests
{
    public class StartTests : Game
    {
        [Fact]
        public void FirstStartGrantsStartMoneyOnceAndShowsFirstHint()
        {
            string screen = Start();
            Assert.Contains("location: Home", screen);
            Assert.Contains("_moneyText: $10,000", screen);
            Assert.Contains("TextTask(Clone)/_text:", screen);

            Play("click _moreMoneyButton", "click _positiveButton", "wait 1");
            Assert.Contains("_moneyText: $11,000", Start());
        }
    }
}

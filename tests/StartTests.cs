/*
 * Checks that a start on a veteran save reaches the title menu with its saved coins and gems, and
 * that balances after a purchase survive a restart.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void J01_StartReachesTheTitleMenuWithSavedProgressRead()
	{
		TestGame.Start(TestGame.Veteran(coins: 1234, gems: 56));
		string screen = Host.Show();
		Assert.Contains("menu: TitleMenu", screen);
		Assert.Contains("coins 1234  gems 56", screen);
		Assert.Contains("button UI/TitleMenu/playButton", screen);
	}

	[Fact]
	public void J35_ProgressSurvivesARestart()
	{
		string save = TestGame.Start(TestGame.Veteran(gems: 100));
		// Here 10 gems buy 500 coins.
		TestGame.Run("tap UI/coinCounter", "tap UI/BuyDialog/coinsPage/coinOptionButtons0");
		Assert.Contains("coins 500  gems 90", Host.Show());
		TestGame.Restart(save);
		Assert.Contains("coins 500  gems 90", Host.Show());
	}
}

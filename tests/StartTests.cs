/*
 * A fresh start shows the splash, then the menu after 60 frames; the cross-promo status ends as
 * Fail.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void TheSplashMovesOnToTheMenu ()
	{
		Host host = Play.Fresh ();
		Assert.StartsWith ("state=Splash", host.Status ());
		Assert.StartsWith ("state=Menu", host.Run ("frames 60"));
		Assert.Equal ("Fail", AdsManager.crossPromoStatus);
	}
}

using Xunit;
using TordeNo;

public class BootTests
{
	[Fact]
	public void bootReachesMainMenu()
	{
		GameDriver.boot();
		Assert.Equal(FSMStatus.FSM_MENU, g.status);
		GameDriver.screenshot("/tmp/menu.png");
	}
}

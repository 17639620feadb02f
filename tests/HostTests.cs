using System.IO;
using Xunit;

public class HostTests
{
	// The host loads the title scene and steps its frames through the game's own classes:
	// CTitleUI starts CClient, which creates every control and loads each one's table.
	[Fact]
	public void TitleSceneStepsThroughTheGame()
	{
		GameHost.Start(Path.Combine(Path.GetTempPath(), "hosttest-" + Path.GetRandomFileName()));
		GameHost.Frames(120);
		Assert.Equal("Title", GameHost.Scene);
		Assert.True(CSingleton<CClient>.Instance.IsControlLoadComplete());
		Assert.NotNull(CSingleton<CClient>.Instance.Control(CControl.EControlID.CI_LANG_CONTROL));
	}
}
